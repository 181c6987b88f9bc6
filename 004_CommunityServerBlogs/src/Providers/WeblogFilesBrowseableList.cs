using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using Valbeto.Glow;

namespace CommunityServer.Blogs.Providers
{
	public class WeblogFilesBrowseableList : IBrowseableList
	{
		public string Name
		{
			get
			{
				// Uses the hub's name when the blog belongs to a hub. Without a current blog, a
				// placeholder goes into the localized format.
				Weblog blog = GetCurrentBlog();
				if (blog != null && blog.Hub == null)
					return string.Format(ResourceManager.GetString("BlogFilesBrowseableList_Name"), blog.Name);
				if (blog != null && blog.Hub != null)
					return string.Format(ResourceManager.GetString("BlogFilesBrowseableList_Name"), blog.Hub.Name);
				return string.Format(ResourceManager.GetString("BlogFilesBrowseableList_Name"), "???");
			}
		}

		public List<IBrowseableListContainer> Containers
		{
			get
			{
				WeblogConfiguration config = WeblogConfiguration.Instance();
				if (!config.EnableBlogFileStorage)
					return null;
				Weblog blog = GetCurrentBlog();
				if (blog == null)
					return null;
				// A single root container; its null path becomes empty, giving the ID
				// "C:<sectionID>:".
				return new List<IBrowseableListContainer> { new WeblogFilesBrowseableListContainer(blog, null) };
			}
		}

		public object GetNode(string listKey)
		{
			// Limiting the split to three keeps later colons inside the path part:
			// "I:12:images:logo.png" gives ["I", "12", "images:logo.png"]. A non-numeric section
			// ID makes int.Parse throw.
			string[] key = listKey.Split(new[] { ':' }, 3);
			if (key.Length != 3)
				return null;
			Weblog blog = Weblogs.GetWeblog(int.Parse(key[1]));
			switch (key[0])
			{
				case "C":
					// Colons are turned back into platform separators, so "C:12:images:2008"
					// becomes the folder images, separator, 2008.
					return new WeblogFilesBrowseableListContainer(blog, key[2].Replace(':', Path.DirectorySeparatorChar));
				case "I":
					{
						string fullPath = key[2].Replace(':', Path.DirectorySeparatorChar);
						string folderPath;
						string fileName;
						// Splits at the last separator: "images:logo.png" gives folder "images"
						// and file "logo.png". A path without a separator, or one starting with
						// it, has no folder part.
						if (fullPath.IndexOf(Path.DirectorySeparatorChar) > 0)
						{
							fileName = fullPath.Substring(fullPath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
							folderPath = fullPath.Substring(0, fullPath.LastIndexOf(Path.DirectorySeparatorChar));
						}
						else
						{
							fileName = fullPath;
							folderPath = string.Empty;
						}
						// The item keeps the full relative path for its ID and the looked-up file
						// record for its name and URL.
						return new WeblogFilesBrowseableListItem(blog, key[2].Replace(':', Path.DirectorySeparatorChar), WeblogFiles.GetFile(blog.ApplicationKey, folderPath, fileName));
					}
				default:
					return null;
			}
		}

		public StringCollection GetPathToNode(string listKey)
		{
			string[] key = listKey.Split(new[] { ':' }, 3);
			if (key.Length != 3)
				return null;
			Weblogs.GetWeblog(int.Parse(key[1]));
			StringCollection nodes = new StringCollection();
			string testPath = null;
			string[] parts = key[2].Split(':');
			// The root container always comes first, with an empty path.
			nodes.Add(string.Format("C:{0}:{1}", key[1], string.Empty));
			switch (key[0])
			{
				case "C":
					// Adds one container per path prefix: "C:12:a:b" yields C:12:, C:12:a and
					// C:12:a:b.
					foreach (string part in parts)
					{
						if (testPath == null)
							testPath = part;
						else
							testPath = testPath + ":" + part;
						nodes.Add(string.Format("C:{0}:{1}", key[1], testPath));
					}
					break;
				case "I":
					for (int i = 0; i < parts.Length; i++)
					{
						if (testPath == null)
							testPath = parts[i];
						else
							testPath = testPath + ":" + parts[i];
						// The last segment is the file itself: "I:12:a:f.png" yields C:12:, C:12:a
						// and I:12:a:f.png.
						if (i == parts.Length - 1)
							nodes.Add(string.Format("I:{0}:{1}", key[1], testPath));
						else
							nodes.Add(string.Format("C:{0}:{1}", key[1], testPath));
					}
					break;
			}
			// An unknown type letter yields just the root node.
			return nodes;
		}

		public bool Enabled
		{
			get
			{
				WeblogConfiguration config = WeblogConfiguration.Instance();
				if (config.EnableBlogFileStorage)
				{
					Weblog blog = GetCurrentBlog();
					// Besides storage being enabled and a blog existing, the current user needs
					// Post permission on that blog.
					return blog != null && Permissions.ValidatePermissions(blog, Permission.Post, CSContext.Current.User);
				}
				return false;
			}
		}

		public static Weblog GetCurrentBlog()
		{
			// The blog taken from the request context; null outside a blog page, which disables
			// the list.
			Weblog blog = CSContext.Current.GetCurrent<Weblog>();
			return blog;
		}
	}

	public class WeblogFilesBrowseableListContainer : IBrowseableListContainer
	{
		/// <summary>
		/// Path relative to the blog's storage root, using platform separators; empty for the root.
		/// </summary>
		private string _path;
		private Weblog _blog;

		public WeblogFilesBrowseableListContainer(Weblog blog, string path)
		{
			_path = path ?? string.Empty;
			_blog = blog;
		}

		public string ID
		{
			get
			{
				// Separators are encoded as colons so GetNode can rebuild the path from the ID.
				return string.Format("C:{0}:{1}", _blog.SectionID, _path.Replace(Path.DirectorySeparatorChar, ':'));
			}
		}

		public string Name
		{
			get
			{
				if (string.IsNullOrEmpty(_path))
					return ResourceManager.GetString("BlogFilesBrowseableList_Root");
				// The last path segment is the folder's display name.
				return _path.Substring(_path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
			}
		}

		public List<IBrowseableListItem> Items
		{
			get
			{
				List<IBrowseableListItem> items = new List<IBrowseableListItem>();
				// GetFiles returns files and folders together. Items keeps the files and
				// Containers keeps the folders, each child path being this path joined with the
				// entry name.
				foreach (WeblogFile file in WeblogFiles.GetFiles(_blog.ApplicationKey, _path))
				{
					if (!file.IsFolder)
						items.Add(new WeblogFilesBrowseableListItem(_blog, string.IsNullOrEmpty(_path) ? file.FileName : _path + Path.DirectorySeparatorChar + file.FileName, file));
				}
				return items;
			}
		}

		public List<IBrowseableListContainer> Containers
		{
			get
			{
				List<IBrowseableListContainer> containers = new List<IBrowseableListContainer>();
				foreach (WeblogFile folder in WeblogFiles.GetFiles(_blog.ApplicationKey, _path))
				{
					if (folder.IsFolder)
						containers.Add(new WeblogFilesBrowseableListContainer(_blog, string.IsNullOrEmpty(_path) ? folder.FileName : _path + Path.DirectorySeparatorChar + folder.FileName));
				}
				return containers;
			}
		}

		public void DataBindConfigurationControls()
		{ }

		/// <summary>
		/// The width and height fields are always built. The Options, upload and folder tabs exist
		/// only for users with Post permission; otherwise the fields go straight into the given
		/// control.
		/// </summary>
		public void CreateConfigurationControls(Control control, IBrowseableListItemSelector selector)
		{
			if (_blog != null)
			{
				Control content = control;
				TabbedPanes tabs = null;
				if (Permissions.ValidatePermissions(_blog, Permission.Post, CSContext.Current.User))
				{
					tabs = new TabbedPanes();
					tabs.PanesCssClass = "CommonPane";
					tabs.TabSetCssClass = "CommonPaneTabSet";
					tabs.TabCssClasses = "CommonPaneTab,CommonPaneTab1,CommonPaneTab2";
					tabs.TabSelectedCssClasses = "CommonPaneTabSelected,CommonPaneTabSelected1,CommonPaneTabSelected2";
					tabs.TabHoverCssClasses = "CommonPaneTabHover,CommonPaneTabHover1,CommonPaneTabHover2";
					control.Controls.Add(tabs);

					TabbedPane options = new TabbedPane();
					options.Tab = new TabbedPaneTab(ResourceManager.GetString("Options"));
					// The Options pane's content becomes the target for the width and height
					// fields added below.
					content = options.Content = new Control();
					tabs.Panes.Add(options);
				}
				content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
				content.Controls.Add(new LiteralControl(ResourceManager.GetString("Width")));
				content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
				TextBox width = new TextBox();
				width.Columns = 4;
				width.ID = "width";
				content.Controls.Add(width);
				// Stored in the request items so RenderHTML on the same request can read the
				// entered width; height is stored the same way.
				CSContext.Current.Items["WeblogFilesBrowseableList.ItemWidth"] = width;
				content.Controls.Add(new LiteralControl("</td></tr><tr><td class=\"CommonFormFieldName\">"));
				content.Controls.Add(new LiteralControl(ResourceManager.GetString("Height")));
				content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
				TextBox height = new TextBox();
				height.Columns = 4;
				height.ID = "height";
				content.Controls.Add(height);
				CSContext.Current.Items["WeblogFilesBrowseableList.ItemHeight"] = height;
				content.Controls.Add(new LiteralControl("</td></tr></table>"));

				// Tabs exist only when permission was granted above, so only posters get upload
				// and folder creation.
				if (tabs != null)
				{
					// The selector is saved so the click handlers can refresh it or show errors.
					CSContext.Current.Items["WeblogFilesBrowseableList.Selector"] = selector;
					TabbedPane tabPane = new TabbedPane();

					//File
					tabPane.Tab = new TabbedPaneTab(ResourceManager.GetString("UploadAttachment_File"));
					tabPane.Content = new Control();
					tabPane.Content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
					tabPane.Content.Controls.Add(new LiteralControl(ResourceManager.GetString("UploadAttachment_File")));
					tabPane.Content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
					HtmlInputFile uploadFile = new HtmlInputFile();
					CSContext.Current.Items["WeblogFilesBrowseableList.FileUpload"] = uploadFile;
					tabPane.Content.Controls.Add(uploadFile);
					tabPane.Content.Controls.Add(new LiteralControl("</td></tr><tr><td colspan=\"2\" class=\"CommonFormFieldName\">"));
					Button uploadFileButton = new Button();
					uploadFileButton.Click += new EventHandler(UploadFile_Click);
					uploadFileButton.Text = ResourceManager.GetString("UploadAttachment_File");
					tabPane.Content.Controls.Add(uploadFileButton);
					tabPane.Content.Controls.Add(new LiteralControl("</td></tr></table>"));
					tabs.Panes.Add(tabPane);
					// The upload tab opens as the selected tab.
					tabs.SelectedTab = tabPane.Tab;

					//Folder
					tabPane = new TabbedPane();
					tabPane.Tab = new TabbedPaneTab(ResourceManager.GetString("UserFile_AddFolder"));
					tabPane.Content = new Control();
					tabPane.Content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
					tabPane.Content.Controls.Add(new LiteralControl(ResourceManager.GetString("UserFile_FolderName")));
					tabPane.Content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));
					TextBox folderName = new TextBox();
					folderName.Rows = 30;
					CSContext.Current.Items["WeblogFilesBrowseableList.FolderName"] = folderName;
					tabPane.Content.Controls.Add(folderName);
					tabPane.Content.Controls.Add(new LiteralControl("</td></tr><tr><td colspan=\"2\" class=\"CommonFormFieldName\">"));
					Button createFolderButton = new Button();
					createFolderButton.Click += new EventHandler(CreateFolder_Click);
					createFolderButton.Text = ResourceManager.GetString("UserFile_AddFolder");
					tabPane.Content.Controls.Add(createFolderButton);
					tabPane.Content.Controls.Add(new LiteralControl("</td></tr></table>"));
					tabs.Panes.Add(tabPane);
				}
			}
		}

		/// <summary>
		/// Does nothing unless the upload control is in the request items and a file was posted.
		/// The name returned by AddFile locates the new file to focus. Any exception is shown
		/// through the selector as an error, or dropped when there is no selector.
		/// </summary>
		private void UploadFile_Click(object sender, EventArgs e)
		{
			CSContext context = CSContext.Current;
			if (context.Items["WeblogFilesBrowseableList.FileUpload"] != null)
			{
				HtmlInputFile fileUpload = (HtmlInputFile)context.Items["WeblogFilesBrowseableList.FileUpload"];
				if (fileUpload.PostedFile != null)
				{
					IBrowseableListItemSelector selector = CSContext.Current.Items["WeblogFilesBrowseableList.Selector"] as IBrowseableListItemSelector;
					try
					{
						string filename = WeblogFiles.AddFile(_blog.ApplicationKey, fileUpload.PostedFile.InputStream, fileUpload.PostedFile.ContentLength, _path, fileUpload.PostedFile.FileName);
						if (selector != null)
						{
							selector.Refresh();
							selector.FocusBrowseableListItem(
								new WeblogFilesBrowseableListItem(
									_blog,
									string.IsNullOrEmpty(_path) ? filename : _path + Path.DirectorySeparatorChar + filename,
									WeblogFiles.GetFile(_blog.ApplicationKey, _path, filename)));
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
		/// Creates a folder under this container with the trimmed name; blank names are ignored,
		/// and errors are reported through the selector as in the upload handler.
		/// </summary>
		private void CreateFolder_Click(object sender, EventArgs e)
		{
			CSContext context = CSContext.Current;
			if (context.Items["WeblogFilesBrowseableList.FolderName"] != null)
			{
				TextBox folderName = (TextBox)context.Items["WeblogFilesBrowseableList.FolderName"];
				if (!string.IsNullOrEmpty(folderName.Text.Trim()))
				{
					IBrowseableListItemSelector selector = CSContext.Current.Items["WeblogFilesBrowseableList.Selector"] as IBrowseableListItemSelector;
					try
					{
						WeblogFiles.CreateFolder(_blog.ApplicationKey, _path, folderName.Text.Trim());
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

	public class WeblogFilesBrowseableListItem : IBrowseableListItem
	{
		private string _path;
		private Weblog _blog;
		private WeblogFile _file;

		public WeblogFilesBrowseableListItem(Weblog blog, string path, WeblogFile file)
		{
			// The path includes the file name, relative to the blog's storage root.
			_path = path ?? string.Empty;
			_blog = blog;
			_file = file;
		}

		public string ID
		{
			get
			{
				// Same colon encoding as container IDs, with type I, so GetNode can rebuild the
				// folder and file name.
				return string.Format("I:{0}:{1}", _blog.SectionID, _path.Replace(Path.DirectorySeparatorChar, ':'));
			}
		}

		public string Name
		{
			get
			{
				return _file.FileName;
			}
		}

		public string RenderURL
		{
			get
			{
				// Expands the stored URL to a full URL.
				return Globals.FullPath(_file.URL);
			}
		}

		public string RenderHTML
		{
			get
			{
				// Width and height stay 0 when their field is missing or holds non-numeric text,
				// because parse errors are swallowed.
				int width = 0;
				int height = 0;
				if (CSContext.Current.Items["WeblogFilesBrowseableList.ItemWidth"] != null)
				{
					try
					{
						width = int.Parse(((TextBox)CSContext.Current.Items["WeblogFilesBrowseableList.ItemWidth"]).Text);
					}
					catch { }
				}
				if (CSContext.Current.Items["WeblogFilesBrowseableList.ItemHeight"] != null)
				{
					try
					{
						height = int.Parse(((TextBox)CSContext.Current.Items["WeblogFilesBrowseableList.ItemHeight"]).Text);
					}
					catch { }
				}
				// Images are rendered to HTML at the chosen size. Other media becomes a [View:...]
				// token, with the size only when either value is positive: width 200 and height 0
				// give "[View:url:200:0]".
				if (FileViewers.GetMediaType(new Uri(_file.URL, UriKind.RelativeOrAbsolute), FileViewType.View) == PostMediaType.Image)
					return FileViewers.Render(new Uri(_file.URL, UriKind.RelativeOrAbsolute), FileViewType.View, width, height);
				else if (width > 0 || height > 0)
					return "[View:" + _file.URL + ":" + width.ToString() + ":" + height.ToString() + "]";
				else
					return "[View:" + _file.URL + "]";
			}
		}

		public string PreviewHTML
		{
			get
			{
				// The preview is always a 64 by 64 thumbnail render.
				return FileViewers.Render(new Uri(_file.URL, UriKind.RelativeOrAbsolute), FileViewType.Thumbnail, 64, 64);
			}
		}
	}
}
