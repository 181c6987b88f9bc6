/*
 * Turns a tree of PopupMenuItem child controls into one client-side TCom_PopupMenu constructor
 * call. All settings live in ViewState. PreRender registers the shared popup menu scripts. Render
 * writes no HTML; instead it registers a startup script keyed by ClientID. That script passes the
 * settings and a nested array literal built by GetMenuItemsScript, which recurses through each
 * item's own MenuItems. AddParsedSubObject restricts declarative children, so the tree holds only
 * PopupMenuItem entries; literal text is dropped.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;

namespace Valbeto.Web.UI
{
	public class PopupMenu : Control
	{
		/// <summary>
		/// This is the control's own Controls collection, so items added here are child controls
		/// and are exactly what Render serializes.
		/// </summary>
		public ControlCollection MenuItems
		{
			get
			{
				return Controls;
			}
		}

		public string MenuGroupCssClass
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "MenuGroupCssClass", string.Empty);
			}
			set
			{
				ViewState["MenuGroupCssClass"] = value;
			}
		}

		public string MenuItemCssClass
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "MenuItemCssClass", string.Empty);
			}
			set
			{
				ViewState["MenuItemCssClass"] = value;
			}
		}

		public string MenuItemSelectedCssClass
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "MenuItemSelectedCssClass", string.Empty);
			}
			set
			{
				ViewState["MenuItemSelectedCssClass"] = value;
			}
		}

		public string MenuItemExpandedCssClass
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "MenuItemExpandedCssClass", string.Empty);
			}
			set
			{
				ViewState["MenuItemExpandedCssClass"] = value;
			}
		}

		public string ExpandableImageUrl
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "ExpandableImageUrl", string.Empty);
			}
			set
			{
				ViewState["ExpandableImageUrl"] = value;
			}
		}		
		
		/// <summary>
		/// A value of 0 is returned when nothing is stored, as for the other size properties.
		/// </summary>
		public int ExpandableImageWidth
		{
			get
			{
				return WebControlUtils.GetIntFromViewState(ViewState, "ExpandableImageWidth", 0);
			}
			set
			{
				ViewState["ExpandableImageWidth"] = value;
			}
		}
		
		public int ExpandableImageHeight
		{
			get
			{
				return WebControlUtils.GetIntFromViewState(ViewState, "ExpandableImageHeight", 0);
			}
			set
			{
				ViewState["ExpandableImageHeight"] = value;
			}
		}

		public int MenuItemIconWidth
		{
			get
			{
				return WebControlUtils.GetIntFromViewState(ViewState, "MenuItemIconWidth", 0);
			}
			set
			{
				ViewState["MenuItemIconWidth"] = value;
			}
		}

		public int MenuItemIconHeight
		{
			get
			{
				return WebControlUtils.GetIntFromViewState(ViewState, "MenuItemIconHeight", 0);
			}
			set
			{
				ViewState["MenuItemIconHeight"] = value;
			}
		}

		/// <summary>
		/// Stored as the enum member's name and parsed back on read, defaulting to UpDown. Render
		/// lowercases it, so UpDown becomes 'updown'.
		/// </summary>
		public MenuDirection MenuDirection
		{
			get
			{
				return (MenuDirection)Enum.Parse(typeof(MenuDirection), WebControlUtils.GetStringFromViewState(ViewState, "MenuDirection", MenuDirection.UpDown.ToString()));
			}
			set
			{
				ViewState["MenuDirection"] = value.ToString();
			}
		}

		public int ZIndex
		{
			get
			{
				return WebControlUtils.GetIntFromViewState(ViewState, "ZIndex", 100);
			}
			set
			{
				ViewState["ZIndex"] = value;
			}
		}

		/// <summary>
		/// An empty string means no handler, and Render then emits the bare token NULL in its
		/// place.
		/// </summary>
		public string OnOpenClientFunction
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "OnOpenClientFunction", string.Empty);
			}
			set
			{
				ViewState["OnOpenClientFunction"] = value;
			}
		}

		public string OnCloseClientFunction
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "OnCloseClientFunction", string.Empty);
			}
			set
			{
				ViewState["OnCloseClientFunction"] = value;
			}
		}

		public string OnMenuItemOverClientFunction
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "OnMenuItemOverClientFunction", string.Empty);
			}
			set
			{
				ViewState["OnMenuItemOverClientFunction"] = value;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Only the page is passed, unlike Modal; menu-specific settings travel in the startup
			// script built in Render.
			ClientScripts.RegisterScriptsForPopupMenu(Page);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Because the key is ClientID, RegisterStartupScript adds this menu's script only once
			// per page. Text and URL values go inside single quotes after encoding, sizes and
			// z-index appear as bare numbers, and callbacks appear unquoted or as NULL. The last
			// argument is the nested item array.
			Page.RegisterStartupScript(ClientID, string.Format("var popupMenu = new TCom_PopupMenu('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', {6}, {7}, {8}, {9}, '{10}', {11}, {12}, {13}, {14}, {15});",
				ClientID,
				WebControlUtils.EncodeForJavaScript(MenuGroupCssClass),
				WebControlUtils.EncodeForJavaScript(MenuItemCssClass),
				WebControlUtils.EncodeForJavaScript(MenuItemSelectedCssClass),
				WebControlUtils.EncodeForJavaScript(MenuItemExpandedCssClass),
				WebControlUtils.EncodeForJavaScript(Page.Response.ApplyAppPathModifier(ExpandableImageUrl)),
				ExpandableImageWidth.ToString(),
				ExpandableImageHeight.ToString(),
				MenuItemIconWidth.ToString(),
				MenuItemIconHeight.ToString(),
				MenuDirection.ToString().ToLower(),
				ZIndex.ToString(),
				OnOpenClientFunction == string.Empty ? "NULL" : OnOpenClientFunction,
				OnCloseClientFunction == string.Empty ? "NULL" : OnCloseClientFunction,
				OnMenuItemOverClientFunction == string.Empty ? "NULL" : OnMenuItemOverClientFunction,
				GetMenuItemsScript(MenuItems)
				)
			);
		}

		/// <summary>
		/// Whitespace and text between item tags arrive as LiteralControl and are silently
		/// discarded. Any other type throws at parse time, so Controls holds only PopupMenuItem
		/// instances from markup.
		/// </summary>
		protected override void AddParsedSubObject(object obj)
		{
			if (obj is PopupMenuItem)
			{
				base.AddParsedSubObject(obj);
			}
			else
			{
				if (!(obj is LiteralControl))
				{
					throw new InvalidOperationException("Controls of type " + obj.GetType().FullName + " cannot be children of a Popup Menu; only instances of PopupMenuItem and literal controls can be added declaratively.");
				}
			}
		}

		/// <summary>
		/// Emits a JavaScript array in which each visible PopupMenuItem is [clientId, text, url,
		/// target, onClick, iconUrl, children]. Controls that are not PopupMenuItem, and items that
		/// are not visible, are skipped, and an empty collection yields "[]". For example, a single
		/// item with text "Home", url "/" and nothing else gives
		/// [['&lt;id&gt;','Home','&lt;url&gt;',NULL,NULL,NULL,NULL]].
		/// </summary>
		public string GetMenuItemsScript(ControlCollection menuItems)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("[");

			PopupMenuItem menuItem;
			// Commas are written only before the second and later emitted items, so skipped
			// controls leave no stray separators.
			bool first = true;
			foreach (Control menuItemControl in menuItems)
			{
				menuItem = menuItemControl as PopupMenuItem;
				if (menuItem != null && menuItem.Visible)
				{
					if (!first)
					{
						sb.Append(",");
					}
					else
					{
						first = false;
					}

					// name
					sb.Append("['");
					sb.Append(menuItem.ClientID);
					sb.Append("','");

					// text
					sb.Append(WebControlUtils.EncodeForJavaScript(menuItem.Text));
					sb.Append("',");

					// NavigateUrl
					if (menuItem.NavigateUrl == string.Empty)
					{
						sb.Append("NULL");
					}
					else
					{
						sb.Append("'");
						sb.Append(WebControlUtils.EncodeForJavaScript(Page.Response.ApplyAppPathModifier(menuItem.NavigateUrl)));
						sb.Append("'");
					}
					sb.Append(",");

					// Target
					if (menuItem.NavigateTarget == string.Empty)
					{
						sb.Append("NULL");
					}
					else
					{
						sb.Append("'");
						sb.Append(WebControlUtils.EncodeForJavaScript(menuItem.NavigateTarget));
						sb.Append("'");
					}
					sb.Append(",");
									
					// OnClickClientFunction
					if (menuItem.OnClickClientFunction == string.Empty)
					{
						sb.Append("NULL");
					}
					else
					{
						sb.Append(menuItem.OnClickClientFunction);
					}
					sb.Append(",");

					// IconUrl
					if (menuItem.IconUrl == string.Empty)
					{
						sb.Append("NULL");
					}
					else
					{
						sb.Append("'");
						sb.Append(WebControlUtils.EncodeForJavaScript(Page.Response.ApplyAppPathModifier(menuItem.IconUrl)));
						sb.Append("'");
					}
					sb.Append(",");

					// also, have to include child nodes
					if (menuItem.MenuItems.Count > 0)
					{
						sb.Append(GetMenuItemsScript(menuItem.MenuItems));
					}
					else
					{
						sb.Append("NULL");
					}

					sb.Append("]");
				}
			}

			sb.Append("]");
			return sb.ToString();
		}
	}
}
