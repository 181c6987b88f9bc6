using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI
{
	/// <summary>An item of a toolbar or of a list's global actions: it makes the control shown for it.</summary>
	public interface IToolbarItem
	{
		Control CreateControl();
	}

	/// <summary>A link on a toolbar (or a list's global actions): caption and page; a disabled link shows as text.</summary>
	public class ToolbarLink : IToolbarItem
	{
		public string Text;
		public string NavigateUrl;
		public string ID;
		public bool Enabled = true;

		public ToolbarLink() { }

		public ToolbarLink(string text, string url) : this(text, url, null) { }

		public ToolbarLink(string text, string url, string id)
		{
			Text = text;
			NavigateUrl = url;
			ID = id;
		}

		/// <summary>Adds the link (or, when disabled, its caption) to a container.</summary>
		public Control CreateControl()
		{
			if (!Enabled)
				return new LiteralControl(HtmlUtil.Encode(Text));
			HyperLink link = new HyperLink();
			link.Text = Text;
			link.NavigateUrl = NavigateUrl;
			if (ID != null)
				link.ID = ID;
			link.CssClass = "toolbar-link";
			return link;
		}
	}

	/// <summary>
	/// A row of links shown above (or beside) a page's content; toolbar classes add their items in OnInit:
	/// AddItem(caption, page, id) adds a link, AddItem(caption, command) a command that raises ToolbarCommand
	/// (with that command name) when chosen.
	/// </summary>
	public class IEToolbar : WebControl, INamingContainer
	{
		public enum Position
		{
			Top, Bottom, Left, Right, Center, ReportToolbar,
			TOP = Top, BOTTOM = Bottom, LEFT = Left, RIGHT = Right
		}

		private ArrayList items = new ArrayList();
		public Position MenuPosition = Position.Top;
		/// <summary>Items are divided by a separator line.</summary>
		public bool NeedSeparator;

		/// <summary>A command item was chosen (CommandName: the item's command).</summary>
		public event CommandEventHandler ToolbarCommand;

		public IEToolbar() { }

		public IEToolbar(Position position)
		{
			MenuPosition = position;
		}

		/// <summary>The panel page the toolbar is on (its messages go to that page's error line).</summary>
		public new Minonex.CP.Lib.Pages.NavBaseForm Page
		{
			get { return base.Page as Minonex.CP.Lib.Pages.NavBaseForm; }
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public ICollection Items
		{
			get { return items; }
		}

		public void AddItem(IToolbarItem item)
		{
			items.Add(item);
		}

		/// <summary>A command item: choosing it raises ToolbarCommand with the command name.</summary>
		public void AddItem(string text, string commandName)
		{
			items.Add(new string[] { text, commandName });
		}

		public void AddItem(string text, string url, string id)
		{
			AddItem(new ToolbarLink(text, url, id));
		}

		protected override void CreateChildControls()
		{
			bool vertical = MenuPosition == Position.Left || MenuPosition == Position.Right;
			bool first = true;
			foreach (object item in items)
			{
				if (!first)
					Controls.Add(new LiteralControl(vertical ? "<br/>" : (NeedSeparator ? " | " : " ")));
				IToolbarItem link = item as IToolbarItem;
				if (link != null)
				{
					Controls.Add(link.CreateControl());
				}
				else
				{
					string[] command = (string[])item;
					LinkButton button = new LinkButton();
					button.Text = command[0];
					button.CommandName = command[1];
					button.CssClass = "toolbar-link";
					button.Command += new CommandEventHandler(Item_Command);
					Controls.Add(button);
				}
				first = false;
			}
		}

		private void Item_Command(object sender, CommandEventArgs e)
		{
			if (ToolbarCommand != null)
				ToolbarCommand(this, e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			EnsureChildControls();
			base.OnPreRender(e);
		}
	}
}
