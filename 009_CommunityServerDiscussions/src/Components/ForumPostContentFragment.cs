/*
 * Renders one configured forum post as a content fragment. The post ID is stored as the integer
 * setting "forumPostID", which GetPropertyGroups declares. AddContentControls, GetFragmentHeader
 * and GetFragmentMoreUrl each reload the post through GetForumPost on every call. When no post can
 * be loaded, no body is added and the header and link come back as empty strings.
 */
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;

using CommunityServer;
using CommunityServer.Controls;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Discussions.Components
{
    public class ForumPostContentFragment : ConfigurableContentFragmentBase
    {
        /// <summary>
        /// Returns the forum post configured for this fragment
        /// </summary>
        public ForumPost GetForumPost()
        {
            // -1 is the fallback when the setting is absent. The declared property defaults to 0.
            // The next check rejects both values.
            int postId = GetIntValue("forumPostID", -1);

            if (postId <= 0)
                return null;

            CSContext csContext = CSContext.Current;
            ForumPost post = null;

            // Any exception from the lookup leaves post null, so callers treat it the same way as
            // an unset ID. The lookup is made with the current user's ID.
            try
            {
                post = Posts.GetPost(postId, csContext.User.UserID, false, false, false);
            }
            catch {}

            return post;
        }

        public override void AddContentControls(Control control)
        {
            ForumPost post = GetForumPost();

            if (post != null)
            {
                // Only the post's formatted body goes into the fragment; the subject is used as
                // the fragment header instead.
                Controls.ForumPostData postBody = new Controls.ForumPostData();
                postBody.DataSource = post;
                postBody.Property = "FormattedBody";

                control.Controls.Add(postBody);
            }
        }

        public override PropertyGroup[] GetPropertyGroups()
        {
            PropertyGroup[] groups = new PropertyGroup[1];
            groups[0] = new PropertyGroup("group", ResourceManager.GetString("Options"), 1);
            // The key "forumPostID" must match the one read in GetForumPost. Its default of 0
            // makes a new fragment show nothing until an ID is entered.
            groups[0].Properties.Add(new Property("forumPostID", ResourceManager.GetString("CF_FeaturedForumPost_PostID"), PropertyType.Integer, 0, ""));

            groups[0].Properties[0].DescriptionText = ResourceManager.GetString("CF_FeaturedForumPost_PostID_Description");

            return groups;
        }

        public override string FragmentName
        {
            get { return ResourceManager.GetString("CF_FeaturedForumPost_Title"); }
        }

        public override string FragmentDescription
        {
            get { return ResourceManager.GetString("CF_FeaturedForumPost_Description"); }
        }

        public override string GetFragmentHeader(Control control)
        {
            ForumPost post = GetForumPost();

            if (post != null)
                return post.Subject;
            else
                return string.Empty;
        }

        public override string GetFragmentMoreUrl(Control control)
        {
            ForumPost post = GetForumPost();

            if (post != null)
            {
                // A post in a forum that belongs to a hub links through the hub's application key;
                // any other post uses the plain thread permalink.
                Forum forum = Forums.GetForum(post.SectionID);
                if (forum.Hub == null)
                    return ForumUrls.Instance().PostPermaLink(post.ThreadID, post.PostID);
                else
                    return ForumUrls.Instance().HubPost(forum.Hub.ApplicationKey, post.ThreadID, post.PostID);
            }
            else
                return string.Empty;
        }

        public override ApplicationType[] GetApplicationTypes()
        {
            // Forum is reported as the single application type for this fragment.
            ApplicationType[] appTypes = new ApplicationType[1];
            appTypes[0] = ApplicationType.Forum;

            return appTypes;
        }
    }
}
