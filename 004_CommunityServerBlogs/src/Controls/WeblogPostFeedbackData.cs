/*
 * Data-binding control that renders fields of one blog feedback item and can wrap them in a link.
 * DataSource resolves lazily from the page context through WeblogControlUtility, and its setter
 * accepts only Comment, PersonalComment or Trackback posts. GetPropertyValue, FormatProperty and
 * GetHyperLink override the ObjectDataBase hooks to special-case rendered bodies, excerpts, dates
 * and author or parent-post links. LinkTo and LinkRel are kept in ViewState.
 */
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	public class WeblogPostFeedbackData : ObjectDataBase
    {
        private WeblogPost _weblogPost;

	    protected override object GetPropertyValue(string property)
		{
			if (!string.IsNullOrEmpty(property) && DataSource != null)
			{
				WeblogPost weblogPost = DataSource as WeblogPost;
				// Property names are matched case-insensitively, and "formattedbody" and "body"
				// both return the body rendered for web controls; names not listed fall through to
				// the base lookup.
				switch (property.ToLower())
				{
					case "formattedbody":
					case "body":
						return weblogPost.RenderedBody(PostTarget.WebControl);
					case "excerpt":
						return GetExcerpt();
					case "points":
						return Formatter.PostPoints(weblogPost, false);
					case "userhostaddress":
						return Formatter.PostIPAddress(weblogPost, false);
				}
			}
			return base.GetPropertyValue(property);
		}

		protected virtual string GetExcerpt()
		{
			WeblogPost post = DataSource as WeblogPost;
			string excerpt;
			
			// Excerpt precedence is the stored excerpt first, then the full rendered body for
			// external posts, and otherwise the rendered body with HTML removed and limited by
			// ExcerptSize.
			if (post.HasExcerpt)
				excerpt = post.Excerpt;
			else if (post.IsExternal)
				excerpt = post.RenderedBody(PostTarget.WebControl);
			else
				excerpt = Formatter.RemoveHtml(post.RenderedBody(PostTarget.WebControl), post.ExcerptSize);

			return excerpt;
		}

		protected override string FormatProperty(string property, object value)
		{
			if (property.ToLower() == "usertime")
			{
				System.DateTime d = (System.DateTime)value;
				// An unset MinValue date renders as empty, and otherwise FormatString, when
				// present, replaces the site date formatter.
				if (d == System.DateTime.MinValue)
					return string.Empty;

				if (string.IsNullOrEmpty(FormatString))
					return Formatter.FormatDate(d, IncludeTimeInDate, false);
				else
					return d.ToString(FormatString);
			}

			return base.FormatProperty(property, value);
		}

		protected override HyperLink GetHyperLink()
		{
		    HyperLink hyperLink = null;
            if (LinkTo != WeblogPostFeedbackLinkTo.Nothing)
            {
                WeblogPost post = DataSource as WeblogPost;
                if (post != null)
                {
                    Weblog blog = Weblogs.GetWeblog(post.SectionID);
                    WeblogControlUtility.Instance().GetCurrentCSContext(this.Page);
                    WeblogConfiguration config = WeblogConfiguration.Instance();
                    switch (LinkTo)
					{
						case WeblogPostFeedbackLinkTo.User:
							// User links go to the title URL when one exists, or else to the
							// author's profile unless the author is anonymous; nofollow is added
							// only for anonymous authors when NoFollow is configured and LinkRel
							// was not set explicitly.
							if (post.HasTitleUrl)
							{
								hyperLink = new HyperLink();
								hyperLink.NavigateUrl = post.TitleUrl;
								if (post.AuthorID == Users.GetAnonymousUser().UserID && ViewState["LinkRel"] == null && config.NoFollow)
									LinkRel = "nofollow";
							}
							else if (post.AuthorID != Users.GetAnonymousUser().UserID)
							{
								hyperLink = new HyperLink();
								hyperLink.NavigateUrl = Globals.GetSiteUrls().UserProfile(post.AuthorID);
							}

							if (hyperLink != null)
							{
								// Comments get the author's display name as a tooltip, and
								// trackbacks get a "TrackBack" title attribute.
								if (post.BlogPostType == BlogPostType.Comment)
									hyperLink.ToolTip = post.DisplayName;
								else if (post.BlogPostType == BlogPostType.Trackback)
									hyperLink.Attributes.Add("title", "TrackBack");
							}
							break;
						case WeblogPostFeedbackLinkTo.Feedback:
							// Feedback links are refused for blogs within a hub; otherwise the
							// parent post is loaded by ParentID, and the URL points at this
							// feedback item within that post.
							if (blog.Hub != null)
								throw new System.InvalidOperationException("The 'RssComments' link is not valid for blogs within hubs");

							WeblogPost weblogPost = WeblogPosts.GetPost(post.ParentID, true, false, true);
							if (weblogPost != null)
							{
								hyperLink = new HyperLink();
								hyperLink.NavigateUrl = BlogUrls.Instance().Post(weblogPost, blog, post);
							}
							break;
					}
				}
			}
			return hyperLink;
		}

	    public override string LinkRel
		{
		    get
			{
				return (this.ViewState["LinkRel"] as string) ?? string.Empty;
			}
			set
			{
				this.ViewState["LinkRel"] = value;
			}
		}

		public override object DataSource
		{
            get
            {
                // The post is resolved from the page context once and cached; a null result is
                // looked up again on the next access.
                if (this._weblogPost == null)
                    this._weblogPost = (WeblogPost)WeblogControlUtility.Instance().GetCurrentWeblogPostFeedback(this);

                return this._weblogPost;
            }
			set
			{
				if (value is WeblogPost)
				{
                    WeblogPost p = value as WeblogPost;
                    if (p.BlogPostType != BlogPostType.Comment && p.BlogPostType != BlogPostType.PersonalComment && p.BlogPostType != BlogPostType.Trackback)
                        throw new System.InvalidCastException("DataSource must be a valid WeblogPost of type Comment, PersonalComment, or Trackback");

                    this._weblogPost = p;
				    return;
				}
				throw new System.InvalidCastException("DataSource must be a valid WeblogPost object");
			}
		}
        public WeblogPostFeedbackLinkTo LinkTo
        {
            get
            {
                object o = this.ViewState["LinkTo"];
                // Defaults to Nothing, so GetHyperLink returns null unless LinkTo is set.
                if (o == null)
                    return WeblogPostFeedbackLinkTo.Nothing;
                return (WeblogPostFeedbackLinkTo)o;
            }
            set
            {
                this.ViewState["LinkTo"] = value;
            }
        }
	}
}
