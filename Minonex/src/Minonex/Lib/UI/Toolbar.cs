using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI
{
	/// <summary>A link on a toolbar (or a list's global actions): caption and page; a disabled link shows as text.</summary>
	public class ToolbarLink
	{
		public string Text;
		public string Url;
		public string ID;
		public bool Enabled = true;

		public ToolbarLink(string text, string url) : this(text, url, null) { }

		public ToolbarLink(string text, string url, string id)
		{
			Text = text;
			Url = url;
			ID = id;
		}

		/// <summary>Adds the link (or, when disabled, its caption) to a container.</summary>
		public Control CreateControl()
		{
			if (!Enabled)
				return new LiteralControl(HtmlUtil.Encode(Text));
			HyperLink link = new HyperLink();
			link.Text = Text;
			link.NavigateUrl = Url;
			if (ID != null)
				link.ID = ID;
			link.CssClass = "toolbar-link";
			return link;
		}
	}

	/// <summary>
	/// A row of links shown above (or beside) a page's content; toolbar classes add their links in OnInit
	/// with AddItem(caption, page, id).
	/// </summary>
	public class IEToolbar : WebControl
	{
		public enum Position
		{
			Top, Bottom, Left, Right, Center, ReportToolbar,
			TOP = Top, BOTTOM = Bottom, LEFT = Left, RIGHT = Right
		}

		private ArrayList items = new ArrayList();
		public Position MenuPosition = Position.Top;

		public IEToolbar() { }

		public IEToolbar(Position position)
		{
			MenuPosition = position;
		}

		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public ICollection Items
		{
			get { return items; }
		}

		public void AddItem(ToolbarLink link)
		{
			items.Add(link);
		}

		public void AddItem(string text, string url)
		{
			AddItem(new ToolbarLink(text, url));
		}

		public void AddItem(string text, string url, string id)
		{
			AddItem(new ToolbarLink(text, url, id));
		}

		protected override void CreateChildControls()
		{
			bool vertical = MenuPosition == Position.Left || MenuPosition == Position.Right;
			bool first = true;
			foreach (ToolbarLink link in items)
			{
				if (!first)
					Controls.Add(new LiteralControl(vertical ? "<br/>" : " | "));
				Controls.Add(link.CreateControl());
				first = false;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			EnsureChildControls();
			base.OnPreRender(e);
		}
	}
}
