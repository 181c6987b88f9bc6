/*
 * A client-populated moderation menu for a media gallery file post. BindDefaultContent hides the
 * menu from users without Post_Moderate and otherwise fills Parameters. ClientMenuItemFormats
 * describes items whose client display functions test entries of that array (parms) and whose
 * commands and URLs contain {n} placeholders filled from the same array. Approve and Delete post
 * back "Approve:id" or "Delete:id". RaisePostBackEvent routes these to handlers that reload the
 * post, run an access check, act, and then execute SuccessActions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Controls;
using CommunityServer;

namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostModerationPopupMenu : ClientPopulatedPopupMenuBase, IPostBackEventHandler
	{
		private Actions _successActions;
		private MediaGalleryPost _post;

        /// <summary>
        /// SuccessActions is a child control, so it is added to Controls alongside the base
        /// property controls.
        /// </summary>
        protected override void AddPropertyControls()
        {
            if (this.SuccessActions != null)
                this.Controls.Add(this.SuccessActions);

            base.AddPropertyControls();
        }

        protected override List<ClientMenuItemFormat> ClientMenuItemFormats
        {
            get
            {
                MediaGalleryPost post = DataSource as MediaGalleryPost;

                List<ClientMenuItemFormat> items = new List<ClientMenuItemFormat>();

                CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);

                ClientMenuItemFormat itemFormat = new ClientMenuItemFormat();
                // Approve shows only when parms[2], the approved flag, is not 1.
                itemFormat.ClientSideDisplayFunction = "new Function('parms', 'return parms[2] != 1;')";
                itemFormat.Text = ResourceManager.GetString("ModerationMenu_Approve");
                itemFormat.ClientSideCommand = Page.ClientScript.GetPostBackEventReference(this, "Approve:{0}");
                items.Add(itemFormat);

                itemFormat = new ClientMenuItemFormat();
                // parms[9] is the hub application key or an empty string. In JavaScript the empty
                // string is falsy, so gallery posts without a hub get this edit link and hub posts
                // get the next one.
                itemFormat.ClientSideDisplayFunction = "new Function('parms', 'return !parms[9];')";
                itemFormat.Text = ResourceManager.GetString("ModeratePost_EditPost");
                // The URL is built with marker values, which are then replaced by {0} (post ID)
                // and {4} (application key), so the URL builder's format is kept while the values
                // are filled per post.
                itemFormat.NavigateUrl = CommunityServer.MediaGalleries.Components.MediaGalleryUrls.Instance().MediaGalleryPostEdit("##appkey##", 999999).Replace("999999", "{0}").Replace("##appkey##", "{4}");
                items.Add(itemFormat);

                itemFormat = new ClientMenuItemFormat();
                itemFormat.ClientSideDisplayFunction = "new Function('parms', 'return parms[9];')";
                itemFormat.Text = ResourceManager.GetString("ModeratePost_EditPost");
                itemFormat.NavigateUrl = CommunityServer.MediaGalleries.Components.MediaGalleryUrls.Instance().HubMediaGalleryPostEdit("##appkey##", 999999).Replace("999999", "{0}").Replace("##appkey##", "{9}");
                items.Add(itemFormat);

                itemFormat = new ClientMenuItemFormat();
                // Delete shows only when parms[10] is 1, meaning the user holds
                // Moderation_ManageReports.
                itemFormat.ClientSideDisplayFunction = "new Function('parms', 'return parms[10] == 1')";
                itemFormat.Text = ResourceManager.GetString("ModerationMenu_DeletePost");
                itemFormat.ClientSideCommand = "if (confirm('Are you sure you want to delete this post?')) " + this.Page.ClientScript.GetPostBackEventReference(this, "Delete:{0}");
                items.Add(itemFormat);

                itemFormat = new ClientMenuItemFormat();
                itemFormat.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
                itemFormat.Text = ResourceManager.GetString("ModeratePost_EditUser");
                // {6} is the post author's user ID.
                itemFormat.NavigateUrl = Globals.GetSiteUrls().ControlPanelUserEdit(99999).Replace("99999", "{6}");
                items.Add(itemFormat);
                return items;
            }
        }

        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			MediaGalleryPost post = DataSource as MediaGalleryPost;

			if (post == null)
				return;

			CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);
			if (!Permissions.ValidatePermissions(post.Section, Permission.Post_Moderate, context.User))
			{
				// Non-moderators get a hidden menu, and Parameters is never filled.
				AutomatedVisible = false;
				return;
			}

			// The order matters because the client items read entries by index. 0 is the post ID,
			// 1 the section ID, 2 the approved flag, 3 the post level, 4 the application key, 5 a
			// constant "1", 6 the author ID, 7 the author's moderation level, 8 the encoded
			// gallery URL, 9 the hub key or "", and 10 the ManageReports flag.
			Parameters = new string[] { post.PostID.ToString(),
										post.Section.SectionID.ToString(),
										(post.IsApproved ? "1" : "0"),
										post.PostLevel.ToString(),
										post.Section.ApplicationKey,
										"1",
										post.User.UserID.ToString(),
										Convert.ToInt32(post.User.ModerationLevel).ToString(),
										Globals.UrlEncode(MediaGalleryUrls.Instance().ViewMediaGallery(post.Section.ApplicationKey)),
                                        post.Section.Hub == null ? "" :  post.Section.Hub.ApplicationKey,
                                        (Permissions.ValidatePermissions(post.Section, Permission.Moderation_ManageReports, context.User, post) ? "1" : "0")
			};

			base.BindDefaultContent(control, dataItemContainer);
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Description("Defines the action to take after the form is processed successfully")]
		public virtual Actions SuccessActions {
			get {
				return this._successActions;
			}
			set {
				// The old Actions control is removed before the new one is added, so only the
				// current value remains a child.
				if ((this._successActions != null)) {
					this.Controls.Remove(this._successActions);
				}

				this._successActions = value;

				if ((this._successActions != null)) {
					this.Controls.Add(this._successActions);
				}
			}
		}

        public override object DataSource
        {
            get
            {
                if (_post == null)
                {
                    // Lazily falls back to the current post from context and caches it in _post.
                    _post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
                }
                return _post;
            }
            set
            {
                if (value is MediaGalleryPost)
                {
                    MediaGalleryPost post = value as MediaGalleryPost;
                    // Only file posts are accepted; comments are rejected here.
                    if (post.MediaGalleryPostType != MediaGalleryPostType.File)
                        throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");

                    _post = post;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
                }
            }
        }

        private void Approve_Click(string commandArgument)
		{
			// The ID comes from the postback argument and int.Parse throws if it is not numeric.
			// The post is reloaded instead of trusting the bound DataSource.
			int postID = int.Parse(commandArgument);

			MediaGalleryPost post = MediaGalleryPosts.GetMediaGalleryPost(postID);
			if(post == null)
				return;

			// When Section is not populated on the loaded post, the gallery is fetched by
			// SectionID.
			MediaGallery section = (MediaGallery)post.Section ?? CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(post.SectionID);

			CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);
			Permissions.AccessCheck(section, Permission.Post_Moderate, context.User, post);

			Moderate.ApprovePost(postID);

			if (SuccessActions != null)
				SuccessActions.Execute(this, null);
		}

		private void Delete_Click(string commandArgument)
		{
			int postID = int.Parse(commandArgument);

			MediaGalleryPost post = MediaGalleryPosts.GetMediaGalleryPost(postID);
			if(post == null)
				return;

			MediaGallery section = (MediaGallery)post.Section ?? CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(post.SectionID);

			CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);
			// Delete is checked against Moderation_ManageReports, the same permission that sets
			// parms[10] for showing the item.
			Permissions.AccessCheck(section, Permission.Moderation_ManageReports, context.User, post);

			MediaGalleryPosts.Delete(post);

			if (SuccessActions != null)
				SuccessActions.Execute(this, null);
		}

		public void RaisePostBackEvent(string eventArgument)
		{
			// Splitting at the first colon turns "Delete:17" into ["Delete","17"]. Unknown
			// commands do nothing.
			string[] commandParts = eventArgument.Split(new char[] { ':' }, 2);

			switch (commandParts[0])
			{
				case "Approve":
					Approve_Click(commandParts[1]);
					break;
				case "Delete":
					Delete_Click(commandParts[1]);
					break;
			}
		}
	}
}
