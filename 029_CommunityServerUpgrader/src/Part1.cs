/*
 * Collects the folder of an existing installation and checks that it holds the three required
 * .config files. It copies them, plus an optional connection strings file, to the destinations
 * that UpgradeInfo computes. It then appends a clear element under CSModules in the copied file,
 * hides this form and passes the same UpgradeInfo to Part2. Validation failures are shown in
 * lblErrorMessage instead of moving on.
 */
using System;
using System.Windows.Forms;
using CommunityServer.Upgrader.Properties;
using System.IO;
using System.Xml;
using System.Resources;

namespace CommunityServer.Upgrader
{
	/// <summary>
	/// This class handles the first form that is shown to the user.  It displays a welcome
	/// message and ask for the location of the directory where Community Server is currently
	/// installed.
	/// </summary>
	public partial class Part1 : Base
	{
		private UpgradeInfo _upgradeInfo;

		public Part1()
		{
			InitializeComponent();

			// Stays hidden until a check in btnNext_Click fails.
			lblErrorMessage.Visible = false;
		}

		private void lnkUpgradeNotes_LinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(BaseDirectory + "UpgradeNotes.txt");
		}

		private void btnLocationOfCS_Click(Object sender, EventArgs e)
		{
			DialogResult dr = fbdLocationOfCS.ShowDialog();

			if(dr == DialogResult.OK)
			{
				txtLocationOfCS.Text = fbdLocationOfCS.SelectedPath;
			}
		}

		private void btnNext_Click(Object sender, EventArgs e)
		{
			// Hiding the label first stops a message from an earlier click from staying on screen
			// after a retry.
			lblErrorMessage.Visible = false;

			if(Directory.Exists(txtLocationOfCS.Text))
			{
				_upgradeInfo = new UpgradeInfo(BaseDirectory, txtLocationOfCS.Text);

				// These three files are required; the connection strings file is copied only if it
				// exists.
				if(File.Exists(_upgradeInfo.CommunityServerConfigSource)
					&& File.Exists(_upgradeInfo.SiteUrlsConfigSource)
					&& File.Exists(_upgradeInfo.WebConfigSource))
				{
					CopyFile(_upgradeInfo.CommunityServerConfigSource, _upgradeInfo.CommunityServerConfigDestination);
					CopyFile(_upgradeInfo.SiteUrlsConfigSource, _upgradeInfo.SiteUrlsConfigDestination);
					CopyFile(_upgradeInfo.WebConfigSource, _upgradeInfo.WebConfigDestination);

					if(File.Exists(_upgradeInfo.ConnectionStringsConfigSource))
					{
						CopyFile(_upgradeInfo.ConnectionStringsConfigSource, _upgradeInfo.ConnectionStringsConfigDestination);
					}

					// This edits the destination copy after copying, so the copy cannot overwrite
					// the edit.
					ClearCSModules(_upgradeInfo.CommunityServerConfigDestination);

					// The form is hidden rather than closed, because closing would run
					// Part1_FormClosing and exit the application.
					this.Hide();
					Part2 part2 = new Part2(_upgradeInfo);
					part2.Show();
				}
				else
				{
					lblErrorMessage.Text = "The Community Server location doesn't contain "
						+ "the appropriate .config files; see upgrade notes for details.";
					lblErrorMessage.Visible = true;
				}

			}
			else
			{
				lblErrorMessage.Text = "The selected location of Community Server does not exist.";
				lblErrorMessage.Visible = true;
			}
		}

		private void Part1_FormClosing(Object sender, FormClosingEventArgs e)
		{
			// Closing this first window ends the whole application.
			Application.Exit();
		}

		private void CopyFile(String fileSource, String fileDestination)
		{
			File.Copy(fileSource, fileDestination, true);
		}

		private void ClearCSModules(String csConfigFile)
		{
			XmlDocument xmldoc = new XmlDocument();
			// A null resolver keeps the loader from fetching external DTDs or entities.
			xmldoc.XmlResolver = null;
			xmldoc.Load(csConfigFile);
			XmlNode fileNode = xmldoc.SelectSingleNode("/CommunityServer/CSModules");

			if(fileNode != null)
			{
				// If CSModules is missing, nothing is appended and the file is not saved.
				fileNode.AppendChild(xmldoc.CreateElement("clear"));
				xmldoc.Save(csConfigFile);
			}
		}
	}
}
