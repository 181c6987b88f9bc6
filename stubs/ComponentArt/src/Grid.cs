// Stand-in for ComponentArt.Web.UI.Grid (commercial control suite, not served by any registry): a data grid
// bound on the server and rendered as a plain HTML table, one page of rows at a time. Client templates are
// filled in on the server ("## DataItem.GetMember('Field').Value ##" becomes the row's value); the pager and
// row deletion post back ("page:N", "delete:N") and raise the grid's events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
	public enum GridRunningMode { Client, Server, Callback }
	public enum GridPagerStyle { Numbered, Buttons, Slider }
	public enum GridScrollBarMode { Off, On, Auto }
	public enum TextAlign { Left, Center, Right }
	public enum GridRelativePosition { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

	public class ClientTemplate
	{
		public string ID { get; set; }
		public string Text { get; set; }
	}

	public class ClientTemplateCollection : List<ClientTemplate>
	{
		public ClientTemplate this[string id] { get { return Find(t => t.ID == id); } }
	}

	public class GridColumn
	{
		public GridColumn() { Visible = true; HeadingText = string.Empty; }
		public string DataField { get; set; }
		public string HeadingText { get; set; }
		public bool Visible { get; set; }
		public int Width { get; set; }
		public bool FixedWidth { get; set; }
		public TextAlign Align { get; set; }
		public string DataCellCssClass { get; set; }
		public string HeadingCellCssClass { get; set; }
		public string SortedDataCellCssClass { get; set; }
		public string DataCellClientTemplateId { get; set; }
	}

	public class GridColumnCollection : List<GridColumn> { }

	[ParseChildren(true)]
	public class GridLevel
	{
		private readonly GridColumnCollection columns = new GridColumnCollection();

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridColumnCollection Columns { get { return columns; } }
		public bool ShowTableHeading { get; set; }
		public bool ShowSelectorCells { get; set; }
		public bool AllowGrouping { get; set; }
		public bool AllowReordering { get; set; }
		public string RowCssClass { get; set; }
		public string AlternatingRowCssClass { get; set; }
		public string SelectedRowCssClass { get; set; }
		public string DataCellCssClass { get; set; }
		public string HeadingCellCssClass { get; set; }
		public string HeadingCellHoverCssClass { get; set; }
		public string HeadingCellActiveCssClass { get; set; }
		public string HeadingRowCssClass { get; set; }
		public string HeadingTextCssClass { get; set; }
		public string GroupHeadingCssClass { get; set; }
		public string ColumnReorderIndicatorImageUrl { get; set; }
		public string SortAscendingImageUrl { get; set; }
		public string SortDescendingImageUrl { get; set; }
		public int SortImageWidth { get; set; }
		public int SortImageHeight { get; set; }
		public string EditCellCssClass { get; set; }
		public string EditFieldCssClass { get; set; }
		public string EditCommandClientTemplateId { get; set; }
		public string InsertCommandClientTemplateId { get; set; }
	}

	public class GridLevelCollection : List<GridLevel> { }

	/// <summary>One bound row: its values are read by field name from the data item it was made from.</summary>
	public class GridItem
	{
		private readonly object dataItem;

		public GridItem(object dataItem, int index)
		{
			this.dataItem = dataItem;
			Index = index;
		}

		public object DataItem { get { return dataItem; } }
		public int Index { get; private set; }

		public object this[string field]
		{
			get
			{
				DataRowView view = dataItem as DataRowView;
				if (view != null)
					return view[field];
				DataRow row = dataItem as DataRow;
				if (row != null)
					return row[field];
				return DataBinder.Eval(dataItem, field);
			}
		}
	}

	public class GridItemEventArgs : EventArgs
	{
		public GridItemEventArgs(GridItem item) { Item = item; }
		public GridItem Item { get; private set; }
	}

	public class GridItemDataBoundEventArgs : GridItemEventArgs
	{
		public GridItemDataBoundEventArgs(GridItem item, Control content) : base(item) { Content = content; }
		/// <summary>The container of the row's server-side content.</summary>
		public Control Content { get; private set; }
	}

	public class GridPageIndexChangedEventArgs : EventArgs { public int NewIndex { get; set; } }
	public class GridSortCommandEventArgs : EventArgs { public string SortExpression { get; set; } }
	public class GridFilterCommandEventArgs : EventArgs { public string FilterExpression { get; set; } }
	public class GridGroupCommandEventArgs : EventArgs { public string GroupExpression { get; set; } }

	[ParseChildren(true), PersistChildren(false)]
	public class Grid : WebControl, IPostBackEventHandler
	{
		public delegate void NeedDataSourceEventHandler(object sender, EventArgs e);
		public delegate void NeedRebindEventHandler(object sender, EventArgs e);
		public delegate void PageIndexChangedEventHandler(object sender, GridPageIndexChangedEventArgs e);
		public delegate void SortCommandEventHandler(object sender, GridSortCommandEventArgs e);
		public delegate void FilterCommandEventHandler(object sender, GridFilterCommandEventArgs e);
		public delegate void GroupCommandEventHandler(object sender, GridGroupCommandEventArgs e);
		public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);
		public delegate void ItemDataBoundEventHandler(object sender, GridItemDataBoundEventArgs e);

		public event NeedDataSourceEventHandler NeedDataSource;
		public event NeedRebindEventHandler NeedRebind;
		public event PageIndexChangedEventHandler PageIndexChanged;
		public event SortCommandEventHandler SortCommand;
		public event FilterCommandEventHandler FilterCommand;
		public event GroupCommandEventHandler GroupCommand;
		public event GridItemEventHandler DeleteCommand;
		public event ItemDataBoundEventHandler ItemDataBound;

		private static readonly Regex Member = new Regex(@"##\s*DataItem\.GetMember\(\s*[""']([^""']+)[""']\s*\)\.(?:Value|Text)\s*##");
		private static readonly Regex Expression = new Regex(@"##[^#]*##");
		private readonly GridLevelCollection levels = new GridLevelCollection();
		private readonly ClientTemplateCollection clientTemplates = new ClientTemplateCollection();
		private readonly List<GridItem> items = new List<GridItem>();
		private int recordCount = -1;

		public Grid()
		{
			PageSize = 10;
			ShowFooter = true;
			GroupBy = Sort = Filter = string.Empty;
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridLevelCollection Levels { get { return levels; } }
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ClientTemplateCollection ClientTemplates { get { return clientTemplates; } }
		public List<GridItem> Items { get { return items; } }

		public object DataSource { get; set; }
		public int PageSize { get; set; }
		public int CurrentPageIndex { get; set; }
		public bool ManualPaging { get; set; }
		/// <summary>
		/// RunningMode is kept but never read, so paging here always posts back and rebinds on the
		/// server, unlike ComponentArt's Grid, whose Client mode pages in the browser without a
		/// post back.
		/// </summary>
		public GridRunningMode RunningMode { get; set; }
		public string GroupBy { get; set; }
		public string Sort { get; set; }
		public string Filter { get; set; }

		/// <summary>Total rows: the value set, else the rows bound.</summary>
		public int RecordCount
		{
			get { return recordCount < 0 ? items.Count : recordCount; }
			set { recordCount = value; }
		}

		public int PageCount
		{
			get { return PageSize <= 0 ? 1 : Math.Max(1, (RecordCount + PageSize - 1) / PageSize); }
		}

		public string HeaderCssClass { get; set; }
		public string FooterCssClass { get; set; }
		public bool ShowHeader { get; set; }
		public bool ShowFooter { get; set; }
		public bool ShowSearchBox { get; set; }
		public bool SearchOnKeyPress { get; set; }
		public string SearchTextCssClass { get; set; }
		public GridPagerStyle PagerStyle { get; set; }
		public string PagerTextCssClass { get; set; }
		public string PagerImagesFolderUrl { get; set; }
		public int PagerButtonWidth { get; set; }
		public int PagerButtonHeight { get; set; }
		public string SliderPopupClientTemplateId { get; set; }
		public int SliderPopupOffsetX { get; set; }
		public int SliderHeight { get; set; }
		public int SliderWidth { get; set; }
		public int SliderGripWidth { get; set; }
		public GridScrollBarMode ScrollBar { get; set; }
		public bool ScrollTopBottomImagesEnabled { get; set; }
		public int ScrollTopBottomImageHeight { get; set; }
		public int ScrollTopBottomImageWidth { get; set; }
		public string ScrollImagesFolderUrl { get; set; }
		public int ScrollButtonWidth { get; set; }
		public int ScrollButtonHeight { get; set; }
		public string ScrollBarCssClass { get; set; }
		public string ScrollGripCssClass { get; set; }
		public int ScrollBarWidth { get; set; }
		public string ImagesBaseUrl { get; set; }
		public bool EditOnClickSelectedItem { get; set; }
		public string LoadingPanelClientTemplateId { get; set; }
		public GridRelativePosition LoadingPanelPosition { get; set; }
		public bool PreExpandOnGroup { get; set; }
		public string GroupByCssClass { get; set; }
		public string GroupByTextCssClass { get; set; }
		public string GroupingNotificationTextCssClass { get; set; }
		public int GroupingPageSize { get; set; }
		public string GroupBySortAscendingImageUrl { get; set; }
		public string GroupBySortDescendingImageUrl { get; set; }
		public int GroupBySortImageWidth { get; set; }
		public int GroupBySortImageHeight { get; set; }
		public string TreeLineImagesFolderUrl { get; set; }
		public int TreeLineImageWidth { get; set; }
		public int TreeLineImageHeight { get; set; }
		public int IndentCellWidth { get; set; }

		/// <summary>Makes one item per row of the data source (a DataTable's default view, or any list).</summary>
		public override void DataBind()
		{
			OnDataBinding(EventArgs.Empty);
			items.Clear();
			object source = DataSource is DataTable ? ((DataTable)DataSource).DefaultView : DataSource;
			if (DataSource is DataSet && ((DataSet)DataSource).Tables.Count > 0)
				source = ((DataSet)DataSource).Tables[0].DefaultView;
			IEnumerable rows = source as IEnumerable;
			if (rows == null)
				return;
			foreach (object row in rows)
			{
				GridItem item = new GridItem(row, items.Count);
				items.Add(item);
				if (ItemDataBound != null)
					ItemDataBound(this, new GridItemDataBoundEventArgs(item, new PlaceHolder()));
			}
		}

		public void RaisePostBackEvent(string eventArgument)
		{
			string[] parts = (eventArgument ?? string.Empty).Split(new char[] { ':' }, 2);
			int index;
			if (parts.Length != 2 || !int.TryParse(parts[1], out index))
				return;
			if (NeedDataSource != null)
				NeedDataSource(this, EventArgs.Empty);
			DataBind();
			if (parts[0] == "page" && PageIndexChanged != null)
				PageIndexChanged(this, new GridPageIndexChangedEventArgs { NewIndex = index });
			else if (parts[0] == "delete" && index < items.Count && DeleteCommand != null)
				DeleteCommand(this, new GridItemEventArgs(items[index]));
			if (NeedRebind != null)
				NeedRebind(this, EventArgs.Empty);
		}

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Table; } }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// registers __doPostBack for the pager and delete links
			Page.ClientScript.GetPostBackEventReference(this, string.Empty);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			List<GridColumn> columns = new List<GridColumn>();
			if (levels.Count > 0)
				columns = levels[0].Columns.FindAll(c => c.Visible);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, HeaderCssClass ?? string.Empty);
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			foreach (GridColumn column in columns)
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Th);
				writer.WriteEncodedText(column.HeadingText);
				writer.RenderEndTag();
			}
			writer.RenderEndTag();

			int first = ManualPaging || PageSize <= 0 ? 0 : CurrentPageIndex * PageSize;
			int last = PageSize <= 0 ? items.Count : Math.Min(items.Count, first + PageSize);
			for (int i = first; i < last; i++)
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				foreach (GridColumn column in columns)
				{
					if (!string.IsNullOrEmpty(column.DataCellCssClass))
						writer.AddAttribute(HtmlTextWriterAttribute.Class, column.DataCellCssClass);
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
					writer.Write(CellHtml(items[i], column));
					writer.RenderEndTag();
				}
				writer.RenderEndTag();
			}

			if (ShowFooter && PageCount > 1)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, FooterCssClass ?? string.Empty);
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				writer.AddAttribute(HtmlTextWriterAttribute.Colspan, Math.Max(1, columns.Count).ToString());
				writer.RenderBeginTag(HtmlTextWriterTag.Td);
				// Numbered page links are written whatever PagerStyle is set to, with no buttons
				// or slider, unlike ComponentArt, which draws the pager that its style names.
				for (int page = 0; page < PageCount; page++)
				{
					if (page == CurrentPageIndex)
						writer.Write((page + 1) + " ");
					else
						writer.Write(string.Format("<a href=\"{0}\">{1}</a> ", HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, "page:" + page)), page + 1));
				}
				writer.RenderEndTag();
				writer.RenderEndTag();
			}
		}

		/// <summary>The column's client template filled in with the row's values, else the encoded value of its field.</summary>
		private string CellHtml(GridItem item, GridColumn column)
		{
			ClientTemplate template = column.DataCellClientTemplateId == null ? null : clientTemplates[column.DataCellClientTemplateId];
			if (template == null)
				return string.IsNullOrEmpty(column.DataField) ? string.Empty : HttpUtility.HtmlEncode(Convert.ToString(item[column.DataField]));
			// The template is filled in on the server, and the lines below remove every other ##
			// ... ## expression, unlike ComponentArt, which evaluates client template expressions
			// as JavaScript in the browser.
			string html = Member.Replace(template.Text ?? string.Empty, m => HttpUtility.HtmlEncode(Convert.ToString(item[m.Groups[1].Value])));
			html = html.Replace("deleteRow(\"## DataItem.ClientId ##\")", string.Format("__doPostBack(\"{0}\",\"delete:{1}\")", UniqueID, item.Index));
			return Expression.Replace(html, string.Empty);
		}
	}
}
