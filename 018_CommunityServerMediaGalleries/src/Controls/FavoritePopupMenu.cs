/*
 * A server-populated popup menu that lets a signed-in user add or remove the current media gallery
 * post and/or its gallery from their favorites. ParameterString encodes "postID:sectionID" from
 * DataSource. PopulateMenu parses it and adds one item for each ID that resolves to an object,
 * choosing icon and text from the user's current favorite state. Clicking an item starts a client
 * animation and issues an ASP.NET callback such as "favpost:12:1". RaiseCallbackEvent stores
 * favorite arguments, and GetCallbackResult then applies the add or remove. Any other callback
 * argument goes to the base class.
 */
using System;
using System.Web;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class FavoritePopupMenu : ServerPopulatedPopupMenuBase
	{
        protected override void OnInit(EventArgs e)
        {
            // Menu caching by parameter string is turned off because the item text and icon depend
            // on the current user's favorite state, not only on the IDs.
            CacheMenuByParameterString = false;

            base.OnInit(e);
        }

        protected override void PopulateMenu(string parameterString, string clientObjectID)
        {
            // The callback reference is built once with literal placeholders that string.Format
            // fills per item. {0} is the client object, {1} the kind ("favpost" or "favsection"),
            // {2} the ID and {3} 1 to add or 0 to remove. When the callback completes, the
            // animation started under id aid is stopped.
            string animationReference = "var aid = window.{0}.StartAnimation({0}.LastElement);{0}.LastElement = null; " +
                                              Page.ClientScript.GetCallbackEventReference(this, "'{1}:{2}:{3}'", "new Function('window.{0}.StopAnimation(' + aid + ')')", "") + ";";

            // Examples: "12:3" gives postID 12 and sectionID 3, ":3" gives postID -1 and sectionID
            // 3, and ":" gives -1 for both. In the last case the menu has no items.
            string[] parameters = parameterString.Split(':');
            int postID = string.IsNullOrEmpty(parameters[0]) ? -1 : int.Parse(parameters[0]);
            int sectionID = string.IsNullOrEmpty(parameters[1]) ? -1 : int.Parse(parameters[1]);
            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

            string onIcon = Globals.GetSkinPath() + "/images/common/favorite-on.gif";
            string offIcon = Globals.GetSkinPath() + "/images/common/favorite-off.gif";

            Valbeto.Glow.PopupMenuItem item;

            if (postID > -1)
            {
                MediaGalleryPost post = MediaGalleryPosts.GetMediaGalleryPost(postID);

                if (post != null)
                {
                    item = new Valbeto.Glow.PopupMenuItem();

                    // The favorite state is checked against the context user; Visible hides the
                    // menu for anonymous users.
                    if (((IFavorableContent)post).IsFavorite(context.User))
                    {
                        item.IconUrl = onIcon;
                        item.Text = CommunityServer.Components.ResourceManager.GetString("Favorites_MediaGallery_RemovePost");
                        // The trailing 0 makes the callback remove the post, because
                        // GetCallbackResult adds only when the last part is "1".
                        item.OnClickClientFunction = "new Function('" + Valbeto.Glow.WebControlUtils.EncodeForJavaScript(string.Format(animationReference, clientObjectID, "favpost", postID, 0)) + "')";
                    }
                    else
                    {
                        item.IconUrl = offIcon;
                        item.Text = CommunityServer.Components.ResourceManager.GetString("Favorites_MediaGallery_AddPost");
                        item.OnClickClientFunction = "new Function('" + Valbeto.Glow.WebControlUtils.EncodeForJavaScript(string.Format(animationReference, clientObjectID, "favpost", postID, 1)) + "')";
                    }

                    Menu.MenuItems.Add(item);
                }
            }

            if (sectionID > -1)
            {
                MediaGallery section = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(sectionID);

                if (section != null)
                {
                    item = new Valbeto.Glow.PopupMenuItem();

                    if (((IFavorableContent)section).IsFavorite(context.User))
                    {
                        item.IconUrl = onIcon;
                        item.Text = CommunityServer.Components.ResourceManager.GetString("Favorites_MediaGallery_RemoveSection");
                        item.OnClickClientFunction = "new Function('" + Valbeto.Glow.WebControlUtils.EncodeForJavaScript(string.Format(animationReference, clientObjectID, "favsection", sectionID, 0)) + "')";
                    }
                    else
                    {
                        item.IconUrl = offIcon;
                        item.Text = CommunityServer.Components.ResourceManager.GetString("Favorites_MediaGallery_AddSection");
                        item.OnClickClientFunction = "new Function('" + Valbeto.Glow.WebControlUtils.EncodeForJavaScript(string.Format(animationReference, clientObjectID, "favsection", sectionID, 1)) + "')";
                    }

                    Menu.MenuItems.Add(item);
                }
            }
        }

        public override object DataSource
        {
            get
            {
                if (base.DataSource == null)
                {
                    // When no DataSource was set, the current post is preferred and the current
                    // gallery is used only if there is no post. The result is kept in
                    // base.DataSource, so the lookup runs once.
                    base.DataSource = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);

                    if (base.DataSource == null)
                    {
                        base.DataSource = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
                    }
                }

                return base.DataSource;
            }
            set
            {
                // Only a post or a gallery is accepted, because ParameterString and PopulateMenu
                // handle just these two types.
                if (value is MediaGalleryPost || value is MediaGallery)
                    base.DataSource = value;
                else throw new InvalidCastException("DataSource must be a valid MediaGalleryPost or MediaGallery object");
            }
        }

        protected override string ParameterString
        {
            get
            {
                MediaGalleryPost p = DataSource as MediaGalleryPost;

                if (p != null)
                {
                    // A post yields both its own ID and its section, so the menu can offer both
                    // items. For example, post 12 in section 3 gives "12:3".
                    return p.PostID + ":" + p.SectionID;
                }
                else
                {
                    MediaGallery s = DataSource as MediaGallery;

                    if (s != null)
                    {
                        return ":" + s.SectionID.ToString();
                    }
                }
                return ":";
            }
        }

        public override bool Visible
        {
            get
            {
                // The menu is hidden when there is nothing to favorite or the user is anonymous,
                // whatever base.Visible says.
                if (DataSource == null || CSControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous)
                    return false;

                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        /// <summary>
        /// Set by RaiseCallbackEvent and read by GetCallbackResult. ASP.NET calls these two in that
        /// order within one callback request.
        /// </summary>
        private string _callbackArgument = null;

        public override string GetCallbackResult()
        {
            if (_callbackArgument != null)
            {
                // Splitting into at most three parts turns "favsection:3:0" into
                // ["favsection","3","0"]. Anything with fewer parts falls through to the base
                // result.
                string[] parameters = _callbackArgument.Split(new char[] { ':' }, 3);

                if (parameters.Length == 3)
                {
                    CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);
                    IFavorableContent content = null;

                    switch (parameters[0])
                    {
                        case "favpost":
                            content = MediaGalleryPosts.GetMediaGalleryPost(int.Parse(parameters[1]));
                            break;
                        case "favsection":
                            content = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(int.Parse(parameters[1]));
                            break;
                    }

                    if (content != null)
                    {
                        // "1" adds to favorites, and any other value removes.
                        if (parameters[2] == "1")
                            content.AddToFavorites(context.User);
                        else
                            content.RemoveFromFavorites(context.User);

                        // An empty result is enough: the client completion function only stops the
                        // animation.
                        return string.Empty;
                    }
                }
            }

            return base.GetCallbackResult();
        }

        public override void RaiseCallbackEvent(string eventArgument)
        {
            // Only the first segment is inspected to route favorite callbacks here, and the full
            // argument is kept for GetCallbackResult.
            string[] parameters = eventArgument.Split(new char[] { ':' }, 2);

            if (parameters.Length > 0)
            {
                switch (parameters[0])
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
            else
            {
                base.RaiseCallbackEvent(eventArgument);
            }
        }
    }
}
