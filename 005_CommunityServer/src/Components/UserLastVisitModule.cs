using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Components
{
    public class UserLastVisitModule : CommunityServer.Components.ICSModule
    {
        public UserLastVisitModule()
        {

        }

        public void Init(CSApplication csa, System.Xml.XmlNode node)
        {
            csa.UserKnown += new CSUserEventHandler(csa_UserKnown);
        }

        void csa_UserKnown(User user, CSEventArgs e)
        {
            UserCookie userCookie = new UserCookie(user);

            // The cookie is per user; while it is present, the last visit is not updated again.
            string cookieName = "CommunityServer-LastVisitUpdated-" + user.UserID.ToString();

            HttpContext context = HttpContext.Current;

            HttpCookie cookie = context.Request.Cookies[cookieName];

            if (cookie == null)
            {
                userCookie.UpdateLastVisit();

                // No expiry is set, so this is a session cookie and the last visit updates once
                // per browser session.
                cookie = new HttpCookie(cookieName);

                context.Response.Cookies.Add(cookie);
            }

            // Recent activity is updated on every request where the user is known.
            userCookie.UpdateMostRecentActivity();
        }
    }
}
