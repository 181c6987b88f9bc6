namespace CommunityServer.Upgrader
{
    partial class Part4
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Part4));
            this.lblSiteToUpgradeValue = new System.Windows.Forms.Label();
            this.lblSiteToUpgradeText = new System.Windows.Forms.Label();
            this.btnUpgrade = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.lblRemoveVirtualization = new System.Windows.Forms.Label();
            this.picRemoveVirtualization = new System.Windows.Forms.PictureBox();
            this.lblMoveFilesToCfs = new System.Windows.Forms.Label();
            this.picMoveFilesToCfs = new System.Windows.Forms.PictureBox();
            this.lblConvertPrivateMessages = new System.Windows.Forms.Label();
            this.picConvertPrivateMessages = new System.Windows.Forms.PictureBox();
            this.lblUpdateViews = new System.Windows.Forms.Label();
            this.picUpdateViews = new System.Windows.Forms.PictureBox();
            this.prgProgress = new System.Windows.Forms.ProgressBar();
            this.lblUpdateSprocs = new System.Windows.Forms.Label();
            this.lblApplySchemaPatches = new System.Windows.Forms.Label();
            this.picUpdateSprocs = new System.Windows.Forms.PictureBox();
            this.picApplySchemaPatches = new System.Windows.Forms.PictureBox();
            this.bgWorker = new System.ComponentModel.BackgroundWorker();
            this.picUpdateSiteTheme = new System.Windows.Forms.PictureBox();
            this.lblUpdateSiteTheme = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picRemoveVirtualization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMoveFilesToCfs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picConvertPrivateMessages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUpdateViews)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUpdateSprocs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picApplySchemaPatches)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUpdateSiteTheme)).BeginInit();
            this.SuspendLayout();
            // 
            // lblSiteToUpgradeValue
            // 
            this.lblSiteToUpgradeValue.AutoSize = true;
            this.lblSiteToUpgradeValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSiteToUpgradeValue.Location = new System.Drawing.Point(133, 153);
            this.lblSiteToUpgradeValue.Name = "lblSiteToUpgradeValue";
            this.lblSiteToUpgradeValue.Size = new System.Drawing.Size(107, 13);
            this.lblSiteToUpgradeValue.TabIndex = 72;
            this.lblSiteToUpgradeValue.Text = "[Value goes here]";
            // 
            // lblSiteToUpgradeText
            // 
            this.lblSiteToUpgradeText.AutoSize = true;
            this.lblSiteToUpgradeText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSiteToUpgradeText.Location = new System.Drawing.Point(33, 153);
            this.lblSiteToUpgradeText.Name = "lblSiteToUpgradeText";
            this.lblSiteToUpgradeText.Size = new System.Drawing.Size(98, 13);
            this.lblSiteToUpgradeText.TabIndex = 71;
            this.lblSiteToUpgradeText.Text = "Site to upgrade:";
            // 
            // btnUpgrade
            // 
            this.btnUpgrade.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpgrade.Location = new System.Drawing.Point(602, 422);
            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.Size = new System.Drawing.Size(70, 30);
            this.btnUpgrade.TabIndex = 56;
            this.btnUpgrade.Text = "Upgrade";
            this.btnUpgrade.UseVisualStyleBackColor = true;
            this.btnUpgrade.Click += new System.EventHandler(this.btnUpgrade_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(526, 422);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(70, 30);
            this.btnCancel.TabIndex = 55;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(12, 119);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(660, 34);
            this.lblMessage.TabIndex = 70;
            this.lblMessage.Text = resources.GetString("lblMessage.Text");
            // 
            // lblRemoveVirtualization
            // 
            this.lblRemoveVirtualization.AutoSize = true;
            this.lblRemoveVirtualization.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRemoveVirtualization.Location = new System.Drawing.Point(33, 274);
            this.lblRemoveVirtualization.Name = "lblRemoveVirtualization";
            this.lblRemoveVirtualization.Size = new System.Drawing.Size(145, 13);
            this.lblRemoveVirtualization.TabIndex = 69;
            this.lblRemoveVirtualization.Text = "Step 4: Remove virtualization";
            // 
            // picRemoveVirtualization
            // 
            this.picRemoveVirtualization.InitialImage = null;
            this.picRemoveVirtualization.Location = new System.Drawing.Point(14, 272);
            this.picRemoveVirtualization.Name = "picRemoveVirtualization";
            this.picRemoveVirtualization.Size = new System.Drawing.Size(13, 17);
            this.picRemoveVirtualization.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picRemoveVirtualization.TabIndex = 68;
            this.picRemoveVirtualization.TabStop = false;
            // 
            // lblMoveFilesToCfs
            // 
            this.lblMoveFilesToCfs.AutoSize = true;
            this.lblMoveFilesToCfs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMoveFilesToCfs.Location = new System.Drawing.Point(33, 365);
            this.lblMoveFilesToCfs.Name = "lblMoveFilesToCfs";
            this.lblMoveFilesToCfs.Size = new System.Drawing.Size(242, 13);
            this.lblMoveFilesToCfs.TabIndex = 67;
            this.lblMoveFilesToCfs.Text = "Step 7: Move existing files into centralized storage";
            // 
            // picMoveFilesToCfs
            // 
            this.picMoveFilesToCfs.InitialImage = null;
            this.picMoveFilesToCfs.Location = new System.Drawing.Point(14, 363);
            this.picMoveFilesToCfs.Name = "picMoveFilesToCfs";
            this.picMoveFilesToCfs.Size = new System.Drawing.Size(13, 17);
            this.picMoveFilesToCfs.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picMoveFilesToCfs.TabIndex = 66;
            this.picMoveFilesToCfs.TabStop = false;
            // 
            // lblConvertPrivateMessages
            // 
            this.lblConvertPrivateMessages.AutoSize = true;
            this.lblConvertPrivateMessages.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConvertPrivateMessages.Location = new System.Drawing.Point(33, 334);
            this.lblConvertPrivateMessages.Name = "lblConvertPrivateMessages";
            this.lblConvertPrivateMessages.Size = new System.Drawing.Size(255, 13);
            this.lblConvertPrivateMessages.TabIndex = 65;
            this.lblConvertPrivateMessages.Text = "Step 6: Convert private messages into conversations";
            // 
            // picConvertPrivateMessages
            // 
            this.picConvertPrivateMessages.InitialImage = null;
            this.picConvertPrivateMessages.Location = new System.Drawing.Point(14, 332);
            this.picConvertPrivateMessages.Name = "picConvertPrivateMessages";
            this.picConvertPrivateMessages.Size = new System.Drawing.Size(13, 17);
            this.picConvertPrivateMessages.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picConvertPrivateMessages.TabIndex = 64;
            this.picConvertPrivateMessages.TabStop = false;
            // 
            // lblUpdateViews
            // 
            this.lblUpdateViews.AutoSize = true;
            this.lblUpdateViews.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUpdateViews.Location = new System.Drawing.Point(33, 213);
            this.lblUpdateViews.Name = "lblUpdateViews";
            this.lblUpdateViews.Size = new System.Drawing.Size(109, 13);
            this.lblUpdateViews.TabIndex = 63;
            this.lblUpdateViews.Text = "Step 2: Update views";
            // 
            // picUpdateViews
            // 
            this.picUpdateViews.InitialImage = null;
            this.picUpdateViews.Location = new System.Drawing.Point(14, 211);
            this.picUpdateViews.Name = "picUpdateViews";
            this.picUpdateViews.Size = new System.Drawing.Size(13, 17);
            this.picUpdateViews.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picUpdateViews.TabIndex = 62;
            this.picUpdateViews.TabStop = false;
            // 
            // prgProgress
            // 
            this.prgProgress.Location = new System.Drawing.Point(12, 393);
            this.prgProgress.Name = "prgProgress";
            this.prgProgress.Size = new System.Drawing.Size(660, 23);
            this.prgProgress.TabIndex = 61;
            this.prgProgress.Visible = false;
            // 
            // lblUpdateSprocs
            // 
            this.lblUpdateSprocs.AutoSize = true;
            this.lblUpdateSprocs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUpdateSprocs.Location = new System.Drawing.Point(33, 243);
            this.lblUpdateSprocs.Name = "lblUpdateSprocs";
            this.lblUpdateSprocs.Size = new System.Drawing.Size(167, 13);
            this.lblUpdateSprocs.TabIndex = 60;
            this.lblUpdateSprocs.Text = "Step 3: Update stored procedures";
            // 
            // lblApplySchemaPatches
            // 
            this.lblApplySchemaPatches.AutoSize = true;
            this.lblApplySchemaPatches.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblApplySchemaPatches.Location = new System.Drawing.Point(33, 183);
            this.lblApplySchemaPatches.Name = "lblApplySchemaPatches";
            this.lblApplySchemaPatches.Size = new System.Drawing.Size(151, 13);
            this.lblApplySchemaPatches.TabIndex = 59;
            this.lblApplySchemaPatches.Text = "Step 1: Apply schema patches";
            // 
            // picUpdateSprocs
            // 
            this.picUpdateSprocs.InitialImage = null;
            this.picUpdateSprocs.Location = new System.Drawing.Point(14, 241);
            this.picUpdateSprocs.Name = "picUpdateSprocs";
            this.picUpdateSprocs.Size = new System.Drawing.Size(13, 17);
            this.picUpdateSprocs.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picUpdateSprocs.TabIndex = 58;
            this.picUpdateSprocs.TabStop = false;
            // 
            // picApplySchemaPatches
            // 
            this.picApplySchemaPatches.InitialImage = null;
            this.picApplySchemaPatches.Location = new System.Drawing.Point(14, 181);
            this.picApplySchemaPatches.Name = "picApplySchemaPatches";
            this.picApplySchemaPatches.Size = new System.Drawing.Size(13, 17);
            this.picApplySchemaPatches.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picApplySchemaPatches.TabIndex = 57;
            this.picApplySchemaPatches.TabStop = false;
            // 
            // bgWorker
            // 
            this.bgWorker.WorkerReportsProgress = true;
            // 
            // picUpdateSiteTheme
            // 
            this.picUpdateSiteTheme.InitialImage = null;
            this.picUpdateSiteTheme.Location = new System.Drawing.Point(14, 302);
            this.picUpdateSiteTheme.Name = "picUpdateSiteTheme";
            this.picUpdateSiteTheme.Size = new System.Drawing.Size(13, 17);
            this.picUpdateSiteTheme.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picUpdateSiteTheme.TabIndex = 73;
            this.picUpdateSiteTheme.TabStop = false;
            // 
            // lblUpdateSiteTheme
            // 
            this.lblUpdateSiteTheme.AutoSize = true;
            this.lblUpdateSiteTheme.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUpdateSiteTheme.Location = new System.Drawing.Point(33, 304);
            this.lblUpdateSiteTheme.Name = "lblUpdateSiteTheme";
            this.lblUpdateSiteTheme.Size = new System.Drawing.Size(136, 13);
            this.lblUpdateSiteTheme.TabIndex = 74;
            this.lblUpdateSiteTheme.Text = "Step 5: Update Site Theme";
            // 
            // Part4
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(684, 464);
            this.Controls.Add(this.lblSiteToUpgradeValue);
            this.Controls.Add(this.lblUpdateSiteTheme);
            this.Controls.Add(this.lblSiteToUpgradeText);
            this.Controls.Add(this.picUpdateSiteTheme);
            this.Controls.Add(this.btnUpgrade);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblRemoveVirtualization);
            this.Controls.Add(this.lblMoveFilesToCfs);
            this.Controls.Add(this.picRemoveVirtualization);
            this.Controls.Add(this.picMoveFilesToCfs);
            this.Controls.Add(this.lblConvertPrivateMessages);
            this.Controls.Add(this.picConvertPrivateMessages);
            this.Controls.Add(this.lblUpdateViews);
            this.Controls.Add(this.picUpdateViews);
            this.Controls.Add(this.prgProgress);
            this.Controls.Add(this.lblUpdateSprocs);
            this.Controls.Add(this.lblApplySchemaPatches);
            this.Controls.Add(this.picUpdateSprocs);
            this.Controls.Add(this.picApplySchemaPatches);
            this.Name = "Part4";
            this.Text = "Community Server 2008.5 Upgrader";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Part4_FormClosing);
            this.Controls.SetChildIndex(this.picApplySchemaPatches, 0);
            this.Controls.SetChildIndex(this.picUpdateSprocs, 0);
            this.Controls.SetChildIndex(this.lblApplySchemaPatches, 0);
            this.Controls.SetChildIndex(this.lblUpdateSprocs, 0);
            this.Controls.SetChildIndex(this.prgProgress, 0);
            this.Controls.SetChildIndex(this.picUpdateViews, 0);
            this.Controls.SetChildIndex(this.lblUpdateViews, 0);
            this.Controls.SetChildIndex(this.picConvertPrivateMessages, 0);
            this.Controls.SetChildIndex(this.lblConvertPrivateMessages, 0);
            this.Controls.SetChildIndex(this.picMoveFilesToCfs, 0);
            this.Controls.SetChildIndex(this.picRemoveVirtualization, 0);
            this.Controls.SetChildIndex(this.lblMoveFilesToCfs, 0);
            this.Controls.SetChildIndex(this.lblRemoveVirtualization, 0);
            this.Controls.SetChildIndex(this.lblMessage, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnUpgrade, 0);
            this.Controls.SetChildIndex(this.picUpdateSiteTheme, 0);
            this.Controls.SetChildIndex(this.lblSiteToUpgradeText, 0);
            this.Controls.SetChildIndex(this.lblUpdateSiteTheme, 0);
            this.Controls.SetChildIndex(this.lblSiteToUpgradeValue, 0);
            ((System.ComponentModel.ISupportInitialize)(this.picRemoveVirtualization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMoveFilesToCfs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picConvertPrivateMessages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUpdateViews)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUpdateSprocs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picApplySchemaPatches)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUpdateSiteTheme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblSiteToUpgradeValue;
        private System.Windows.Forms.Label lblSiteToUpgradeText;
        private System.Windows.Forms.Button btnUpgrade;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label lblRemoveVirtualization;
        private System.Windows.Forms.PictureBox picRemoveVirtualization;
        private System.Windows.Forms.Label lblMoveFilesToCfs;
        private System.Windows.Forms.PictureBox picMoveFilesToCfs;
        private System.Windows.Forms.Label lblConvertPrivateMessages;
        private System.Windows.Forms.PictureBox picConvertPrivateMessages;
        private System.Windows.Forms.Label lblUpdateViews;
        private System.Windows.Forms.PictureBox picUpdateViews;
        private System.Windows.Forms.ProgressBar prgProgress;
        private System.Windows.Forms.Label lblUpdateSprocs;
        private System.Windows.Forms.Label lblApplySchemaPatches;
        private System.Windows.Forms.PictureBox picUpdateSprocs;
        private System.Windows.Forms.PictureBox picApplySchemaPatches;
        private System.ComponentModel.BackgroundWorker bgWorker;
        private System.Windows.Forms.PictureBox picUpdateSiteTheme;
        private System.Windows.Forms.Label lblUpdateSiteTheme;
    }
}
