/*
 * Binds one blog post's properties into a templated control. The post is resolved from the page
 * context on first use unless one is assigned. GetPropertyValue handles a few property names
 * (body, excerpt, points, host address, bio) and passes the rest to the base. The body case
 * switches to GetExcerpt inside list items and may count a page view. GetExcerpt turns on the
 * truncation ellipsis whenever it shortens text, and GetHyperLink builds the link chosen by
 * LinkTo, using hub URLs for blogs in a hub and hiding the control when a link is not allowed.
 */
using System;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace CommunityServer.Blogs.Controls
{
    public class WeblogPostData : ObjectDataBase
    {
        /// <summary>
        /// Cached post, filled from context on the first DataSource read or by the setter.
        /// </summary>
        private WeblogPost _weblogPost;

		#region Protected Methods

		protected override object GetPropertyValue(string property)
        {
            if (!string.IsNullOrEmpty(property) && DataSource != null)
            {
                WeblogPost post = DataSource as WeblogPost;

                // Property names are matched case-insensitively. An empty name, a missing post or
                // any name not listed here falls through to the base implementation.
                switch (property.ToLower())
                {
                    case "body":
                    case "formattedbody":
                        //in databinder pages like gallery, PostType wouldnt be defined in viewstate... going after the control binding gets this.
                        Control bindingControl = WeblogControlUtility.Instance().GetControlBinding<WeblogPost>(this);
                        // Inside a repeater or data grid item, articles and posts set to display
                        // an excerpt return the excerpt instead of the full body and never reach
                        // the view-count increment.
                        if (bindingControl != null && (bindingControl is RepeaterItem || bindingControl is DataGridItem))
                        {
                            if (post.BlogPostType == BlogPostType.Article || post.DisplayExcerpt)
                            {
                                return GetExcerpt();
                            }
                        }
                        
                        //i.e. individual article pages... for weblog posts this is done later to prevent double incrementing
                        if (IncrementViewCount && TruncateAt < 0)
                        {
                            // A view is counted only when IncrementViewCount is on and TruncateAt
                            // is below zero, meaning the full body is being shown.
                            WeblogControlUtility.Instance().IncrementViewsCount(Page, post);                           
                        }

                        return post.RenderedBody(PostTarget.Browser);
                    
                    case "excerpt":
                        return GetExcerpt();
                    case "points":
                        return Formatter.PostPoints(post, false);
                    case "userhostaddress":
						return Formatter.PostIPAddress(post, false);
                    case "bio":
                        return post.Bio;
                }
            }

            return base.GetPropertyValue(property);
        }

        protected virtual string GetExcerpt()
        {
            WeblogPost post = DataSource as WeblogPost;
            // Excerpt sources are tried in order: the post's own excerpt, then the text before a
            // "<!--more-->" marker when the text_more setting is on, then the tag-stripped
            // rendered body cut to ExcerptSize.
            if (post.HasExcerpt)
            {
                EnableTruncationEllipsis = true;
                return post.Excerpt;
            }

            int autoTruncationIndex;

            // The marker split uses FormattedBody, so HTML before the marker is kept. For example,
            // a marker at index 120 returns characters 0 to 119 and turns the ellipsis on.
            if (((WeblogPost) DataSource).GetBool("text_more", false) && (autoTruncationIndex = post.FormattedBody.IndexOf("<!--more-->")) > -1)
            {
                EnableTruncationEllipsis = true;
                return post.FormattedBody.Substring(0, autoTruncationIndex);
            }

            // HTML is stripped before truncating, so the length limit counts text only.
            string body = Formatter.RemoveHtml(post.RenderedBody(PostTarget.Browser));
            string truncatedBody = Formatter.MaxLength(body, post.ExcerptSize);

            // The ellipsis is enabled only when truncation removed text. If MaxLength returns 250
            // of 500 characters the ellipsis is on; if it returns the whole body it stays off.
            if (truncatedBody.Length < body.Length)
            {
                EnableTruncationEllipsis = true;
                body = truncatedBody;
            }

            return body;
        }

        protected override string FormatProperty(string property, object value)
		{
			// For usertime the value must be a DateTime, because the cast throws otherwise.
			// DateTime.MinValue counts as no date and renders as empty. Without FormatString the
			// site formatter is used and honours IncludeTimeInDate; with one, standard DateTime
			// formatting applies.
			if(property.ToLower() == "usertime")
			{
				DateTime time = (DateTime)value;
                if (time == DateTime.MinValue)
                {
                    return string.Empty;
                }
                else if (string.IsNullOrEmpty(FormatString))
                {
                    return Formatter.FormatDate(time, IncludeTimeInDate, false);
				}
				else
				{
					return time.ToString(FormatString);
				}
			}

			return base.FormatProperty(property, value);
		}

		protected override HyperLink GetHyperLink()
		{
            // Returns null when LinkTo is Nothing, no post is bound, or the chosen case declines.
            // Most declining cases also set AutomatedVisible to false to hide the control, while
            // AuthorUrl and Email just return null.
            HyperLink hyperLink = null;
            if (LinkTo != WeblogPostLinkTo.Nothing)
			{
                WeblogPost post = DataSource as WeblogPost;
                if (post != null)
				{
                    // The blog is looked up from the post's SectionID. Blogs in a hub get
                    // hub-level URLs keyed by the hub's application key.
                    Weblog weblog = Weblogs.GetWeblog(post.SectionID);
                    
                    CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);
					switch (LinkTo)
					{
						case WeblogPostLinkTo.RssComments:
                            // A comment feed link needs comments enabled, RSS comment feeds
                            // enabled and the post unlocked.
                            if (weblog.EnableCommentsOverride && weblog.EnableRssCommentFeedsOverride && !post.IsLocked)
							{
                                hyperLink = new HyperLink();
                                if (weblog.Hub == null)
                                {
                                    // If anonymous users can read the blog, the plain feed URL is
                                    // used. Otherwise the feed is offered only with secure
                                    // syndication, as a URL formatted with a token for the current
                                    // user; without it the control is hidden.
                                    if (Permissions.ValidatePermissions(weblog, Permission.Read, Users.GetAnonymousUser(true)))
                                    {
                                        hyperLink.NavigateUrl = BlogUrls.Instance().RssComments(weblog.ApplicationKey, post.PostID);
                                    }
                                    else
                                    {
                                        if (csContext.SiteSettings.EnableSecureSyndication)
                                        {
                                            hyperLink.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().RssComments(weblog.ApplicationKey, post.PostID), csContext.User);
                                        }
                                        else
                                        {
                                            AutomatedVisible = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // Hub feeds skip the anonymous-read check and always require
                                    // secure syndication.
                                    if (csContext.SiteSettings.EnableSecureSyndication)
                                    {
                                        hyperLink.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().HubRssComments(weblog.Hub.ApplicationKey, post.PostID), csContext.User);
                                    }
                                    else
                                    {
                                        AutomatedVisible = false;
                                    }
                                }
							}
							else
							{
								AutomatedVisible = false;
							}
							break;
						case WeblogPostLinkTo.CommentsPage:
						case WeblogPostLinkTo.PostComments:
                            // Because && binds tighter than ||, the link shows when comments are
                            // enabled on an unlocked post, or when the post already has replies.
                            // For example, a locked post with 3 replies still gets a link.
                            if (weblog.EnableCommentsOverride && !post.IsLocked || post.Replies > 0)
							{
								hyperLink = new HyperLink();
                                if (weblog.Hub == null)
                                {
                                    hyperLink.NavigateUrl = BlogUrls.Instance().PostComments(post, weblog);
                                }
                                else
                                {
                                    hyperLink.NavigateUrl = BlogUrls.Instance().HubPostComments(weblog.Hub.ApplicationKey, post);
                                }
							}
							else
							{
								AutomatedVisible = false;
							}
							break;
						case WeblogPostLinkTo.Post:
							hyperLink = new HyperLink();
                            if (weblog.Hub == null)
                            {
                                hyperLink.NavigateUrl = BlogUrls.Instance().Post(post);
                            }
                            else
                            {
                                hyperLink.NavigateUrl = BlogUrls.Instance().HubPost(weblog.Hub.ApplicationKey, post);
                            }
							break;
						case WeblogPostLinkTo.PostEditor:
                            // IgnoreLinkPermissions bypasses the check that the current user has
                            // write permission on the blog.
                            if (IgnoreLinkPermissions || Permissions.ValidatePermissions(weblog, Permission.Write, csContext.User))
							{
                                hyperLink = new HyperLink();
                                if (weblog.Hub == null)
                                {
                                    hyperLink.NavigateUrl = BlogUrls.Instance().PostEditor(weblog.SectionID, post.PostID);
                                }
                                else
                                {
                                    hyperLink.NavigateUrl = BlogUrls.Instance().HubEditPost(weblog.Hub.ApplicationKey, post.PostID);
                                }
							}
							else
							{
								AutomatedVisible = false;
							}
							break;
						case WeblogPostLinkTo.ReferralToPost:
                            // Referral links have no hub form, so a blog in a hub throws instead
                            // of returning null.
                            if (weblog.Hub != null)
                            {
                                throw new InvalidOperationException("The 'ReferralToPost' link is not valid for blogs within hubs");
                            }
                            hyperLink = new HyperLink();
							hyperLink.NavigateUrl = BlogUrls.Instance().ReferralToPost(weblog.SectionID, post.PostID);
							break;
                        case WeblogPostLinkTo.AuthorUrl:
                            if (!string.IsNullOrEmpty(post.AuthorUrl))
                            {
                                hyperLink = new HyperLink();
                                hyperLink.NavigateUrl = post.AuthorUrl;
                            }
                            break;
                        case WeblogPostLinkTo.Email:
                            // The author is looked up by UserID, and only their public email is
                            // linked; an empty email yields no link.
                            string email = Users.GetUser(post.UserID, false, true).Profile.PublicEmail;
                            if (!string.IsNullOrEmpty(email))
                            {
                                hyperLink = new HyperLink();
                                hyperLink.NavigateUrl = "mailto:" + email;
                            }
                            break;
                        case WeblogPostLinkTo.TrackbackPingUrl:
                            // Trackback ping URLs also have no hub form and throw for a blog in a
                            // hub.
                            if (weblog.Hub != null)
                            {
                                throw new InvalidOperationException("The 'TrackbackPingUrl' link is not valid for blogs within hubs");
                            }
                            hyperLink = new HyperLink();
                            hyperLink.NavigateUrl = BlogUrls.Instance().TrackbackPingUrl(weblog.ApplicationKey, post.PostID);
                            break;
					}
				}
			}

			return hyperLink;
		}

		#endregion


		#region Public Properties
		
        public override object DataSource
        {
            get
            {
                if (_weblogPost == null)
                {
                    _weblogPost = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
                }
                
                return _weblogPost;
            }
            set
            {
                if (value is WeblogPost)
                {
                    WeblogPost post = value as WeblogPost;
                    // The setter accepts only Post or Article posts. Null, a non-post value or any
                    // other post type throws InvalidCastException and keeps the cached value.
                    if (post.BlogPostType != BlogPostType.Article && post.BlogPostType != BlogPostType.Post)
                    {
                        throw new InvalidCastException("DataSource must be a valid WeblogPost of type Post or Article");
                    }
                    _weblogPost = post;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid WeblogPost object");
                }
            }
		}
		
        public WeblogPostLinkTo LinkTo
		{
            // Kept in ViewState and Nothing when unset, which makes GetHyperLink return null.
            get { return (WeblogPostLinkTo)(ViewState["LinkTo"] ?? WeblogPostLinkTo.Nothing); }
            set { ViewState["LinkTo"] = value; }
		}

        public bool IncrementViewCount
        {
            // Off unless set; it is read only by the body case of GetPropertyValue.
            get { return (bool)(ViewState["IncrementViewCount"] ?? false); }
            set { ViewState["IncrementViewCount"] = value; } 
        }

		#endregion
	}
}
