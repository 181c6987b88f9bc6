using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI
{
	/// <summary>The messages of the page's checks of the input, in a table above a form.</summary>
	public class BackendMsgSummary : Control, INamingContainer
	{
		private Table table = new Table();

		public BackendMsgSummary() : this(Unit.Empty) { }

		public BackendMsgSummary(Unit width)
		{
			table.Width = width;
			table.CssClass = "backend-messages";
			TableRow row = new TableRow();
			TableCell cell = new TableCell();
			ValidationSummary summary = new ValidationSummary();
			summary.DisplayMode = ValidationSummaryDisplayMode.List;
			cell.Controls.Add(summary);
			row.Cells.Add(cell);
			table.Rows.Add(row);
			Controls.Add(table);
		}

		public Table Table
		{
			get { return table; }
		}
	}
}
