/*
 * Renders the shared library's popup menu only as a startup script that builds a client-side
 * TCom_PopupMenu, adding a compass opening direction kept in view state.
 */
using System;
using System.Web.UI;

namespace Valbeto.Glow
{
    /// <summary>Where a popup menu opens, seen from the element that opens it.</summary>
    public enum MenuDirection
    {
        Northeast,
        Northwest,
        Southeast,
        Southwest
    }

    /// <summary>
    /// A popup menu (see Valbeto.Web.UI.PopupMenu) that opens in a compass direction.
    /// </summary>
    public class PopupMenu : Valbeto.Web.UI.PopupMenu
    {
        public new MenuDirection MenuDirection
        {
            // Nothing stored means Southeast; the enum value itself is stored, so it casts
            // straight back. This property hides the base member of the same name.
            get { object value = ViewState["OpenDirection"]; return value == null ? MenuDirection.Southeast : (MenuDirection)value; }
            set { ViewState["OpenDirection"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // No markup of its own is written. Keyed by type and ClientID, so a repeated Render on
            // the same page does not add the script twice. The CSS classes and image URL are
            // escaped for single-quoted strings, the direction goes out lower-case (e.g.
            // "southeast"), and an empty client function name becomes the bare token NULL.
            Page.ClientScript.RegisterStartupScript(typeof(PopupMenu), ClientID, string.Format("var popupMenu = new TCom_PopupMenu('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', {6}, {7}, {8}, {9}, '{10}', {11}, {12}, {13}, {14}, {15});",
                ClientID,
                WebControlUtils.EncodeForJavaScript(MenuGroupCssClass),
                WebControlUtils.EncodeForJavaScript(MenuItemCssClass),
                WebControlUtils.EncodeForJavaScript(MenuItemSelectedCssClass),
                WebControlUtils.EncodeForJavaScript(MenuItemExpandedCssClass),
                WebControlUtils.EncodeForJavaScript(Page.Response.ApplyAppPathModifier(ExpandableImageUrl)),
                ExpandableImageWidth,
                ExpandableImageHeight,
                MenuItemIconWidth,
                MenuItemIconHeight,
                MenuDirection.ToString().ToLower(),
                ZIndex,
                OnOpenClientFunction == string.Empty ? "NULL" : OnOpenClientFunction,
                OnCloseClientFunction == string.Empty ? "NULL" : OnCloseClientFunction,
                OnMenuItemOverClientFunction == string.Empty ? "NULL" : OnMenuItemOverClientFunction,
                GetMenuItemsScript(MenuItems)), true);
        }
    }
}
