/*
 * Builds a quota table for one service, with one block of rows for the service itself and one
 * block for each of its components. Subclasses supply the service name, the components and their
 * QuotaData, and the public Show flags choose which quota columns appear. The flags must be set
 * before CreateChildControls runs, because that is when InitializeQuotaColumns reads them.
 * Rendering runs through CreateChildControls, then RenderSingleComponentQuota for each block, then
 * RenderQuotaRow for each quota, and any of these can be overridden.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Minonex.Lib.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.ResourceManager;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.rm
{
	// allows various parts of the resource manger interface to reuse the same
	// display table.
	public abstract class GenericServiceQuotaTable: MinonexTable, IHelp
	{
		private bool _isEmpty = false;
		private object _currentComponent = null;
		/// <summary>
		/// Each flag adds one optional column after Description and Total, in the order set in
		/// InitializeQuotaColumns.
		/// </summary>
		public bool ShowRealLimits = false;
		public bool ShowAllocated = false;
		public bool ShowAvailable = false;
		public bool ShowSold = false;
		public bool ShowUsage = false;
		private QuotaColumnsCollection _QuotaColumns = new QuotaColumnsCollection();

		// for storage of the help anchor, if control is used in non-help sections, this
		// value should be set to null
		private IContextHelp m_HelpAnchor = null;

		protected abstract string GetServiceName();
		protected abstract QuotaData[] GetServiceQuotaDatas();
		protected abstract object[] GetServiceComponentObjects();
		protected abstract string GetServiceComponentName(object svccomp);
		protected abstract QuotaData[] GetServiceComponentQuotaDatas(object svccomp);

		public bool IsEmpty {   get { return _isEmpty; } }
		/// <summary>
		/// Holds the component being rendered, so subclass overrides can read it during the
		/// component loop.
		/// </summary>
		protected virtual object CurrentComponent { get { return _currentComponent; } }

		public QuotaColumnsCollection QuotaColumns { get {return _QuotaColumns;} }

		/// <summary>
		/// Appends to QuotaColumns; Description and Total are always present, so at least two
		/// columns exist.
		/// </summary>
		protected virtual void InitializeQuotaColumns()
		{
			QuotaColumns.Add(new DescriptionQuotaColumn());
			QuotaColumns.Add(new TotalQuotaColumn());

			if(ShowRealLimits) QuotaColumns.Add(new RealLimitQuotaColumn());
			if(ShowAllocated) QuotaColumns.Add(new AllocatedQuotaColumn());
			if(ShowAvailable) QuotaColumns.Add(new AvailableQuotaColumn());
			if(ShowSold) QuotaColumns.Add(new SoldQuotaColumn());
			if(ShowUsage) QuotaColumns.Add(new UsageQuotaColumn());
		}

		protected override void  CreateChildControls()
		{
			// An empty table builds no rows at all.
			if(IsEmpty)
			{
				return;
			}
			else
			{
				InitializeQuotaColumns();
				TitleTableRow titleRow = new TitleTableRow();
				titleRow.Text = GetServiceName();
				// One extra column for the left title cell: with Description, Total, Sold and
				// Usage the span is 5.
				titleRow.ColumnSpan = QuotaColumns.Count + 1;
				if (Help != null)
				titleRow.HelpControl = Help.getAnchor();
				Rows.Add(titleRow);

				TableRow headerRow = new TableRow();
				Rows.Add(headerRow);

				TableCell headerCell = new TableCell();
				headerCell.CssClass = "tableContent-columnHead";

				// Blank header above the title column, which holds the block titles spanning
				// several rows.
				headerCell.Controls.Add(new LiteralControl("<div class=\"tableContent-leftColumn\">&nbsp;</div>"));
				headerCell.Width = Unit.Percentage(25);
				headerRow.Cells.Add(headerCell);

				int ColumnCount = 0;
				foreach(QuotaColumn column in QuotaColumns)
				{
					ColumnCount++;
					headerCell = new TableCell();
					headerCell.CssClass = "tableContent-columnHead";
					// The last header uses the right-edge style and the rest use the middle style,
					// matching RenderQuotaRow.
					if(ColumnCount==QuotaColumns.Count)
						headerCell.Controls.Add(new LiteralControl("<div class=\"tableContent-rightColumn\">"+ column.Header + "</div>"));
					else
						headerCell.Controls.Add(new LiteralControl("<div class=\"tableContent-middleColumn\">"+ column.Header + "</div>"));
					if(ColumnCount==1)
					{
						headerCell.Width = Unit.Percentage(25);
					}
					headerRow.Cells.Add(headerCell);
				}

				// The service-level block always uses style a; the components then alternate b, a,
				// b, ...
				RenderSingleComponentQuota(_("MSGID_1081"),
						  GetServiceQuotaDatas(), false, "tableContent-rowDivider-a");
				int state=0;
				foreach(object comp in GetServiceComponentObjects())
				{
					// Set before the component getters are called, so their overrides can see the
					// current component through CurrentComponent.
					_currentComponent = comp;
					string compName = GetServiceComponentName(comp);
					QuotaData[] qdata = GetServiceComponentQuotaDatas(comp);
					string styleclass;
					if(state % 2 == 0)
						styleclass="tableContent-rowDivider-b";
					else
						styleclass="tableContent-rowDivider-a";
					state++;
					RenderSingleComponentQuota(compName, qdata, true, styleclass);
				}
			}
		}

		protected virtual void RenderSingleComponentQuota(string title,
					QuotaData[] qlist, bool isComponent, string style)
		{
			// A block with no quotas adds no rows, so no title cell is left dangling.
			if(qlist == null || qlist.Length == 0)
				return;

			bool first = true;

			foreach(QuotaData qdata in qlist)
			{
				TableRow row = new TableRow();
				this.Rows.Add(row);
				row.CssClass=style;

				if(first)
				{
					first = false;
					TableCell titleCell = new TableCell();
					RenderQuotaTitle(titleCell, title, isComponent);
					// The title cell appears only in the block's first row and spans all of its
					// rows: three quotas give a RowSpan of 3.
					titleCell.RowSpan = qlist.Length;
					titleCell.VerticalAlign = VerticalAlign.Top;
					titleCell.CssClass="tableContent-leftColumn";
					row.Cells.Add(titleCell);
				}

				RenderQuotaRow(row, qdata);
			}

		}

		protected virtual void RenderQuotaTitle(TableCell cell, string title, bool isComponent)
		{
			Label titleLabel = new Label();
			titleLabel.Text = title;
			cell.Controls.Add(titleLabel);
		}

		protected virtual void RenderQuotaRow(TableRow row, QuotaData qdata)
		{
			int ColumnCount = 1;
			foreach(QuotaColumn column in QuotaColumns)
			{
				TableCell cell = new TableCell();
				row.Cells.Add(cell);
				column.InitializeCell(qdata, cell);

				// ColumnCount starts at 1, so the last column is the one where it equals
				// QuotaColumns.Count.
				if(ColumnCount==QuotaColumns.Count)
					cell.CssClass="tableContent-rightColumn";
				else
					cell.CssClass="tableContent-middleColumn";

				ColumnCount++;
			}
		}


		/// <summary>
		/// Wraps the text in an EncLabel inside a new cell.
		/// </summary>
		protected static TableCell TextCell(string text, string labelCssClass)
		{
			TableCell cell = new TableCell();
			Label label = new EncLabel(text);
			cell.Controls.Add(label);
			return cell;
		}

		protected virtual TableCell RenderHelp()
		{
			TableCell HelpCell = new TableCell();
			// Without help set, an empty cell is returned so the row layout stays the same.
			if (Help != null) {
				HelpCell.Attributes.Add("align", "right");
				HelpCell.Controls.Add(Help.getAnchor());
			}
			return HelpCell;
		}

		public IContextHelp Help {
			get {
				return m_HelpAnchor;
			}
			set {
				m_HelpAnchor = value;
			}
		}
	}
}
