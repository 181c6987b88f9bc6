/*
 * Renders a wiki's page tree as nested HTML lists, expanding only the branch that leads to the
 * current page. Other branches are filled in on demand. The startup script built in OnPreRender
 * gives the browser a function that issues ASP.NET client callbacks with arguments like
 * "getchildren:42". RaiseCallbackEvent stores that argument, and GetCallbackResult answers with
 * one rendered level of that page's children. Both paths share GetPageHierarchyLevel and the
 * expand, collapse and loading markup, and display settings live in ViewState with defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class WikiPageHierarchy : WrappedContentBase, ICallbackEventHandler
	{
		/// <summary>
		/// Set by RaiseCallbackEvent and read by GetCallbackResult, which ASP.NET calls afterwards
		/// within the same callback request.
		/// </summary>
		string _callbackArgument;

		public string ExpandedImageUrl
		{
			get
			{
				// Falls back to an embedded image resource when no URL has been set.
				var result = (string)this.ViewState["ExpandedImageUrl"];
				if (result == null)
					result = this.Page.ClientScript.GetWebResourceUrl(typeof(WikiPageHierarchy), "CommunityServer.Wikis.Controls.Wiki.expanded.gif");

				return result;
			}
			set
			{
				this.ViewState["ExpandedImageUrl"] = value;
			}
		}

		public string CollapsedImageUrl
		{
			get
			{
				var result = (string)this.ViewState["CollapsedImageUrl"];
				if (result == null)
					result = this.Page.ClientScript.GetWebResourceUrl(typeof(WikiPageHierarchy), "CommunityServer.Wikis.Controls.Wiki.collapsed.gif");

				return result;
			}
			set
			{
				this.ViewState["CollapsedImageUrl"] = value;
			}
		}

		public string ListCssClass
		{
			get
			{
				return (string)this.ViewState["ListCssClass"] ?? string.Empty;
			}
			set
			{
				this.ViewState["ListCssClass"] = value;
			}
		}

		public string SelectedItemCssClass
		{
			get
			{
				return (string)this.ViewState["SelectedItemCssClass"] ?? string.Empty;
			}
			set
			{
				this.ViewState["SelectedItemCssClass"] = value;
			}
		}

		public int TruncatePageNamesAt
		{
			get
			{
				// Zero or less turns truncation off.
				return (int)(this.ViewState["TruncatePageNamesAt"] ?? 0);
			}
			set
			{
				this.ViewState["TruncatePageNamesAt"] = value;
			}
		}

		public string LoadingCssClass
		{
			get
			{
				return (string)this.ViewState["LoadingCssClass"] ?? string.Empty;
			}
			set
			{
				this.ViewState["LoadingCssClass"] = value;
			}
		}

		public string LoadingText
		{
			get
			{
				return (string)this.ViewState["LoadingText"] ?? "Loading...";
			}
			set
			{
				this.ViewState["LoadingText"] = value;
			}
		}

		public string LoadingResourceName
		{
			get
			{
				return (string)this.ViewState["LoadingResourceName"] ?? string.Empty;
			}
			set
			{
				this.ViewState["LoadingResourceName"] = value;
			}
		}

		public string LoadingResourceFile
		{
			get
			{
				return (string)this.ViewState["LoadingResourceFile"] ?? string.Empty;
			}
			set
			{
				this.ViewState["LoadingResourceFile"] = value;
			}
		}

		// Defaults to the current wiki unless a wiki is assigned
		Wiki _wiki;

		/// <summary>
		/// Only Wiki objects are accepted, and any other value, null included, throws. When none is
		/// assigned, the getter resolves the current wiki and keeps it.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_wiki == null)
					_wiki = WikiControlUtility.Instance().GetCurrentWiki(this);

				return _wiki;
			}
			set
			{
				if (value is Wiki)
				{
					_wiki = value as Wiki;
					return;
				}

				throw new InvalidCastException("DataSource must be a valid Wiki object");
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The client script and instance are registered only when the control will render.
			if (this.Visible)
			{
				WikiControlUtility.Instance().RegisterClientScriptResource(this, typeof(WikiPageHierarchy), "CommunityServer.Wikis.Controls.Wiki.WikiPageHierarchy.js");

				// Creates window.<ClientID> in the browser. The callback reference becomes the
				// body of a function taking mode, pageId and callback. Every argument is
				// JavaScript-encoded because it sits inside a single-quoted literal.
				WikiControlUtility.Instance().RegisterStartupScript(this, typeof(WikiPageHierarchy), this.ClientID,
					string.Format("<script type=\"text/javascript\">\n// <![CDATA[\nwindow.{0}=new WikiPageHierarchy('{0}',new Function('mode','pageId','callback','{1}'),'{2}','{3}','{4}');\n// ]]>\n</script>", this.ClientID,
					JavaScript.Encode(this.Page.ClientScript.GetCallbackEventReference(this, "mode + ':' + pageId", "callback", "")),
					JavaScript.Encode(this.GetExpandHtml()),
					JavaScript.Encode(this.GetCollapseHtml()),
					JavaScript.Encode(this.GetLoadingHtml())), false);
			}
		}

		#region ICallbackEventHandler Members

		string ICallbackEventHandler.GetCallbackResult()
		{
			if (_callbackArgument != null)
			{
				// Splitting into at most two parts keeps everything after the first colon as the
				// id, e.g. "getchildren:42" gives mode "getchildren" and "42".
				string[] args = _callbackArgument.Split(new char[] { ':' }, 2);

				if (args.Length == 2)
				{
					string mode = args[0];

					switch (mode)
					{
						case "getchildren":
							var wiki = DataSource as Wiki;
							if (wiki == null)
								return "";

							var hierarchy = CommunityServer.Wikis.Components.Wikis.GetPageHierarchy(wiki);
							if (hierarchy.Items.Count == 0)
								return "";

							// int.Parse throws if the id part is not a number.
							var item = hierarchy.Get(int.Parse(args[1]));
							if (item == null)
								return "";

							// An empty selected path renders only the direct children, each with
							// an expand link, and -1 marks no item as selected.
							return this.GetPageHierarchyLevel(wiki, item.Children, new Dictionary<int, bool>(), -1);
					}
				}
			}

			return string.Empty;
		}

		void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
		{
			_callbackArgument = eventArgument;
		}

		#endregion

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			var wiki = DataSource as Wiki;
			// With no wiki or an empty hierarchy, the control is hidden instead of rendering an
			// empty list.
			if (wiki == null)
			{
				AutomatedVisible = false;
				return;
			}

			var hierarchy = CommunityServer.Wikis.Components.Wikis.GetPageHierarchy(wiki);

			// Hierarchy will be empty if there are no top level pages
			if (hierarchy.Items.Count == 0)
			{
				AutomatedVisible = false;
				return;
			}

			var selectedPath = new Dictionary<int, bool>();

			var page = WikiControlUtility.Instance().GetCurrentPage(this);
			if (page != null)
			{
				// Walks from the current page's node up to the root, marking the page itself and
				// each ancestor so those levels render expanded; a page missing from the hierarchy
				// leaves the path empty.
				var parent = hierarchy.Get(page);
				while (parent != null)
				{
					selectedPath[parent.PageID] = true;
					parent = parent.Parent;
				}

				control.Controls.Add(new LiteralControl(GetPageHierarchyLevel(wiki, hierarchy.Items, selectedPath, page.ID)));
			}
			else
				control.Controls.Add(new LiteralControl(GetPageHierarchyLevel(wiki, hierarchy.Items, selectedPath, -1)));
		}

		/// <summary>
		/// Builds one list level and recurses only into items on selectedPath. An item with
		/// children gets a collapse link when its children are rendered here and an expand link
		/// otherwise; leaves get no toggle. An empty collection yields an empty string, so nothing
		/// is nested under a childless item.
		/// </summary>
		protected string GetPageHierarchyLevel(Wiki wiki, 
			Collection<PageHierarchyItem> items, 
			Dictionary<int, bool> selectedPath,
			int selectedPageID)
		{
			if (items.Count == 0)
				return string.Empty;

			var sb = new StringBuilder();

			sb.Append("<div><ul");

			if (!string.IsNullOrEmpty(this.ListCssClass))
			{
				sb.Append(" class=\"");
				sb.Append(this.ListCssClass);
				sb.Append("\"");
			}

			sb.Append(">");

			foreach (PageHierarchyItem item in items)
			{
				sb.Append("<li>");
				if (item.Children.Count > 0)
				{
					if (selectedPath.ContainsKey(item.PageID))
					{
						sb.Append("<a href=\"#\" onclick=\"");
						sb.Append(this.ClientID);
						sb.Append("._collapse(");
						sb.Append(item.PageID.ToString());
						sb.Append(", this); return false;\">");
						sb.Append(this.GetCollapseHtml());
						sb.Append("</a>");
					}
					else
					{
						sb.Append("<a href=\"#\" onclick=\"");
						sb.Append(this.ClientID);
						sb.Append("._expand(");
						sb.Append(item.PageID.ToString());
						sb.Append(", this); return false;\">");
						sb.Append(this.GetExpandHtml());
						sb.Append("</a>");
					}
				}

				sb.Append("<a href=\"");
				// Hub wikis link their pages through the hub's URLs.
				if (wiki.Hub != null)
					sb.Append(WikiUrls.Instance().HubView(wiki.Hub.ApplicationKey, item.PageKey));
				else
					sb.Append(WikiUrls.Instance().View(wiki, item.PageKey));
				sb.Append("\"");

				if (item.PageID == selectedPageID && !string.IsNullOrEmpty(this.SelectedItemCssClass))
				{
					sb.Append(" class=\"");
					sb.Append(this.SelectedItemCssClass);
					sb.Append("\"");
				}

				string title = item.Title;
				// When MaxLength actually shortens the title, "..." is appended and the full title
				// goes into the tooltip; both the tooltip and the visible text are HTML-encoded.
				if (this.TruncatePageNamesAt > 0 && title.Length > this.TruncatePageNamesAt)
				{
					var originalLength = title.Length;
					title = Formatter.MaxLength(title, TruncatePageNamesAt);

					if (originalLength != title.Length)
					{
						// Truncated
						title = title + "...";
						sb.Append(" title=\"");
						sb.Append(HttpUtility.HtmlEncode(item.Title));
						sb.Append("\"");
					}
				}

				sb.Append(">");
				sb.Append(HttpUtility.HtmlEncode(title));
				sb.Append("</a>");

				if (selectedPath.ContainsKey(item.PageID))
				{
					sb.Append(this.GetPageHierarchyLevel(wiki, item.Children, selectedPath, selectedPageID));
				}

				sb.Append("</li>");
			}

			sb.Append("</ul></div>");

			return sb.ToString();
		}

		/// <summary>
		/// Expand links sit on collapsed items, so they show the collapsed image with alt "+";
		/// without an image URL a plain "+ " is used instead.
		/// </summary>
		protected string GetExpandHtml()
		{
			StringBuilder sb = new StringBuilder();

			string responseAppPath = this.Context.Response.ApplyAppPathModifier(this.CollapsedImageUrl);
			if (!string.IsNullOrEmpty(responseAppPath))
			{
				sb.Append("<img src=\"");
				sb.Append(responseAppPath);
				sb.Append("\" alt=\"+\" style=\"border-width: 0;\" />");
			}
			else
				sb.Append("+ ");

			return sb.ToString();
		}

		/// <summary>
		/// Collapse links sit on expanded items, so they show the expanded image with alt "-", or a
		/// plain "- " without an image URL.
		/// </summary>
		protected string GetCollapseHtml()
		{
			StringBuilder sb = new StringBuilder();

			string responseAppPath = this.Context.Response.ApplyAppPathModifier(this.ExpandedImageUrl);
			if (!string.IsNullOrEmpty(responseAppPath))
			{
				sb.Append("<img src=\"");
				sb.Append(responseAppPath);
				sb.Append("\" alt=\"-\" style=\"border-width: 0;\" />");
			}
			else
				sb.Append("- ");

			return sb.ToString();
		}

		protected string GetLoadingHtml()
		{
			var sb = new StringBuilder();
			sb.Append("<div");
			if (!string.IsNullOrEmpty(LoadingCssClass))
			{
				sb.Append(" class=\"");
				sb.Append(LoadingCssClass);
				sb.Append("\"");
			}
			sb.Append(">");
			// A named resource string takes precedence over LoadingText.
			if (!String.IsNullOrEmpty(LoadingResourceName))
				sb.Append(ResourceManager.GetString(LoadingResourceName, LoadingResourceFile));
			else
				sb.Append(LoadingText);
			sb.Append("</div>");
			return sb.ToString();
		}
	}
}
