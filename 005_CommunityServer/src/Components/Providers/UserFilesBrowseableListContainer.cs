/*
 * Presents one user's folder as a container in a browseable list. Items wraps each file of the
 * folder in a UserFilesBrowseableListItem, and Containers wraps each subfolder in a new container
 * of this type, so browsing goes down the folder tree one level per call.
 * CreateConfigurationControls builds width and height fields, plus upload and new-folder tabs for
 * the folder's owner, and stores each input control in CSContext.Current.Items under a
 * UserFilesBrowseableList key. Those per-request entries are the shared state:
 * UserFilesBrowseableListItem.RenderHTML reads the size boxes, and the click handlers read the
 * upload, folder-name and selector entries, so they only find values once the controls were built
 * in the same request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Configuration;
using Valbeto.Glow;

namespace CommunityServer.Components.Providers
{
	public class UserFilesBrowseableListContainer : IBrowseableListContainer
	{
		/// <summary>
		/// The folder this container stands for; every member reads its UserID, Path or Name, and
		/// the click handlers add files and folders into it.
		/// </summary>
		private UserFolder _folder;

		public UserFilesBrowseableListContainer(UserFolder folder)
		{
			_folder = folder;
		}

		public string ID
		{
			// The prefix C marks a container, and the path's directory separators become colons:
			// with '\' as separator, user 5 and path photos\cats give C:5:photos:cats.
			get { return string.Format("C:{0}:{1}", _folder.UserID, _folder.Path.Replace(Path.DirectorySeparatorChar, ':')); }
		}

		public string Name
		{
			get
			{
				// A null or empty name is treated as the root folder, which gets a localized
				// label.
				if (string.IsNullOrEmpty(_folder.Name))
					return ResourceManager.GetString("UserFilesBrowseableList_Root");

				return _folder.Name;
			}
		}

		public List<IBrowseableListItem> Items
		{
			get
			{
				// A new list is built on each read, so each access queries UserFiles again.
				List<IBrowseableListItem> items = new List<IBrowseableListItem>();

				foreach (UserFile file in UserFiles.GetUserFiles(_folder))
					items.Add(new UserFilesBrowseableListItem(_folder, file));

				return items;
			}
		}

		public List<IBrowseableListContainer> Containers
		{
			get
			{
				List<IBrowseableListContainer> containers = new List<IBrowseableListContainer>();

				foreach (UserFolder folder in UserFiles.GetUserFolders(_folder))
					containers.Add(new UserFilesBrowseableListContainer(folder));

				return containers;
			}
		}

		public void DataBindConfigurationControls()
		{ }


		public void CreateConfigurationControls(Control control, IBrowseableListItemSelector selector)
		{
			Control c = control;
			TabbedPanes panes = null;
			TabbedPane pane;

			// Only the signed-in owner of the folder gets the tabbed layout with upload and
			// new-folder panes; anyone else gets just the size fields, added straight into the
			// given control.
			if ((CSContext.Current.User.UserID == _folder.UserID) && (!CSContext.Current.User.IsAnonymous))
			{
				panes = new TabbedPanes();
				panes.PanesCssClass = "CommonPane";
				panes.TabSetCssClass = "CommonPaneTabSet";
				panes.TabCssClasses = "CommonPaneTab,CommonPaneTab1,CommonPaneTab2";
				panes.TabSelectedCssClasses = "CommonPaneTabSelected,CommonPaneTabSelected1,CommonPaneTabSelected2";
				panes.TabHoverCssClasses = "CommonPaneTabHover,CommonPaneTabHover1,CommonPaneTabHover2";
				control.Controls.Add(panes);

				pane = new TabbedPane();
				pane.Tab = new TabbedPaneTab(ResourceManager.GetString("Options"));
				// From here on c points at the Options pane's content, so the size fields land
				// inside the first tab instead of in control itself.
				c = pane.Content = new Control();

				panes.Panes.Add(pane);
			}

			c.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
			c.Controls.Add(new LiteralControl(ResourceManager.GetString("Width")));
			c.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
			TextBox width = new TextBox();
			width.Columns = 4;
			width.ID = "width";
			c.Controls.Add(width);
			// Stored per request so item rendering can read the typed width; the height box below
			// is stored the same way.
			CSContext.Current.Items["UserFilesBrowseableList.ItemWidth"] = width;
			c.Controls.Add(new LiteralControl("</td></tr><tr><td class=\"CommonFormFieldName\">"));
			c.Controls.Add(new LiteralControl(ResourceManager.GetString("Height")));
			c.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
			TextBox height = new TextBox();
			height.Columns = 4;
			height.ID = "height";
			c.Controls.Add(height);
			CSContext.Current.Items["UserFilesBrowseableList.ItemHeight"] = height;
			c.Controls.Add(new LiteralControl("</td></tr></table>"));

			if (panes != null)
			{
				// The selector is only stored for the owner, whose tab buttons use it to refresh
				// the list or report errors.
				CSContext.Current.Items["UserFilesBrowseableList.Selector"] = selector;

				pane = new TabbedPane();
				pane.Tab = new TabbedPaneTab(ResourceManager.GetString("UploadAttachment_File"));
				pane.Content = new Control();

				pane.Content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
				pane.Content.Controls.Add(new LiteralControl(ResourceManager.GetString("UploadAttachment_File")));
				pane.Content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
				HtmlInputFile attachment = new HtmlInputFile();
				CSContext.Current.Items["UserFilesBrowseableList.FileUpload"] = attachment;
				pane.Content.Controls.Add(attachment);
				pane.Content.Controls.Add(new LiteralControl("</td></tr><tr><td colspan=\"2\" class=\"CommonFormFieldName\">"));
				Button attachButton = new Button();
				attachButton.Click += new EventHandler(UploadFile_Click);
				attachButton.Text = ResourceManager.GetString("UploadAttachment_File");
				pane.Content.Controls.Add(attachButton);
				pane.Content.Controls.Add(new LiteralControl("</td></tr></table>"));

				panes.Panes.Add(pane);
				panes.SelectedTab = pane.Tab;

				pane = new TabbedPane();
				pane.Tab = new TabbedPaneTab(ResourceManager.GetString("UserFile_AddFolder"));
				pane.Content = new Control();

				pane.Content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
				pane.Content.Controls.Add(new LiteralControl(ResourceManager.GetString("UserFile_FolderName")));
				pane.Content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
				TextBox folderName = new TextBox();
				folderName.Rows = 30;
				CSContext.Current.Items["UserFilesBrowseableList.FolderName"] = folderName;
				pane.Content.Controls.Add(folderName);
				pane.Content.Controls.Add(new LiteralControl("</td></tr><tr><td colspan=\"2\" class=\"CommonFormFieldName\">"));
				Button folderButton = new Button();
				folderButton.Click += new EventHandler(CreateFolder_Click);
				folderButton.Text = ResourceManager.GetString("UserFile_AddFolder");
				pane.Content.Controls.Add(folderButton);
				pane.Content.Controls.Add(new LiteralControl("</td></tr></table>"));

				panes.Panes.Add(pane);
			}
		}

		/// <summary>
		/// Saves the posted file into this folder for its owner, then refreshes the selector and
		/// focuses the new item. Nothing happens when the input is missing from Items or no file
		/// was posted; an exception from the save is shown through the selector as an error, or
		/// dropped if no selector was stored.
		/// </summary>
		private void UploadFile_Click(object sender, EventArgs e)
		{
			CSContext cs =  CSContext.Current;
			if (cs.Items["UserFilesBrowseableList.FileUpload"] != null)
			{
				HtmlInputFile attachment = (HtmlInputFile)cs.Items["UserFilesBrowseableList.FileUpload"];
				if (attachment.PostedFile != null)
				{
					IBrowseableListItemSelector selector = CSContext.Current.Items["UserFilesBrowseableList.Selector"] as IBrowseableListItemSelector;
					try
					{
						UserFile file = UserFiles.AddUpdateUserFile(_folder.UserID, attachment.PostedFile.FileName, attachment.PostedFile.InputStream, _folder);
						if (selector != null)
						{
							selector.Refresh();
							// The focus target is a new wrapper whose ID is built from the folder
							// and file name, the same way the list's items build theirs.
							selector.FocusBrowseableListItem(new UserFilesBrowseableListItem(_folder, file));
						}
					}
					catch (Exception ex)
					{
						if (selector != null)
							selector.DisplayMessage(ex.Message, true);
					}
				}
			}
		}

		/// <summary>
		/// Ignores a name that is blank after trimming; otherwise adds the trimmed name as a
		/// subfolder and refreshes the selector, reporting exceptions as UploadFile_Click does.
		/// </summary>
		private void CreateFolder_Click(object sender, EventArgs e)
		{
			CSContext cs = CSContext.Current;
			if (cs.Items["UserFilesBrowseableList.FolderName"] != null)
			{
				TextBox folderNameBox = (TextBox)cs.Items["UserFilesBrowseableList.FolderName"];
				if (!string.IsNullOrEmpty(folderNameBox.Text.Trim()))
				{
					IBrowseableListItemSelector selector = CSContext.Current.Items["UserFilesBrowseableList.Selector"] as IBrowseableListItemSelector;
					try
					{
						UserFiles.AddFolder(_folder.UserID, folderNameBox.Text.Trim(), _folder);
						if (selector != null)
							selector.Refresh();
					}
					catch (Exception ex)
					{
						if (selector != null)
							selector.DisplayMessage(ex.Message, true);
					}
				}
			}
		}
	}
}
