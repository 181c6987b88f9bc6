using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.CP.Lib.Pages
{
	/// <summary>The layout a panel page is drawn in: a page hides or fills its areas before it is drawn.</summary>
	public interface IBasePageFrame
	{
		Panel Banner { get; }
		Panel Content { get; }
		Panel Footer { get; }
	}

	/// <summary>
	/// The panel's page layout: banner and top navigation across the top, a left column (the login's
	/// name, favourites, task boxes) and the content beside it, a footer below.
	/// </summary>
	public class TwoColumnPageFrame : WebControl, IBasePageFrame
	{
		private Panel banner = Area("banner");
		private Panel topNavigation = Area("top-navigation");
		private Panel topNavigationFiller = Area("top-navigation-filler");
		private Panel left = Area("left-column");
		private Panel login = Area("login-info");
		private Panel favorites = Area("favorites");
		private Panel taskBoxes = Area("task-boxes");
		private Panel content = Area("content");
		private Panel footer = Area("footer");

		public TwoColumnPageFrame() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "page-frame";
			left.Controls.Add(login);
			left.Controls.Add(favorites);
			left.Controls.Add(taskBoxes);
			Controls.Add(banner);
			Controls.Add(topNavigation);
			Controls.Add(topNavigationFiller);
			Controls.Add(left);
			Controls.Add(content);
			Controls.Add(footer);
		}

		private static Panel Area(string cssClass)
		{
			Panel panel = new Panel();
			panel.CssClass = cssClass;
			return panel;
		}

		public Panel Banner { get { return banner; } }
		public Panel TopNavigation { get { return topNavigation; } }
		public Panel TopNavigationFiller { get { return topNavigationFiller; } }
		public Panel Left { get { return left; } }
		public Panel Login { get { return login; } }
		public Panel Favorites { get { return favorites; } }
		public Panel TaskBoxes { get { return taskBoxes; } }
		public Panel Content { get { return content; } }
		public Panel Footer { get { return footer; } }
	}
}
