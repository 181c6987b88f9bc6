using CommunityServer.Upgrader.Properties;
namespace CommunityServer.Upgrader
{
	partial class Part1
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button btnLocationOfCS;
		private System.Windows.Forms.Label lblLocationOfCS;
		private System.Windows.Forms.TextBox txtLocationOfCS;
		private System.Windows.Forms.Label lblWelcome;
		private System.Windows.Forms.Label lblBeforeUpgrading;
		private System.Windows.Forms.LinkLabel lnkUpgradeNotes;
		private System.Windows.Forms.Label lblCurrentVersionMessage;
		private System.Windows.Forms.FolderBrowserDialog fbdLocationOfCS;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Label lblErrorMessage;
		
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
			this.btnLocationOfCS = new System.Windows.Forms.Button();
			this.lblLocationOfCS = new System.Windows.Forms.Label();
			this.txtLocationOfCS = new System.Windows.Forms.TextBox();
			this.lblWelcome = new System.Windows.Forms.Label();
			this.lblBeforeUpgrading = new System.Windows.Forms.Label();
			this.lnkUpgradeNotes = new System.Windows.Forms.LinkLabel();
			this.lblCurrentVersionMessage = new System.Windows.Forms.Label();
			this.fbdLocationOfCS = new System.Windows.Forms.FolderBrowserDialog();
			this.btnNext = new System.Windows.Forms.Button();
			this.lblErrorMessage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnLocationOfCS
			// 
			this.btnLocationOfCS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnLocationOfCS.Location = new System.Drawing.Point(510, 222);
			this.btnLocationOfCS.Name = "btnLocationOfCS";
			this.btnLocationOfCS.Size = new System.Drawing.Size(70, 23);
			this.btnLocationOfCS.TabIndex = 2;
			this.btnLocationOfCS.Text = "Browse...";
			this.btnLocationOfCS.UseVisualStyleBackColor = true;
			this.btnLocationOfCS.Click += new System.EventHandler(this.btnLocationOfCS_Click);
			// 
			// lblLocationOfCS
			// 
			this.lblLocationOfCS.AutoSize = true;
			this.lblLocationOfCS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblLocationOfCS.Location = new System.Drawing.Point(10, 227);
			this.lblLocationOfCS.Name = "lblLocationOfCS";
			this.lblLocationOfCS.Size = new System.Drawing.Size(151, 13);
			this.lblLocationOfCS.TabIndex = 40;
			this.lblLocationOfCS.Text = "Location of Community Server:";
			// 
			// txtLocationOfCS
			// 
			this.txtLocationOfCS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtLocationOfCS.Location = new System.Drawing.Point(167, 224);
			this.txtLocationOfCS.Name = "txtLocationOfCS";
			this.txtLocationOfCS.Size = new System.Drawing.Size(337, 20);
			this.txtLocationOfCS.TabIndex = 1;
			// 
			// lblWelcome
			// 
			this.lblWelcome.AutoSize = true;
			this.lblWelcome.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblWelcome.Location = new System.Drawing.Point(12, 119);
			this.lblWelcome.Name = "lblWelcome";
			this.lblWelcome.Size = new System.Drawing.Size(323, 13);
			this.lblWelcome.TabIndex = 41;
			this.lblWelcome.Text = "Welcome to the Community Server 2008.5 upgrade tool!";
			// 
			// lblBeforeUpgrading
			// 
			this.lblBeforeUpgrading.AutoSize = true;
			this.lblBeforeUpgrading.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblBeforeUpgrading.Location = new System.Drawing.Point(12, 144);
			this.lblBeforeUpgrading.Name = "lblBeforeUpgrading";
			this.lblBeforeUpgrading.Size = new System.Drawing.Size(206, 13);
			this.lblBeforeUpgrading.TabIndex = 42;
			this.lblBeforeUpgrading.Text = "Before upgrading, it\'s important to read the";
			// 
			// lnkUpgradeNotes
			// 
			this.lnkUpgradeNotes.AutoSize = true;
			this.lnkUpgradeNotes.Location = new System.Drawing.Point(214, 144);
			this.lnkUpgradeNotes.Name = "lnkUpgradeNotes";
			this.lnkUpgradeNotes.Size = new System.Drawing.Size(78, 13);
			this.lnkUpgradeNotes.TabIndex = 43;
			this.lnkUpgradeNotes.TabStop = true;
			this.lnkUpgradeNotes.Text = "upgrade notes.";
			this.lnkUpgradeNotes.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkUpgradeNotes_LinkClicked);
			// 
			// lblCurrentVersionMessage
			// 
			this.lblCurrentVersionMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblCurrentVersionMessage.Location = new System.Drawing.Point(12, 187);
			this.lblCurrentVersionMessage.Name = "lblCurrentVersionMessage";
			this.lblCurrentVersionMessage.Size = new System.Drawing.Size(582, 28);
			this.lblCurrentVersionMessage.TabIndex = 44;
			this.lblCurrentVersionMessage.Text = "In order to upgrade to Community Server 2008.5, we need to know where your curren" +
				"t version is installed. This should be a location on the local file system.";
			// 
			// fbdLocationOfCS
			// 
			this.fbdLocationOfCS.RootFolder = System.Environment.SpecialFolder.MyComputer;
			this.fbdLocationOfCS.ShowNewFolderButton = false;
			// 
			// btnNext
			// 
			this.btnNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnNext.Location = new System.Drawing.Point(602, 422);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(70, 30);
			this.btnNext.TabIndex = 3;
			this.btnNext.Text = "Next >";
			this.btnNext.UseVisualStyleBackColor = true;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// lblErrorMessage
			// 
			this.lblErrorMessage.AutoSize = true;
			this.lblErrorMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblErrorMessage.ForeColor = System.Drawing.Color.Red;
			this.lblErrorMessage.Location = new System.Drawing.Point(10, 259);
			this.lblErrorMessage.Name = "lblErrorMessage";
			this.lblErrorMessage.Size = new System.Drawing.Size(147, 13);
			this.lblErrorMessage.TabIndex = 45;
			this.lblErrorMessage.Text = "Error message goes here";
			// 
			// Part1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(684, 464);
			this.Controls.Add(this.lblErrorMessage);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.lblCurrentVersionMessage);
			this.Controls.Add(this.lnkUpgradeNotes);
			this.Controls.Add(this.lblBeforeUpgrading);
			this.Controls.Add(this.lblWelcome);
			this.Controls.Add(this.lblLocationOfCS);
			this.Controls.Add(this.txtLocationOfCS);
			this.Controls.Add(this.btnLocationOfCS);
			this.Name = "Part1";
			this.Text = "Community Server 2008.5 Upgrader";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Part1_FormClosing);
			this.Controls.SetChildIndex(this.btnLocationOfCS, 0);
			this.Controls.SetChildIndex(this.txtLocationOfCS, 0);
			this.Controls.SetChildIndex(this.lblLocationOfCS, 0);
			this.Controls.SetChildIndex(this.lblWelcome, 0);
			this.Controls.SetChildIndex(this.lblBeforeUpgrading, 0);
			this.Controls.SetChildIndex(this.lnkUpgradeNotes, 0);
			this.Controls.SetChildIndex(this.lblCurrentVersionMessage, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.lblErrorMessage, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
