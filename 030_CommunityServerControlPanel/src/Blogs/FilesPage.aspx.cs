/*
 * Control panel page that lists a blog's stored files and folders inside the folder named by the
 * "folder" query value, with breadcrumb links, upload, folder creation and delete. Page_Load
 * resolves that folder first, and binding, upload, create and delete all build paths from it.
 * Choosing a file posts the page back and uploads it at once. A delete redirects back to the same
 * URL, so the list is rebuilt on a fresh request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Blogs
{
	public class FilesPage : BaseBlogPage
	{
		protected Repeater FileGrid;
		protected Literal FolderLinks;

		protected FileUpload BlogFileUpload;
		protected CommunityServer.Controls.ResourceButton btnUpload;
        protected StatusMessage StatusMessage;
		protected PlaceHolder ManageFilesPlaceholder;

		protected TextBox FolderName;
		protected ResourceButton btnSave;
        
		/// <summary>
		/// Relative folder being shown; empty means the blog's root. It is set in Page_Load before
		/// any binding or handler uses it.
		/// </summary>
		private string folder = string.Empty;

		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			FileGrid.ItemCommand += new RepeaterCommandEventHandler(FileGrid_ItemCommand);
			FileGrid.ItemDataBound += new RepeaterItemEventHandler(FileGrid_ItemDataBound);
			FileGrid.ItemCreated += new RepeaterItemEventHandler(FileGrid_ItemCreated);
			btnSave.Click += new EventHandler(btnSave_Click);

			base.OnInit (e);
		}
        
		private void Page_Load(object sender, EventArgs e)
		{
			JavaScript.RegisterRefresh(Page);

			// Posts back as soon as a file is chosen, so the postback branch below uploads it
			// without a separate button.
			PostBackOptions options = new PostBackOptions(BlogFileUpload);
			BlogFileUpload.Attributes.Add( "onchange", Page.ClientScript.GetPostBackEventReference(options) );

			if (!Globals.IsNullorEmpty(CSContext.Current.QueryString["folder"]))
			{
				folder = WeblogFiles.GetFolderFromUrl(CSContext.Current.QueryString["folder"]);
			}

			// The first request binds the list; on postbacks it is rebound only by an upload here
			// or by a folder save.
			if (!Page.IsPostBack && !IsCallBack)
			{
				DataBind();
			}
			else
			{
				if (BlogFileUpload != null
					&& BlogFileUpload.PostedFile != null
					&& BlogFileUpload.PostedFile.ContentLength > 0)
				{
					UploadFile();
				}
			}
		}
        
		public override void DataBind()
		{
			// With storage disabled the management controls are hidden and an error is shown, but
			// the file list is still bound below.
			if (!WeblogConfiguration.Instance().EnableBlogFileStorage && ManageFilesPlaceholder != null)
			{
				ManageFilesPlaceholder.Visible = false;
				StatusMessage.Text = ResourceManager.GetString("Weblog_FileStorageDisabled");
				StatusMessage.Success = false;
				StatusMessage.Visible = true;
			}

			if (folder.Length > 0)
			{
				BlogUrls urls = BlogUrls.Instance();
				// Builds cumulative breadcrumb links, e.g. folder "docs\img" gives Root, then
				// "docs" linking to "docs", then "img" linking to "docs\img".
				string[] dir = folder.Split(System.IO.Path.DirectorySeparatorChar);
				if (dir != null && dir.Length > 0) 
				{
					FolderLinks.Visible = true;
					StringBuilder sb = new StringBuilder();
					sb.AppendFormat("<a href=\"{0}\">{1}</a>", urls.AdminFiles(CurrentWeblog.ApplicationKey, String.Empty), ResourceManager.GetString("CP_Blog_Files_RootFolder") );
					StringBuilder sbPath = new StringBuilder();
					foreach(string d in dir)
					{
						if( sbPath.Length > 0)
							sbPath.Append(System.IO.Path.DirectorySeparatorChar);

						sbPath.Append(d);
						sb.AppendFormat(" \\ <a href=\"{0}\">{1}</a>", urls.AdminFiles(CurrentWeblog.ApplicationKey, sbPath.ToString() ), d );
					}

					FolderLinks.Text = sb.ToString();
				}
			}

			List<WeblogFile> files = WeblogFiles.GetFiles(CurrentWeblog.ApplicationKey, folder);
			FileGrid.DataSource = files;
			FileGrid.DataBind();
		}
        
		private void btnSave_Click(object sender, EventArgs e)
		{
			string name = FolderName.Text.Trim();
			// A blank name, a rooted or ".."-containing current folder, or an invalid name leaves
			// the page unchanged with no message.
			if (name.Length > 0 && IsRelativeFolderPath(folder) && IsFolderName(name)) 
			{
				WeblogFiles.CreateFolder(CurrentWeblog.ApplicationKey, folder, name);
				DataBind();
			}                
		}

		private static bool IsRelativeFolderPath(string path)
		{
			// Empty means root and passes; e.g. "docs/img" passes, while "C:\x", "\x" and
			// "docs/../x" fail on the rooted or ".." checks.
			if (Globals.IsNullorEmpty(path))
				return true;
			if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(path))
				return false;
			foreach (string segment in path.Split('\\', '/'))
			{
				if (segment.Trim() == "..")
					return false;
			}
			return true;
		}

		private static bool IsFolderName(string name)
		{
			// The invalid file-name characters include the directory separator, so only a single
			// segment such as "img" passes.
			return name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..";
		}

        
		private void FileGrid_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			if (e.CommandName == "Delete")
			{
				string name = e.CommandArgument.ToString();
				if (!Globals.IsNullorEmpty(name))
				{
					// Decodes the argument set in FileGrid_ItemDataBound, e.g. "1docs\img" deletes
					// folder "docs\img" and "0a.txt" deletes file "a.txt".
					if (name.Substring(0, 1) == "1")
					{
						WeblogFiles.DeleteFolder(CurrentWeblog.ApplicationKey, name.Substring(1));
					}else{
						WeblogFiles.DeleteFile(CurrentWeblog.ApplicationKey, name.Substring(1));
					}

				}
			}
			// Runs for every command, not only Delete, and reloads the current URL so the list is
			// read again; Response.End stops this request.
			Response.Redirect(Request.Url.ToString());
			Response.End();
		}
        
		private void FileGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			WeblogFile entry = e.Item.DataItem as WeblogFile;

			if (entry == null)
				return;
            
			string path = Globals.IsNullorEmpty(folder) ? folder : folder + "\\";
			// Lists each folder once more to count its entries, which the delete rule below needs.
			int fileCount = entry.IsFolder ? WeblogFiles.GetFiles(CurrentWeblog.ApplicationKey, path + entry.FileName).Count : 0;


			Literal icon = e.Item.FindControl("Icon") as Literal;

			if (icon != null)
			{
				icon.Text = string.Format("<a href=\"{0}\"><img src=\"{1}\" border=\"0\" alt=\"{2}\" align=\"absmiddle\" /></a>",
					entry.URL,
					Globals.GetPreviewImageUrl(entry.FileName, FileThumbnailSize.Small, entry.IsFolder),
					entry.FileName);
			}

			Href fileName = e.Item.FindControl("Name") as Href;

			if( fileName != null )
			{
				fileName.NavigateUrl = entry.URL;
				if( entry.IsFolder )
				{
					fileName.Text = string.Format("<strong>{0}</strong>",entry.FileName);
				}
				else
				{
                    

					fileName.Text = entry.FileName;
					fileName.Target = "_blank";
				}
			}

			Literal size = e.Item.FindControl("Size") as Literal;
			if (size != null)
			{
				size.Text = entry.Size.ToString("0.00") + " " + ResourceManager.GetString("CP_Blog_Files_KiloBytes");
			}

			ResourceButton btn = e.Item.FindControl("DeleteButton") as ResourceButton;
			if (btn != null)
			{
				// Files are always deletable; a folder only when its Size is 0 and the listing
				// above found nothing in it.
				btn.Visible = !entry.IsFolder || (entry.Size == 0 && fileCount == 0);
				if(folder.Length == 0)
				{
					// Prefix "1" for a folder or "0" for a file, then the path from the blog root.
					btn.CommandArgument = (entry.IsFolder ? "1":"0") + entry.FileName;
				}
				else
				{
					btn.CommandArgument = (entry.IsFolder ? "1":"0") + folder + Path.DirectorySeparatorChar + entry.FileName;
				}
			}

		}


		private void FileGrid_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				Button deleteButton = e.Item.FindControl("DeleteButton") as Button;
				if (deleteButton != null)
				{
					// Returning the confirm result cancels the postback when the user declines.
					deleteButton.Attributes.Add("onclick", "return confirm('" + ResourceManager.GetString("CP_Blog_Files_DeleteFile_Warning") + "');");
				}
			}
		}

		private void UploadFile()
		{
			HttpPostedFile file = BlogFileUpload.PostedFile;

			if( file != null && file.ContentLength > 0)
			{
				// Stores the upload in the current folder under the client's file name, then
				// reports success and rebinds so it appears.
				WeblogFiles.AddFile(CurrentWeblog.ApplicationKey, file.InputStream, file.ContentLength, folder, file.FileName);
				StatusMessage.Text = ResourceManager.GetString("CP_Blog_Files_UploadSuccess");
				StatusMessage.Success = true;
				StatusMessage.Visible = true;
				
				DataBind();
			}
		}
	}
}
