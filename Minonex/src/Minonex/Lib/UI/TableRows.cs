using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI
{
	/// <summary>
	/// The heading row of a panel table: an optional icon, the title, an optional description below it
	/// and an optional help control at the right; spans ColumnSpan columns.
	/// </summary>
	public class TitleTableRow : TableRow
	{
		public string Text = "";
		public string ImageUrl;
		public string Description;
		public Control HelpControl;
		public int ColumnSpan = 1;

		protected override void OnPreRender(EventArgs e)
		{
			Cells.Clear();
			CssClass = "tableContent-title";
			TableCell cell = new TableCell();
			cell.ColumnSpan = ColumnSpan;
			if (ImageUrl != null && ImageUrl != "")
			{
				Image image = new Image();
				image.ImageUrl = ImageUrl;
				image.AlternateText = "";
				cell.Controls.Add(image);
				cell.Controls.Add(new LiteralControl(" "));
			}
			cell.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(Text)));
			if (HelpControl != null)
				cell.Controls.Add(HelpControl);
			if (Description != null && Description != "")
				cell.Controls.Add(new LiteralControl("<div class=\"tableContent-description\">" + HttpUtility.HtmlEncode(Description) + "</div>"));
			Cells.Add(cell);
			base.OnPreRender(e);
		}
	}

	/// <summary>A heading line between groups of rows of a panel table.</summary>
	public class SubtitleTableRow : TableRow
	{
		public SubtitleTableRow(string text)
		{
			CssClass = "tableContent-subTitle";
			TableCell cell = new TableCell();
			cell.ColumnSpan = 2;
			cell.Text = HttpUtility.HtmlEncode(text);
			Cells.Add(cell);
		}
	}
}
