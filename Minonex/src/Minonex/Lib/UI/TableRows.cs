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

		/// <summary>The row's one cell is there from the start: callers may add controls to Cells[0] (after the title).</summary>
		public TitleTableRow()
		{
			Cells.Add(new TableCell());
		}

		protected override void OnPreRender(EventArgs e)
		{
			CssClass = "tableContent-title";
			TableCell cell = Cells[0];
			cell.ColumnSpan = ColumnSpan;
			int at = 0;
			if (ImageUrl != null && ImageUrl != "")
			{
				Image image = new Image();
				image.ImageUrl = ImageUrl;
				image.AlternateText = "";
				cell.Controls.AddAt(at++, image);
				cell.Controls.AddAt(at++, new LiteralControl(" "));
			}
			cell.Controls.AddAt(at++, new LiteralControl(HttpUtility.HtmlEncode(Text)));
			if (HelpControl != null)
				cell.Controls.AddAt(at++, HelpControl);
			if (Description != null && Description != "")
				cell.Controls.AddAt(at++, new LiteralControl("<div class=\"tableContent-description\">" + HttpUtility.HtmlEncode(Description) + "</div>"));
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
