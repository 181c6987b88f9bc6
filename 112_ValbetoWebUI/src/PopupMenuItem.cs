using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace Valbeto.Web.UI
{
    public class PopupMenuItem : System.Web.UI.Control
    {
        #region Constructor

        /// <summary>
        /// Creates a new <see cref="PopupMenuItem" /> instance.
        /// </summary>
        /// <param name="text">Menu item content.</param>
        /// <param name="navigateUrl">URL to navigate to when clicked.</param>
        /// <param name="onClickClientFunction">Client script to execute when clicked.</param>
        /// <param name="iconUrl">Icon image URL.</param>
        public PopupMenuItem(string text, string navigateUrl, string onClickClientFunction, string iconUrl)
        {
            // Each value is stored in view state, so it survives postbacks once view state
            // tracking begins.
            Text = text;
            NavigateUrl = navigateUrl;
            OnClickClientFunction = onClickClientFunction;
            IconUrl = iconUrl;
        }

        /// <summary>
        /// Creates a new <see cref="PopupMenuItem" /> instance.
        /// </summary>
        /// <param name="text">Menu item content.</param>
        public PopupMenuItem(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Creates a new <see cref="PopupMenuItem" /> instance.
        /// </summary>
        public PopupMenuItem()
        {
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets a reference to the child menu items.
        /// </summary>
        public ControlCollection MenuItems
        {
            // Child items share the control's own collection, so adding to MenuItems adds child
            // controls directly.
            get { return Controls; }
        }

        /// <summary>
        /// Gets or sets the text to display in the PopMenuItem when displayed in the menu
        /// </summary>
        public string Text
        {
            // Unset text reads back as an empty string, never null, so callers can compare against
            // string.Empty.
            get { return WebControlUtils.GetStringFromViewState(ViewState, "Text", string.Empty); }
            set { ViewState["Text"] = value; }
        }

        /// <summary>
        /// Gets or sets the navigate URL.
        /// </summary>
        /// <value>The navigate URL.</value>
        public string NavigateUrl
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "NavigateUrl", string.Empty); }
            set { ViewState["NavigateUrl"] = value; }
        }

        /// <summary>
        /// Gets or sets the target to use when navigating to the NavigateUrl.
        /// </summary>
        /// <value>The navigate target.</value>
        public string NavigateTarget
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "NavigateTarget", string.Empty); }
            set { ViewState["NavigateTarget"] = value; }
        }

        /// <summary>
        /// Gets or sets the client script function to execute when the menu item is clicked.
        /// </summary>
        /// <value>The client function.</value>
        public string OnClickClientFunction
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "OnClickClientFunction", string.Empty); }
            set { ViewState["OnClickClientFunction"] = value; }
        }

        /// <summary>
        /// Gets or sets the icon image URL.
        /// </summary>
        public string IconUrl
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "IconUrl", string.Empty); }
            set { ViewState["IconUrl"] = value; }
        }

        #endregion

        #region Control

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // Rendering writes nothing; the parent menu is expected to read the item's properties
            // and children itself. The check only enforces placement, so an item nested anywhere
            // but directly under a PopupMenu fails at render time.
            if (!(Parent is PopupMenu))
                throw new InvalidOperationException(
                    "A PopupMenuItem has to be placed as a direct child control of a PopupMenu.");
        }

        #endregion

        #region IParserAccessor

        /// <summary>
        /// Markup may nest only PopupMenuItem children, which form the submenu exposed through
        /// MenuItems. LiteralControl objects, such as whitespace between tags, are silently dropped
        /// rather than added; any other type throws.
        /// </summary>
        protected override void AddParsedSubObject(object obj)
        {
            if (obj is PopupMenuItem)
                base.AddParsedSubObject(obj);
            else
            {
                if (!(obj is LiteralControl))
                    throw new InvalidOperationException("PopupMenuItem cannot have child controls of type " +
                                                        obj.GetType().FullName + ". Only child PopupMenuItem controls are allowed.");
            }
        }
        #endregion

    }
}
