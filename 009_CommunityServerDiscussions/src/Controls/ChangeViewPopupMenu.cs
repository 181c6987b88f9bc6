using System;
using System.Collections.Generic;
using System.Text;
using CommunityServer.Controls;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using System.Web;
using System.Web.UI.WebControls;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// A view menu to change post view types in a forum thread.
    /// </summary>
    public class ChangeViewPopupMenu : ClientPopulatedPopupMenuBase
    {
        private Thread _thread = null;

        #region Overrided Methods

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ChangeViewPopupMenu"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public override bool Visible
        {
            get
            {
                // DataSource will be null when the user is an Annonymous user
                if (DataSource == null)
                    return false;
                CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(Page);
                if(context.User.IsAnonymous)
                    return false;
                else
                    return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        /// <summary>
        /// Gets the client menu item formats.
        /// </summary>
        /// <value>The client menu item formats.</value>
        protected override List<ClientMenuItemFormat> ClientMenuItemFormats
        {
            get
            {
                List<ClientMenuItemFormat> formats = new List<ClientMenuItemFormat>();

                ClientMenuItemFormat format = new ClientMenuItemFormat();
                format.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
                format.Text = ResourceManager.GetString("ChangeViewPopupMenu_Flat");
                // 999999 is a marker replaced with {0}, so the client fills in the thread ID from
                // Parameters, set in BindDefaultContent.
                format.NavigateUrl = SiteUrls.Instance().Post(999999, PostViewType.Flat).Replace("999999", "{0}");
                format.Target = "_top";
                formats.Add(format);

                format = new ClientMenuItemFormat();
                format.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
                format.Text = ResourceManager.GetString("ChangeViewPopupMenu_Threaded");
                format.NavigateUrl = SiteUrls.Instance().Post(999999, PostViewType.Threaded).Replace("999999", "{0}");
                format.Target = "_top";
                formats.Add(format);

                return formats;
            }
        }

        /// <summary>
        /// Binds the default content.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataItemContainer">The data item container.</param>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            Thread thread = DataSource as Thread;
            if (thread != null)
            {
                // Hub forums are rejected outright because these URLs come from SiteUrls rather
                // than the hub URL helpers.
                if (thread.Section.Hub != null)
                {
                    throw new InvalidOperationException("The ChangeViewPopupMenu control is not supported by Forums in Hubs");
                }
                this.Parameters = new string[] { thread.ThreadID.ToString() };
                base.BindDefaultContent(control, dataItemContainer);
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public override object DataSource
        {
            get
            {
                // The thread is resolved from the page lazily and only once, unless a caller
                // assigned one.
                if(_thread == null)
                {
                    _thread = ForumControlUtility.Instance().GetCurrentThread(this);
                }

                return _thread;
            }
            set
            {
                if (value is Thread)
                {
                    _thread = value as Thread;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Thread object");
                }
            }
        }

        /// <summary>
        /// Gets the type of the post view.
        /// </summary>
        /// <param name="thread">The thread.</param>
        public static PostViewType GetPostViewType(Thread thread)
        {
            HttpContext context = HttpContext.Current;
            if (context != null && !Globals.IsNullorEmpty(context.Request.QueryString["View"]))
            {
                // An unparseable View value is swallowed and falls through to the cookie or user
                // default. Enum.Parse also accepts numeric strings.
                try
                {
                    PostViewType viewType = (PostViewType)Enum.Parse(typeof(PostViewType), context.Request.QueryString["View"]);
                    UpdateCookie(viewType, thread.ThreadID, context);
                    return viewType;
                }
                catch
                {
                }
            }
            return GetUserPostViewType(thread.ThreadID, context);
        }

        /// <summary>
        /// Updates the value of the cookie.
        /// </summary>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="threadID">The thread ID.</param>
        /// <param name="context">The context.</param>
        private static void UpdateCookie(PostViewType viewType, int threadID, HttpContext context)
        {
            CSContext csContext = CSContext.Current;

            // The cookie is keyed by site settings and user, and holds one value per thread under
            // "T" plus the thread ID.
            string key = string.Format("{0}_{1}_{2}", csContext.SettingsID, csContext.User.UserID, "PostViewType");
            HttpCookie cookie = context.Request.Cookies[key];
            if (cookie == null)
            {
                cookie = new HttpCookie(key);
            }

            // A view matching the user's default removes the thread entry, so the cookie stores
            // only per-thread overrides.
            if (viewType == csContext.User.PostViewType)
            {
                cookie.Values.Remove("T" + threadID.ToString());
            }
            else
            {
                cookie.Values["T" + threadID.ToString()] = ((int)viewType).ToString();
            }

            // Each update pushes the whole cookie's expiry 30 days out.
            cookie.Expires = DateTime.Now.AddDays(30);

            context.Response.Cookies.Add(cookie);
        }

        /// <summary>
        /// Gets the type of the user post view.
        /// </summary>
        /// <param name="threadID">The thread ID.</param>
        /// <param name="context">The context.</param>
        private static PostViewType GetUserPostViewType(int threadID, HttpContext context)
        {
            CSContext csContext = CSContext.Current;
            if (context != null)
            {
                string key = string.Format("{0}_{1}_{2}", csContext.SettingsID, csContext.User.UserID, "PostViewType");
                HttpCookie cookie = context.Request.Cookies[key];
                if (cookie != null && cookie.Values["T" + threadID.ToString()] != null)
                {
                    // int.Parse throws on a tampered or non-numeric cookie value; there is no
                    // catch here.
                    return (PostViewType)int.Parse(cookie.Values["T" + threadID.ToString()]);
                }
            }
            return csContext.User.PostViewType;
        }
    }
}
