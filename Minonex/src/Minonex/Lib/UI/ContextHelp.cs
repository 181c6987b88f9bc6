using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI
{
	/// <summary>A link to the help topic of a list or form (shown in its title bar).</summary>
	public class ContextHelp
	{
		public string HelpId;

		/// <summary>Folder of the panel's help pages; topics are anchors of its help page.</summary>
		public static string HelpPage = "/help/help.htm";

		public ContextHelp(string helpId)
		{
			HelpId = helpId;
		}

		public string Url
		{
			get { return HelpPage + "#" + HelpId; }
		}

		public Control CreateControl()
		{
			HyperLink link = new HyperLink();
			link.Text = "?";
			link.NavigateUrl = Url;
			link.Target = "_blank";
			link.CssClass = "help";
			return link;
		}
	}
}
