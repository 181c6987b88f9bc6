using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.FormTable
{
	/// <summary>
	/// What a form is for. The pages use several names for each of the three: adding (empty form, "add"
	/// and "cancel" buttons), editing (values, "save" and "cancel") and showing (read-only values, "edit").
	/// </summary>
	public enum FormTableMode
	{
		Add, Edit, View,
		ADD = Add, AddMode = Add, AddNew = Add, Create = Add, create = Add, New = Add, NEW = Add, EditNew = Add,
		FORM_FORCE_ADD = Add,
		EDIT = Edit, EditMode = Edit, ExpandedEdit = Edit, Modify = Edit, ModifyRecord = Edit, Update = Edit,
		update = Edit, TransactionalUpdate = Edit, ReadWrite = Edit, Configure = Edit, Normal = Edit, Search = Edit,
		Select = Edit,
		VIEW = View, view = View, Overview = View, OverviewMode = View, Readonly = View, ReadOnly = View,
		READONLY = View, ReadOnlyForm = View, Display = View, DisplayOnly = View, Read = View, Inform = View,
		Summary = View, SearchResult = View, DISABLED = View
	}

	/// <summary>Properties of a row: Required rows must be filled in; NoDisplayIfEmpty rows are left out when empty.</summary>
	[Flags]
	public enum FormTableFlags
	{
		None = 0,
		Required = 1,
		NoDisplayIfEmpty = 2,
		Editable = 4,
		IsSubscription = 8,
		DEFAULT = None, REQUIRED = Required, FORM_FIELD_REQUIRED = Required, REQUIRED_ROW = Required,
		Compulsory = Required, IsMandatory = Required, RequiresValidValue = Required, Filled = Required,
		CanEdit = Editable
	}

	/// <summary>How a row shows in a mode that could edit it: as a field, as fixed text, greyed out or not at all.</summary>
	public enum FormTableRowStyle
	{
		Normal, Static, Disabled, Hidden,
		Edit = Normal, Active = Normal, Dynamic = Normal, NONE = Normal, Essential = Normal, Required = Normal,
		Fill = Normal, Column = Normal, Leading = Normal, Trailing = Normal, Left = Normal, NoFormat = Normal,
		FORM_LABELFORCE_ADD = Normal,
		ReadOnly = Static, Readonly = Static, Read = Static, Display = Static, DisplayOnly = Static,
		PLAIN_TEXT = Static, CHECK_BOX_BLANK = Static,
		Disable = Disabled, HIDDEN = Hidden
	}

	/// <summary>Unit shown after a number.</summary>
	public enum Units
	{
		None, Seconds, Minute, Day, KB, MB, GB, Percent, SecondsPerMinute,
		Second = Seconds
	}

	/// <summary>
	/// A form laid out as a two-column table (label, field) built from rows; GetFormProperties and
	/// SetFormProperties read and fill the fields by row ID. The buttons raise Command with "add", "save",
	/// "edit" or "cancel".
	/// </summary>
	public class FormTable : WebControl, INamingContainer
	{
		/// <summary>
		/// The modes under the form's own name as well (FormTable.FormTableMode.Edit), for the forms and pages
		/// that name them so; each is the FormTableMode of that name.
		/// </summary>
		public static class FormTableMode
		{
			public const Minonex.Lib.UI.FormTable.FormTableMode Add = Minonex.Lib.UI.FormTable.FormTableMode.Add;
			public const Minonex.Lib.UI.FormTable.FormTableMode Edit = Minonex.Lib.UI.FormTable.FormTableMode.Edit;
			public const Minonex.Lib.UI.FormTable.FormTableMode View = Minonex.Lib.UI.FormTable.FormTableMode.View;
			public const Minonex.Lib.UI.FormTable.FormTableMode ADD = Minonex.Lib.UI.FormTable.FormTableMode.ADD;
			public const Minonex.Lib.UI.FormTable.FormTableMode AddMode = Minonex.Lib.UI.FormTable.FormTableMode.AddMode;
			public const Minonex.Lib.UI.FormTable.FormTableMode AddNew = Minonex.Lib.UI.FormTable.FormTableMode.AddNew;
			public const Minonex.Lib.UI.FormTable.FormTableMode Create = Minonex.Lib.UI.FormTable.FormTableMode.Create;
			public const Minonex.Lib.UI.FormTable.FormTableMode create = Minonex.Lib.UI.FormTable.FormTableMode.create;
			public const Minonex.Lib.UI.FormTable.FormTableMode New = Minonex.Lib.UI.FormTable.FormTableMode.New;
			public const Minonex.Lib.UI.FormTable.FormTableMode NEW = Minonex.Lib.UI.FormTable.FormTableMode.NEW;
			public const Minonex.Lib.UI.FormTable.FormTableMode EditNew = Minonex.Lib.UI.FormTable.FormTableMode.EditNew;
			public const Minonex.Lib.UI.FormTable.FormTableMode FORM_FORCE_ADD = Minonex.Lib.UI.FormTable.FormTableMode.FORM_FORCE_ADD;
			public const Minonex.Lib.UI.FormTable.FormTableMode EDIT = Minonex.Lib.UI.FormTable.FormTableMode.EDIT;
			public const Minonex.Lib.UI.FormTable.FormTableMode EditMode = Minonex.Lib.UI.FormTable.FormTableMode.EditMode;
			public const Minonex.Lib.UI.FormTable.FormTableMode ExpandedEdit = Minonex.Lib.UI.FormTable.FormTableMode.ExpandedEdit;
			public const Minonex.Lib.UI.FormTable.FormTableMode Modify = Minonex.Lib.UI.FormTable.FormTableMode.Modify;
			public const Minonex.Lib.UI.FormTable.FormTableMode ModifyRecord = Minonex.Lib.UI.FormTable.FormTableMode.ModifyRecord;
			public const Minonex.Lib.UI.FormTable.FormTableMode Update = Minonex.Lib.UI.FormTable.FormTableMode.Update;
			public const Minonex.Lib.UI.FormTable.FormTableMode update = Minonex.Lib.UI.FormTable.FormTableMode.update;
			public const Minonex.Lib.UI.FormTable.FormTableMode TransactionalUpdate = Minonex.Lib.UI.FormTable.FormTableMode.TransactionalUpdate;
			public const Minonex.Lib.UI.FormTable.FormTableMode ReadWrite = Minonex.Lib.UI.FormTable.FormTableMode.ReadWrite;
			public const Minonex.Lib.UI.FormTable.FormTableMode Configure = Minonex.Lib.UI.FormTable.FormTableMode.Configure;
			public const Minonex.Lib.UI.FormTable.FormTableMode Normal = Minonex.Lib.UI.FormTable.FormTableMode.Normal;
			public const Minonex.Lib.UI.FormTable.FormTableMode Search = Minonex.Lib.UI.FormTable.FormTableMode.Search;
			public const Minonex.Lib.UI.FormTable.FormTableMode Select = Minonex.Lib.UI.FormTable.FormTableMode.Select;
			public const Minonex.Lib.UI.FormTable.FormTableMode VIEW = Minonex.Lib.UI.FormTable.FormTableMode.VIEW;
			public const Minonex.Lib.UI.FormTable.FormTableMode view = Minonex.Lib.UI.FormTable.FormTableMode.view;
			public const Minonex.Lib.UI.FormTable.FormTableMode Overview = Minonex.Lib.UI.FormTable.FormTableMode.Overview;
			public const Minonex.Lib.UI.FormTable.FormTableMode OverviewMode = Minonex.Lib.UI.FormTable.FormTableMode.OverviewMode;
			public const Minonex.Lib.UI.FormTable.FormTableMode Readonly = Minonex.Lib.UI.FormTable.FormTableMode.Readonly;
			public const Minonex.Lib.UI.FormTable.FormTableMode ReadOnly = Minonex.Lib.UI.FormTable.FormTableMode.ReadOnly;
			public const Minonex.Lib.UI.FormTable.FormTableMode READONLY = Minonex.Lib.UI.FormTable.FormTableMode.READONLY;
			public const Minonex.Lib.UI.FormTable.FormTableMode ReadOnlyForm = Minonex.Lib.UI.FormTable.FormTableMode.ReadOnlyForm;
			public const Minonex.Lib.UI.FormTable.FormTableMode Display = Minonex.Lib.UI.FormTable.FormTableMode.Display;
			public const Minonex.Lib.UI.FormTable.FormTableMode DisplayOnly = Minonex.Lib.UI.FormTable.FormTableMode.DisplayOnly;
			public const Minonex.Lib.UI.FormTable.FormTableMode Read = Minonex.Lib.UI.FormTable.FormTableMode.Read;
			public const Minonex.Lib.UI.FormTable.FormTableMode Inform = Minonex.Lib.UI.FormTable.FormTableMode.Inform;
			public const Minonex.Lib.UI.FormTable.FormTableMode Summary = Minonex.Lib.UI.FormTable.FormTableMode.Summary;
			public const Minonex.Lib.UI.FormTable.FormTableMode SearchResult = Minonex.Lib.UI.FormTable.FormTableMode.SearchResult;
			public const Minonex.Lib.UI.FormTable.FormTableMode DISABLED = Minonex.Lib.UI.FormTable.FormTableMode.DISABLED;
		}

		public string Title;
		public bool HasButtons = true;
		public ContextHelp Help;
		public event CommandEventHandler Command;

		private Minonex.Lib.UI.FormTable.FormTableMode mode = Minonex.Lib.UI.FormTable.FormTableMode.Edit;
		private ArrayList buttons = new ArrayList();
		private FormTableRowCollection rows;

		public FormTable() : base(HtmlTextWriterTag.Div)
		{
			rows = new FormTableRowCollection(this);
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public Minonex.Lib.UI.FormTable.FormTableMode Mode
		{
			get { return mode; }
			set { mode = value; }
		}

		public FormTableRowCollection Rows
		{
			get { return rows; }
			set
			{
				rows = value;
				rows.SetForm(this);
				ChildControlsCreated = false;
			}
		}

		/// <summary>A row came after the fields were built: build them again (with the values set so far).</summary>
		internal void RowsChanged()
		{
			ChildControlsCreated = false;
		}

		/// <summary>True when the form only shows values.</summary>
		public bool IsReadOnly
		{
			get { return mode == FormTableMode.View; }
		}

		/// <summary>The values of the form's fields by row ID.</summary>
		public virtual IDictionary GetFormProperties()
		{
			Hashtable values = new Hashtable();
			GetFormProperties(values);
			return values;
		}

		/// <summary>Puts the values of the form's fields into the table, by row ID.</summary>
		public virtual void GetFormProperties(IDictionary values)
		{
			EnsureChildControls();
			foreach (FormTableRow row in rows)
			{
				FormTableDataRow data = row as FormTableDataRow;
				if (data != null && data.ID != null)
					values[data.ID] = data.DataItem;
			}
		}

		/// <summary>Fills the fields whose row ID is a key of the table; other rows keep their values.</summary>
		public virtual void SetFormProperties(IDictionary values)
		{
			foreach (FormTableRow row in rows)
			{
				FormTableDataRow data = row as FormTableDataRow;
				if (data != null && data.ID != null && values != null && values.Contains(data.ID))
					data.DataItem = values[data.ID];
			}
		}

		protected virtual void OnCommand(CommandEventArgs e)
		{
			if (Command != null)
				Command(this, e);
		}

		protected void Button_Command(object sender, CommandEventArgs e)
		{
			OnCommand(e);
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			Table table = new Table();
			table.CssClass = "formtable";
			if (Title != null || Help != null)
			{
				TableRow titleRow = new TableRow();
				TableCell cell = new TableCell();
				cell.ColumnSpan = 2;
				cell.CssClass = "formtable-title";
				cell.Controls.Add(new LiteralControl(HtmlUtil.Encode(Title)));
				if (Help != null)
				{
					cell.Controls.Add(new LiteralControl(" "));
					cell.Controls.Add(Help.CreateControl());
				}
				titleRow.Cells.Add(cell);
				table.Rows.Add(titleRow);
			}
			ArrayList shown = new ArrayList();
			foreach (FormTableRow row in rows)
			{
				if (!row.IsShown)
					continue;
				TableRow tr = new TableRow();
				if (IsReadOnly || row.CurrentStyle == FormTableRowStyle.Static)
					row.CreateOverviewRow(tr);
				else
					row.CreateEditRow(tr);
				table.Rows.Add(tr);
				shown.Add(row);
			}
			// The fields are part of the form first: a form's RenderButtons may look for them (FindControl).
			Controls.Add(table);
			RenderButtons(table);
			// Values go in once the fields are part of the page, so shown values are kept across requests.
			foreach (FormTableRow row in shown)
				row.Created();
		}

		/// <summary>Adds the form's button row (when HasButtons); forms add their own buttons (AddButton) before calling it.</summary>
		protected virtual void RenderButtons(Table table)
		{
			if (HasButtons)
				table.Rows.Add(CreateButtonRow());
		}

		private TableRow CreateButtonRow()
		{
			TableRow tr = new TableRow();
			TableCell cell = new TableCell();
			cell.ColumnSpan = 2;
			cell.CssClass = "formtable-buttons";
			if (buttons.Count > 0)
			{
				foreach (string[] b in buttons)
					AddButton(cell, b[0], b[1], b[2] == "1");
			}
			else
			{
				if (mode == FormTableMode.Add)
					AddButton(cell, "add", "Add", true);
				else if (mode == FormTableMode.Edit)
					AddButton(cell, "save", "Save", true);
				else
					AddButton(cell, "edit", "Edit", false);
				AddButton(cell, "cancel", "Cancel", false);
			}
			tr.Cells.Add(cell);
			return tr;
		}

		/// <summary>A button of the form's own (instead of the mode's add/save/edit and cancel); it raises Command with the given name.</summary>
		public void AddButton(string command, string text, bool causesValidation)
		{
			buttons.Add(new string[] { command, text, causesValidation ? "1" : "0" });
		}

		/// <summary>A button of the form's own that does not check the form's input (e.g. "no", "cancel").</summary>
		public void AddButton(string command, string text)
		{
			AddButton(command, text, false);
		}

		private void AddButton(TableCell cell, string command, string text, bool validates)
		{
			Button button = new Button();
			button.ID = command;
			button.Text = text;
			button.CommandName = command;
			button.CausesValidation = validates;
			button.Command += new CommandEventHandler(Button_Command);
			if (cell.Controls.Count > 0)
				cell.Controls.Add(new LiteralControl(" "));
			cell.Controls.Add(button);
		}
	}

	/// <summary>The rows of a form, in order.</summary>
	public class FormTableRowCollection : CollectionBase
	{
		private FormTable form;

		public FormTableRowCollection() { }

		public FormTableRowCollection(FormTable form)
		{
			this.form = form;
		}

		internal void SetForm(FormTable form)
		{
			this.form = form;
			foreach (FormTableRow row in List)
				row.Form = form;
		}

		public void Add(FormTableRow row)
		{
			row.Form = form;
			List.Add(row);
			if (form != null)
				form.RowsChanged();
		}

		public FormTableRow this[int index]
		{
			get { return (FormTableRow)List[index]; }
		}
	}
}
