/*
 * Edits or creates one file entry in the current file folder and saves it with its uploaded
 * attachment. Page_Load runs on every request and, on the first request only, calls Bind to fill
 * the form from an existing entry or from defaults for a new one. On postback, the hidden
 * TempAttachmentGuid field carries the upload result between requests: "NotNew" for an untouched
 * existing file, or "guid:filename" after an upload. PostButton_Click reads that field to choose
 * between updating the entry, updating it with a new attachment, or creating it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Controls;
using CommunityServer.Files.Components;
using CommunityServer.Components;

using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Files
{
	public class FileEditor : BaseFilesPage
	{

		#region Events

		protected override void OnInit( EventArgs e )
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.PostButton.Click += new System.EventHandler( this.PostButton_Click );
			this.Load += new System.EventHandler( this.Page_Load );

		}

		#endregion

		/// <summary>
		/// Captured once when the control is constructed; PostID decides throughout whether an
		/// existing entry is being edited (greater than zero) or a new one is being created.
		/// </summary>
		protected CSContext context = CSContext.Current;
		
		private void Page_Load( object sender, System.EventArgs e )
		{
			AjaxManager.Register(this, "FileEditor");

			IsInEdit = true;

			// Client-side validateFile runs before the postback; when it returns false, the click
			// is cancelled and no request is sent.
			PostButton.Attributes.Add("onclick","if (!validateFile()) { return false; };");
			CSConfirmationPage.RegisterControlForByPass(PostButton);
			UploadFile.Url = FileGalleryUrls.Instance().UploadFile( CurrentFolder.SectionID );

			// Only new entries go through the create-access check here; edits of existing posts
			// skip it.
			if ( context.PostID <= 0 )
			{
				Entries.CreateEntryAccessCheck();
			}

			if ( !Page.IsPostBack )
			{
				Bind();
			}
			else
			{
				// only create new version if new file, otherwise keep old version
				if ( context.PostID > 0 )
				{
					UploadFile.Text = ResourceManager.GetString( "CP_Files_FileEditor_FileOrUrl_UpdateUpload" );
				}
				else
				{
					UploadFile.Text = ResourceManager.GetString( "CP_Files_FileEditor_FileOrUrl_Upload" );
				}
				// check to see if were don waiting
				if ( TempAttachmentGuid.Value != "NotNew" && TempAttachmentGuid.Value != "" )
				{
					FileName.Text = TempAttachmentGuid.Value.Split( new char[] { ':' } )[1];
				}
			}

		}

		private void Bind()
		{
			// If the PostID points to an entry that cannot be loaded, nothing is bound and the
			// form stays empty, including the category list.
			if ( context.PostID > 0 )
			{
				Entry file = Entries.GetEntry( context.PostID, true );
				if ( file != null )
				{
					PopulateCategories();
					PostSubject.Text = Server.HtmlDecode( file.Subject );
					PostBody.Text = file.Body;

					// The entry's categories are flattened to their names because the tag editor
					// selects by name.
					List<PostCategory> tagList = Entries.GetEntryCategories( file, false );
					string[] tagNames = new string[tagList.Count];
					for ( int i = 0; i < tagList.Count; i++ )
					{
						tagNames[i] = tagList[i].Name;
					}
					Tags.SelectedTags = tagNames;

					FileName.Text = file.Attachment.FileName;
					// Marks the attachment as unchanged so that a save without a new upload keeps
					// the existing file version.
					TempAttachmentGuid.Value = "NotNew";
					UploadFile.Text = ResourceManager.GetString( "CP_Files_FileEditor_FileOrUrl_UpdateUpload" );
					IsApproved.SelectedValue = file.IsApproved;
				}
			}
			else
			{
				IsApproved.SelectedValue = true;
				PopulateCategories();
				UploadFile.Text = ResourceManager.GetString( "CP_Files_FileEditor_FileOrUrl_Upload" );
			}
		}

		private void PopulateCategories()
		{
			Tags.AvailableTags = PostCategories.GetCategories( CurrentFolder.SectionID, true, true );
		}

		private void PostButton_Click( object sender, System.EventArgs e )
		{
			// Stops the save when server-side validators failed, even if the client-side check
			// passed.
			if ( !Page.IsValid )
				return;

			Entry file = null;

			// check for existing entry

			if ( context.PostID > 0 )
			{
				file = Entries.GetEntry( context.PostID, false );
			}
			else
			{
				file = new Entry();
				file.Username = context.User.Username;
				file.AuthorID = context.User.UserID;
				file.SectionID = CurrentFolder.SectionID;
				file.ParentID = 0;
				file.PostType = PostContentType.File;
				// -1 marks the entry as not yet stored.
				file.PostID = -1;
			}

			file.Subject = PostSubject.Text;
			file.Body = PostBody.Text;
			file.PostType = PostContentType.File;
			file.IsApproved = IsApproved.SelectedValue;
			file.Categories = Tags.SelectedTags;
			file.UserTime = DateTime.Now;
			// UserTime is the local clock; PostDate stores the same moment converted to server
			// time.
			file.PostDate = UserTime.ConvertToServerTime( file.UserTime );

			// CHECK FOR ATTACHMENT
			int postID = context.PostID;
			if ( postID > 0 )
			{
				// A new attachment replaces the old one only when an upload put a "guid:filename"
				// value in the field. Empty or "NotNew" keeps the stored file.
				if ( TempAttachmentGuid.Value != string.Empty && TempAttachmentGuid.Value != "NotNew" )
				{
					Entries.Update( file, new Guid( TempAttachmentGuid.Value.Split( new char[] { ':' } )[0] ) );
				}
				else
				{
					Entries.Update( file );
				}
			}
			else
			{
				// A new entry is always created with the attachment GUID taken from the part
				// before the colon.
				Entries.Create( CurrentFolder.SectionID, file, new Guid( TempAttachmentGuid.Value.Split( new char[] { ':' } )[0] ) );
			}

			// Both paths end by returning to the file list, so the editor is never shown again
			// after a successful save.
			Response.Redirect("filelist.aspx");
		}


		[AjaxMethod( IncludeControlValuesWithCallBack = false )]
		public string PreviewPost( string text )
		{
			Entry file = new Entry();
			file.Username = context.User.Username;
			file.AuthorID = context.User.UserID;
			file.SectionID = CurrentFolder.SectionID;
			file.ParentID = 0;
			file.PostType = PostContentType.File;

			file.Body = text;
			file.Subject = "";
			Entries.FormatPost( file );

			return file.FormattedBody;
		}

		#region Control Definitions

		protected CommunityServer.ControlPanel.Controls.ResourceControl ErrorMessage;
		protected CommunityServer.ControlPanel.Controls.ResourceLinkButton PostButton;
		protected System.Web.UI.WebControls.Literal PreviewTitle;
		protected System.Web.UI.WebControls.Literal PreviewBody;
		protected System.Web.UI.HtmlControls.HtmlGenericControl ErrorPanel;
		protected System.Web.UI.HtmlControls.HtmlGenericControl Post;
		protected System.Web.UI.HtmlControls.HtmlGenericControl Preview;
		protected System.Web.UI.WebControls.TextBox PostSubject;
		protected CommunityServer.Controls.Editor PostBody;
		protected System.Web.UI.HtmlControls.HtmlInputHidden TempAttachmentGuid;
		protected CommunityServer.ControlPanel.Controls.ModalLink UploadFile;
		protected System.Web.UI.WebControls.Label FileName;
		protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList IsApproved;
		protected CommunityServer.ControlPanel.Controls.TagEditor Tags;
		protected CommunityServer.ControlPanel.Controls.Modal Modal1;
		protected CommunityServer.Controls.Script Script1;

		#endregion
	}
}
