using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI
{
	/// <summary>A link to the help topic of a list or form (shown in its title bar).</summary>
	/// <summary>Help of a form or table: its link to the help topic.</summary>
	public interface IContextHelp
	{
		HelpAnchor getAnchor();
	}

	/// <summary>A form or table that shows a help link.</summary>
	public interface IHelp
	{
		IContextHelp Help { get; set; }
	}

	/// <summary>The link to a help topic (opens the help in its own window).</summary>
	public class HelpAnchor : System.Web.UI.HtmlControls.HtmlAnchor
	{
	}

	public class ContextHelp : IContextHelp
	{
		public string HelpId;

		/// <summary>Folder of the panel's help pages; topics are anchors of its help page.</summary>
		public static string HelpPage = "/help/help.htm";

		public ContextHelp(string helpId)
		{
			HelpId = helpId;
		}

		/// <summary>Help page of a reseller's administrators (their guide's topics).</summary>
		public static string ResellerHelpPage = "/help/reseller/help.htm";

		private bool resellerHelp;

		/// <summary>The topic in the resellers' administrators' guide when resellerHelp is set.</summary>
		public ContextHelp(string helpId, bool resellerHelp) : this(helpId)
		{
			this.resellerHelp = resellerHelp;
		}

		public string Url
		{
			get { return (resellerHelp ? ResellerHelpPage : HelpPage) + "#" + HelpId; }
		}

		public HelpAnchor getAnchor()
		{
			HelpAnchor anchor = new HelpAnchor();
			anchor.InnerText = "?";
			anchor.HRef = Url;
			anchor.Target = "_blank";
			anchor.Attributes["class"] = "help";
			return anchor;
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
