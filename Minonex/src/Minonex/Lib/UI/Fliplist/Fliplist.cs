using System;
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.Fliplist
{
	/// <summary>
	/// A titled list of rows from a DataSource, page by page (or all at once with ShowAlwaysAllItems), with
	/// global actions (links above the list), sortable columns and row actions. Subclasses add their
	/// columns in OnInit; row commands reach the list's Command event through ParentCommandHandler.
	/// </summary>
	public class Fliplist : WebControl, INamingContainer
	{
		public string Title;
		public bool ShowAlwaysAllItems;
		public int PageSize = 20;
		public string AddItemButtonText;
		public string AddItemButtonUrl;
		public ContextHelp Help;
		public DataSource DataSource;
		public ArrayList GlobalActions = new ArrayList();
		/// <summary>Rows whose searchable columns contain this text are shown; null or empty shows all.</summary>
		public string SearchText;

		public event CommandEventHandler Command;

		/// <summary>Named searches the list offers (a choice above it); the chosen one's comparisons select the rows of a DBDataSource.</summary>
		public FilterCollection Filters = new FilterCollection();
		private DropDownList filterChoice;
		/// <summary>Shown instead of the rows when there are none.</summary>
		public string NoItemsText;
		private Label noItems = new Label();

		/// <summary>The list's search: the filters it offers (the list's Filters).</summary>
		public class SearchOptions
		{
			public readonly FilterCollection Filters;

			public SearchOptions(FilterCollection filters)
			{
				Filters = filters;
			}
		}

		public SearchOptions Search
		{
			get { return new SearchOptions(Filters); }
		}

		private DataGrid grid = new DataGrid();
		private ArrayList searchable = new ArrayList();
		private string defaultSort;

		public Fliplist() : base(HtmlTextWriterTag.Div)
		{
			grid.ID = "grid";
			grid.AutoGenerateColumns = false;
			grid.CssClass = "fliplist";
			grid.ItemCommand += new DataGridCommandEventHandler(Grid_ItemCommand);
			grid.SortCommand += new DataGridSortCommandEventHandler(Grid_SortCommand);
			grid.PageIndexChanged += new DataGridPageChangedEventHandler(Grid_PageIndexChanged);
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public string __(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public DataGridColumnCollection Columns
		{
			get { return grid.Columns; }
		}

		public void AddColumn(DataGridColumn column)
		{
			grid.Columns.Add(column);
		}

		/// <summary>Adds a column; a sortable one sorts the list when its header is chosen.</summary>
		public void AddColumn(DataGridColumn column, bool sortable, bool searchable, bool sortedByDefault)
		{
			string field = FieldOf(column);
			column.SortExpression = sortable ? field : "";
			if (searchable && field != null)
				this.searchable.Add(field);
			if (sortedByDefault)
				defaultSort = field;
			if (sortable)
				grid.AllowSorting = true;
			AddColumn(column);
		}

		public void AddColumn(string dataField, string headerText)
		{
			AddColumn(dataField, headerText, false, false, false);
		}

		public void AddColumn(string dataField, string headerText, bool sortable, bool searchable, bool sortedByDefault)
		{
			BoundColumn column = new BoundColumn();
			column.DataField = dataField;
			column.HeaderText = headerText;
			AddColumn(column, sortable, searchable, sortedByDefault);
		}

		private static string FieldOf(DataGridColumn column)
		{
			if (column is BoundColumn)
				return ((BoundColumn)column).DataField;
			if (column is HyperLinkColumn)
				return ((HyperLinkColumn)column).DataTextField;
			if (column is ActionsColumn)
				return ((ActionsColumn)column).KeyField;
			return null;
		}

		/// <summary>The rows are asked of the source again (a command changed them).</summary>
		public void InvalidateCache()
		{
			DBDataSource source = DataSource as DBDataSource;
			if (source != null)
				source.Invalidate();
		}

		/// <summary>The column the list is sorted by until a header is chosen.</summary>
		public string SortField
		{
			get { return defaultSort; }
			set { defaultSort = value; }
		}

		/// <summary>The list shows its first page again (its source changed).</summary>
		public void ResetPageIndex()
		{
			grid.CurrentPageIndex = 0;
		}

		/// <summary>The rows are read from the source again and shown.</summary>
		public void UpdateData()
		{
			InvalidateCache();
			DataBind();
		}

		/// <summary>Passes a column's command (a row action) on to the list's Command handlers.</summary>
		protected void ParentCommandHandler(object sender, CommandEventArgs e)
		{
			OnCommand(e);
		}

		protected virtual void OnCommand(CommandEventArgs e)
		{
			if (Command != null)
				Command(this, e);
		}

		private string SortExpression
		{
			get { return (string)ViewState["sort"]; }
			set { ViewState["sort"] = value; }
		}

		/// <summary>The list is sorted in ascending order (not turned round by a second click on the column).</summary>
		public bool SortAscending
		{
			get { return SortExpression == null || !SortExpression.EndsWith(" DESC"); }
		}

		/// <summary>The rows shown now: the current page of the source, filtered and sorted.</summary>
		public DataView CurrentView()
		{
			if (DataSource == null)
				return new DataTable("Fliplist Data Table").DefaultView;
			DataSource.PageSize = ShowAlwaysAllItems ? 0 : PageSize;
			if (Filters.Count > 0 && DataSource is DBDataSource)
			{
				int chosen = filterChoice == null || filterChoice.SelectedIndex < 0 ? 0 : filterChoice.SelectedIndex;
				((DBDataSource)DataSource).Comparisons = Filters[chosen].Comparisons;
			}
			DataSource.SetActualDataSource();
			DataView view = DataSource.GetPage(ShowAlwaysAllItems ? 0 : grid.CurrentPageIndex);
			if (SearchText != null && SearchText != "")
			{
				ArrayList terms = new ArrayList();
				foreach (string field in searchable)
					if (view.Table.Columns.Contains(field) && view.Table.Columns[field].DataType == typeof(string))
						terms.Add("[" + field + "] LIKE '%" + SearchText.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("*", "[*]") + "%'");
				view.RowFilter = terms.Count > 0 ? String.Join(" OR ", (string[])terms.ToArray(typeof(string))) : "";
			}
			string sort = SortExpression != null ? SortExpression : defaultSort;
			if (sort != null && view.Table.Columns.Contains(sort.Split(' ')[0]))
				view.Sort = sort;
			return view;
		}

		private void Grid_SortCommand(object sender, DataGridSortCommandEventArgs e)
		{
			// The same column again turns the order round.
			SortExpression = SortExpression == e.SortExpression ? e.SortExpression + " DESC" : e.SortExpression;
		}

		private void Grid_PageIndexChanged(object sender, DataGridPageChangedEventArgs e)
		{
			grid.CurrentPageIndex = e.NewPageIndex;
		}

		private void Grid_ItemCommand(object sender, DataGridCommandEventArgs e)
		{
			int columnIndex, actionIndex;
			string[] argument = e.CommandArgument is string ? ((string)e.CommandArgument).Split('/') : new string[0];
			if (argument.Length != 2 || !Int32.TryParse(argument[0], out columnIndex) || !Int32.TryParse(argument[1], out actionIndex)
				|| columnIndex < 0 || columnIndex >= grid.Columns.Count)
				return;
			ActionsColumn column = grid.Columns[columnIndex] as ActionsColumn;
			if (column == null)
				return;
			string field = actionIndex >= 0 && actionIndex < column.Actions.Count && column.Actions[actionIndex].DataField != null
				? column.Actions[actionIndex].DataField : column.KeyField;
			DataView view = CurrentView();
			object key = e.Item.ItemIndex >= 0 && e.Item.ItemIndex < view.Count ? view[e.Item.ItemIndex][field] : null;
			column.OnCommand(new CommandEventArgs(e.CommandName, key));
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			Panel head = new Panel();
			head.CssClass = "fliplist-title";
			head.Controls.Add(new LiteralControl(HtmlUtil.Encode(Title)));
			if (Help != null)
			{
				head.Controls.Add(new LiteralControl(" "));
				head.Controls.Add(Help.CreateControl());
			}
			Controls.Add(head);

			Panel toolbar = new Panel();
			toolbar.CssClass = "fliplist-toolbar";
			ArrayList links = new ArrayList(GlobalActions);
			if (AddItemButtonText != null && AddItemButtonUrl != null)
				links.Add(new ToolbarLink(AddItemButtonText, AddItemButtonUrl));
			for (int i = 0; i < links.Count; i++)
			{
				if (i > 0)
					toolbar.Controls.Add(new LiteralControl(" | "));
				toolbar.Controls.Add(((IToolbarItem)links[i]).CreateControl());
			}
			if (Filters.Count > 0)
			{
				filterChoice = new DropDownList();
				filterChoice.ID = "filter";
				filterChoice.AutoPostBack = true;
				foreach (Filter filter in Filters.Values)
					filterChoice.Items.Add(filter.Name);
				toolbar.Controls.Add(new LiteralControl(" "));
				toolbar.Controls.Add(filterChoice);
				foreach (Filter filter in Filters.Values)
					if (filter.Icon != null)
					{
						Image icon = new Image();
						icon.ID = "filtericon";
						toolbar.Controls.Add(new LiteralControl(" "));
						toolbar.Controls.Add(icon);
						break;
					}
			}
			Controls.Add(toolbar);
			Controls.Add(grid);
			noItems.CssClass = "fliplist-empty";
			Controls.Add(noItems);
		}

		/// <summary>Fills the list from its source (after the request's commands have run).</summary>
		public override void DataBind()
		{
			EnsureChildControls();
			grid.AllowPaging = !ShowAlwaysAllItems;
			grid.AllowCustomPaging = !ShowAlwaysAllItems;
			grid.PageSize = PageSize;
			if (!ShowAlwaysAllItems && DataSource != null)
			{
				DataSource.PageSize = PageSize;
				grid.VirtualItemCount = DataSource.ItemCount;
				int pages = Math.Max(1, (grid.VirtualItemCount + PageSize - 1) / PageSize);
				if (grid.CurrentPageIndex >= pages)
					grid.CurrentPageIndex = pages - 1;
			}
			DataView view = CurrentView();
			grid.DataSource = view;
			grid.DataBind();
			noItems.Text = HtmlUtil.Encode(NoItemsText);
			noItems.Visible = view.Count == 0 && NoItemsText != null;
			Image icon = FindControl("filtericon") as Image;
			if (icon != null)
			{
				Filter chosen = Filters[filterChoice.SelectedIndex < 0 ? 0 : filterChoice.SelectedIndex];
				icon.ImageUrl = chosen.Icon;
				icon.Visible = chosen.Icon != null;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			DataBind();
			base.OnPreRender(e);
		}
	}
}
