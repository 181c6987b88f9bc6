namespace CommunityServer.Components
{
    /// <summary>
    /// What the request names of the core (user) pages: the user of a profile-style url
    /// (query UserID, or UserName).
    /// </summary>
    public class CoreContext
    {
        private readonly CSContext csContext;

        public CoreContext(CSContext csContext)
        {
            this.csContext = csContext;
        }

        /// <summary>
        /// The user the url names, or null when it names none (or no such user exists).
        /// </summary>
        public User CurrentUser
        {
            get
            {
                int userID = csContext.GetIntFromQueryString("UserID", -1);
                User user = null;
                if (userID > 0)
                    user = Users.GetUser(userID, false);
                else if (!Globals.IsNullorEmpty(csContext.QueryString["UserName"]))
                    user = Users.GetUser(csContext.QueryString["UserName"]);
                return (user == null || user.IsAnonymous) ? null : user;
            }
        }
    }
}
