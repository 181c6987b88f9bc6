/*
 * Supplies the current forum post's display values and links to a data-bound control.
 * GetPropertyValue handles body, points, host address and edit notes itself. It hides the body
 * from users without Read permission, can bump the view count, and appends an inline image for a
 * supported attachment; any other property name goes to the base class. GetHyperLink builds a URL
 * from LinkTo, using the hub URL builders whenever the post's forum has a Hub, and sets
 * AutomatedVisible to false when a case's permission or state check fails. DataSource is resolved
 * from the current context on first read and cached, while LinkTo and IncrementViewCount are kept
 * in ViewState.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ForumPostData : ObjectDataBase
	{
		/// <summary>
		/// The property name is matched case-insensitively through ToLower; a null or empty name,
		/// or a null DataSource, goes straight to the base implementation.
		/// </summary>
		protected override object GetPropertyValue(string property)
		{
            if ((!string.IsNullOrEmpty(property)) && (this.DataSource != null))
            {
                // The DataSource setter accepts only ForumPost and the getter fills from
                // GetCurrentForumPost, so the non-null DataSource checked above is a ForumPost
                // here.
                Discussions.Components.ForumPost forumPost = this.DataSource as Discussions.Components.ForumPost;

                // Uses the forum already attached to the post when there is one, and otherwise
                // loads it by the post's SectionID.
                Discussions.Components.Forum forum = forumPost.Forum ?? Discussions.Components.Forums.GetForum(forumPost.SectionID);

                switch (property.ToLower())
                {
                    // Both "formattedbody" and "body" return the body rendered for a web page, not
                    // the raw stored field.
                    case "formattedbody":
                    case "body":
                        // If they don't have read rights, then don't show the body
                        if (!CommunityServer.Components.Permissions.ValidatePermissions(forum, Permission.Read, ForumControlUtility.Instance().GetCurrentCSContext(Page).User))
                            return string.Empty;

                        // The view count goes up only when IncrementViewCount is set and
                        // TruncateAt is below zero, and only after the Read check above has
                        // passed.
                        if (IncrementViewCount && TruncateAt < 0)
                            ForumControlUtility.Instance().IncrementViewsCount(Page, forumPost);

						// The body is rendered for PostTarget.WebPage; an image tag may be
						// appended to it below.
						string html = forumPost.RenderedBody(PostTarget.WebPage);

						// Is there an inlined attachment for this post? If so...
						if (!string.IsNullOrEmpty(forumPost.AttachmentFilename))
						{
							// ...if this is the first call for this post then setup the attachment.  We have to
							// do this since these two fields are not retrieved with the post in one big query.
							if (forumPost.Attachment == null)
								forumPost.Attachment = CommunityServer.Components.PostAttachments.GetPostAttachtment(forumPost.PostID);

							// check to see if they want to see the image inlined
							Discussions.Components.ForumConfiguration config = Discussions.Components.ForumConfiguration.Instance();
							// Inlining needs both the feature switch and a non-empty list of
							// supported types.
							if (config.EnableInlinedImages)
							{
								if (!string.IsNullOrEmpty(config.SupportedInlinedImageTypes))
								{
									// The extension is everything after the last dot; with no dot,
									// LastIndexOf gives -1, so the whole filename is used. For
									// example, "photo.JPG" gives "JPG", which is lowercased to
									// "jpg" below.
									string extension = forumPost.AttachmentFilename.Substring(forumPost.AttachmentFilename.LastIndexOf(".") + 1);
									// A filename that ends in a dot yields an empty extension, so
									// no image is inlined.
									if (extension != null && extension != string.Empty)
									{
									    extension = extension.ToLower();
										// Entries are split on ';' and compared exactly with the
										// lowercased extension, so "jpg;png" matches, while "JPG"
										// or " png" never would.
										foreach (string type in config.SupportedInlinedImageTypes.Split(';'))
										{
											if (extension == type)
											{
                                                string dimensions="";
                                                // IE below version 7 gets a single height or width
                                                // attribute for whichever configured limit is larger
                                                // (height 300 and width 400 give width="400"). Other
                                                // browsers get both limits as max-height and
                                                // max-width CSS.
                                                if (Page.Request.Browser.IsBrowser("IE") && Page.Request.Browser.MajorVersion < 7)
                                                {
                                                    if (config.InlinedImageHeight > config.InlinedImageWidth)
                                                        dimensions = " style=\"border:0;\" height=\"" + config.InlinedImageHeight + "\"";
                                                    else
                                                        dimensions = " style=\"border:0;\" width=\"" + config.InlinedImageWidth + "\"";
                                                }
                                                else
                                                    dimensions = " style=\"border:0;max-height:" + config.InlinedImageHeight + "px;max-width:" + config.InlinedImageWidth + "px;\"";
												// FireFox and Opera ignore width and height attributes but respond to max-height and max-width css properties.
												// Of course, IE7 and IE8 are broken in that they should respect max-height max-width but they go by the element's
												// height and width attributes instead.
												html +=
                                                    string.Format("<br /><a href=\"{0}\" target=\"_blank\"><img src=\"{0}\"{1}></a>",
                                                                  forumPost.Attachment.Url, dimensions);
												// Stops at the first matching type, so the image is
												// appended at most once.
												break;
											}
										}
									}
								}
							}
						}

						// Returns the rendered body, with the attachment image appended when one
						// was inlined.
						return html;

                    // Points and the poster's IP address are produced by Formatter, which is
                    // passed false as its second argument.
                    case "points":
                        return CommunityServer.Components.Formatter.PostPoints(forumPost, false);

                    case "userhostaddress":
                        return CommunityServer.Components.Formatter.PostIPAddress(forumPost, false);

                    // Edit notes are shown only to signed-in forum administrators or moderators;
                    // newlines become "<br />\n" so they break lines in HTML. Everyone else, and
                    // posts without notes, get an empty string.
                    case "editnotes":
                        CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(Page);
                        if (!context.User.IsAnonymous
                            && (context.User.IsForumAdministrator || context.User.IsModerator))
                        {
                            if (((Discussions.Components.ForumPost)forumPost).EditNotes != null)
                                return ((Discussions.Components.ForumPost)forumPost).EditNotes.Replace("\n", "<br />\n");
                        }
                        return string.Empty;

                }

            }

			// Reached for any property not handled above, and for a null or empty name or a null
			// DataSource.
			return base.GetPropertyValue(property);
		}

		/// <summary>
		/// Returns null when LinkTo is Nothing, when DataSource is not a ForumPost, or when a
		/// case's check fails; each failing case also sets AutomatedVisible to false.
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			HyperLink hyperLink = null;

			if (this.LinkTo != ForumPostLinkTo.Nothing)
			{
				if (this.DataSource is Discussions.Components.ForumPost)
				{
					Discussions.Components.ForumPost forumPost = this.DataSource as Discussions.Components.ForumPost;

			        // Unlike GetPropertyValue, this always loads the forum by SectionID rather
			        // than using forumPost.Forum.
			        Discussions.Components.Forum forum = Discussions.Components.Forums.GetForum(forumPost.SectionID);

					CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

					switch (this.LinkTo)
					{
						case ForumPostLinkTo.Delete:
							// IgnoreLinkPermissions skips only the permission check; the delete
							// URL is still built the same way.
							if (!IgnoreLinkPermissions && !CommunityServer.Components.Permissions.ValidatePermissions(forum, Permission.Delete, context.User, forumPost))
							{
								this.AutomatedVisible = false;
								break;
							}

							// Is this the thread starter, then return to the forum after deleting
							if (forumPost.PostLevel == 1)
							{
								// Deleting a thread starter (PostLevel 1) returns the user to the
								// forum, or to the hub forum, after the delete.
								hyperLink = new HyperLink();

								if (forum.Hub == null)
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().PostDelete(forumPost.PostID, CommunityServer.Components.Globals.UrlEncode(Discussions.Components.ForumUrls.Instance().Forum(forumPost.SectionID)));
								else
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubPostDelete(forum.Hub.ApplicationKey, forumPost.PostID, CommunityServer.Components.Globals.UrlEncode(Discussions.Components.ForumUrls.Instance().HubForum(forum.Hub.ApplicationKey)));
							}
							else
							{
								// Deleting a reply returns the user to its parent post. For
								// example, post 57 under parent 50 gets the URL-encoded return
								// address Post(50) + "#57". The hub version returns to the hub URL
								// for the parent post.
								hyperLink = new HyperLink();
								
								if (forum.Hub == null)
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().PostDelete(
										forumPost.PostID,
										CommunityServer.Components.Globals.UrlEncode(Globals.GetSiteUrls().Post(forumPost.ParentID) + "#" + forumPost.PostID.ToString()));
								else
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubPostDelete(
										forum.Hub.ApplicationKey, 
										forumPost.PostID, 
										CommunityServer.Components.Globals.UrlEncode(Discussions.Components.ForumUrls.Instance().HubPost(forum.Hub.ApplicationKey, forumPost.ThreadID, forumPost.ParentID)));
							}

							break;

						case ForumPostLinkTo.Edit:
							// The non-hub edit URL carries the current raw URL, modified with the
							// post ID, as its return address; the hub edit URL has no return
							// address.
							if (!IgnoreLinkPermissions && !CommunityServer.Components.Permissions.ValidatePermissions(forum, Permission.Edit, context.User, forumPost))
							{
								this.AutomatedVisible = false;
								break;
							}

							hyperLink = new HyperLink();

							if (forum.Hub == null)
								hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().PostEdit(forumPost.PostID, CommunityServer.Components.Globals.UrlEncode(ForumControlUtility.Instance().ApplyUrlModification(context.RawUrl, null, forumPost.PostID.ToString())));
							else
								hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubPostEdit(forum.Hub.ApplicationKey, forumPost.PostID);
							
							break;

						case ForumPostLinkTo.Thread:
							// Thread links are built without any permission check.
							hyperLink = new HyperLink();
							
							if (forum.Hub == null)
								hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().Thread(forumPost.ThreadID);
							else
								hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubThread(forum.Hub.ApplicationKey, forumPost.ThreadID);
							
							break;
						case ForumPostLinkTo.PostInThread:
							hyperLink = new HyperLink();
							
							if (forum.Hub == null)
								hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().PostPermaLink(forumPost.ThreadID, forumPost.PostID);
							else
								hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubPost(forum.Hub.ApplicationKey, forumPost.ThreadID, forumPost.PostID);
							
							// The preview title is set only when both the forum configuration and
							// the user's profile enable post preview popups; RemoveHtml is passed
							// 300.
							if (Discussions.Components.ForumConfiguration.Instance().EnablePostPreviewPopup && context.User.Profile.EnablePostPreviewPopup)
								this.LinkTitleText = Formatter.RemoveHtml(forumPost.FormattedBody, 300);
							
							break;
						case ForumPostLinkTo.PermaLink:
							// PermaLink, Post and PostInThread all produce the same URL; PermaLink
							// just never sets a preview title.
							hyperLink = new HyperLink();
							
							if (forum.Hub == null)
								hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().PostPermaLink(forumPost.ThreadID, forumPost.PostID);
							else
								hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubPost(forum.Hub.ApplicationKey, forumPost.ThreadID, forumPost.PostID);
							
							break;
						case ForumPostLinkTo.Reply:
							// A locked post blocks the reply link unless the user can Moderate or
							// is a forum administrator. IgnoreLinkPermissions bypasses only the
							// Reply check, not the lock rule.
							if ((!forumPost.IsLocked
								|| CommunityServer.Components.Permissions.ValidatePermissions(forum, Permission.Moderate, context.User, forumPost)
								|| context.User.IsForumAdministrator)
								&& (IgnoreLinkPermissions
								|| CommunityServer.Components.Permissions.ValidatePermissions(forum, Permission.Reply, context.User, forumPost)))
							{
								hyperLink = new HyperLink();

								if (forum.Hub == null)
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().PostReply(forumPost.PostID, false);
								else
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubPostReply(forum.Hub.ApplicationKey, forumPost.PostID);
							}
							else
								this.AutomatedVisible = false;

							break;
						case ForumPostLinkTo.ReplyAsSuggestedAnswer:
							// Unlike Reply, a locked post hides this link for everyone, moderators
							// included.
							if (!forumPost.IsLocked
								&& (IgnoreLinkPermissions || CommunityServer.Components.Permissions.ValidatePermissions(forum, Permission.Reply, context.User, forumPost)))
							{
								hyperLink = new HyperLink();

								if (forum.Hub == null)
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().PostReplyAsAnswer(forumPost.PostID, false);
								else
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubPostReplyAsAnswer(forum.Hub.ApplicationKey, forumPost.PostID);
							}
							else
								this.AutomatedVisible = false;

							break;
						case ForumPostLinkTo.Quote:
							// Quote has no lock check; its URL differs from Reply's only by
							// passing true instead of false.
							if (IgnoreLinkPermissions || CommunityServer.Components.Permissions.ValidatePermissions(forum, Permission.Reply, context.User, forumPost))
							{
								hyperLink = new HyperLink();

								if (forum.Hub == null)
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().PostReply(forumPost.PostID, true);
								else
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubPostReply(forum.Hub.ApplicationKey, forumPost.PostID, true);
							}
							else
								this.AutomatedVisible = false;

							break;
						case ForumPostLinkTo.Post:
							hyperLink = new HyperLink();
							
							if (forum.Hub == null)
								hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().PostPermaLink(forumPost.ThreadID, forumPost.PostID);
							else
								hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubPost(forum.Hub.ApplicationKey, forumPost.ThreadID, forumPost.PostID);
							
							if (Discussions.Components.ForumConfiguration.Instance().EnablePostPreviewPopup && context.User.Profile.EnablePostPreviewPopup)
								this.LinkTitleText = Formatter.RemoveHtml(forumPost.FormattedBody, 300);
							
							break;
						case ForumPostLinkTo.ParentPost:
							// Shown only for replies (PostLevel above 1) with a positive ParentID;
							// the link goes to the parent post within the same thread.
							if (forumPost.ParentID > 0 && forumPost.PostLevel > 1)
							{
								hyperLink = new HyperLink();
							
								if (forum.Hub == null)
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().PostPermaLink(forumPost.ThreadID, forumPost.ParentID);
								else
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().HubPost(forum.Hub.ApplicationKey, forumPost.ThreadID, forumPost.ParentID);
							}
							else
								this.AutomatedVisible = false;
							break;
						case ForumPostLinkTo.Report:
							// Needs a signed-in user, unless permissions are ignored, and an
							// existing reported forum. The link targets that forum's section
							// together with this post's ID.
							if (IgnoreLinkPermissions || !context.User.IsAnonymous)
							{
								Discussions.Components.Forum reportedForum = Discussions.Components.Forums.GetReportedForum();
								if (reportedForum != null)
								{
									hyperLink = new HyperLink();
									hyperLink.NavigateUrl = Discussions.Components.ForumUrls.Instance().Report(reportedForum.SectionID, forumPost.PostID);
									// This break leaves the switch before AutomatedVisible is
									// cleared below.
									break;
								}
							}

							this.AutomatedVisible = false;

							break;
						case ForumPostLinkTo.QuickReply:
							// For hub forums, QuickReply throws InvalidOperationException instead
							// of hiding the link.
							if (forum.Hub != null)
								throw new System.InvalidOperationException("The 'QuickReply' link is not valid for forums within hubs");

							// Text link or not?
							if (IgnoreLinkPermissions || CommunityServer.Components.Permissions.ValidatePermissions(forum, Permission.Reply, context.User, forumPost))
							{
								hyperLink = new HyperLink();
								// "#" keeps the browser on the page; the onclick opens a 600 by
								// 400 modal at the QuickReply URL with the post ID appended. The
								// callback reloads the page only when the result is defined and
								// falsy.
								hyperLink.NavigateUrl = "#";
								hyperLink.Attributes["onclick"] = CommunityServer.Controls.ModalHelper.BuildHandler(
									this.Page,
									Discussions.Components.ForumUrls.Instance().QuickReply + forumPost.PostID,
									600,
									400,
									"new Function('result', 'if (result != undefined && !result) { window.location.reload(false); }')",
									true);
							}
							else
								this.AutomatedVisible = false;

							break;
						case ForumPostLinkTo.StartConversation:
							// Needs a signed-in user and conversations enabled in site settings. A
							// refresh script is registered before the 550 by 300 modal handler is
							// built with a "null" callback.
							if (!context.User.IsAnonymous && context.SiteSettings.EnableConversations)
							{
								CommunityServer.Components.JavaScript.RegisterRefresh(Page);

								hyperLink = new HyperLink();
								hyperLink.NavigateUrl = "#";
								hyperLink.Attributes["onclick"] = CommunityServer.Controls.ModalHelper.BuildHandler(
									this.Page,
									CommunityServer.Components.SiteUrls.Instance().CreateConversationAboutPost(forumPost.PostID),
									550,
									300,
									"null");
							}
							else
								this.AutomatedVisible = false;
							break;
					}
				}
			}
			

			return hyperLink;
		}

		/// <summary>
		/// (Get, Set) Represents the source that will be formatted into a CSControlUtility or CSContent object. Implementation should cast the object as a valid object automatically.
		/// </summary>
		public override object DataSource
		{
			// Resolves the post from GetCurrentForumPost on first read and caches it; a null
			// result is looked up again on the next read.
			get 
			{
                if (this._forumPost == null)
                    this._forumPost = ForumControlUtility.Instance().GetCurrentForumPost(this);
                
                return this._forumPost;
			}
			set 
			{
				// Anything that is not a ForumPost, null included, throws InvalidCastException.
				if(value is Discussions.Components.ForumPost)
					this._forumPost = value as Discussions.Components.ForumPost;
				else
					throw new System.InvalidCastException("DataSource must be a valid ForumPost object");
			}
		}
		
		/// <summary>
		/// (Get, Set) The determines the URL destination for the link
		/// </summary>
		public ForumPostLinkTo LinkTo
		{
            // Defaults to Nothing when ViewState holds no value, and persists across postbacks
            // through ViewState.
            get { return (ForumPostLinkTo)(this.ViewState["LinkTo"] ?? ForumPostLinkTo.Nothing); }
			set { this.ViewState["LinkTo"] = value; }
		}

		/// <summary>
		/// (Get. Set) Determines if the posts' viewable count will be increment when rendering if this module is set to show the post information on the page
		/// </summary>
		public bool IncrementViewCount
		{
            // Defaults to false when ViewState holds no value.
            get { return (bool)(this.ViewState["IncrementViewCount"] ?? false); }
            set { this.ViewState["IncrementViewCount"] = value; }
		}

        /// <summary>
        /// Cache for DataSource; it is not stored in ViewState, so it lasts only as long as this
        /// control instance.
        /// </summary>
        private Discussions.Components.ForumPost _forumPost = null;
	}
}
