using System;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Valbeto.Glow;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using System.Web.UI.HtmlControls;
using CommunityServer.Configuration;
using SharePointServices = CommunityServer.Wss.WebServices.SharePointServices;

namespace CommunityServer.MediaGalleries.Controls
{

	/// <summary>
	/// A form to create or edit posts.
	///
	/// This form accepts an <see cref="MediaGalleryPost" /> of type File as a datasource.
	/// </summary>
	public class CreateEditMediaGalleryPostForm : WrappedFormBase, Valbeto.Glow.ICallbackEventHandler
	{
		TextBox mediaGalleryPostSubjectTextBox = null;
		Editor mediaGalleryPostBodyEditor = null;
		IButton submitButton = null;
		Control noFileErrorMessageControl = null;
		Control fileStorageQuotaExceededErrorMessageControl = null;
		Control fileCountQuotaExceededErrorMessageControl = null;
		Control sharePointSyncFailedErrorMessageControl = null;
		HtmlInputHidden serverUploadTempInputHidden = null;
		HtmlInputHidden serverFilenameInputHidden = null;
		Modal addUpdateAttachmentModal = null;
		Label FilenameLabel = null;
		CheckBox PublishedCheckBox = null;
		protected Panel SharePointMessagePanel = null;

		protected MediaGalleryPostList PreviewMediaGalleryPostList;

		#region ICallbackEventHandler Members

		private CallbackManager _callbackManager;

		MediaGalleryPost _post = null;

		#endregion

		string _callbackArgument;

		#region Properties

		/// <summary>
		/// Control ID to display when attempting to create or update a file post 
		/// without selecting a file to upload
		/// </summary>
		public string NoFileErrorMessageControlId {
			// The ID properties default to an empty string rather than null when they are not set.
			get { return ( this.ViewState["NoFileErrorMessageControlId"] as string ) ?? string.Empty; }
			set { this.ViewState["NoFileErrorMessageControlId"] = value; }
		}

		/// <summary>
		/// Control ID to display when attempting to create or update a file post 
		/// with a file when the Media Gallery file storage quota has been exceeded
		/// </summary>
		public string FileStorageQuotaExceededErrorMessageControlId {
			get { return ( this.ViewState["FileStorageQuotaExceededErrorMessageControlId"] as string ) ?? string.Empty; }
			set { this.ViewState["FileStorageQuotaExceededErrorMessageControlId"] = value; }
		}

		/// <summary>
		/// Control ID to display when attempting to create a file post 
		/// when the Media Gallery file count quota has been exceeded
		/// </summary>
		public string FileCountQuotaExceededErrorMessageControlId {
			get { return ( this.ViewState["FileCountQuotaExceededErrorMessageControlId"] as string ) ?? string.Empty; }
			set { this.ViewState["FileCountQuotaExceededErrorMessageControlId"] = value; }
		}

		/// <summary>
		/// Control ID to display when attempting to create or update a file post 
		/// while the SharePoint service fails to sync the file with the SharePoint server
		/// </summary>
		public string SharePointSyncFailedErrorMessageControlId {
			get { return ( this.ViewState["SharePointSyncFailedErrorMessageControlId"] as string ) ?? string.Empty; }
			set { this.ViewState["SharePointSyncFailedErrorMessageControlId"] = value; }
		}

		/// <summary>
		/// Control ID of the Published checkbox
		/// </summary>
		public string PublishedCheckBoxId {
			get { return ( this.ViewState["PublishedCheckBoxId"] as string ) ?? string.Empty; }
			set { this.ViewState["PublishedCheckBoxId"] = value; }
		}

		/// <summary>
		/// Comma-separated list of child <see cref="BaseForm"/> or 
		/// <see cref="BaseEntityForm"/> control ids to attach to the form.
		/// </summary>
		public string SubFormIds {
			get { return this.InternalSubFormIds; }
			set { this.InternalSubFormIds = value; }
		}

		/// <summary>
		/// Defines the control ID of the media gallery post title's <see cref="TextBox"/> control.
		/// </summary>
		public string MediaGalleryPostSubjectTextBoxId {
			get { return ( this.ViewState["MediaGalleryPostSubjectTextBoxId"] as string ) ?? string.Empty; }
			set { this.ViewState["MediaGalleryPostSubjectTextBoxId"] = value; }
		}

		/// <summary>
		/// Defines the control ID of the SharePoint warning message that will be displayed
		/// </summary>
		public string SharePointMessagePanelId {
			get { return ( this.ViewState["SharePointMessagePanelId"] as string ) ?? string.Empty; }
			set { this.ViewState["SharePointMessagePanelId"] = value; }
		}

		/// <summary>
		/// Defines the control ID of the media gallery post body's <see cref="Editor"/> control.
		/// </summary>
		public string MediaGalleryPostBodyEditorId {
			get { return ( this.ViewState["MediaGalleryPostBodyEditorId"] as string ) ?? string.Empty; }
			set { this.ViewState["MediaGalleryPostBodyEditorId"] = value; }
		}

		/// <summary>
		/// Defines the control ID of the form's submit button.
		/// </summary>
		public string SubmitButtonId {
			get { return ( this.ViewState["SubmitButtonId"] as string ) ?? string.Empty; }
			set { this.ViewState["SubmitButtonId"] = value; }
		}

		/// <summary>
		/// Defines the control ID of the media gallery post's <see cref="Modal"/> control.
		/// </summary>
		public string AddUpdateAttachmentModalId {
			get { return ( this.ViewState["AddUpdateAttachmentModalId"] as string ) ?? string.Empty; }
			set { this.ViewState["AddUpdateAttachmentModalId"] = value; }
		}

		/// <summary>
		/// Defines the control ID of the media gallery post's file name <see cref="Label"/> control.
		/// </summary>
		public string FilenameLabelId {
			get { return ( this.ViewState["FilenameLabelId"] as string ) ?? string.Empty; }
			set { this.ViewState["FilenameLabelId"] = value; }
		}

		/// <summary>
		/// Defines the control ID of the <see cref="MediaGalleryPostList"/> that should be populated
		/// with a preview of the post once it has been created.
		/// </summary>
		public string PreviewMediaGalleryPostListId {
			get { return ( this.ViewState["PreviewMediaGalleryPostListId"] as string ) ?? string.Empty; }
			set { this.ViewState["PreviewMediaGalleryPostListId"] = value; }
		}

		/// <summary>
		/// Defines the actions to perform when the form succeeds and the new file post
		/// is automatically published.
		/// </summary>
		[DefaultValue( null )]
		[PersistenceMode( PersistenceMode.InnerProperty )]
		[Description( "Defines the action to take after the form is processed successfully" )]
		[Browsable( false )]
		public virtual Actions UnmoderatedSuccessActions {
			get { return _unmoderatedSuccessActions; }
			set {
				// The old Actions control is removed before the new one is added, so only one
				// instance of each set stays in Controls.
				if ( _unmoderatedSuccessActions != null )
					Controls.Remove( _unmoderatedSuccessActions );

				_unmoderatedSuccessActions = value;

				if ( _unmoderatedSuccessActions != null )
					Controls.Add( _unmoderatedSuccessActions );
			}
		}
		Actions _unmoderatedSuccessActions = null;

		/// <summary>
		/// Defines the actions to perform when the form succeeds and the new file post
		/// is not automatically published.
		/// </summary>
		[PersistenceMode( PersistenceMode.InnerProperty )]
		[DefaultValue( null )]
		[Description( "Defines the action to take after the form is processed successfully" )]
		[Browsable( false )]
		public virtual Actions ModeratedSuccessActions {
			get { return _moderatedSuccessActions; }
			set {
				if ( _moderatedSuccessActions != null )
					Controls.Remove( _moderatedSuccessActions );

				_moderatedSuccessActions = value;

				if ( _moderatedSuccessActions != null )
					Controls.Add( _moderatedSuccessActions );
			}
		}
		Actions _moderatedSuccessActions = null;

		/// <summary>
		/// Defines the datasource for the form.  Only <see cref="MediaGalleryPost"/> objects are valid datasources.
		/// </summary>
		public override object DataSource {
			get {
				// Loaded lazily from the current request context the first time it is read when
				// nothing was assigned.
				if ( _post == null )
					_post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost( this );
				return _post;
			}
			set {
				if ( value is MediaGalleryPost ) {
					MediaGalleryPost post = value as MediaGalleryPost;
					// Only File posts are accepted. Other post types, and any other object, throw.
					// Null clears the cached post.
					if ( post.MediaGalleryPostType != MediaGalleryPostType.File ) {
						throw new InvalidCastException( "DataSource must be a valid MediaGalleryPost of type File" );
					}
					_post = post;
				}
				else if ( value == null ) {
					_post = null;
				}
				else {
					throw new InvalidCastException( "DataSource must be a valid MediaGalleryPost object" );
				}
			}
		}

		#endregion

		#region Render Methods

		/// <summary>
		/// Registers the callback event for previewing a post before creation.
		/// </summary>
		protected override void AddPropertyControls() {
			// The callback manager is created once and then added to Controls so the preview
			// callback can be routed to this form.
			if ( _callbackManager == null ) {
				_callbackManager = new CallbackManager( this, false );
			}
			this.Controls.Add(_callbackManager);

			if ( UnmoderatedSuccessActions != null )
				Controls.Add( UnmoderatedSuccessActions );
			if ( ModeratedSuccessActions != null )
				Controls.Add( ModeratedSuccessActions );
			base.AddPropertyControls();
		}

		/// <summary>
		/// Attaches the required controls to the form and hides the invalid file
		/// errors to be displayed.
		/// </summary>
		protected override void AttachChildControls() {
			mediaGalleryPostSubjectTextBox = MediaGalleryControlUtility.Instance().FindControl( this, MediaGalleryPostSubjectTextBoxId ) as TextBox;
			mediaGalleryPostBodyEditor = MediaGalleryControlUtility.Instance().FindControl( this, MediaGalleryPostBodyEditorId ) as Editor;
			submitButton = MediaGalleryControlUtility.Instance().FindButtonControl( this, SubmitButtonId );
			addUpdateAttachmentModal = MediaGalleryControlUtility.Instance().FindControl( this, AddUpdateAttachmentModalId ) as Modal;
			FilenameLabel = MediaGalleryControlUtility.Instance().FindControl( this, FilenameLabelId ) as Label;
			PreviewMediaGalleryPostList = MediaGalleryControlUtility.Instance().FindControl( this, PreviewMediaGalleryPostListId ) as MediaGalleryPostList;
			noFileErrorMessageControl = MediaGalleryControlUtility.Instance().FindControl( this, NoFileErrorMessageControlId);
			fileStorageQuotaExceededErrorMessageControl = MediaGalleryControlUtility.Instance().FindControl( this, FileStorageQuotaExceededErrorMessageControlId);
			fileCountQuotaExceededErrorMessageControl = MediaGalleryControlUtility.Instance().FindControl( this, FileCountQuotaExceededErrorMessageControlId);
			sharePointSyncFailedErrorMessageControl = MediaGalleryControlUtility.Instance().FindControl( this, SharePointSyncFailedErrorMessageControlId);
			PublishedCheckBox = MediaGalleryControlUtility.Instance().FindControl( this, PublishedCheckBoxId ) as CheckBox;
			SharePointMessagePanel = MediaGalleryControlUtility.Instance().FindControl( this, SharePointMessagePanelId ) as Panel;

			
			// Only these controls are required. The error-message controls, Published checkbox,
			// preview list and SharePoint panel are optional and are null-checked where used.
			if ( mediaGalleryPostSubjectTextBox == null || mediaGalleryPostBodyEditor == null || submitButton == null
				|| addUpdateAttachmentModal == null || FilenameLabel == null ) {
				throw new System.InvalidOperationException( "MediaGalleryPostSubjectTextBoxId, MediaGalleryPostBodyEditorId, AddUpdateAttachmentModalId, FilenameLabelId and SubmitButtonId must be valid controls to render a CreateEditMediaGalleryPostForm" );
			}

			// The hidden inputs are recreated on every request with fixed IDs so that their posted
			// values load back on postback. DataBind and SubmitButton_Click both read them.
			serverUploadTempInputHidden = new HtmlInputHidden();
			serverUploadTempInputHidden.Name = "ServerUploadTempId";
			serverUploadTempInputHidden.ID = "ServerUploadTempId";
			this.Controls.Add(serverUploadTempInputHidden);

			serverFilenameInputHidden = new HtmlInputHidden();
			serverFilenameInputHidden.Name = "ServerFilename";
			serverFilenameInputHidden.ID = "ServerFilename";
			this.Controls.Add(serverFilenameInputHidden);
			
			submitButton.Click += new EventHandler( SubmitButton_Click );

			if ( PreviewMediaGalleryPostList != null ) {
				PreviewMediaGalleryPostList.DataSource = new List<MediaGalleryPost>();
				// A Hidden tag is switched to None so the list renders and its container exists
				// for the preview script to fill.
				if ( PreviewMediaGalleryPostList.Tag == WrappedControlTag.Hidden )
					PreviewMediaGalleryPostList.Tag = WrappedControlTag.None;
				// Defaults the container to the list's own client id so GetPreviewScript always
				// has an element to target.
				if ( string.IsNullOrEmpty( PreviewMediaGalleryPostList.ContainerId ) )
					PreviewMediaGalleryPostList.ContainerId = PreviewMediaGalleryPostList.ClientID;
			}

			if ( noFileErrorMessageControl != null ) {
				noFileErrorMessageControl.Visible = false;
			}
		}
		
		/// <summary>
		/// Determines the correct modal URL to use, registers the correct callback method for the modal,
		/// and populates the extended properties on the controls.
		/// </summary>
		public override void DataBind() {
			base.DataBind();

			MediaGallery mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
			if (mediaGallery == null)
			{
				AutomatedVisible = false;
				return;
			}

			// The gallery is SharePoint linked if the extended attributes "SPWebId" and "SPListId" are both set
			string spWebId = mediaGallery.GetExtendedAttribute("SPWebId");
			string spListId = mediaGallery.GetExtendedAttribute("SPListId");
			// The SharePoint notice is shown only when both attributes are non-empty and the panel
			// was configured.
			if (spWebId != null && spListId != null && spWebId.Length > 0 && spListId.Length > 0 && SharePointMessagePanel != null)
				SharePointMessagePanel.Visible = true;

			MediaGalleryPost post = DataSource as MediaGalleryPost;
			CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
			AccessCheck(post, mediaGallery, csContext);

			// The inputs are filled from the post only on first load, so user edits survive
			// postbacks. New posts default to Published.
			if ( !this.Page.IsPostBack ) {
				if ( post != null ) {
					mediaGalleryPostSubjectTextBox.Text = Globals.HtmlDecode( post.Subject );
					mediaGalleryPostBodyEditor.Text = post.Body;
					if ( PublishedCheckBox != null )
						PublishedCheckBox.Checked = post.IsApproved;
					if ( post.HasAttachment ) {
						FilenameLabel.Text = post.AttachmentFilename;
						// Marks the current attachment as kept. This passes the empty-file check
						// on submit without uploading again.
						serverUploadTempInputHidden.Value = "Existing";
					}
				}
				else {
					if ( PublishedCheckBox != null )
						PublishedCheckBox.Checked = true;
				}
			}
			else {
				// The label text set in the browser through innerHTML is not posted back, so it is
				// restored from the filename hidden field whenever an upload id is present.
				if ( !string.IsNullOrEmpty( serverUploadTempInputHidden.Value ) ) {
					FilenameLabel.Text = serverFilenameInputHidden.Value;
				}
			}

			// Only users with FullControl can see the Published choice. PopulateMediaGalleryPost
			// applies the same rule, so a hidden box has no effect.
			if ( PublishedCheckBox != null && !Permissions.ValidatePermissions(mediaGallery, Permission.FullControl, csContext.User) ) {
				PublishedCheckBox.Visible = false;
			}

			if ( mediaGallery.Hub == null ) {
				addUpdateAttachmentModal.Url = MediaGalleryUrls.Instance().UploadFile(mediaGallery.SectionID);
			}
			else {
				addUpdateAttachmentModal.Url = MediaGalleryUrls.Instance().HubMediaGalleryUploadFile( mediaGallery.Hub.ApplicationKey );
			}

			// {0}, {1} and {2} are the client ids of the upload-id input, the filename input and
			// the filename label. The doubled braces are literal JavaScript braces escaped for
			// string.Format. The modal result is expected as [temporary upload id, file name].
			Controls.Add( new LiteralControl( string.Format( @"
                <script type=""text/javascript"">
                // <![CDATA[
                function getAttachmentData(result)
	            {{
		            if (result != null)
		            {{
			            document.getElementById('{0}').value = result[0];
			            document.getElementById('{1}').value = result[1];
			            document.getElementById('{2}').innerHTML = result[1];
		            }}
	            }}
            	
	            function removeAttachment()
	            {{
		            document.getElementById('{0}').value = '';
		            document.getElementById('{1}').value = '';
		            document.getElementById('{2}').innerHTML = '';
	            }}
                // ]]>
                </script>", serverUploadTempInputHidden.ClientID, serverFilenameInputHidden.ClientID, FilenameLabel.ClientID ) ) );




			// Must match the name of the function emitted in the script above.
			addUpdateAttachmentModal.Callback = "getAttachmentData";
		}

		#endregion

		/// <summary>
		/// When the submit button is clicked, the post is populated, synced to SharePoint, and then 
		/// saved to the media gallery section
		/// </summary>
		private void SubmitButton_Click( object sender, EventArgs e ) {
			MediaGallery mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
			if (mediaGallery == null) 
			{
				AutomatedVisible = false;
				return;
			}

			MediaGalleryPost post = DataSource as MediaGalleryPost;
			CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
			AccessCheck(post, mediaGallery, csContext);

			// The page validators are consulted only when the submit button causes validation. The
			// form's own IsValid is always checked.
			if ( ( submitButton.CausesValidation && !this.Page.IsValid ) || !IsValid() )
				return;

			// An empty hidden value means no file was ever attached or removeAttachment cleared
			// it. A file post cannot be saved without one.
			if ( string.IsNullOrEmpty( serverUploadTempInputHidden.Value ) ) {
				if ( noFileErrorMessageControl != null )
					noFileErrorMessageControl.Visible = true;
				return;
			}

			post = PopulateMediaGalleryPost();

			// if the file already exists on the server, $(this.serverUploadTempInputHidden.ClientID) will have the value of 'Existing'
			Guid fileId = Guid.Empty;
			// "Existing" means the post keeps its current attachment, so fileId stays Guid.Empty
			// and no temporary attachment is looked up. Any other non-empty value is the temporary
			// upload id written by getAttachmentData. new Guid throws FormatException if that
			// value is not a GUID.
			if ( serverUploadTempInputHidden.Value != "Existing" && !string.IsNullOrEmpty( serverUploadTempInputHidden.Value ) ) {
				fileId = new Guid( serverUploadTempInputHidden.Value );
			}

			PostAttachment attachment = null;
			// attachment stays null both when no new file was uploaded and when the temporary
			// upload is not found for this section and user. Either way an edit then goes to
			// Update, not UpdateFile.
			if (fileId != Guid.Empty) {
				attachment = PostAttachments.GetTemporaryPostAttachment( fileId, mediaGallery.SectionID, csContext.User.UserID );
				if ( attachment != null ) {
					post.PostMedia = FileViewers.GetMediaType( attachment, FileViewType.Attachment );
				}
			}

			if (CommunityServer.Configuration.PackagesConfiguration.GetPackage("SharePoint") != null)
			{
				//Sync to SharePoint
				//The gallery is SharePoint linked if the extended attributes "SPWebId" and "SPListId" are both set
				string spWebId = mediaGallery.GetExtendedAttribute("SPWebId");
				string spListId = mediaGallery.GetExtendedAttribute("SPListId");
				if (spWebId != null && spListId != null && spWebId.Length > 0 && spListId.Length > 0)
					if (!SyncToSharePoint(post, spListId) && sharePointSyncFailedErrorMessageControl != null)
						sharePointSyncFailedErrorMessageControl.Visible = true;
			}

			// Subforms see the populated post before it is saved and before any quota check. A
			// quota failure below still returns after they have run.
			ExecuteSubFormsBeforeCommit( post );

			// A positive PostID means an existing post is being edited. Otherwise
			// PopulateMediaGalleryPost built a new one.
			if ( post.PostID > 0 ) {
				if ( attachment != null ) {
					// The storage quota is checked only when a new file replaces the old one.
					// Metadata-only edits skip it.
					if ( !MediaGalleryPosts.ValidateFileStorageQuota( mediaGallery, post, attachment ) ) {
						if ( fileStorageQuotaExceededErrorMessageControl != null )
							fileStorageQuotaExceededErrorMessageControl.Visible = true;
						return;
					}
					MediaGalleryPosts.UpdateFile( post, fileId );
				}
				else {
					MediaGalleryPosts.Update( post );
				}
			}
			else {
				// New posts must pass the file-count quota first and then the storage quota.
				// Failing either one returns before anything is created and before the
				// after-commit subforms run.
				if ( !MediaGalleryPosts.ValidateFileCountQuota( mediaGallery ) ) {
					if ( fileCountQuotaExceededErrorMessageControl != null )
						fileCountQuotaExceededErrorMessageControl.Visible = true;
					return;
				}
				if ( !MediaGalleryPosts.ValidateFileStorageQuota( mediaGallery, attachment ) ) {
					if ( fileStorageQuotaExceededErrorMessageControl != null )
						fileStorageQuotaExceededErrorMessageControl.Visible = true;
					return;
				}
				MediaGalleryPosts.CreateFile( mediaGallery.SectionID, post, fileId );
			}
			
			ExecuteSubFormsAfterCommit( post );

			// The approval state decides which action set runs. Unpublished posts get
			// ModeratedSuccessActions and published ones get UnmoderatedSuccessActions. Either set
			// may be null, and then nothing runs.
			if ( !post.IsApproved ) {
				if ( ModeratedSuccessActions != null )
					ModeratedSuccessActions.Execute( this, post );
			}
			else if ( UnmoderatedSuccessActions != null )
				UnmoderatedSuccessActions.Execute( this, post );
		}

		/// <summary>
		/// Syncs the file with SharePoint
		/// </summary>
		/// <param name="post">The file post to sync</param>
		/// <param name="ListId">The SharePoint ListId to upload to</param>
		private bool SyncToSharePoint(Post post, string ListId) {

			try
			{
				CommunityServer.Wss.WebServices.SyncService syncService = new CommunityServer.Wss.WebServices.SyncService(System.Web.HttpContext.Current.Server.MapPath("~/SharePoint.config"));
				using (SharePointServices.CommunityServer proxy = new CommunityServer.Wss.WebServices.SharePointServices.CommunityServer())
				{
					proxy.Credentials = syncService.ProxyUser;
					proxy.Url = syncService.Url;

					//Read file
					Stream stream = post.Attachment.File.OpenReadStream();

					//Convert file to byte[]
					byte[] contents = new Byte[stream.Length];
					int length = 0;
					int remainingBytes = contents.Length;

					// Stream.Read can return fewer bytes than requested, so reading repeats until
					// the whole buffer is filled. The offset (length) advances and the remaining
					// count shrinks with each read.
					while (remainingBytes > 0)
					{
						int bytesRead = stream.Read(contents, length, remainingBytes);
						remainingBytes -= bytesRead;
						length += bytesRead;
					}

					// The document is named after the subject text box, not the attachment file
					// name. The current user's e-mail is sent with the upload.
					SharePointServices.SharePointListItem item = proxy.UploadDocumentAndReturnItem(mediaGalleryPostSubjectTextBox.Text, contents, ListId, CSContext.Current.User.Email);
					//Wait for second call back from the Handler of Added SharePoint event so that CommunityServerFileUrl is not null
					if (item.CommunityServerFileUrl == null) {
						int i = 0;
						// Polls about every 500 ms until the item's CommunityServerFileUrl is set.
						// GetItem runs for i = 0 through 50, which is 51 calls and roughly 25.5
						// seconds at most, and the whole time the request thread is blocked.
						while (item.CommunityServerFileUrl == null) {
							if (i > 50)
								break;
							item = proxy.GetItem(item.ListId, item.Id);
							System.Threading.Thread.Sleep(500);
							i++;
						}
					}

					if (item.CommunityServerFileUrl != null)
					{
						//Do not save the item in the Community Server but redirect to the Community Server Url
						Page.Response.Redirect(item.CommunityServerFileUrl);
					}
					else
					{
						// Thrown only to reach the catch below, which makes the method return
						// false. The caller then shows the sync error and goes on to save the post
						// to the gallery.
						throw new ApplicationException("The document could not be Synced with SharePoint. Saving to Community Server.");
					}
				}
			}
			catch (Exception ex)
			{
				Page.Trace.Warn("SharePoint Sync", ex.ToString());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Populates a new or existing post with the form's inputs
		/// </summary>
		/// <returns>A post with all the input data reflected in it</returns>
		protected virtual MediaGalleryPost PopulateMediaGalleryPost()
		{
			MediaGallery mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
			MediaGalleryPost post = DataSource as MediaGalleryPost;
			CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

			if ( post != null ) {
				// An existing post is reloaded by id, so saved fields not shown on the form are
				// preserved instead of coming from the cached DataSource.
				post = MediaGalleryPosts.GetMediaGalleryPost( post.PostID, false );
				post.PostMedia = post.Attachment != null ? FileViewers.GetMediaType( post.Attachment, FileViewType.Attachment ) : PostMediaType.None;
			}
			else {
				post = new MediaGalleryPost();
				post.MediaGalleryPostType = MediaGalleryPostType.File;
				post.UserID = csContext.User.UserID;
				post.SectionID = mediaGallery.SectionID;
				post.PostDate = DateTime.Now;
				post.PostMedia = PostMediaType.None;
				// A new post starts approved if the gallery is unmoderated, the user is
				// unmoderated, or the user may create trusted posts. Otherwise it starts
				// unapproved.
				post.IsApproved = !mediaGallery.IsModerated || csContext.User.ModerationLevel == ModerationLevel.Unmoderated || Permissions.ValidatePermissions(mediaGallery, Permission.CreateTrustedPosts, csContext.User);
			}

			// FullControl users override the default approval with the checkbox, for both new and
			// existing posts.
			if ( PublishedCheckBox != null && Permissions.ValidatePermissions(mediaGallery, Permission.FullControl, csContext.User ) ) {
				post.IsApproved = PublishedCheckBox.Checked;
			}

			post.Subject = mediaGalleryPostSubjectTextBox.Text;
			post.Body = mediaGalleryPostBodyEditor.Text;
			post.PostType = PostContentType.Html;

			// if the file already exists on the server, $(this.serverUploadTempInputHidden.ClientID) will have the value of 'Existing'
			Guid fileId = Guid.Empty;
			if ( serverUploadTempInputHidden.Value != "Existing" && !string.IsNullOrEmpty( serverUploadTempInputHidden.Value ) ) {
				fileId = new Guid( serverUploadTempInputHidden.Value );
			}
			// The attachment fields change only when a temporary upload is found for this section
			// and user. Otherwise the post keeps its existing attachment.
			if ( fileId != Guid.Empty ) {
				PostAttachment attachment = PostAttachments.GetTemporaryPostAttachment( fileId, mediaGallery.SectionID, csContext.User.UserID );
				if ( attachment != null ) {
					post.PostMedia = FileViewers.GetMediaType( attachment, FileViewType.Attachment );
					post.Attachment = attachment;
					post.AttachmentFilename = attachment.FileName;
				}
			}

			return post;
		}

		/// <summary>
		/// Gets the HTML of the post to be used in the preview
		/// </summary>
		/// <returns>The HTML of the post to be used in the preview</returns>
		protected string Preview() {
			// The preview builds the post from the current inputs but never saves it.
			MediaGalleryPost post = PopulateMediaGalleryPost();
			MediaGalleryPosts.FormatPost( post );

			if ( PreviewMediaGalleryPostList != null ) {
				List<MediaGalleryPost> posts = new List<MediaGalleryPost>() { post };
				PreviewMediaGalleryPostList.DataSource = posts;
				PreviewMediaGalleryPostList.DataBind();
				
				System.IO.StringWriter stringWriter = new System.IO.StringWriter();
				HtmlTextWriter writer = new HtmlTextWriter( stringWriter );
				PreviewMediaGalleryPostList.RenderControl( writer, false );
				return stringWriter.ToString();
			}

			return string.Empty;
		}

		#region ICallbackEventHandler Members

		/// <summary>
		/// Raises the callback event.
		/// </summary>
		/// <param name="eventArgument">The event argument.</param>
		public void RaiseCallbackEvent( string eventArgument ) {
			_callbackArgument = eventArgument;
		}

		/// <summary>
		/// Gets the callback result if the preview mode is selected
		/// </summary>
		/// <returns>The result of the callback</returns>
		public string GetCallbackResult() {
			// Without a prior RaiseCallbackEvent there is nothing to render. Only the "preview"
			// argument produces output.
			if ( _callbackArgument == null ) return string.Empty;

			// Callbacks run outside the normal render path, so the child controls must be attached
			// before Preview uses them.
			EnsureChildControls();

			switch ( _callbackArgument ) {
				case "preview":
					return Preview();
			}

			return string.Empty;
		}

		#region GetPreviewScript

		/// <summary>
		/// Gets the preview script
		/// </summary>
		/// <param name="callbackScript">The script to execute following the callback</param>
		/// <returns>The preview script which associates the output HTML with the correct container</returns>
		public string GetPreviewScript( string callbackScript ) {
			EnsureChildControls();

			if ( PreviewMediaGalleryPostList != null ) {
				// Clearing __theFormPostData and __theFormPostCollection and then calling
				// WebForm_InitCallback makes the callback re-read the form fields as they are now.
				// Without it the preview would post the values captured when the page loaded. The
				// container is emptied first so a stale preview is not shown while the callback
				// runs.
				return "document.getElementById('" + PreviewMediaGalleryPostList.ContainerId + "').innerHTML=''; __theFormPostData = ''; __theFormPostCollection = new Array(); WebForm_InitCallback(); " + _callbackManager.GetCallbackEventReference( this, "'preview'", "new Function('result', 'document.getElementById(\\'" + PreviewMediaGalleryPostList.ContainerId + "\\').innerHTML=result;" + JavaScript.Encode( callbackScript ?? "" ) + "')", "", "", false );
			}

			return string.Empty;
		}

		#endregion

		#endregion

		/// <summary>
		/// Performs the access and viewability checks for the form with the provided information.
		/// </summary>
		/// <param name="post">The media gallery file post</param>
		/// <param name="mediaGallery">The media gallery</param>
		/// <param name="csContext">The current context information</param>
		protected virtual void AccessCheck( MediaGalleryPost post, MediaGallery mediaGallery, CSContext csContext ) {
			// Editing requires Edit permission on that post, and creating requires Create
			// permission on the gallery. Both the render and submit paths run this check.
			if ( post != null ) 
				Permissions.AccessCheck( mediaGallery, Permission.Edit, csContext.User, post );
			else
				Permissions.AccessCheck( mediaGallery, Permission.Create, csContext.User );
		}
	}
}
