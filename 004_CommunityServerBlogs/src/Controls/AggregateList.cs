/*
 * Renders a paged list of posts gathered from several weblogs, using a templated Repeater with the
 * ID "Posts" and an optional pager with the ID "PostsPager". AttachChildControls has to run first,
 * because it finds both controls and hooks the per-row handler. The caller then sets DataSource,
 * the paging numbers and the display options, and calls DataBind. DataBind binds the repeater and
 * passes the paging values on to the pager. For each post row, posts_ItemDataBound fills whichever
 * optional template controls the row contains and skips the ones that are absent.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using PlaceHolder = System.Web.UI.WebControls.PlaceHolder;

namespace CommunityServer.Blogs.Controls
{
    public class AggregateList : WeblogBaseTemplatedWebControl
    {
        /// <summary>
        /// Repeater with the ID "Posts", assigned in AttachChildControls and then used by both
        /// DataBind and the row handler.
        /// </summary>
        private Repeater posts;
        /// <summary>
        /// Pager with the ID "PostsPager"; when the template has none, this is null and the paging
        /// properties have no effect.
        /// </summary>
        private IPagedControl postPager;

        /// <summary>
        /// Configuration read once per control instance; it provides the truncation switch and the
        /// size limit for aggregate post bodies.
        /// </summary>
        private WeblogConfiguration config = WeblogConfiguration.Instance();

        /// <summary>
        /// The default of -1, like any value that is zero or less, shows titles in full; only a
        /// positive value shortens them.
        /// </summary>
        private int titleTextLength = -1;
        public int TitleTextLength
        {
            get{ return titleTextLength; }
            set{ titleTextLength = value; }
        }

        /// <summary>
        /// TotalRecords, PageIndex and PageSize are only copied onto the pager in DataBind; this
        /// control does not slice the data source itself.
        /// </summary>
        int _totalRecords;
        public int TotalRecords
        {
            get { return _totalRecords; }
            set { _totalRecords = value; }
        }

        int _pageIndex;
        public int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        int _pageSize;
        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        bool _enablePager = true;
        public bool EnablePaging
        {
            get { return _enablePager; }
            set { _enablePager = value; }
        }

        /// <summary>
        /// Shows or hides the "CommentCountBox" table cell in every post row.
        /// </summary>
        bool showCommentCount = true;
        public bool ShowCommentCount
        {
            get { return showCommentCount; }
            set { showCommentCount = value; }
        }

        /// <summary>
        /// Whatever is assigned here goes straight to the Repeater; items that are not WeblogPost
        /// instances are bound but left unfilled by the row handler.
        /// </summary>
        object _dataSource;
        public object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        public override void DataBind()
        {
            // The base binding always runs; when DataSource is null, both the repeater and the
            // pager are left as they were.
            base.DataBind();

            if (DataSource == null)
                return;

            posts.DataSource = DataSource;
            posts.DataBind();

            if (postPager != null)
            {
                // With paging enabled the pager receives all three numbers; with paging disabled
                // it is hidden instead.
                if (EnablePaging)
                {
                    postPager.Visible = true;
                    postPager.PageSize = PageSize;
                    postPager.PageIndex = PageIndex;
                    postPager.TotalRecords = TotalRecords;
                }
                else
                {
                    postPager.Visible = false;
                }
            }
        }

        /// <summary>
        /// Precondition: the template must contain a Repeater with the ID "Posts", because the
        /// handler is attached to it without a check. The pager is optional.
        /// </summary>
        protected override void AttachChildControls()
        {
            posts = this.FindControl("Posts") as Repeater;
            postPager = this.FindControl("PostsPager") as IPagedControl;

            posts.ItemDataBound += new RepeaterItemEventHandler(posts_ItemDataBound);
        }

        private void posts_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator rows carry no post, so only Item and AlternatingItem
            // rows are filled.
            if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
                return;

            WeblogPost post = e.Item.DataItem as WeblogPost;

            if (post == null)
                return;

            HtmlTableCell tCell = e.Item.FindControl("CommentCountBox") as HtmlTableCell;
            if (tCell != null)
                tCell.Visible = ShowCommentCount;

            // Checks to see if the post is External
            // If external, it will change the username to the Channel the post was aggregated off
            //	otherwise, just display the author name

            HyperLink titleLink = e.Item.FindControl("TitleLink") as HyperLink;
            // A positive TitleTextLength shortens the link text with CheckStringLength, puts the
            // full subject in the tooltip, and prefers the post's own TitleUrl over the weblog
            // permalink. Otherwise the full subject links to the permalink and TitleUrl is
            // ignored.
            if(TitleTextLength > 0)
            {
                titleLink.Text = CommunityServer.Components.Formatter.CheckStringLength(post.Subject, TitleTextLength);
                titleLink.NavigateUrl = Globals.IsNullorEmpty(post.TitleUrl)
                    ? BlogUrls.Instance().Post( post )
                    : post.TitleUrl;
                titleLink.ToolTip = post.Subject;
            }
            else
            {
                titleLink.Text = post.Subject;
                titleLink.NavigateUrl = BlogUrls.Instance().Post(post);
            }

            Literal body = e.Item.FindControl("Body") as Literal;
            if (body != null)
            {
                // When truncation is on, the excerpt is used, or the aggregate-rendered body if
                // there is no excerpt. HTML is stripped down to AggregatePostSize and "..." is
                // always appended. When truncation is off, the rendered body is shown unchanged.
                if (config.TruncateAggregatePost)
                {
                    if (post.HasExcerpt)
                        body.Text = Formatter.RemoveHtml( post.Excerpt, config.AggregatePostSize ) + "...";
                    else
                        body.Text = Formatter.RemoveHtml( post.RenderedBody(PostTarget.Aggregate), config.AggregatePostSize ) + "...";
                }
                else
                    body.Text = post.RenderedBody(PostTarget.Aggregate);
            }

            HyperLink user = e.Item.FindControl("User") as HyperLink;
            if (user != null)
            {
                // An external (aggregated) post shows SubmittedUserName linked to its
                // "channel_link" extended attribute, and the byline resource switches to
                // Weblog_Aggregate_From. A local post shows the author's display name linked to
                // their profile.
                if (post.IsExternal)
                {
                    user.Text = post.SubmittedUserName;
                    user.NavigateUrl = post.GetExtendedAttribute("channel_link");
                    ResourceControl rc = e.Item.FindControl("PostByResource") as ResourceControl;
                    if (rc != null)
                        rc.ResourceName = "Weblog_Aggregate_From";
                }
                else
                {
                    user.Text = post.DisplayName;
                    user.NavigateUrl = SiteUrls.Instance().UserProfile(post.AuthorID);
                }
            }

            HyperLink blog = e.Item.FindControl("Blog") as HyperLink;
            if (blog != null)
            {
                blog.Text = post.Weblog.Name;
                // Links to the home page of the weblog that owns the post's section, through that
                // section's ApplicationKey.
                blog.NavigateUrl = BlogUrls.Instance().HomePage(post.Section.ApplicationKey);
            }

            HyperLink commentsLink = e.Item.FindControl("CommentsLink") as HyperLink;
            if (commentsLink != null)
            {
                commentsLink.NavigateUrl = BlogUrls.Instance().Post( post ) + "#comments";
                // The reply count appears only when the weblog has both EnableCommentsOverride and
                // EnableCommentsDefault set and the post is not locked; otherwise "0" is shown.
                // For example, a locked post with 12 replies displays 0 in the resource's format
                // string.
                commentsLink.Text = string.Format(ResourceManager.GetString("Weblog_EntryList_Comments"), (post.Weblog.EnableCommentsOverride && post.Weblog.EnableCommentsDefault && !post.IsLocked) ? post.Replies.ToString() : "0");
            }

            HyperLink commentLink = e.Item.FindControl("Comment") as HyperLink;
            if (commentLink != null)
            {
                // Link to the comments anchor with fixed text and no count.
                commentLink.NavigateUrl = BlogUrls.Instance().Post(post) + "#comments";
                commentLink.Text = ResourceManager.GetString("Weblog_EntryList_Comment");
            }

            HyperLink commentCount = e.Item.FindControl("CommentCount") as HyperLink;
            if (commentCount != null)
            {
                commentCount.NavigateUrl = BlogUrls.Instance().Post(post) + "#comments";
                // Applies the same visibility rule as the CommentsLink text, but writes the bare
                // number.
                commentCount.Text = (post.Weblog.EnableCommentsOverride && post.Weblog.EnableCommentsDefault && !post.IsLocked) ? post.Replies.ToString() : "0";
            }

            Literal posted = e.Item.FindControl("Posted") as Literal;
            if (posted != null)
                posted.Text = Formatter.FormatAgoDate( post.PostDate );

            HyperLink titleImage = e.Item.FindControl("linkImage") as HyperLink;
            if (titleImage != null)
            {
                // Reuses the NavigateUrl already set on the title link above, so this step depends
                // on the title block running first.
                titleImage.NavigateUrl = titleLink.NavigateUrl;
                titleImage.ToolTip = post.Subject;
            }

            CommunityServer.Controls.UserAvatar ua = e.Item.FindControl("Avatar") as CommunityServer.Controls.UserAvatar;
            // Fetches the author's user record by AuthorID for the avatar.
            if (ua != null)
                ua.DataSource = Users.GetUser(post.AuthorID, false);

            BlogRatePost ratings = e.Item.FindControl("Ratings") as BlogRatePost;
            if (ratings != null)
            {
                // Shows the post's average rating and vote count in display-only mode.
                ratings.Visible = true;
                ratings.CurrentRating = post.RatingAverage;
                ratings.CurrentVotes = post.TotalRatings;
                ratings.IsReadOnly = true;
            }

            HyperLink viewsLink = e.Item.FindControl("ViewsLink") as HyperLink;
            if (viewsLink != null)
            {
                viewsLink.NavigateUrl = BlogUrls.Instance().Post( post );
                // Fills the post's view count into the Weblog_EntryList_Views format string.
                viewsLink.Text = string.Format(ResourceManager.GetString("Weblog_EntryList_Views"), post.Views.ToString());
            }

            PlaceHolder tagsList = e.Item.FindControl("TagsList") as PlaceHolder;
            if (tagsList != null)
            {
                // With tags a, b, c the placeholder receives: title resource, link a, delimiter,
                // link b, delimiter, link c. The delimiter is added only before the second and
                // later tags. With no tags, the placeholder is hidden.
                if (post.Categories != null && post.Categories.Length > 0)
                {
                    tagsList.Controls.Add( new LiteralControl( ResourceManager.GetString( "TagListTitle" ) ) );
                    for (int i=0; i<post.Categories.Length; i++)
                    {
                        string tag = post.Categories[i];

                        if (i > 0)
                            tagsList.Controls.Add( new LiteralControl( ResourceManager.GetString( "TagListDelimiter" ) ) );

                        HyperLink tagLink = new HyperLink();
                        tagLink.NavigateUrl = SiteUrls.Instance().TagsBrowser(tag);
                        tagLink.Text = tag;
                        // Marks each link with rel="tag" for tag-aware consumers.
                        tagLink.Attributes.Add("rel", "tag");
                        tagsList.Controls.Add (tagLink);
                    }
                }
                else
                    tagsList.Visible = false;
            }
        }
    }
}
