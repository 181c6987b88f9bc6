using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI.Controls
{
	/// <summary>
	/// How much of a limit is used (disk space, users, sub-domains): a bar filled Used/Total, marked as a
	/// warning from WarningLevelPercent on, with an optional title and units.
	/// </summary>
	public class ProgressBar : WebControl
	{
		public enum DisplayStyle { Normal, Bold }
		public enum LayoutStyle { Above, Inline }
		public enum BarSize { Small, Medium, Large }

		public double Used;
		public double Total;
		public string Title = "";
		public string Units = "";
		public double WarningLevelPercent = 90;
		public DisplayStyle TitleStyle = DisplayStyle.Normal;
		public LayoutStyle TitleLayout = LayoutStyle.Above;
		public BarSize Size = BarSize.Small;

		public ProgressBar() : base(HtmlTextWriterTag.Div) { }

		/// <summary>Share of the limit used, 0..100 (a limit of 0 or less counts as nothing used).</summary>
		public double Percent
		{
			get
			{
				if (Total <= 0)
					return 0;
				return Math.Max(0, Math.Min(100, Used * 100 / Total));
			}
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (Title != "")
			{
				string title = HttpUtility.HtmlEncode(Title);
				if (TitleStyle == DisplayStyle.Bold)
					title = "<b>" + title + "</b>";
				writer.Write(title);
				writer.Write(TitleLayout == LayoutStyle.Inline ? " " : "<br/>");
			}
			int height = Size == BarSize.Small ? 6 : Size == BarSize.Medium ? 10 : 14;
			string percent = Percent.ToString("0.#", CultureInfo.InvariantCulture);
			writer.Write("<div class=\"progressbar\" style=\"border:1px solid #999;width:100%;height:" + height + "px\">");
			writer.Write("<div class=\"" + (Percent >= WarningLevelPercent ? "progressbar-warning" : "progressbar-used") +
				"\" style=\"width:" + percent + "%;height:100%\"></div></div>");
			if (Units != "")
				writer.Write(HttpUtility.HtmlEncode(String.Format("{0:0.###}/{1} {2}", Used, Total, Units)));
		}
	}
}
