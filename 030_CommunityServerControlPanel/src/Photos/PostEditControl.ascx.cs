/*
 * Edits an existing gallery picture post or creates a new one from an upload. Page_Load stores the
 * current context and post id and turns on the upload validator only for new posts. On the first
 * plain request it calls Bind, which fills the form from the existing post or from the gallery's
 * defaults. Save is called from outside after Load. It validates the page, rejects a name already
 * taken, copies the form back into a post, and then either creates the picture from a temporary
 * upload after quota checks or updates the post. PreviewPost and PreviewAttachment serve AJAX
 * previews, and the Yes/No helpers move toggles between the post and radio lists found by ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Valbeto.Glow;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;

using Valbeto.MailGateway.Common;
using static Valbeto.Registration.Licensing;

using ComponentArt.Web;
using ComponentArt.Web.UI;
using DropDownList = System.Web.UI.WebControls.DropDownList;
using PlaceHolder = System.Web.UI.WebControls.PlaceHolder;
using PostAttachmentMetaData = CommunityServer.Components.PostAttachment;

namespace CommunityServer.ControlPanel.Photos
{
    public class PostEditControl : CommunityServer.ControlPanel.UI.BaseGalleryControl
    {
    	protected Literal PreviewTitle;
    	protected Literal PreviewBody;
    	protected HtmlGenericControl Preview;

        protected CommunityServer.Controls.Editor PostBody;

        protected TextBox postName;
        protected TextBox postExcerpt;

        protected CommunityServer.ControlPanel.Controls.CommentModerationDropDownList ModerationDDL;
        protected CommunityServer.ControlPanel.Controls.GalleryImage Galleryimage1;
        protected CustomValidator pictureDataValidator;
        protected RequiredFieldValidator postSubjectValidator;
        protected RegularExpressionValidator vRegexPostName;
        protected CategoryChecklistControl CategoryChecklist1;
        protected DateTimeSelector DatePicker;
        protected CommunityServer.ControlPanel.Controls.DropDownRange HourPicker;
        protected CommunityServer.ControlPanel.Controls.DropDownRange MinutePicker;
        protected DropDownList AMPM;
        protected CommunityServer.ControlPanel.Controls.Modal Modal1;
        protected CommunityServer.ControlPanel.Controls.Modal Modal2;
        /// <summary>
        /// Copied from the context in Page_Load; Bind and Save read context.PostID directly
        /// instead.
        /// </summary>
        protected int PostID;
        protected CommunityServer.ControlPanel.Controls.FeedbackNotificationDropDownList NotificationType;
        protected CommunityServer.Controls.Script Script1;
        protected Panel ExistingAttachmentPanel;
        protected Panel ServerUploadPanel;
        protected Literal ExistingFileName;
        protected System.Web.UI.HtmlControls.HtmlInputHidden ServeruploadtempID;
        protected TextBox ServerFriendlyFileName;
        protected TextBox ServerFileName;
        protected CommunityServer.Controls.Script Script2;
    	protected CommunityServer.ControlPanel.Controls.StatusMessage Status;
    	

		protected PlaceHolder AlbumSelectionContainer, TagSelectionContainer;
		protected CommunityServer.ControlPanel.Controls.TagEditor Tags;
		/// <summary>
		/// Set in Page_Load and read by Bind and Save, so Save must only run after Load has
		/// happened.
		/// </summary>
		protected CommunityServer.Components.CSContext context;

		private void Page_Load( object sender, System.EventArgs e )
        {
			// Registers this control for AJAX callbacks so its AjaxMethod-marked methods can be
			// called from the page.
			CommunityServer.Components.AjaxManager.Register(this, "PostEditControl");

			context = CSContext.Current;
            PostID = context.PostID;

            PanelPage.IsInEdit = true;

            // Only a new post (PostID 0 or below) must come with an uploaded picture; an existing
            // post can be saved without a new file.
            pictureDataValidator.Enabled = ( context.PostID <= 0 );

            if(!Page.IsPostBack && !GalleryPage.IsCallBack)
                Bind();

            // Runs on every request, postbacks included, so the client-side upload check is always
            // registered.
            ValidatePictureDataClient();
       }

       private void Bind()
        {
            GalleryPost post = null;

            // Inject the posting regex validator to match the server side validation.
            vRegexPostName.ValidationExpression = CommunityServer.Galleries.Components.GalleryPosts.PostNamePattern;
            vRegexPostName.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Photos_PostEdit_Name_RegexValidator");

            // More than one gallery owner makes the notify-all-owners toggle visible; see
            // SetYesNo.
            bool multOwners = ( CurrentGallery.OwnerArray.Length > 1 );

			if ( context.PostID > 0 )
			{
				// If the id matches no post, the whole fill is skipped and the form keeps its
				// markup defaults.
				post = CommunityServer.Galleries.Components.GalleryPosts.GetPicture(context.PostID, true);

				if (post != null)
				{
					PostBody.Text = post.Body;
					postExcerpt.Text = post.Excerpt;

					postName.Text = post.Name;
					// FindByValue must find the post's moderation type among the list items;
					// otherwise setting Selected fails on a null item.
					ModerationDDL.Items.FindByValue(post.ModerationType.ToString() ).Selected = true;

					// Stored dates are shown in the user's time; Save converts back with
					// ConvertToServerTime.
					SetDate(UserTime.ConvertToUserTime( post.PostDate));
                	NotificationType.SelectedValue = post.FeedbackNotificationType;

                	Galleryimage1.GalleryPost = post;
                	Galleryimage1.PostID = post.PostID;
                	Galleryimage1.NavigateUrl = CommunityServer.Galleries.Components.GalleryUrls.Instance().ViewPicture(CurrentGallery.ApplicationKey, post);
                	Galleryimage1.DataBind();        

                	
					// With no attachment file name the existing-file panel is hidden; with a name,
					// it is shown only if the attachment record loads.
					if(Globals.IsNullorEmpty(post.AttachmentFilename))
                	{
                		ExistingAttachmentPanel.Visible = false;
                	}
                	else
                	{
                		
                		PostAttachmentMetaData att = post.Attachment;
                		
                		if(att != null)
                		{
							ExistingAttachmentPanel.Visible = true;
							ExistingFileName.Text = att.FileName;
							// The friendly name box is filled from the post subject, and Save
							// writes the box back into Subject.
							ServerFriendlyFileName.Text = Globals.HtmlDecode(post.Subject);
						}
					}

					// Allow-replies is passed as the inverse of IsLocked; PopulateFromYesNo
					// applies the same inversion when saving.
					SetYesNo(
						post.PostConfig,
						post.IsApproved,
						(!post.IsLocked),
						post.EnableAllOwnerNotification,
						post.EnableRatings,
						post.EnableTrackBacks,
						multOwners );

					// Galleries using gallery categories pick albums in the checklist and hide
					// tags; any other type hides albums and edits tags, showing the picture's
					// categories as tag names.
					if( CurrentGallery.CategorizationType == CategorizationType.GalleryCategory )
					{
						CategoryChecklist1.SelectedNodes = CommunityServer.Galleries.Components.GalleryPosts.GetPictureCategories( post );
						TagSelectionContainer.Visible = false;
					}
					else
					{
						PopulateCategories();
						Tags.SelectedTags = GetTagNamesFromCategories( CommunityServer.Galleries.Components.GalleryPosts.GetPictureCategories( post ) );
						AlbumSelectionContainer.Visible = false;
					}
				}
			}
			else
			{
				// New posts start from gallery defaults: published, notify-all-owners off, and the
				// remaining toggles from gallery settings.
				ExistingAttachmentPanel.Visible = false;

                ModerationDDL.Items.FindByValue(CurrentGallery.ModerationTypeDefault.ToString()).Selected = true;
                SetDate(UserTime.CurrentUserTime);
                SetYesNo(
                    CurrentGallery.DefaultPostConfig,
                    true,
                    CurrentGallery.EnableCommentsDefault,
                    false,
                    CurrentGallery.EnableRatingsDefault,
                    CurrentGallery.EnableTrackbacksDefault,
                    multOwners );

				// The "cid" query value wins over "categoryid"; with neither present, -1 is passed
				// to preselect the checklist.
				int cid = context.GetIntFromQueryString("cid", context.GetIntFromQueryString("categoryid", -1) );
				CategoryChecklist1.SetSingleSelectedNode(cid, GalleryPage.CurrentGallery.SectionID);

				if( CurrentGallery.CategorizationType == CategorizationType.GalleryCategory)
				{
					TagSelectionContainer.Visible = false;
				}
				else
				{
					AlbumSelectionContainer.Visible = false;
					PopulateCategories();
				}
			}
        }

		private string[] GetTagNamesFromCategories(List<PostCategory> categories)
		{
			// Names are copied in list order; an empty list yields an empty array.
			string[] s = new string[categories.Count];
			int i = 0;
			foreach( PostCategory c in categories )
			{
				s[i] = c.Name;
				i++;
			}
			return s;
		}

		private void PopulateCategories()
		{
			// Loads the section's categories as the available tags; both the edit and the new path
			// call this whenever tags are in use.
			Tags.AvailableTags = PostCategories.GetCategories( CurrentGallery.SectionID, true, true );
		}


		/// <summary>
		/// Gets the toggle for the specified YesNoRadioButtonList.
		/// </summary>
        private bool GetYesNo( string ynID )
        {
            // The control must exist under that ID and be a YesNoRadioButtonList; otherwise the
            // cast yields null and reading SelectedValue throws.
            return ( FindControl( ynID ) as CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ).SelectedValue;
        }

        private void PopulateFromYesNo( CommunityServer.Galleries.Components.GalleryPost post )
        {
			bool cotype = ( this.PostType == GalleryPostType.Community );
            // The replies toggle is stored inverted as IsLocked, so Yes means the post is not
            // locked.
            post.IsLocked = (!GetYesNo( "ynEnableReplies" ));
            post.IsApproved = GetYesNo( "ynPublished" );
            post.EnableRatings = GetYesNo( "ynEnableRatings" );
            post.EnableTrackBacks = GetYesNo( "ynEnableTrackBacks" );
            post.EnableOrderPrints = GetYesNo( "ynEnableOrderPrints" );
            post.EnableAllOwnerNotification = GetYesNo( "ynNotifyAllOwners" );
        }


		/// <summary>
		/// Sets the toggle for the specified YesNoRadioButtonList.
		/// </summary>
		private void EnableYesNo( string ynID, bool Selected, bool enable )
		{
            // A control missing under this ID is skipped without error.
            CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ctrl = FindControl( ynID ) as CommunityServer.ControlPanel.Controls.YesNoRadioButtonList;
			if ( ctrl != null )
			{
				ctrl.SelectedValue		= Selected;
				if ( !enable )
				{
					// A toggle that is not enabled still gets its value but is hidden through its
					// row control, whose ID is the toggle ID plus "_row".
					FindControl( ynID + "_row" ).Visible = false;
				}
			}
		}


        private void SetYesNo(
            CommunityServer.Galleries.Components.GalleryPostConfig gc,
            bool isPublished,
            bool allowReplies,
            bool notifyAllOwners,
            bool rate,
            bool track,
            bool hasMultipleOwners )
        {
			// Only community posts show the aggregate, community and syndicate toggles; for other
			// post types those rows are hidden.
			bool cotype = ( this.PostType == GalleryPostType.Community );

            EnableYesNo( "ynEnableReplies", allowReplies, true );
            EnableYesNo( "ynPublished", isPublished, true );
            EnableYesNo( "ynAggregatePost", CommunityServer.Components.PostConfigHelper.IsPostConfigSelected( gc, CommunityServer.Galleries.Components.GalleryPostConfig.Aggregated ), cotype );
            EnableYesNo( "ynCommunity", CommunityServer.Components.PostConfigHelper.IsPostConfigSelected( gc, CommunityServer.Galleries.Components.GalleryPostConfig.Featured ), cotype );
            EnableYesNo( "ynSyndicateExcerpt", CommunityServer.Components.PostConfigHelper.IsPostConfigSelected( gc, CommunityServer.Galleries.Components.GalleryPostConfig.Syndicated ), cotype );
            
            // Order prints always starts from the gallery default, not the post's value, and is
            // shown only when the gallery allows overriding it.
            EnableYesNo( "ynEnableOrderPrints", CurrentGallery.EnableOrderPrintsDefault, CurrentGallery.EnableOrderPrintsOverride );
            EnableYesNo( "ynEnableRatings", rate, CurrentGallery.EnableRatingsOverride );
            EnableYesNo( "ynEnableTrackBacks", track, CurrentGallery.EnableTrackbacksOverride );
            // Shown only when the gallery has more than one owner.
            EnableYesNo( "ynNotifyAllOwners", notifyAllOwners, hasMultipleOwners );
        }
	
		#region Web Form Designer generated code
		/// <summary>
		/// Raises <see cref="System.Web.UI.Control.Init"/>.
		/// </summary>
		/// <param name="e"><see cref="EventArgs"></see> instance containing the
		/// event data.</param>
		override protected void OnInit(EventArgs e)
		{
			// Attaches Page_Load before the base Init runs.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler( this.Page_Load );
		}
		#endregion

		/// <summary>
		/// Saves the picture. Returns the selected category ID if successful, and -2 if validation failed.
		/// </summary>
		public int Save()
		{
			// All validators, including the picture-upload one for new posts, must pass before
			// anything is read or saved.
			if(!Page.IsValid)
				return -2;

			CommunityServer.Galleries.Components.GalleryPost post = null;

			/*
			 * Decides if it is an added post or an existing one modifed the case in which it was modifed.
			 */

			if(context.PostID > 0)
			{
				// it was an existing post which was being modifed.
				// get a handle of the gallery post
				post = CommunityServer.Galleries.Components.GalleryPosts.GetPicture(context.PostID);
			}
			else
			{
				// it is a new post which is going to be added to the picture galllery:
				post = new CommunityServer.Galleries.Components.GalleryPost();
				// A new post belongs to the current user and is placed as a top-level post in the
				// current gallery.
				post.Username = context.User.Username;
				post.SectionID = CurrentGallery.SectionID;
				post.ParentID = 0;
				
				post.GalleryPostType  = PostType;

				// indicate to the service layer that this is a new post.
				post.PostID = -1;
			}

			/*******************************************
			 *		Checks wheter the name of the posting is valid or not
			 *		validations: 1) is the posting name valid (only specific chars are allowed)
			 *					 2) is there any picture with the same name (case insensitive)
			 *********************************************/

			if( postName.Text.Length > 0)
			{
				// make sure that the specified posting id is unique:
				CommunityServer.Galleries.Components.GalleryThreadQuery threadQuery = new CommunityServer.Galleries.Components.GalleryThreadQuery();
				// Searches pictures by this name, including those in inactive sections; an empty
				// name skips the search entirely.
				threadQuery.PostName = postName.Text;
				threadQuery.RequireSectionIsActive = false;

				CommunityServer.Components.ThreadSet ts = CommunityServer.Galleries.Components.GalleryPosts.GetPictures(threadQuery, false);

				// Only the first match is compared; for a new post the id is -1, so any existing
				// match counts as a duplicate.
				if( ts.TotalRecords > 0 )
				{
					// there are already other posts with the same name
					int existingpostid = ts.Threads[0].PostID;

					// is this the same post?
					if(existingpostid != post.PostID)
					{
						// The duplicate is reported through the status control, and the method
						// returns -2, the same value used for failed validation.
						Status.Success = false;
						Status.ResourceName = "Weblog_Exception_DuplicatePostName";
						Status.Visible = true;
						return -2;
					}
				}

			}	
			/***********************************************/

			post.Name = postName.Text;
			// The subject comes from the friendly file name box.
			post.Subject = ServerFriendlyFileName.Text;
			post.Excerpt = postExcerpt.Text;
			post.Body = PostBody.Text;
	
			post.PostType = PostContentType.Text;
			post.FormattedBody = null;

			PopulateFromYesNo(post);

			// Set Categories
			if( CurrentGallery.CategorizationType == CategorizationType.GalleryCategory )
				post.Categories = CategoryChecklist1.SelectedNodeNames();
			else
				post.Categories = Tags.SelectedTags;

			// The parse is case-sensitive, so the list's values must match the enum names exactly
			// or this throws.
			post.ModerationType		= (CommunityServer.Components.CommentModerationType)System.Enum.Parse(typeof(CommunityServer.Components.CommentModerationType), this.ModerationDDL.SelectedValue, false);

			// UserTime keeps the time as picked by the user; PostDate holds the same moment
			// converted to server time.
			post.UserTime = GetDate();
			post.PostDate = UserTime.ConvertToServerTime( GetDate() );
	
			post.FeedbackNotificationType = NotificationType.SelectedValue;

			/*'*********************************************************************************************************************
			'		Handles the attachments
			'*********************************************************************************************************************/
			PostAttachment tempAtt = null;

			// server upload
			if(!Globals.IsNullorEmpty(ServeruploadtempID.Value))
			{
				GalleryAttachmentSettings gset = GalleryConfiguration.Instance().AttachmentSettings;
				
				// The hidden field holds the temporary upload's GUID; a value that is not a GUID
				// makes this constructor throw a FormatException.
				Guid uid = new Guid( ServeruploadtempID.Value );
				// Hands the upload id, friendly name, post id, section and user to
				// ToggleTemporary; a non-null result routes the save to picture creation below.
				tempAtt = PostAttachments.ToggleTemporary( uid, ServerFriendlyFileName.Text, post.PostID, CurrentGallery.SectionID, context.User.UserID, 0, 0, true );
			}

			/*******************************************
			 *	if there was an attachment we need to make sure the quota values are adjusted
			 ***********************************************/
			if(tempAtt != null)
			{
				// Both quota checks run against this freshly loaded gallery, and the disk check
				// adds the upload's length.
				Gallery parentGallery = CommunityServer.Galleries.Galleries.GetGallery( CurrentGallery.SectionID, true, false );
				
				if( !GalleryPosts.ValidateImageQuota(parentGallery) )
				{
					Status.Success = false;
					Status.ResourceName = "CP_Photos_PostEdit_ImageQuota_Exceeded";
					Status.Visible = true;
					return -2;
				}

				if( !GalleryPosts.ValidateDiskQuota(parentGallery, tempAtt.Length ) )
				{
					Status.Success = false;
					Status.ResourceName = "CP_Photos_PostEdit_DiskQuota_Exceeded";
					Status.Visible = true;
					return -2;
				}

				// Reached only when both quotas pass; the picture is created from the post and the
				// upload, then scaled with the gallery's thumbnail settings.
				GalleryPosts.CreatePicture ( CurrentGallery.SectionID, post, tempAtt);

				// scale the pictures
				ImageHandling.ScalePicture(post, CurrentGallery.GetThumbnailSettings() );
			}
			else
			{
				// there daesnt seem to be any attachments
				GalleryPosts.UpdatePicture ( post );
			}


			// The caller gets the "cid" query value, or the first checked album when "cid" is
			// absent.
			int categoryID = context.GetIntFromQueryString("cid", -1);

			if( categoryID == -1)
				categoryID = CategoryChecklist1.GetFirstSelectedNodeID();


			// expire the gallery categories cache
			PostCategories.ExpireCategoryCache(post.SectionID);

			// set the default values into cookie
			HttpCookie uploadDetails = Request.Cookies["UploadDetails"];
			if(uploadDetails != null)
			{
				// Setting the expiry 30 days in the past and resending the cookie makes the
				// browser drop UploadDetails.
				uploadDetails.Expires = DateTime.Now.AddDays(-30);
				Response.Cookies.Add(uploadDetails);
			}

			return categoryID;
		}


		private void SetDate(DateTime dt)
        {
            DatePicker.DateTime = dt;
            // Converts to 12-hour form. Hour 0 shows as 12 with AMPM index 0, 12 stays 12 with
            // index 1, and 15 becomes 3 with index 1. Hours 1 to 11 leave the AMPM selection as it
            // was.
            int hr = dt.Hour;

            if (hr == 0)
            {
                hr = 12;
                AMPM.SelectedIndex = 0;
            }
            else if (hr == 12)
            {
                AMPM.SelectedIndex = 1;
            }
            else if (hr > 12)
            {
                hr = hr - 12;
                AMPM.SelectedIndex = 1;
            }

            HourPicker.SetSelected( hr );
            MinutePicker.SetSelected( dt.Minute );
        }

        private DateTime GetDate()
        {
            int min = MinutePicker.GetSelected;
            int hr = HourPicker.GetSelected;

            // Inverse of SetDate: 12 AM gives hour 0, 12 PM stays 12, and 3 PM gives 15.
            if (AMPM.SelectedValue == "AM")
            {
                if (hr == 12)
                {
                    hr = 0;
                }
            }
            else
            {
                if (hr != 12)
                {
                    hr = hr + 12;
                }
            }
            DateTime dtSelected = DatePicker.DateTime;

            // Seconds are always zero; year, month and day come from DatePicker.
            return new DateTime(dtSelected.Year, DatePicker.DateTime.Month, DatePicker.DateTime.Day, hr, min, 0);
        }


    	/**
    	 * AJAX Methods
    	 * 
    	 * SEE ALSO: CommunityServer.Galleries.Components.GalleryPost.PreviewFormat()
    	 **/
    	 
        // pre-save HTML preview
        [AjaxMethod(IncludeControlValuesWithCallBack = false)]
        public string PreviewPost(string text)
        {
            // A throwaway post is used only to run the preview formatter on the given text;
            // nothing is saved.
            CommunityServer.Galleries.Components.GalleryPost post = new CommunityServer.Galleries.Components.GalleryPost();

            post.Body = text;
            post.Subject = null;
            
            CommunityServer.Galleries.Components.GalleryPosts.PreviewFormat(post);

            // Returns the formatted body that PreviewFormat set on the post.
            return post.FormattedBody;
        }


		// preview the attached picture
		[AjaxMethod(IncludeControlValuesWithCallBack = false)]
		public string PreviewAttachment(string AttachmentID)
		{
			// Placeholder values until the id is resolved; the returned markup below is rebuilt
			// from ImageUrl and Title alone.
			string ImageUrl = "noimg.gif";
			string Title = "No Image";

			int MaxHeight = 200;
			int MaxWidth = 300;

			string outpt = "<img src=\"{0}\" width={1} height={2} alt=\"{3}\" />";

			outpt = String.Format(outpt, ImageUrl, MaxWidth, MaxHeight, Title);

			// A numeric id names an existing post and shows its secondary thumbnail; anything else
			// is read as the GUID of a temporary upload.
			if (IsInteger(AttachmentID))
			{
				CommunityServer.Galleries.Components.GalleryPost gp = CommunityServer.Galleries.Components.GalleryPosts.GetPicture(Int32.Parse(AttachmentID));

				ImageUrl = CommunityServer.Galleries.Components.GalleryUrls.Instance().SecondaryThumbnailURL( gp );
				Title = Globals.HtmlDecode(gp.Subject);
			}
			else
			{
				Guid attachID = new Guid ( AttachmentID );
				ImageUrl = CommunityServer.Galleries.Components.GalleryUrls.Instance().ViewTempAttachment( CurrentGallery.ApplicationKey, attachID );
				Title = "";
			}

			// Both values are attribute-encoded before going into the img tag.
			outpt = "<img src=\"" + HttpUtility.HtmlAttributeEncode(ImageUrl) + "\" alt=\"" + HttpUtility.HtmlAttributeEncode(Title) + "\" />";
			return outpt;
		}

		private bool IsInteger(string i)
		{
			try
			{
				// Any parse failure (null, overflow or non-digits) yields false; for example "42"
				// gives true and "abc" gives false.
				int.Parse(i);
				return true;
			}
			catch
			{
				return false;
			}
		}

		#region Validation
		protected void ValidatePictureData(object sender, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// Server-side check: valid only when the hidden temporary upload id is non-empty.
			args.IsValid = (ServeruploadtempID.Value.ToString().Length > 0);
		}

		private void ValidatePictureDataClient()
		{
			// for client side validation:

			string scr =
				"<script type=\"text/javascript\">\r\n" +
				"\t\t\t\t// <![CDATA[\r\n" +
				"\t\t\t\tfunction CheckFileUploadID(sender, args)\r\n" +
				"\t\t\t\t{\r\n" +
				"\t\t\t\t\tvar objTempID = document.getElementById('" + ServeruploadtempID.ClientID + "');\r\n" +
				"\t\t\t\t\tvar len = 0;\r\n" +
				"\t\t\t\t\tif (objTempID != null) \r\n" +
				"\t\t\t\t\t{\r\n" +
				"\t\t\t\t\t\tlen = objTempID.value.length;\r\n" +
				"\t\t\t\t\t}\r\n" +
				"\t\r\n" +
				"\t\t\t\t\targs.IsValid = len > 0;\r\n" +
				"\r\n" +
				"\t\t\t\t}\r\n" +
				"\t\t\t\t// ]]>\r\n" +
				"\t\t\t\t</script>";

			// The script defines CheckFileUploadID, the browser counterpart of
			// ValidatePictureData, which reads the same hidden field by its ClientID.
			CSControlUtility.Instance().RegisterClientScriptBlock( this, typeof( PostEditControl ), "ValidatePictureDataClient", scr, false );
		}
		#endregion

	}
}
