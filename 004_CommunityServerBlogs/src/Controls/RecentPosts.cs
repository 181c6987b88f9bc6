/*
 * Lists links to the most recent posts of the current weblog in the Repeater "PostList".
 * AttachChildControls does all the work, with no separate DataBind. It queries the first page of
 * posts sized by IndividualPostCount, keeps at most PostCount of them, and binds them. Link text
 * is shortened to PostLength. When there are no posts, child controls are cleared and the control
 * is hidden.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    public class RecentPosts : WeblogThemedControl
    {
        private Repeater postList;

        protected override void AttachChildControls()
        {
            this.postList = this.FindControl("PostList") as Repeater;

            if (this.postList != null)
            {
                this.postList.ItemDataBound += new RepeaterItemEventHandler(postList_ItemDataBound);

                // Asks for only the first page of this weblog's Post-type entries with the
                // IsAggregated configuration.
                BlogThreadQuery query = BlogThreadQuery.CreateNewSingleBlogQuery(CurrentWeblog.SectionID);
                query.BlogPostType = BlogPostType.Post;
                query.PostConfig = BlogPostConfig.IsAggregated;
                query.FirstPageOnly = true;
                query.PageSize = WeblogConfiguration.Instance().IndividualPostCount;

                ThreadSet posts = WeblogPosts.GetBlogThreads(query, true , false);

                if (posts == null || posts.Threads.Count == 0)
                {
                    this.Controls.Clear();
                    this.Visible = false;
                    return;
                }

                // For example, if the query returns 10 posts and PostCount is 5, the first 5 are
                // copied into a new array and bound. When PostCount or fewer come back, the whole
                // thread list is bound.
                if (posts.Threads.Count > this.PostCount)
                {
                    WeblogPost[] croppedPosts = new WeblogPost[this.PostCount];
                    posts.Threads.CopyTo(0,croppedPosts,0,this.PostCount);
                    this.postList.DataSource = croppedPosts;
                }
                else
                {
                    this.postList.DataSource = posts.Threads;
                }
                this.postList.DataBind();
            }
        }

        /// <summary>
        /// Kept in ViewState. The attribute only informs designers; the getter's fallback of 5 is
        /// what applies when the value is unset.
        /// </summary>
        [DefaultValue(5)]
        public virtual int PostCount
        {
            get
            {
                object val = ViewState["PostCount"];
                if ( val != null )
                    return (int)val;

                return 5;
            }

            set{ ViewState["PostCount"] = value; }
        }

        /// <summary>
        /// Maximum subject length for link text, kept in ViewState, with a fallback of 100
        /// characters.
        /// </summary>
        [DefaultValue(100)]
        public virtual int PostLength
        {
            get
            {
                object val = ViewState["PostLength"];
                if ( val != null )
                    return (int)val;

                return 100;
            }

            set{ ViewState["PostLength"] = value; }
        }

        private void postList_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
                return;

            WeblogPost post = e.Item.DataItem as WeblogPost;
            if (post != null)
            {
                HyperLink link = e.Item.FindControl( "Link" ) as HyperLink;

                if (link != null)
                {
                    link.NavigateUrl = BlogUrls.Instance().Post( post, CurrentWeblog );
                    // The subject is cut by Formatter.MaxLength to PostLength.
                    link.Text = Formatter.MaxLength( post.Subject, PostLength );
                }
            }
        }
    }
}
