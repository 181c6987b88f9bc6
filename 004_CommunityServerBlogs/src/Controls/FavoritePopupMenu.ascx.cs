/*
 * Builds a popup menu that lets a user add or remove a weblog post and/or its weblog from
 * favorites, and handles the client callback that makes the change. ParameterString encodes the
 * bound post and section ids, and PopulateMenu parses them back to add one toggle item for each.
 * Each item's click script starts an animation and fires a callback with "type:id:flag".
 * RaiseCallbackEvent stores that argument, and GetCallbackResult, which ASP.NET calls afterwards,
 * parses it and applies the change.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.XPath;

using Valbeto.Common;
using Valbeto.Glow;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    public class FavoritePopupMenu : ServerPopulatedPopupMenuBase
    {
        private string _callbackArgument;

        protected override void OnInit(EventArgs e)
        {
            // The menu items depend on the current user's favorite state as well as on the
            // parameter string.
            this.CacheMenuByParameterString = false;

            base.OnInit(e);
        }

        protected override void PopulateMenu(string parameterString, string clientObjectID)
        {
            // Format placeholders: {0} is the client menu object, {1} the favorite type, {2} the
            // id, and {3} is "1" to add or "0" to remove. For example, favpost, 12 and 1 yield the
            // callback argument 'favpost:12:1'. The client callback stops the animation when the
            // server replies.
            string animationCallbackFunction = "var aid = window.{0}.StartAnimation({0}.LastElement);" +
                                               "{0}.LastElement = null; " +
                                               Page.ClientScript.GetCallbackEventReference(
                                                   this, "'{1}:{2}:{3}'", "new Function('window.{0}.StopAnimation(' + aid + ')')", "") + ";";

            string[] arguments = parameterString.Split(':');

            // An empty part becomes -1, and that part's item is then skipped. For example, ":5"
            // shows only the weblog item, while "12:5" shows both items.
            int postId = string.IsNullOrEmpty(arguments[0]) ? -1 : int.Parse(arguments[0]);
            int sectionId = string.IsNullOrEmpty(arguments[1]) ? -1 : int.Parse(arguments[1]);
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

            string imageOn = Globals.GetSkinPath() + "/images/common/favorite-on.gif";
            string imageOff = Globals.GetSkinPath() + "/images/common/favorite-off.gif";

            PopupMenuItem item;
            if (postId > -1)
            {
                WeblogPost post = WeblogPosts.GetPost(postId, true, true, true);
                if (post != null)
                {
                    item = new PopupMenuItem();

                    // Each item reflects the current state. A favorite shows the on icon and a
                    // remove action with flag 0; otherwise the item shows the off icon and an add
                    // action with flag 1. A post or weblog that cannot be loaded adds no item.
                    if (post.IsFavorite(csContext.User))
                    {
                        item.IconUrl = imageOn;
                        item.Text = ResourceManager.GetString("Favorites_Weblog_RemovePost");
                        // The formatted script is encoded for JavaScript and wrapped in a new
                        // Function string for the client.
                        item.OnClickClientFunction =
                            string.Format("new Function('{0}')", WebControlUtils.EncodeForJavaScript(string.Format(animationCallbackFunction, new object[] { clientObjectID, "favpost", postId, "0"} )));
                    }
                    else
                    {
                        item.IconUrl = imageOff;
                        item.Text = ResourceManager.GetString("Favorites_Weblog_AddPost");
                        item.OnClickClientFunction =
                            string.Format("new Function('{0}')", WebControlUtils.EncodeForJavaScript(string.Format(animationCallbackFunction, new object[] { clientObjectID, "favpost", postId, "1" })));
                    }
                    Menu.MenuItems.Add(item);
                }
            }

            if (sectionId > -1)
            {
                Weblog section = Weblogs.GetWeblog(sectionId);
                if (section != null)
                {
                    item = new PopupMenuItem();

                    if (section.IsFavorite(csContext.User))
                    {
                        item.IconUrl = imageOn;
                        item.Text = ResourceManager.GetString("Favorites_Weblog_RemoveSection");
                        item.OnClickClientFunction =
                            string.Format("new Function('{0}')", WebControlUtils.EncodeForJavaScript(string.Format(animationCallbackFunction, new object[] { clientObjectID, "favsection", sectionId, "0" })));
                    }
                    else
                    {
                        item.IconUrl = imageOff;
                        item.Text = ResourceManager.GetString("Favorites_Weblog_AddSection");
                        item.OnClickClientFunction =
                            string.Format("new Function('{0}')", WebControlUtils.EncodeForJavaScript(string.Format(animationCallbackFunction, new object[] { clientObjectID, "favsection", sectionId, "1" })));
                    }
                    Menu.MenuItems.Add(item);
                }
            }
        }

        public override object DataSource {
            get
            {
                // When nothing has been assigned, this falls back to the page's current post and
                // then to the current weblog.
                if (base.DataSource == null)
                {
                    base.DataSource = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
                    if (base.DataSource == null)
                    {
                        base.DataSource = WeblogControlUtility.Instance().GetCurrentWeblog(this);
                    }
                }
                return base.DataSource;
            }
            set {
                // Only a WeblogPost or a Weblog is accepted; any other value, including null,
                // throws.
                if(value is WeblogPost || value is Weblog) {
                    base.DataSource = value;
                }
                else {
                    throw new InvalidCastException("DataSource must be a valid WeblogPost or Weblog object");
                }
            }
        }

        protected override string ParameterString
        {
            get
            {
                WeblogPost post = DataSource as WeblogPost;
                if (post != null)
                {
                    // Produces "postId:sectionId" for a post, ":sectionId" for a weblog, or ":"
                    // when nothing is bound. PopulateMenu splits on ':' and reads exactly these
                    // two positions.
                    return post.PostID.ToString() + ":" + post.SectionID.ToString();
                }

                Weblog weblog = DataSource as Weblog;
                if (weblog != null)
                {
                    return ":" + weblog.SectionID.ToString();
                }

                return ":";
            }
        }

        public override bool Visible
        {
            get
            {
                // The menu is hidden for anonymous users and whenever no post or weblog can be
                // found, whatever value has been assigned.
                if (DataSource == null || CSControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous)
                {
                    return false;
                }

                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        public override string GetCallbackResult()
        {
            if (_callbackArgument != null)
            {
                // Splits into at most three parts, e.g. "favsection:5:0" gives favsection, 5 and
                // 0. An argument with fewer parts falls through to the base result.
                string[] callbackParameters = _callbackArgument.Split(new char[] { ':' }, 3);

                if (callbackParameters.Length == 3)
                {
                    CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

                    IFavorableContent favoritingObj = null;
                    switch (callbackParameters[0])
                    {
                        case "favpost":
                            // The id is parsed with int.Parse, so a non-numeric id throws. An
                            // unknown type, or an object that cannot be loaded, falls through to
                            // the base result.
                            favoritingObj = WeblogPosts.GetPost(int.Parse(callbackParameters[1]), true, true, true);
                            break;

                        case "favsection":
                            favoritingObj = Weblogs.GetWeblog(int.Parse(callbackParameters[1]));
                            break;
                    }

                    if (favoritingObj != null)
                    {
                        // Only "1" adds to favorites; any other flag removes.
                        if (callbackParameters[2] == "1")
                        {
                            favoritingObj.AddToFavorites(csContext.User);
                        }
                        else
                        {
                            favoritingObj.RemoveFromFavorites(csContext.User);
                        }
                        return string.Empty;
                    }
                }
            }

            return base.GetCallbackResult();
        }

        public override void RaiseCallbackEvent(string eventArgument)
        {
            // Only the type prefix is examined here. Favorite requests are kept for
            // GetCallbackResult, and all other requests go to the base handler.
            string[] eventParameters = eventArgument.Split(new char[] { ':' }, 2);

            if (eventParameters.Length > 0)
            {
                switch (eventParameters[0])
                {
                    case "favpost":
                    case "favsection":
                        _callbackArgument = eventArgument;
                        break;

                    default:
                        base.RaiseCallbackEvent(eventArgument);
                        break;
                }
            }
        }
    }
}
