using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.Controls;

namespace Minonex.Lib.UI
{
	/// <summary>A titled box of icon rows (a home page's panel of a service or of commands).</summary>
	public class ControlPanel : WebControl, INamingContainer
	{
		public string Title;
		private ArrayList rows = new ArrayList();

		public ControlPanel() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "controlpanel";
		}

		public ControlPanelRow AddItemRow()
		{
			ControlPanelRow row = new ControlPanelRow();
			rows.Add(row);
			ChildControlsCreated = false;
			return row;
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			if (Title != null)
				Controls.Add(new LiteralControl("<div class=\"controlpanel-title\">" + HtmlUtil.Encode(Title) + "</div>"));
			foreach (ControlPanelRow row in rows)
				Controls.Add(row);
		}
	}
}

namespace Minonex.Lib.UI.Controls
{
	/// <summary>A row of icons of a ControlPanel.</summary>
	public class ControlPanelRow : WebControl, INamingContainer
	{
		public string Title;

		public ControlPanelRow() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "controlpanel-row";
		}

		public void AddItem(ControlPanelIcon icon)
		{
			if (Title != null && Controls.Count == 0)
				Controls.Add(new LiteralControl("<div class=\"controlpanel-row-title\">" + HtmlUtil.Encode(Title) + "</div>"));
			Controls.Add(icon);
		}
	}

	/// <summary>
	/// An icon with its text under it: a link to NavigationUrl, or (without one) a button that raises
	/// Command (the panel's page acts on it). A disabled icon is shown greyed, without link.
	/// </summary>
	public class ControlPanelIcon : WebControl, INamingContainer
	{
		public string Text;
		public string Image;
		public string Target;
		public string NavigationUrl;
		public string CommandName;
		public event CommandEventHandler Command;

		public ControlPanelIcon() : base(HtmlTextWriterTag.Span)
		{
			CssClass = "controlpanel-icon";
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			string face = "<img src=\"" + HtmlUtil.Encode(Image) + "\" alt=\"\" border=\"0\" /><br />" + HtmlUtil.Encode(Text);
			if (!IsEnabled)
			{
				Controls.Add(new LiteralControl("<span class=\"disabled\">" + face + "</span>"));
				return;
			}
			if (NavigationUrl != null)
			{
				HyperLink link = new HyperLink();
				link.NavigateUrl = NavigationUrl;
				if (Target != null)
					link.Target = Target;
				link.Controls.Add(new LiteralControl(face));
				Controls.Add(link);
				return;
			}
			LinkButton button = new LinkButton();
			button.CausesValidation = false;
			button.CommandName = CommandName;
			button.Command += new CommandEventHandler(Button_Command);
			button.Controls.Add(new LiteralControl(face));
			Controls.Add(button);
		}

		private void Button_Command(object sender, CommandEventArgs e)
		{
			if (Command != null)
				Command(this, e);
		}
	}
}
