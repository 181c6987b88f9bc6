using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI.Fliplist
{
	/// <summary>
	/// A column of row actions. KeyField names the data column whose value identifies the row: links get
	/// it in their address, commands hand it to the Command handler as CommandArgument.
	/// </summary>
	public class ActionsColumn : DataGridColumn
	{
		public string KeyField;
		public ActionCollection Actions = new ActionCollection();
		/// <summary>Caption of a last action that logs in as the row's item (command "divein"); null: none.</summary>
		public string diveInMessage;
		/// <summary>Keys put into the links' addresses are URL-encoded.</summary>
		public bool EncodeUrl = true;

		public event CommandEventHandler Command;

		public ActionsColumn(string keyField) : this(keyField, "") { }

		public ActionsColumn(string keyField, string headerText)
		{
			KeyField = keyField;
			HeaderText = headerText;
		}

		public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
		{
			base.InitializeCell(cell, columnIndex, itemType);
			if (itemType != ListItemType.Item && itemType != ListItemType.AlternatingItem
				&& itemType != ListItemType.SelectedItem && itemType != ListItemType.EditItem)
				return;
			for (int i = 0; i < Actions.Count; i++)
			{
				Action action = Actions[i];
				if (i > 0)
					cell.Controls.Add(new LiteralControl(" "));
				if (action.IsSeparator)
				{
					cell.Controls.Add(new LiteralControl("|"));
				}
				else if (action is ActionLink)
				{
					HyperLink link = new HyperLink();
					link.Text = action.Text;
					link.DataBinding += new EventHandler(Link_DataBinding);
					link.Attributes["data-action"] = i.ToString();
					cell.Controls.Add(link);
				}
				else
				{
					LinkButton button = new LinkButton();
					button.Text = action.Text;
					button.CommandName = action.CommandName;
					// The list finds the column and the action (and so the value handed on) from this.
					button.CommandArgument = columnIndex + "/" + i;
					button.CausesValidation = false;
					if (action.Confirm)
						button.OnClientClick = "return confirm('" + action.ConfirmationMsg.Replace("\\", "\\\\").Replace("'", "\\'") + "');";
					if (action.EnableDisplayField != null || action.StatusField != null)
					{
						button.Attributes["data-action"] = i.ToString();
						button.DataBinding += new EventHandler(Button_DataBinding);
					}
					cell.Controls.Add(button);
				}
			}
			if (diveInMessage != null)
			{
				LinkButton divein = new LinkButton();
				divein.Text = diveInMessage;
				divein.CommandName = "divein";
				divein.CommandArgument = columnIndex + "/-1";
				divein.CausesValidation = false;
				cell.Controls.Add(new LiteralControl(" "));
				cell.Controls.Add(divein);
			}
		}

		/// <summary>An action with EnableDisplayField shows only in rows whose field is true.</summary>
		private static bool Shown(Action action, DataGridItem item)
		{
			if (action.EnableDisplayField == null)
				return true;
			object value = DataBinder.Eval(item.DataItem, action.EnableDisplayField);
			return value != null && value != DBNull.Value && Convert.ToBoolean(value);
		}

		private void Button_DataBinding(object sender, EventArgs e)
		{
			LinkButton button = (LinkButton)sender;
			Action action = Actions[Int32.Parse(button.Attributes["data-action"])];
			button.Attributes.Remove("data-action");
			DataGridItem item = (DataGridItem)button.NamingContainer;
			button.Visible = Shown(action, item);
			if (action.StatusField != null)
			{
				object status = DataBinder.Eval(item.DataItem, action.StatusField);
				bool on = status != null && status != DBNull.Value && Convert.ToBoolean(status);
				button.Text = on ? action.OnText : action.OffText;
				button.CommandName = action.CommandName + (on ? "?suspend" : "?resume");
			}
		}

		private void Link_DataBinding(object sender, EventArgs e)
		{
			HyperLink link = (HyperLink)sender;
			DataGridItem item = (DataGridItem)link.NamingContainer;
			ActionLink action = (ActionLink)Actions[Int32.Parse(link.Attributes["data-action"])];
			link.Attributes.Remove("data-action");
			link.Visible = Shown(action, item);
			object key = DataBinder.Eval(item.DataItem, action.DataField != null ? action.DataField : KeyField);
			action.EncodeUrl = EncodeUrl;
			if (action.TargetFrame != null)
				link.Target = action.TargetFrame;
			link.NavigateUrl = action.RenderJavascriptValue(item, Convert.ToString(key), item.DataItem as System.Data.DataRowView);
		}

		/// <summary>Raises Command (the list calls it with the row's key as argument).</summary>
		public virtual void OnCommand(CommandEventArgs e)
		{
			if (Command != null)
				Command(this, e);
		}
	}

	/// <summary>
	/// A column showing a data field as a link (DataNavigateUrlField/FormatString give the address; the value is
	/// URL-encoded where it is a query value unless EncodeUrl is false). With an enable field, rows where that
	/// field is false show the text without link.
	/// </summary>
	public class HLinkColumn : HyperLinkColumn
	{
		public bool EncodeUrl = true;
		public string EnableLinkField;

		public HLinkColumn(string dataField, string headerText)
		{
			DataTextField = dataField;
			HeaderText = headerText;
			SortExpression = dataField;
		}

		public HLinkColumn(string enableLinkField, string dataField, string headerText) : this(dataField, headerText)
		{
			EnableLinkField = enableLinkField;
		}

		protected override string FormatDataNavigateUrlValue(object dataUrlValue)
		{
			int at = DataNavigateUrlFormatString.IndexOf("{0}");
			if (EncodeUrl && at > 0 && DataNavigateUrlFormatString[at - 1] == '=' && dataUrlValue != null && dataUrlValue != DBNull.Value)
				dataUrlValue = System.Web.HttpUtility.UrlEncode(Convert.ToString(dataUrlValue));
			return base.FormatDataNavigateUrlValue(dataUrlValue);
		}

		public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
		{
			base.InitializeCell(cell, columnIndex, itemType);
			if (EnableLinkField != null && cell.Controls.Count > 0 && cell.Controls[0] is HyperLink)
				cell.Controls[0].DataBinding += new EventHandler(Link_DataBinding);
		}

		private void Link_DataBinding(object sender, EventArgs e)
		{
			HyperLink link = (HyperLink)sender;
			object enabled = DataBinder.Eval(((DataGridItem)link.NamingContainer).DataItem, EnableLinkField);
			if (enabled == null || enabled == DBNull.Value || !Convert.ToBoolean(enabled))
				link.NavigateUrl = "";
		}
	}

	/// <summary>
	/// The state of two yes/no fields in one icon: both true, only the first, only the second, neither; each
	/// state has its tool tip.
	/// </summary>
	public class MultiStatusColumn : DataGridColumn
	{
		public string FirstField;
		public string SecondField;
		public string IconPath;
		public string StatusBothToolTip = "";
		public string StatusOneFirstToolTip = "";
		public string StatusOneSecondToolTip = "";
		public string StatusNoneToolTip = "";

		public MultiStatusColumn(string firstField, string secondField, string headerText, string iconPath)
		{
			FirstField = firstField;
			SecondField = secondField;
			HeaderText = headerText;
			IconPath = iconPath;
		}

		public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
		{
			base.InitializeCell(cell, columnIndex, itemType);
			if (itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem || itemType == ListItemType.SelectedItem)
			{
				LiteralControl icon = new LiteralControl();
				icon.DataBinding += new EventHandler(Icon_DataBinding);
				cell.Controls.Add(icon);
			}
		}

		private static bool On(object item, string field)
		{
			object value = DataBinder.Eval(item, field);
			return value != null && value != DBNull.Value && Convert.ToBoolean(value);
		}

		private void Icon_DataBinding(object sender, EventArgs e)
		{
			LiteralControl icon = (LiteralControl)sender;
			object item = ((DataGridItem)icon.NamingContainer).DataItem;
			bool first = On(item, FirstField), second = On(item, SecondField);
			string image = first && second ? "status_up.gif" : !first && !second ? "status_down.gif" : "status_partial.gif";
			string tip = HtmlUtil.Encode(first ? (second ? StatusBothToolTip : StatusOneFirstToolTip) : (second ? StatusOneSecondToolTip : StatusNoneToolTip));
			icon.Text = "<img src=\"" + HtmlUtil.Encode(IconPath + "/" + image) + "\" alt=\"" + tip + "\" title=\"" + tip + "\" border=\"0\" />";
		}
	}
}

namespace Minonex.Lib.UI.Fliplist
{
	/// <summary>A row's cell of a CustomColumn to fill: the cell and the row's data (Item; null for rows without data).</summary>
	public class CustomColumnEventArgs : EventArgs
	{
		public TableCell Cell;
		public System.Data.DataRowView Item;

		public CustomColumnEventArgs(TableCell cell, System.Data.DataRowView item)
		{
			Cell = cell;
			Item = item;
		}
	}

	public delegate void CustomColumnEventHandler(object sender, CustomColumnEventArgs e);

	/// <summary>A column whose cells the page fills itself: Renderer is raised for each row when the list is filled.</summary>
	public class CustomColumn : DataGridColumn
	{
		public event CustomColumnEventHandler Renderer;

		public CustomColumn(string headerText)
		{
			HeaderText = headerText;
		}

		public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
		{
			base.InitializeCell(cell, columnIndex, itemType);
			if (itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem
				|| itemType == ListItemType.SelectedItem || itemType == ListItemType.EditItem)
				cell.DataBinding += new EventHandler(Cell_DataBinding);
		}

		private void Cell_DataBinding(object sender, EventArgs e)
		{
			TableCell cell = (TableCell)sender;
			DataGridItem item = cell.NamingContainer as DataGridItem;
			if (Renderer != null)
				Renderer(this, new CustomColumnEventArgs(cell, item == null ? null : item.DataItem as System.Data.DataRowView));
		}
	}
}

namespace Minonex.Lib.UI.Fliplist
{
	/// <summary>
	/// A column of check boxes, one a row, all under one form name: each box's value is the row's
	/// KeyField; SelectedValue gives the values of the boxes ticked when the page was posted.
	/// </summary>
	public class MultiSelectColumn : DataGridColumn
	{
		public string Name;
		public string KeyField;
		/// <summary>The boxes start ticked.</summary>
		public bool Checked;

		public MultiSelectColumn(string name, string keyField, string headerText, bool isChecked)
		{
			Name = name;
			KeyField = keyField;
			HeaderText = headerText;
			Checked = isChecked;
		}

		/// <summary>The keys of the ticked rows (none when nothing was posted).</summary>
		public string[] SelectedValue
		{
			get
			{
				string[] values = System.Web.HttpContext.Current.Request.Form.GetValues(Name);
				return values == null ? new string[0] : values;
			}
		}

		public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
		{
			base.InitializeCell(cell, columnIndex, itemType);
			if (itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem || itemType == ListItemType.SelectedItem)
			{
				LiteralControl box = new LiteralControl();
				box.DataBinding += new EventHandler(Box_DataBinding);
				cell.Controls.Add(box);
			}
		}

		private void Box_DataBinding(object sender, EventArgs e)
		{
			LiteralControl box = (LiteralControl)sender;
			DataGridItem item = (DataGridItem)box.NamingContainer;
			string key = Convert.ToString(DataBinder.Eval(item.DataItem, KeyField));
			box.Text = "<input type=\"checkbox\" name=\"" + HtmlUtil.Encode(Name) + "\" value=\"" + HtmlUtil.Encode(key) + "\""
				+ (Checked ? " checked=\"checked\"" : "") + " />";
		}
	}
}

namespace Minonex.Lib.UI.Fliplist
{
	/// <summary>An icon with its tool tip, as a list cell shows it.</summary>
	public class MinonexIcon
	{
		public string Url;
		public string ToolTip;

		public MinonexIcon(string url, string toolTip)
		{
			Url = url;
			ToolTip = toolTip;
		}

		public override string ToString()
		{
			string tip = HtmlUtil.Encode(ToolTip);
			return "<img src=\"" + HtmlUtil.Encode(Url) + "\" alt=\"" + tip + "\" title=\"" + tip + "\" border=\"0\" />";
		}
	}

	/// <summary>Icons side by side in a list cell; the cell's value is the list's markup (ToString).</summary>
	public class MinonexIconsList
	{
		private System.Collections.ArrayList icons = new System.Collections.ArrayList();

		public static MinonexIconsList operator +(MinonexIconsList list, MinonexIcon icon)
		{
			list.icons.Add(icon);
			return list;
		}

		public override string ToString()
		{
			System.Text.StringBuilder html = new System.Text.StringBuilder();
			foreach (MinonexIcon icon in icons)
				html.Append(icon.ToString()).Append("&nbsp;");
			return html.ToString();
		}
	}
}

namespace Minonex.Lib.UI.Fliplist
{
	/// <summary>A named search of a list: the comparisons the rows must meet (none: all rows); Icon is shown beside it when chosen.</summary>
	public class Filter
	{
		public string Name;
		public string Icon;
		public Minonex.Lib.DataBase.Comparison[] Comparisons;

		public Filter(string name, params Minonex.Lib.DataBase.Comparison[] comparisons)
		{
			Name = name;
			Comparisons = comparisons;
		}

		public Filter(string name, string icon, params Minonex.Lib.DataBase.Comparison[] comparisons) : this(name, comparisons)
		{
			Icon = icon;
		}

		/// <summary>The searches of a yes/no field: all rows, rows where it is true (onName), rows where it is false (offName).</summary>
		public static Filter[] BooleanFilter(string field, string onName, string offName)
		{
			return new Filter[] {
				new Filter(Minonex.Lib.UI.I18N.GlobalStrings.GetString("MSGID_276")),
				new Filter(onName, new Minonex.Lib.DataBase.Comparison(field, 1)),
				new Filter(offName, new Minonex.Lib.DataBase.Comparison(field, 0)) };
		}
	}

	/// <summary>The searches a list offers, in order (the first is chosen at first).</summary>
	public class FilterCollection
	{
		private System.Collections.ArrayList filters = new System.Collections.ArrayList();

		public Filter[] Values
		{
			get { return (Filter[])filters.ToArray(typeof(Filter)); }
			set { filters = new System.Collections.ArrayList(value); }
		}

		public void Add(Filter filter)
		{
			filters.Add(filter);
		}

		public int Count
		{
			get { return filters.Count; }
		}

		public Filter this[int index]
		{
			get { return (Filter)filters[index]; }
		}
	}
}

namespace Minonex.Lib.UI.Fliplist
{
	/// <summary>A yes/no field shown as an icon with its tool tip (the panel's status_up / status_down icons unless others are given).</summary>
	public class StatusColumn : System.Web.UI.WebControls.BoundColumn
	{
		public string ImageStatusOn;
		public string ImageStatusOff;
		public string StatusOnToolTip = "";
		public string StatusOffToolTip = "";

		public StatusColumn(string dataField, string headerText, string iconPath)
		{
			DataField = dataField;
			HeaderText = headerText;
			ImageStatusOn = iconPath + "/status_up.gif";
			ImageStatusOff = iconPath + "/status_down.gif";
		}

		protected override string FormatDataValue(object dataValue)
		{
			bool on = dataValue != null && dataValue != System.DBNull.Value && System.Convert.ToBoolean(dataValue);
			string tip = HtmlUtil.Encode(on ? StatusOnToolTip : StatusOffToolTip);
			return "<img src=\"" + HtmlUtil.Encode(on ? ImageStatusOn : ImageStatusOff) + "\" alt=\"" + tip + "\" title=\"" + tip + "\" border=\"0\" />";
		}
	}

	/// <summary>A field holding icons (a MinonexIconsList's markup), shown as they are.</summary>
	public class IconsColumn : System.Web.UI.WebControls.BoundColumn
	{
		public IconsColumn(string dataField, string headerText)
		{
			DataField = dataField;
			HeaderText = headerText;
		}

		protected override string FormatDataValue(object dataValue)
		{
			return System.Convert.ToString(dataValue);
		}
	}
}
