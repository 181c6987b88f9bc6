/*
 * Lists posts carrying the current tag with paging, and removes that tag from posts named in the
 * query string. On the first load, the action is applied before the post list is fetched, so
 * removed posts drop out of the same response. GetActionUrl builds links back to this page that
 * carry the tag, the action and the post IDs.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServerWeb.ControlPanel.Moderation
{
    public class TagPosts : BaseModerationPage
    {
        protected Repeater thePosts;
        protected Pager pager;
        private CSContext context = CSContext.Current;

        protected override void OnInit(System.EventArgs e)
        {
            InitializeComponent();

            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Uses the user's "CPPageSize" attribute, falling back to 10 when SafeInt cannot use it.
        /// </summary>
        public int DefaultPageSize
        {
            get
            {
                return Globals.SafeInt(CurrentUser.GetExtendedAttribute("CPPageSize"), 10);
            }
        }
        
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Attached on every load, but the handler does nothing.
            thePosts.ItemCreated += new RepeaterItemEventHandler(thePosts_ItemCreated);
            
            JavaScript.RegisterRefresh(this.Page);

            if (!Page.IsPostBack)
            {
                string Action = Request.QueryString["action"];
                if (Action != null)
                    HandleActions(Action);

                pager.PageSize = Globals.SafeInt(CurrentUser.GetExtendedAttribute("CPPageSize"), 10);

                // The query uses all context tags, while removal and GetFilteredUrl use only the
                // first tag.
                SearchResultSet srs = Tags.GetPostsMatchingTags(ApplicationType.Post, context.Tags, pager.PageIndex, pager.PageSize, true, false);

                pager.TotalRecords = srs.TotalRecords;

                thePosts.DataSource = srs.Posts;
                thePosts.DataBind();
            }
        }

        private void HandleActions(string action)
        {
            // Nothing happens unless both the action and the postids value are present.
            if (action != null && Request.QueryString["postids"] != null)
            {
                action = action.ToLower();
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                string s = Request.QueryString["postids"];
                // Each comma-separated ID goes through int.Parse, which throws on an empty or
                // non-numeric entry. For example, "12,15" gives [12, 15].
                foreach (string id in s.Split(','))
                {
                    al.Add(int.Parse(id));
                }

                int[] intArray = (int[])al.ToArray(typeof(int));

                switch (action)
                {
                    // Only "remove" is handled, and because the action was lowercased "Remove"
                    // also matches. Any other action does nothing.
                    case "remove":
                        foreach (int pId in intArray)
                        {
                            ForumPost p = Posts.GetPost(pId, context.User.UserID, false, false, true);
                            if (p.Categories != null && p.Categories.Length > 0)
                            {
                                System.Collections.ArrayList tags = new System.Collections.ArrayList();
                                bool foundMatch = false;
                                foreach (string cat in p.Categories)
                                {
                                    // Matches the first context tag case-sensitively, and posts
                                    // without that tag are left unchanged.
                                    if (string.Compare(cat, context.Tags[0], false) != 0)
                                    {
                                        tags.Add(cat);
                                    }
                                    else
                                    {
                                        foundMatch = true;
                                    }
                                }

                                if (foundMatch)
                                {
                                    p.Categories = (string[])tags.ToArray(typeof(string));
                                    Posts.UpdatePost(p, context.User.UserID);
                                }
                            }
                        }
                        break;
                }
            }
        }

        #region Paging Routines

        public string GetFilteredUrl()
        {
            string url = "{0}?Tags={1}";

            // Only the first context tag goes into the URL, encoded as a path component.
            url = string.Format(url, Request.Path, Globals.UrlEncodePathComponent(context.Tags[0]));

            return url;
        }

        #endregion


        protected string GetActionUrl(string action, object PostID)
        {
            // For example, action "remove" and post ID 42 give
            // "<path>?Tags=<tag>&action=remove&postids=42".
            return GetFilteredUrl() + "&action=" + action + "&postids=" + PostID.ToString();
        }

        private void thePosts_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
        }


    }
}
