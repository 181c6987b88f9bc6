/*
 * Wraps one site-file folder as a browseable container. It lists the folder's files as items and
 * its subfolders as containers, each carrying its path relative to the root. It also builds the
 * Width and Height option fields. For administrators it adds extra tabs to upload a file or create
 * a folder in this folder. The controls it creates are stored in CSContext.Current.Items, so the
 * item rendering code and the click handlers can find them later in the same request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Valbeto.Glow;

namespace CommunityServer.Components.Providers
{
	public class SiteFilesBrowseableListContainer : IBrowseableListContainer
	{

		#region members

		/// <summary>
		/// Relative folder path using the platform directory separator; an empty string is the
		/// root.
		/// </summary>
		private string _path;
		
		#endregion

		#region constructor

		public SiteFilesBrowseableListContainer(string path)
		{
			// Null becomes an empty string, so `new SiteFilesBrowseableListContainer(null)` is the
			// root.
			_path = path ?? string.Empty;
		}

		#endregion

		#region IBrowseableListContainer Members
		public string ID
		{
			get
			{
				// Turns separators into colons, so "a\b" gives "C:a:b" and the root gives "C:".
				return string.Format("C:{0}", _path.Replace(Path.DirectorySeparatorChar, ':'));
			}
		}
		
		public string Name
		{
			get
			{
				// Shows only the last path segment, so "a\b" shows "b". With no separator,
				// LastIndexOf returns -1 and the whole path is shown.
				if (string.IsNullOrEmpty(_path))
					return ResourceManager.GetString("SiteFilesBrowseableList_Root");
				else
					return _path.Substring(_path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
			}
		}
		
		public List<IBrowseableListItem> Items
		{
			get
			{
				List<IBrowseableListItem> items = new List<IBrowseableListItem>();

				// Items and Containers each call GetFiles separately and split the same listing by
				// IsFolder.
				foreach(SiteFile file in SiteFiles.GetFiles(_path))
				{
					if (!file.IsFolder)
						items.Add(new SiteFilesBrowseableListItem(string.IsNullOrEmpty(_path) ? file.FileName : _path + Path.DirectorySeparatorChar + file.FileName, file));
				}
				return items;
			}
		}
		
		public List<IBrowseableListContainer> Containers
		{
			get
			{
				List<IBrowseableListContainer> folders = new List<IBrowseableListContainer>();

				foreach(SiteFile file in SiteFiles.GetFiles(_path))
				{
					if (file.IsFolder)
						folders.Add(new SiteFilesBrowseableListContainer(string.IsNullOrEmpty(_path) ? file.FileName : _path + Path.DirectorySeparatorChar + file.FileName));
				}
				return folders;

			}
		}
		
		public void DataBindConfigurationControls()
		{}
		
		public void CreateConfigurationControls(Control control, IBrowseableListItemSelector selector)
		{
			
			// Non-administrators get the Width and Height fields added straight into the given
			// control; for administrators this variable is pointed at the Options tab.
			Control containerControl = control;

			TabbedPanes panes = null;

            if (CSContext.Current.User.IsAdministrator)
            {
                panes = new TabbedPanes();
                panes.PanesCssClass = "CommonPane";
                panes.TabSetCssClass = "CommonPaneTabSet";
                panes.TabCssClasses = "CommonPaneTab,CommonPaneTab1,CommonPaneTab2";
                panes.TabSelectedCssClasses = "CommonPaneTabSelected,CommonPaneTabSelected1,CommonPaneTabSelected2";
                panes.TabHoverCssClasses = "CommonPaneTabHover,CommonPaneTabHover1,CommonPaneTabHover2";

                control.Controls.Add(panes);

                TabbedPane optionsTab = new TabbedPane();
                optionsTab.Tab = new TabbedPaneTab(ResourceManager.GetString("Options"));
                // The assignment chain gives the tab a new content control and makes it the target
                // for the option fields.
                containerControl = optionsTab.Content = new Control();

                panes.Panes.Add(optionsTab);
            }

			containerControl.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
			containerControl.Controls.Add(new LiteralControl(ResourceManager.GetString("Width")));
			containerControl.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
			
			TextBox width = new TextBox();
			width.Columns = 4;
			width.ID = "width";
			containerControl.Controls.Add(width);
			// RenderHTML on the items looks up this key, so the width a user types affects the
			// markup produced later in the request.
			CSContext.Current.Items["SiteFilesBrowseableList.ItemWidth"] = width;

			containerControl.Controls.Add(new LiteralControl("</td></tr><tr><td class=\"CommonFormFieldName\">"));
			containerControl.Controls.Add(new LiteralControl(ResourceManager.GetString("Height")));
			containerControl.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
			
			TextBox height = new TextBox();
			height.Columns = 4;
			height.ID = "height";
			containerControl.Controls.Add(height);
			CSContext.Current.Items["SiteFilesBrowseableList.ItemHeight"] = height;

			containerControl.Controls.Add(new LiteralControl("</td></tr></table>"));

			if (panes != null)
			{

				// The selector is stored only for administrators, because only they get the upload
				// and folder handlers that read it.
				CSContext.Current.Items["SiteFilesBrowseableList.Selector"] = selector;

				TabbedPane filePane = new TabbedPane();
				filePane.Tab = new TabbedPaneTab(ResourceManager.GetString("UploadAttachment_File"));
				filePane.Content = new Control();

				filePane.Content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
				filePane.Content.Controls.Add(new LiteralControl(ResourceManager.GetString("UploadAttachment_File")));
				filePane.Content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
				HtmlInputFile fileUpload = new HtmlInputFile();
				CSContext.Current.Items["SiteFilesBrowseableList.FileUpload"] = fileUpload;
				filePane.Content.Controls.Add(fileUpload);
				filePane.Content.Controls.Add(new LiteralControl("</td></tr><tr><td colspan=\"2\" class=\"CommonFormFieldName\">"));
				Button uploadFileButton = new Button();
				// The handler is bound to this container instance, so uploads go into this
				// container's _path.
				uploadFileButton.Click += new EventHandler(UploadFile_Click);
				uploadFileButton.Text = ResourceManager.GetString("UploadAttachment_File");
				filePane.Content.Controls.Add(uploadFileButton);
				filePane.Content.Controls.Add(new LiteralControl("</td></tr></table>"));

				panes.Panes.Add(filePane);
				// The File tab is selected, not the Options tab.
				panes.SelectedTab = filePane.Tab;

				TabbedPane folderPane = new TabbedPane();
				folderPane.Tab = new TabbedPaneTab(ResourceManager.GetString("UserFile_AddFolder"));
                folderPane.Content = new Control();
                
				folderPane.Content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
				folderPane.Content.Controls.Add(new LiteralControl(ResourceManager.GetString("UserFile_FolderName")));
				folderPane.Content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
				TextBox folderName = new TextBox();
				folderName.Rows = 30;
				CSContext.Current.Items["SiteFilesBrowseableList.FolderName"] = folderName;
				folderPane.Content.Controls.Add(folderName);
				folderPane.Content.Controls.Add(new LiteralControl("</td></tr><tr><td colspan=\"2\" class=\"CommonFormFieldName\">"));
				Button addFolderButton = new Button();
				addFolderButton.Click += new EventHandler(CreateFolder_Click);
				addFolderButton.Text = ResourceManager.GetString("UserFile_AddFolder");
				folderPane.Content.Controls.Add(addFolderButton);
				folderPane.Content.Controls.Add(new LiteralControl("</td></tr></table>"));

				panes.Panes.Add(folderPane);

			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Does nothing unless CreateConfigurationControls has stored the upload control in this
		/// request's Items. AddFile returns the stored file name, and that name is used to build
		/// the key of the item that gets focus.
		/// </summary>
		private void UploadFile_Click(object sender, EventArgs e)
		{
            // Uploading a file onto the server
            CSContext context = CSContext.Current;

            if (context.Items["SiteFilesBrowseableList.FileUpload"] != null)
            {
                HtmlInputFile fileUpload = (HtmlInputFile)context.Items["SiteFilesBrowseableList.FileUpload"];

                if (fileUpload.PostedFile != null)
                {
                    IBrowseableListItemSelector selector = CSContext.Current.Items["SiteFilesBrowseableList.Selector"] as IBrowseableListItemSelector;
                    try
                    {
                        string fileName = SiteFiles.AddFile(fileUpload.PostedFile.InputStream, fileUpload.PostedFile.ContentLength, _path, fileUpload.PostedFile.FileName);
						if (selector != null)
						{
							selector.Refresh();
                            selector.FocusBrowseableListItem(new SiteFilesBrowseableListItem(string.IsNullOrEmpty(_path) ? fileName : _path + Path.DirectorySeparatorChar + fileName, SiteFiles.GetFile(_path, fileName)));
						}
                    }
                    catch(Exception ex)
                    {
                        if (selector != null)
                            selector.DisplayMessage(ex.Message, true);
                    }
                }
            }
		}

		/// <summary>
		/// Like the upload handler, this needs the folder-name text box stored in Items earlier in
		/// the same request.
		/// </summary>
		private void CreateFolder_Click(object sender, EventArgs e)
		{
			CSContext context = CSContext.Current;

			if (context.Items["SiteFilesBrowseableList.FolderName"] != null)
			{
				TextBox folderName = (TextBox)context.Items["SiteFilesBrowseableList.FolderName"];

				// A name that is empty or only whitespace is ignored, and the trimmed text is what
				// gets created.
				if (!string.IsNullOrEmpty(folderName.Text.Trim()))
				{
					IBrowseableListItemSelector selector = CSContext.Current.Items["SiteFilesBrowseableList.Selector"] as IBrowseableListItemSelector;
					try
					{
						// The new folder is created inside this container's folder; on success the
						// selector is refreshed so the new folder appears.
						SiteFiles.CreateFolder(_path, folderName.Text.Trim());
						if (selector != null)
						{
							selector.Refresh();
						}
					}
					catch(Exception ex)
					{
						if (selector != null)
							selector.DisplayMessage(ex.Message, true);
					}
				}
			}
		}

		#endregion
	}
}
