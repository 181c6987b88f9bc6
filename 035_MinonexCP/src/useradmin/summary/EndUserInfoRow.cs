/*
 * Form-table row for the user summary that shows a label in the left cell and a list of strings,
 * one per line, in the right cell.
 */
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Collections;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CoreLib;
using Minonex.CP.Lib;

namespace Minonex.CP.useradmin.summary
{
	/// <summary>
	/// Creates a row showing a label next to a list of values.
	/// </summary>
	internal class EndUserInfoRow : FormTableStaticRow
	{
		protected	string _label;
		protected	ArrayList _infoList;

		public EndUserInfoRow(string label, ArrayList infoList)
		{
			_label = label;
			_infoList = infoList;
		}

		public override void CreateOverviewRow(TableRow row)
		{
			row.Cells.Add(CreateTextCell(_label, 30));

			StringBuilder builder = new StringBuilder();
			// Each entry is HTML-encoded and joined with <br>, so an empty list leaves the cell
			// empty. For example, entries a and b render as a<br>b.
			foreach (string email in _infoList) {
				if (builder.Length != 0) {
					builder.Append("<br>");
				}
				builder.Append(HtmlUtil.Encode(email));
			}

			row.Cells.Add(CreateTextCell(builder.ToString(), 70));
		}

		private TableCell CreateTextCell(string text, int width)
		{
			TableCell cell = new TableCell();
			// The label cell and the value cell take 30 and 70 percent of the row width.
			cell.Width = Unit.Percentage(width);
			cell.VerticalAlign = VerticalAlign.Top;
			
			Label label = new Label();
			cell.Controls.Add(label);
			label.Text = text;
			label.EnableViewState = false;
			
			return cell;
		}
	}
}
