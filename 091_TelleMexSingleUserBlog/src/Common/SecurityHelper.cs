using System;
using System.Web;
using System.Xml;

namespace TelleMex.SingleUserBlog.Common
{
    /// <summary>
    /// Who may do what: the blog has one owner, the signed-in user whose name is the configured
    /// login name (Globals.UserLoginName); everyone else is a reader.
    /// </summary>
    public static class SecurityHelper
    {
        public static bool CurrentUserIsBlogOwner
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context != null && context.User != null
                    && context.User.Identity.IsAuthenticated
                    && context.User.Identity.Name == Globals.UserLoginName;
            }
        }

        /// <summary>
        /// The owner sees every post; a reader only approved (published) posts. A post missing from
        /// the index is visible to no reader. A post without an approval mark counts as approved
        /// unless moderation is required, as for a new ModeratedItem.
        /// </summary>
        public static bool UserCanViewPost(string postId)
        {
            if (CurrentUserIsBlogOwner)
                return true;

            XmlDocument doc = FileHelper.GetDataIndex(Globals.BlogIndexDataFolderPath);
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("Post"))
            {
                XmlAttribute id = node.Attributes["id"];
                if (id != null && id.Value == postId)
                {
                    XmlAttribute approved = node.Attributes["isApproved"];
                    return approved == null ? !Globals.ModerationRequired : Convert.ToBoolean(approved.Value);
                }
            }
            return false;
        }
    }
}
