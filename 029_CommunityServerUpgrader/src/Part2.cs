/*
 * Second page of the upgrade wizard. It reads the site connection string from the upgrader's
 * config, fills four folder boxes with defaults under the install location, and loads the sites in
 * cs_SiteSettings into a drop-down. If the database cannot be reached on load, it logs the error,
 * shows a message and exits. On Next, the boxes and the chosen site are copied into the shared
 * UpgradeInfo and an embedded SQL script is run for that site. The wizard then moves to Part3 when
 * either of the script's first two result tables has rows, otherwise to Part4.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml;
using System.Data;
using Microsoft.ApplicationBlocks.Data;

namespace CommunityServer.Upgrader
{
	public class Part2 : Base
	{
		/// <summary>
		/// Passed in from the previous page and handed unchanged to Part3 or Part4; this page
		/// writes to it only in CopyDataToUpgradeInfo.
		/// </summary>
		UpgradeInfo _upgradeInfo;
		string _defaultLocationOfFileGalleries;
		string _defaultLocationOfPhotoGalleries;
		string _defaultLocationOfForumPostAttachments;
		string _defaultLocationOfBlogPostAttachments;
		/// <summary>
		/// Built by GetSites with columns NameAndId (index 0) and SettingsId (index 1); the row
		/// casts below depend on that order.
		/// </summary>
		DataTable _sites;
		/// <summary>
		/// Set by PopulateSitesComboBox on load and updated by cboSite_SelectedIndexChanged when
		/// the user picks another site.
		/// </summary>
		int _siteIdToUpgrade;
		string _nameAndIdToUpgrade;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnBrowseLocationOfFileGalleries;
		private System.Windows.Forms.Button btnBrowseLocationOfPhotoGalleries;
		private System.Windows.Forms.Button btnBrowseLocationOfForumPostAttachments;
		private System.Windows.Forms.Button btnBrowseLocationOfBlogPostAttachments;
		private System.Windows.Forms.ComboBox cboSite;
		private System.Windows.Forms.Label lblLocationOfBlogPostAttachments;
		private System.Windows.Forms.TextBox txtLocationOfBlogPostAttachments;
		private System.Windows.Forms.Label lblLocationOfForumPostAttachments;
		private System.Windows.Forms.TextBox txtLocationOfForumPostAttachments;
		private System.Windows.Forms.Label lblLocationOfPhotoGalleries;
		private System.Windows.Forms.TextBox txtLocationOfPhotoGalleries;
		private System.Windows.Forms.Label lblLocationOfFileGalleries;
		private System.Windows.Forms.TextBox txtLocationOfFileGalleries;
		private System.Windows.Forms.Label lblSite;
		private System.Windows.Forms.Label lblConnectionString;
		private System.Windows.Forms.TextBox txtConnectionString;
		private System.Windows.Forms.Label lblVerify;
		private System.Windows.Forms.Label lblVirtualization;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.FolderBrowserDialog fbdBlogPostAttachments;
		private System.Windows.Forms.FolderBrowserDialog fbdForumPostAttachments;
		private System.Windows.Forms.FolderBrowserDialog fbdBrowseLocationOfFileGalleries;
		private System.Windows.Forms.FolderBrowserDialog fbdBrowseLocationOfPhotoGalleries;
		private System.Windows.Forms.FolderBrowserDialog fbdBrowseLocationOfForumPostAttachments;
		private System.Windows.Forms.FolderBrowserDialog fbdBrowseLocationOfBlogPostAttachments;
		String _scriptGetDuplicateGroupsAndSections = "CommunityServer.Upgrader.Scripts.GetDuplicateGroupsAndSections.sql";

		public Part2(UpgradeInfo upgradeInfo)
		{
			InitializeComponent();

			_upgradeInfo = upgradeInfo;

			// Plain concatenation, so LocationOfCS "C:\cs" gives "C:\cs\files\storage"; no
			// separator check is made.
			_defaultLocationOfFileGalleries = upgradeInfo.LocationOfCS + "\\files\\storage";
			_defaultLocationOfPhotoGalleries = upgradeInfo.LocationOfCS + "\\photos\\storage";
			_defaultLocationOfForumPostAttachments = upgradeInfo.LocationOfCS + "\\forums\\storage";
			// Blogs directory does not contain storage by default
			_defaultLocationOfBlogPostAttachments = upgradeInfo.LocationOfCS + "\\blogs\\files";
		}

		private void Part2_Load(object sender, System.EventArgs e)
		{
			// The text boxes are filled before the database is queried, so they hold values even
			// if the query fails.
			txtConnectionString.Text = GetConnectionString();
			txtLocationOfFileGalleries.Text = _defaultLocationOfFileGalleries;
			txtLocationOfPhotoGalleries.Text = _defaultLocationOfPhotoGalleries;
			txtLocationOfForumPostAttachments.Text = _defaultLocationOfForumPostAttachments;
			txtLocationOfBlogPostAttachments.Text = _defaultLocationOfBlogPostAttachments;
			
			// Only SqlException is caught here; the using block closes the connection once the
			// site list has been read.
			try
			{
				using (SqlConnection connection = new SqlConnection(txtConnectionString.Text))
				{
					connection.Open();
					_sites = GetSites(connection);
					PopulateSitesComboBox();
				}
			}
			catch(SqlException)
			{
				string errorMessage = String.Format("The upgrader was not able to connect to the database {0}" +
				"identified by the connection string. Make sure that {0}" +
				"the connection string in your connectionStrings.config {0}" +
				"file is correct, the database is accessible, and you have {0}" +
				"proper permissions to access the database. {0}{0}" +
				"Click OK to exit the installer.{0}", Environment.NewLine);

				// Logs the message, shows it, then ends the application, so the wizard cannot go
				// on without a site list.
				ShowErrorAndExit(errorMessage);
			}
		}

		private void ShowErrorAndExit(string errorMsg)
		{
			Logger.LogMessage(errorMsg);
			MessageBox.Show(errorMsg, "Community Server");
			Application.Exit();
		}

		private void cboSite_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The combo is hidden when there is only one site; the guard keeps the values
			// PopulateSitesComboBox set in that case.
			if(cboSite.Visible)
			{
				DataRowView selectedItem = (DataRowView)cboSite.Items[cboSite.SelectedIndex];
				_nameAndIdToUpgrade = (string)selectedItem.Row[0];
				_siteIdToUpgrade = (int)selectedItem.Row[1];
			}
		}

		/// <summary>
		/// Hide is used rather than Close because closing this form runs Part2_FormClosing, which
		/// exits the whole application.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			this.Hide();
			Part1 frmPart1 = new Part1();
			frmPart1.Show();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Must run first: the duplicate check below reads ConnectionString and SiteIdToUpgrade
			// from _upgradeInfo, not from the controls.
			CopyDataToUpgradeInfo();
			
			DataSet ds 				= GetDuplicateGroupsAndSections(_upgradeInfo.ConnectionString, _upgradeInfo.SiteIdToUpgrade);
			DataTable dtGroupNames 	= ds.Tables[0];
			DataTable dtSections 	= ds.Tables[1];
			
			// Rows in either table send the user to Part3; with both empty, that page is skipped
			// and Part4 opens.
			if(dtGroupNames.Rows.Count > 0 || dtSections.Rows.Count > 0)
			{
				this.Hide();
				Part3 frmPart3 = new Part3(_upgradeInfo);
				frmPart3.Show();
			}
			else
			{
				this.Hide();
				Part4 frmPart4 = new Part4(_upgradeInfo);
				frmPart4.Show();
			}
		}

		/// <summary>
		/// If the dialog is cancelled, the text box keeps its current path.
		/// </summary>
		private void btnBrowseLocationOfFileGalleries_Click(object sender, System.EventArgs e)
		{
			DialogResult dr = fbdBrowseLocationOfFileGalleries.ShowDialog();
			if(dr == DialogResult.OK)
			{
				txtLocationOfFileGalleries.Text = fbdBrowseLocationOfFileGalleries.SelectedPath;
			}
		}

		private void btnBrowseLocationOfPhotoGalleries_Click(object sender, System.EventArgs e)
		{
			DialogResult dr = fbdBrowseLocationOfPhotoGalleries.ShowDialog();
			if(dr == DialogResult.OK)
			{
				txtLocationOfPhotoGalleries.Text = fbdBrowseLocationOfPhotoGalleries.SelectedPath;
			}
		}

		private void btnBrowseLocationOfForumPostAttachments_Click(object sender, System.EventArgs e)
		{
			DialogResult dr = fbdBrowseLocationOfForumPostAttachments.ShowDialog();
			if(dr == DialogResult.OK)
			{
				txtLocationOfForumPostAttachments.Text = fbdBrowseLocationOfForumPostAttachments.SelectedPath;
			}
		}

		private void btnBrowseLocationOfBlogPostAttachments_Click(object sender, System.EventArgs e)
		{
			DialogResult dr = fbdBrowseLocationOfBlogPostAttachments.ShowDialog();
			if(dr == DialogResult.OK)
			{
				txtLocationOfBlogPostAttachments.Text = fbdBrowseLocationOfBlogPostAttachments.SelectedPath;
			}
		}

		private void CopyDataToUpgradeInfo()
		{
			_upgradeInfo.ConnectionString 				= txtConnectionString.Text;
			_upgradeInfo.LocationOfFileGalleries 		= txtLocationOfFileGalleries.Text;
			_upgradeInfo.LocationOfPhotoGalleries 		= txtLocationOfPhotoGalleries.Text;
			_upgradeInfo.LocationOfForumPostAttachments = txtLocationOfForumPostAttachments.Text;
			_upgradeInfo.LocationOfBlogPostAttachments 	= txtLocationOfBlogPostAttachments.Text;
			// The role icons path is not shown on this page; it is always derived from the install
			// location.
			_upgradeInfo.LocationOfRoleIcons 			= _upgradeInfo.LocationOfCS + "\\utility\\roleicons";
			_upgradeInfo.NameAndIdToUpgrade 			= _nameAndIdToUpgrade;
			_upgradeInfo.SiteIdToUpgrade 				= _siteIdToUpgrade;
			_upgradeInfo.Sites 							= _sites;
		}

		private DataSet GetDuplicateGroupsAndSections(String connectionString, int siteIdToUpgrade)
		{	
			string script = Utils.GetEmbeddedFileContents(_scriptGetDuplicateGroupsAndSections);
			DataSet ds;
			
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				ds = SqlHelper.ExecuteDataset(connection, CommandType.Text, script, new SqlParameter("@SettingsID", siteIdToUpgrade));
			}
			
			return ds;
		}

		private DataTable GetSites(SqlConnection connection)
		{
			// Keyed by the display text, so the list comes out ordered by that string with the
			// default string comparer. The key includes SettingsID, so rows with different IDs
			// give different keys.
			SortedList<string, int> siteSettings = new SortedList<string, int>();

			// Get a sorted list of site settings
			SqlCommand command = new SqlCommand("SELECT SettingsID, ApplicationName + ' (' + CONVERT(varchar, SettingsID) + ')' AS NameAndId FROM cs_SiteSettings", connection);
			command.CommandType = CommandType.Text;

			using (SqlDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					// For ApplicationName "dev" and SettingsID 3 the key is "dev (3)" and the
					// value is 3.
					siteSettings.Add((string) reader["NameAndId"], (int) reader["SettingsID"]);
				}
			}
				
			// Copy the sorted list to a datatable
			DataTable dtSites = new DataTable();
			dtSites.Columns.Add(new DataColumn("NameAndId", typeof(string)));
			dtSites.Columns.Add(new DataColumn("SettingsId", typeof(int)));

			// Copies the pairs in sorted key order: the display text goes to column 0 and the ID
			// to column 1.
			for(int i = 0; i < siteSettings.Keys.Count; i++)
			{
				dtSites.Rows.Add(dtSites.NewRow());
				dtSites.Rows[i][0] = siteSettings.Keys[i];
				dtSites.Rows[i][1] = siteSettings.Values[i];
			}

			return dtSites;
		}

		private void PopulateSitesComboBox()
		{
			// With two or more sites, the user must choose, so the list is bound and shown.
			// Otherwise the first row is taken directly and the site controls are hidden. That
			// branch reads Rows[0], so it expects at least one row.
			if(_sites.Rows.Count > 1)
			{
				cboSite.DataSource 		= _sites;
				cboSite.DisplayMember 	= "NameAndId";
				cboSite.ValueMember 	= "SettingsId";

				// After binding, the first row is selected. Its values are read here as well, so a
				// user who never changes the selection still gets a site.
				DataRowView selectedItem = (DataRowView)cboSite.Items[cboSite.SelectedIndex];
				_nameAndIdToUpgrade 	= (string)selectedItem.Row[0];
				_siteIdToUpgrade 		= (int)selectedItem.Row[1];

				SetSitesComboBoxWidth();
			}
			else
			{
				_nameAndIdToUpgrade = (string)_sites.Rows[0].ItemArray[0];
				_siteIdToUpgrade 	= (int)_sites.Rows[0].ItemArray[1];
				
				lblVirtualization.Visible 	= false;
				lblSite.Visible 			= false;
				cboSite.Visible 			= false;
			}
		}

		/// <summary>
		/// Sizes the combo to fit its widest item text plus 10 pixels. For example, a widest item
		/// measuring 143.6 becomes 143 + 10 = 153 after the int cast.
		/// </summary>
		private void SetSitesComboBoxWidth ()
		{
			using (Graphics graphicsObject = cboSite.CreateGraphics ())
			{
				// Determine the largest width
				float width = 0;

				float size;

				foreach (object entry in cboSite.Items)
				{
					size = graphicsObject.MeasureString (cboSite.GetItemText (entry), cboSite.Font).Width;

					if (size > width)
					{
						width = size;
					}
				}

				//Set the combo box width to the largest size
				cboSite.Width = (int) width + 10;
			}
		}

		private string GetConnectionString()
		{
			// Both files are looked for in BaseDirectory; the value of the configSource attribute
			// itself is not used as a path.
			string csConfigFile 		= BaseDirectory + @"CommunityServer.Upgrader.exe.config";
			string connectionsPath 		= BaseDirectory + @"connectionStrings.config";
			XmlDocument settingsFile 	= new XmlDocument();
			// With a null resolver, no external DTDs or entities are fetched while the XML is
			// loaded.
			settingsFile.XmlResolver 	= null;

			settingsFile.Load(csConfigFile);
			// The connectionStrings section may hold entries inline or point to an external file
			// through configSource; both cases look for the entry named SiteSqlServer.
			XmlNode container = settingsFile.SelectSingleNode("//connectionStrings");

			if (container != null)
			{
				// Check to see if it is an external file reference
				if (container.Attributes["configSource"] != null)
				{
					XmlDocument dbConnection = new XmlDocument();
					dbConnection.XmlResolver = null;
					dbConnection.Load(connectionsPath);
					XmlNode connectionContainer = dbConnection.SelectSingleNode("//connectionStrings");

					if (connectionContainer != null)
					{
						XmlNode curNode = connectionContainer.SelectSingleNode("add[@name='SiteSqlServer']");

						// Check for the Site connection
						if (curNode != null)
						{
							return curNode.Attributes["connectionString"].Value;
						}
					}
				}
				else
				{
					XmlNode curNode = container.SelectSingleNode("add[@name='SiteSqlServer']");

					// Check for the Site connection
					if (curNode != null)
					{
						return curNode.Attributes["connectionString"].Value;
					}
				}
			}

			// Returned when there is no section or no SiteSqlServer entry; Part2_Load then tries
			// to connect with an empty string.
			return String.Empty;
		}

		private void Part2_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing this page ends the whole wizard, which is why page changes elsewhere use
			// Hide.
			Application.Exit();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Components are disposed only on an explicit Dispose, not when called from the
			// finalizer.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			this.btnBrowseLocationOfFileGalleries = new System.Windows.Forms.Button();
			this.btnBrowseLocationOfPhotoGalleries = new System.Windows.Forms.Button();
			this.btnBrowseLocationOfForumPostAttachments = new System.Windows.Forms.Button();
			this.btnBrowseLocationOfBlogPostAttachments = new System.Windows.Forms.Button();
			this.cboSite = new System.Windows.Forms.ComboBox();
			this.lblLocationOfBlogPostAttachments = new System.Windows.Forms.Label();
			this.txtLocationOfBlogPostAttachments = new System.Windows.Forms.TextBox();
			this.lblLocationOfForumPostAttachments = new System.Windows.Forms.Label();
			this.txtLocationOfForumPostAttachments = new System.Windows.Forms.TextBox();
			this.lblLocationOfPhotoGalleries = new System.Windows.Forms.Label();
			this.txtLocationOfPhotoGalleries = new System.Windows.Forms.TextBox();
			this.lblLocationOfFileGalleries = new System.Windows.Forms.Label();
			this.txtLocationOfFileGalleries = new System.Windows.Forms.TextBox();
			this.lblSite = new System.Windows.Forms.Label();
			this.lblConnectionString = new System.Windows.Forms.Label();
			this.txtConnectionString = new System.Windows.Forms.TextBox();
			this.lblVerify = new System.Windows.Forms.Label();
			this.lblVirtualization = new System.Windows.Forms.Label();	
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.fbdBlogPostAttachments = new System.Windows.Forms.FolderBrowserDialog();
			this.fbdForumPostAttachments = new System.Windows.Forms.FolderBrowserDialog();
			this.fbdBrowseLocationOfFileGalleries = new System.Windows.Forms.FolderBrowserDialog();
			this.fbdBrowseLocationOfPhotoGalleries = new System.Windows.Forms.FolderBrowserDialog();
			this.fbdBrowseLocationOfForumPostAttachments = new System.Windows.Forms.FolderBrowserDialog();
			this.fbdBrowseLocationOfBlogPostAttachments = new System.Windows.Forms.FolderBrowserDialog();
			this.SuspendLayout();
			//
			// btnBrowseLocationOfFileGalleries
			//
			this.btnBrowseLocationOfFileGalleries.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnBrowseLocationOfFileGalleries.Location = new System.Drawing.Point(569, 193);
			this.btnBrowseLocationOfFileGalleries.Name = "btnBrowseLocationOfFileGalleries";
			this.btnBrowseLocationOfFileGalleries.Size = new System.Drawing.Size(70, 23);
			this.btnBrowseLocationOfFileGalleries.TabIndex = 3;
			this.btnBrowseLocationOfFileGalleries.Text = "Browse...";
			this.btnBrowseLocationOfFileGalleries.UseVisualStyleBackColor = true;
			this.btnBrowseLocationOfFileGalleries.Click += new System.EventHandler(this.btnBrowseLocationOfFileGalleries_Click);
			//
			// btnBrowseLocationOfPhotoGalleries
			//
			this.btnBrowseLocationOfPhotoGalleries.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnBrowseLocationOfPhotoGalleries.Location = new System.Drawing.Point(569, 219);
			this.btnBrowseLocationOfPhotoGalleries.Name = "btnBrowseLocationOfPhotoGalleries";
			this.btnBrowseLocationOfPhotoGalleries.Size = new System.Drawing.Size(70, 23);
			this.btnBrowseLocationOfPhotoGalleries.TabIndex = 5;
			this.btnBrowseLocationOfPhotoGalleries.Text = "Browse...";
			this.btnBrowseLocationOfPhotoGalleries.UseVisualStyleBackColor = true;
			this.btnBrowseLocationOfPhotoGalleries.Click += new System.EventHandler(this.btnBrowseLocationOfPhotoGalleries_Click);
			//
			// btnBrowseLocationOfForumPostAttachments
			//
			this.btnBrowseLocationOfForumPostAttachments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnBrowseLocationOfForumPostAttachments.Location = new System.Drawing.Point(569, 245);
			this.btnBrowseLocationOfForumPostAttachments.Name = "btnBrowseLocationOfForumPostAttachments";
			this.btnBrowseLocationOfForumPostAttachments.Size = new System.Drawing.Size(70, 23);
			this.btnBrowseLocationOfForumPostAttachments.TabIndex = 7;
			this.btnBrowseLocationOfForumPostAttachments.Text = "Browse...";
			this.btnBrowseLocationOfForumPostAttachments.UseVisualStyleBackColor = true;
			this.btnBrowseLocationOfForumPostAttachments.Click += new System.EventHandler(this.btnBrowseLocationOfForumPostAttachments_Click);
			//
			// btnBrowseLocationOfBlogPostAttachments
			//
			this.btnBrowseLocationOfBlogPostAttachments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnBrowseLocationOfBlogPostAttachments.Location = new System.Drawing.Point(569, 271);
			this.btnBrowseLocationOfBlogPostAttachments.Name = "btnBrowseLocationOfBlogPostAttachments";
			this.btnBrowseLocationOfBlogPostAttachments.Size = new System.Drawing.Size(70, 23);
			this.btnBrowseLocationOfBlogPostAttachments.TabIndex = 9;
			this.btnBrowseLocationOfBlogPostAttachments.Text = "Browse...";
			this.btnBrowseLocationOfBlogPostAttachments.UseVisualStyleBackColor = true;
			this.btnBrowseLocationOfBlogPostAttachments.Click += new System.EventHandler(this.btnBrowseLocationOfBlogPostAttachments_Click);
			//
			// cboSite
			//
			this.cboSite.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboSite.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cboSite.FormattingEnabled = true;
			this.cboSite.Location = new System.Drawing.Point(226, 299);
			this.cboSite.Name = "cboSite";
			this.cboSite.Size = new System.Drawing.Size(52, 21);
			this.cboSite.TabIndex = 10;
			this.cboSite.SelectedIndexChanged += new System.EventHandler(this.cboSite_SelectedIndexChanged);
			//
			// lblLocationOfBlogPostAttachments
			//
			this.lblLocationOfBlogPostAttachments.AutoSize = true;
			this.lblLocationOfBlogPostAttachments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLocationOfBlogPostAttachments.Location = new System.Drawing.Point(12, 276);
			this.lblLocationOfBlogPostAttachments.Name = "lblLocationOfBlogPostAttachments";
			this.lblLocationOfBlogPostAttachments.Size = new System.Drawing.Size(205, 13);
			this.lblLocationOfBlogPostAttachments.TabIndex = 53;
			this.lblLocationOfBlogPostAttachments.Text = "Existing location of blog post attachments:";
			//
			// txtLocationOfBlogPostAttachments
			//
			this.txtLocationOfBlogPostAttachments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtLocationOfBlogPostAttachments.Location = new System.Drawing.Point(226, 273);
			this.txtLocationOfBlogPostAttachments.Name = "txtLocationOfBlogPostAttachments";
			this.txtLocationOfBlogPostAttachments.Size = new System.Drawing.Size(337, 20);
			this.txtLocationOfBlogPostAttachments.TabIndex = 8;
			//
			// lblLocationOfForumPostAttachments
			//
			this.lblLocationOfForumPostAttachments.AutoSize = true;
			this.lblLocationOfForumPostAttachments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLocationOfForumPostAttachments.Location = new System.Drawing.Point(12, 250);
			this.lblLocationOfForumPostAttachments.Name = "lblLocationOfForumPostAttachments";
			this.lblLocationOfForumPostAttachments.Size = new System.Drawing.Size(211, 13);
			this.lblLocationOfForumPostAttachments.TabIndex = 52;
			this.lblLocationOfForumPostAttachments.Text = "Existing location of forum post attachments:";
			//
			// txtLocationOfForumPostAttachments
			//
			this.txtLocationOfForumPostAttachments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtLocationOfForumPostAttachments.Location = new System.Drawing.Point(226, 247);
			this.txtLocationOfForumPostAttachments.Name = "txtLocationOfForumPostAttachments";
			this.txtLocationOfForumPostAttachments.Size = new System.Drawing.Size(337, 20);
			this.txtLocationOfForumPostAttachments.TabIndex = 6;
			//
			// lblLocationOfPhotoGalleries
			//
			this.lblLocationOfPhotoGalleries.AutoSize = true;
			this.lblLocationOfPhotoGalleries.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLocationOfPhotoGalleries.Location = new System.Drawing.Point(12, 224);
			this.lblLocationOfPhotoGalleries.Name = "lblLocationOfPhotoGalleries";
			this.lblLocationOfPhotoGalleries.Size = new System.Drawing.Size(169, 13);
			this.lblLocationOfPhotoGalleries.TabIndex = 51;
			this.lblLocationOfPhotoGalleries.Text = "Existing location of photo galleries:";
			//
			// txtLocationOfPhotoGalleries
			//
			this.txtLocationOfPhotoGalleries.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtLocationOfPhotoGalleries.Location = new System.Drawing.Point(226, 221);
			this.txtLocationOfPhotoGalleries.Name = "txtLocationOfPhotoGalleries";
			this.txtLocationOfPhotoGalleries.Size = new System.Drawing.Size(337, 20);
			this.txtLocationOfPhotoGalleries.TabIndex = 4;
			//
			// lblLocationOfFileGalleries
			//
			this.lblLocationOfFileGalleries.AutoSize = true;
			this.lblLocationOfFileGalleries.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblLocationOfFileGalleries.Location = new System.Drawing.Point(12, 198);
			this.lblLocationOfFileGalleries.Name = "lblLocationOfFileGalleries";
			this.lblLocationOfFileGalleries.Size = new System.Drawing.Size(155, 13);
			this.lblLocationOfFileGalleries.TabIndex = 50;
			this.lblLocationOfFileGalleries.Text = "Existing location of file galleries:";
			//
			// txtLocationOfFileGalleries
			//
			this.txtLocationOfFileGalleries.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtLocationOfFileGalleries.Location = new System.Drawing.Point(226, 195);
			this.txtLocationOfFileGalleries.Name = "txtLocationOfFileGalleries";
			this.txtLocationOfFileGalleries.Size = new System.Drawing.Size(337, 20);
			this.txtLocationOfFileGalleries.TabIndex = 2;
			//
			// lblSite
			//
			this.lblSite.AutoSize = true;
			this.lblSite.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSite.Location = new System.Drawing.Point(12, 302);
			this.lblSite.Name = "lblSite";
			this.lblSite.Size = new System.Drawing.Size(82, 13);
			this.lblSite.TabIndex = 49;
			this.lblSite.Text = "Site to upgrade:";
			//
			// lblConnectionString
			//
			this.lblConnectionString.AutoSize = true;
			this.lblConnectionString.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblConnectionString.Location = new System.Drawing.Point(12, 172);
			this.lblConnectionString.Name = "lblConnectionString";
			this.lblConnectionString.Size = new System.Drawing.Size(92, 13);
			this.lblConnectionString.TabIndex = 48;
			this.lblConnectionString.Text = "Connection string:";
			//
			// txtConnectionString
			//
			this.txtConnectionString.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtConnectionString.Location = new System.Drawing.Point(226, 169);
			this.txtConnectionString.Name = "txtConnectionString";
			this.txtConnectionString.ReadOnly = true;
			this.txtConnectionString.Size = new System.Drawing.Size(337, 20);
			this.txtConnectionString.TabIndex = 1;
			//
			// lblVerify
			//
			this.lblVerify.AutoSize = true;
			this.lblVerify.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblVerify.Location = new System.Drawing.Point(12, 119);
			this.lblVerify.Name = "lblVerify";
			this.lblVerify.Size = new System.Drawing.Size(653, 13);
			this.lblVerify.TabIndex = 54;
			this.lblVerify.Text = "Please review the information below. If the connection string or locations shown are" +
" incorrect, update them accordingly before continuing.";
			//
			// lblVirtualization
			//
			this.lblVirtualization.AutoSize = true;
			this.lblVirtualization.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblVirtualization.Location = new System.Drawing.Point(12, 143);
			this.lblVirtualization.Name = "lblVirtualization";
			this.lblVirtualization.Size = new System.Drawing.Size(663, 13);
			this.lblVirtualization.TabIndex = 55;
			this.lblVirtualization.Text = "IMPORTANT: When you select a site to upgrade, all data for all other sites will b" +
"e deleted from the database. See upgrade notes for details.";
			//
			// btnBack
			//
			this.btnBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnBack.Location = new System.Drawing.Point(526, 422);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(70, 30);
			this.btnBack.TabIndex = 11;
			this.btnBack.Text = "< Back";
			this.btnBack.UseVisualStyleBackColor = true;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			//
			// btnNext
			//
			this.btnNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnNext.Location = new System.Drawing.Point(602, 422);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(70, 30);
			this.btnNext.TabIndex = 12;
			this.btnNext.Text = "Next >";
			this.btnNext.UseVisualStyleBackColor = true;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			//
			// fbdBlogPostAttachments
			//
			this.fbdBlogPostAttachments.RootFolder = System.Environment.SpecialFolder.MyComputer;
			this.fbdBlogPostAttachments.ShowNewFolderButton = false;
			//
			// fbdForumPostAttachments
			//
			this.fbdForumPostAttachments.RootFolder = System.Environment.SpecialFolder.MyComputer;
			this.fbdForumPostAttachments.ShowNewFolderButton = false;
			//
			// fbdBrowseLocationOfFileGalleries
			//
			this.fbdBrowseLocationOfFileGalleries.RootFolder = System.Environment.SpecialFolder.MyComputer;
			this.fbdBrowseLocationOfFileGalleries.ShowNewFolderButton = false;
			//
			// fbdBrowseLocationOfPhotoGalleries
			//
			this.fbdBrowseLocationOfPhotoGalleries.RootFolder = System.Environment.SpecialFolder.MyComputer;
			this.fbdBrowseLocationOfPhotoGalleries.ShowNewFolderButton = false;
			//
			// fbdBrowseLocationOfForumPostAttachments
			//
			this.fbdBrowseLocationOfForumPostAttachments.RootFolder = System.Environment.SpecialFolder.MyComputer;
			this.fbdBrowseLocationOfForumPostAttachments.ShowNewFolderButton = false;
			//
			// fbdBrowseLocationOfBlogPostAttachments
			//
			this.fbdBrowseLocationOfBlogPostAttachments.RootFolder = System.Environment.SpecialFolder.MyComputer;
			this.fbdBrowseLocationOfBlogPostAttachments.ShowNewFolderButton = false;
			//
			// Part2
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(684, 464);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.lblVirtualization);
			this.Controls.Add(this.lblVerify);	
			this.Controls.Add(this.btnBrowseLocationOfFileGalleries);
			this.Controls.Add(this.btnBrowseLocationOfPhotoGalleries);
			this.Controls.Add(this.btnBrowseLocationOfForumPostAttachments);
			this.Controls.Add(this.btnBrowseLocationOfBlogPostAttachments);
			this.Controls.Add(this.cboSite);
			this.Controls.Add(this.lblLocationOfBlogPostAttachments);
			this.Controls.Add(this.txtLocationOfBlogPostAttachments);
			this.Controls.Add(this.lblLocationOfForumPostAttachments);
			this.Controls.Add(this.txtLocationOfForumPostAttachments);
			this.Controls.Add(this.lblLocationOfPhotoGalleries);
			this.Controls.Add(this.txtLocationOfPhotoGalleries);
			this.Controls.Add(this.lblLocationOfFileGalleries);
			this.Controls.Add(this.txtLocationOfFileGalleries);
			this.Controls.Add(this.lblSite);
			this.Controls.Add(this.lblConnectionString);
			this.Controls.Add(this.txtConnectionString);
			this.Name = "Part2";
			this.Load += new System.EventHandler(this.Part2_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Part2_FormClosing);
			this.Controls.SetChildIndex(this.txtConnectionString, 0);
			this.Controls.SetChildIndex(this.lblConnectionString, 0);
			this.Controls.SetChildIndex(this.lblSite, 0);
			this.Controls.SetChildIndex(this.txtLocationOfFileGalleries, 0);
			this.Controls.SetChildIndex(this.lblLocationOfFileGalleries, 0);
			this.Controls.SetChildIndex(this.txtLocationOfPhotoGalleries, 0);
			this.Controls.SetChildIndex(this.lblLocationOfPhotoGalleries, 0);
			this.Controls.SetChildIndex(this.txtLocationOfForumPostAttachments, 0);
			this.Controls.SetChildIndex(this.lblLocationOfForumPostAttachments, 0);
			this.Controls.SetChildIndex(this.txtLocationOfBlogPostAttachments, 0);
			this.Controls.SetChildIndex(this.lblLocationOfBlogPostAttachments, 0);
			this.Controls.SetChildIndex(this.cboSite, 0);
			this.Controls.SetChildIndex(this.btnBrowseLocationOfBlogPostAttachments, 0);
			this.Controls.SetChildIndex(this.btnBrowseLocationOfForumPostAttachments, 0);
			this.Controls.SetChildIndex(this.btnBrowseLocationOfPhotoGalleries, 0);
			this.Controls.SetChildIndex(this.btnBrowseLocationOfFileGalleries, 0);
			this.Controls.SetChildIndex(this.lblVerify, 0);
			this.Controls.SetChildIndex(this.lblVirtualization, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
