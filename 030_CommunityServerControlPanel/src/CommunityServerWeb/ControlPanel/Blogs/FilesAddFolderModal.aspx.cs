/*
 * Modal page that creates a folder inside the "parentFolder" given in the query, then closes
 * itself with "true". The validation helpers repeat the checks FilesPage uses.
 */
using System;
using System.IO;
using CommunityServer.Blogs.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;
using Modal = CommunityServer.ControlPanel.Controls.Modal;

namespace CommunityServerWeb.ControlPanel.Blogs
{
	public class FilesAddFolderModal : BaseBlogPage
	{
		protected System.Web.UI.WebControls.TextBox FolderName;
		protected ResourceLinkButton btnSave;
		private string parentFolder = string.Empty;

		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			btnSave.Click += new EventHandler(btnSave_Click);
			base.OnInit (e);
		}
        
		protected void Page_Load(object sender, EventArgs e)
		{
			JavaScript.RegisterRefresh(Page);

			Head.AddTitle(ResourceManager.GetString("CP_Blog_Files_NewFolder"), Context);

			if (!Globals.IsNullorEmpty(CSContext.Current.QueryString["parentFolder"]))
			{
				// Trimmed and URL-decoded, then validated only when Save is clicked.
				parentFolder = Globals.UrlDecode(CSContext.Current.QueryString["parentFolder"].Trim());
			}
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			string name = FolderName.Text.Trim();
			// An empty name, a parent that is rooted or has a ".." segment, or a name that is not
			// one valid segment leaves the modal open.
			if (name.Length > 0 && IsRelativeFolderPath(parentFolder) && IsFolderName(name)) 
			{
				WeblogFiles.CreateFolder(CurrentWeblog.ApplicationKey, parentFolder, name);
				Modal.ClosePage(Page,"true");
			}                
		}

		private static bool IsRelativeFolderPath(string path)
		{
			if (Globals.IsNullorEmpty(path))
				return true;
			if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(path))
				return false;
			// Splits on both slash kinds, so "a/../b" and "a\..\b" are both rejected.
			foreach (string segment in path.Split('\\', '/'))
			{
				if (segment.Trim() == "..")
					return false;
			}
			return true;
		}

		private static bool IsFolderName(string name)
		{
			// Rejects "." and ".." and any name with invalid file-name characters, separators
			// included.
			return name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..";
		}
	}
}
