using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.Data;

namespace CommunityServer.Upgrader
{
	/// <summary>
	/// The duplicate-review step, shown by Part2 when the site to upgrade holds groups or sections
	/// with the same names: lists both (the two result sets of the embedded duplicates script)
	/// before the upgrade goes on to Part4.
	/// </summary>
	public class Part3 : Base
	{
		private UpgradeInfo _upgradeInfo;
		private string _scriptGetDuplicateGroupsAndSections = "CommunityServer.Upgrader.Scripts.GetDuplicateGroupsAndSections.sql";
		private Label lblDuplicates;
		private Label lblGroups;
		private DataGridView dgvGroups;
		private Label lblSections;
		private DataGridView dgvSections;
		private Button btnBack;
		private Button btnNext;

		public Part3(UpgradeInfo upgradeInfo)
		{
			InitializeComponent();

			_upgradeInfo = upgradeInfo;
		}

		private void Part3_Load(object sender, EventArgs e)
		{
			DataSet ds;
			using (SqlConnection connection = new SqlConnection(_upgradeInfo.ConnectionString))
			{
				connection.Open();
				ds = SqlHelper.ExecuteDataset(connection, CommandType.Text, Utils.GetEmbeddedFileContents(_scriptGetDuplicateGroupsAndSections),
					new SqlParameter("@SettingsID", _upgradeInfo.SiteIdToUpgrade));
			}

			dgvGroups.DataSource = ds.Tables[0];
			dgvSections.DataSource = ds.Tables[1];
			Logger.LogMessage(string.Format("{0} duplicate group names and {1} duplicate sections in site {2}",
				ds.Tables[0].Rows.Count, ds.Tables[1].Rows.Count, _upgradeInfo.NameAndIdToUpgrade));
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			this.Hide();
			Part2 frmPart2 = new Part2(_upgradeInfo);
			frmPart2.Show();
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			this.Hide();
			Part4 frmPart4 = new Part4(_upgradeInfo);
			frmPart4.Show();
		}

		private void Part3_FormClosing(object sender, FormClosingEventArgs e)
		{
			Application.Exit();
		}

		private void InitializeComponent()
		{
			this.lblDuplicates = new Label();
			this.lblGroups = new Label();
			this.dgvGroups = new DataGridView();
			this.lblSections = new Label();
			this.dgvSections = new DataGridView();
			this.btnBack = new Button();
			this.btnNext = new Button();
			this.SuspendLayout();

			this.lblDuplicates.Location = new System.Drawing.Point(12, 12);
			this.lblDuplicates.Size = new System.Drawing.Size(660, 40);
			this.lblDuplicates.Text = "The site to upgrade holds groups or sections whose names are used more than once. "
				+ "Review them below before continuing; see upgrade notes for details.";

			this.lblGroups.AutoSize = true;
			this.lblGroups.Location = new System.Drawing.Point(12, 60);
			this.lblGroups.Text = "Duplicate group names:";
			this.dgvGroups.Location = new System.Drawing.Point(12, 80);
			this.dgvGroups.Size = new System.Drawing.Size(660, 140);
			this.dgvGroups.ReadOnly = true;
			this.dgvGroups.AllowUserToAddRows = false;

			this.lblSections.AutoSize = true;
			this.lblSections.Location = new System.Drawing.Point(12, 232);
			this.lblSections.Text = "Duplicate sections:";
			this.dgvSections.Location = new System.Drawing.Point(12, 252);
			this.dgvSections.Size = new System.Drawing.Size(660, 140);
			this.dgvSections.ReadOnly = true;
			this.dgvSections.AllowUserToAddRows = false;

			this.btnBack.Location = new System.Drawing.Point(526, 422);
			this.btnBack.Size = new System.Drawing.Size(70, 30);
			this.btnBack.Text = "< Back";
			this.btnBack.Click += new EventHandler(this.btnBack_Click);
			this.btnNext.Location = new System.Drawing.Point(602, 422);
			this.btnNext.Size = new System.Drawing.Size(70, 30);
			this.btnNext.Text = "Next >";
			this.btnNext.Click += new EventHandler(this.btnNext_Click);

			this.ClientSize = new System.Drawing.Size(684, 464);
			this.Controls.AddRange(new Control[] { lblDuplicates, lblGroups, dgvGroups, lblSections, dgvSections, btnBack, btnNext });
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Load += new EventHandler(this.Part3_Load);
			this.FormClosing += new FormClosingEventHandler(this.Part3_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
