using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.FormTable
{
	/// <summary>
	/// A row of a FormTable: a label on the left, on the right a field (when the form edits) or the value
	/// (when it shows). Subclasses build the right column.
	/// </summary>
	public abstract class FormTableRow
	{
		public FormTable Form;
		public string Label;
		public FormTableFlags Flags;
		/// <summary>How the row shows when the form edits (Edit mode) and when it adds (Add mode).</summary>
		public FormTableRowStyle EditStyle = FormTableRowStyle.Normal;
		public FormTableRowStyle AddStyle = FormTableRowStyle.Normal;
		/// <summary>How the row shows when the form only shows values (Hidden leaves it out).</summary>
		public FormTableRowStyle OverviewStyle = FormTableRowStyle.Static;
		/// <summary>A note shown under the field.</summary>
		public string EmbeddedHelpMsg;
		/// <summary>Text shown right of the field or value (markup when EncodeHtml is false).</summary>
		public string ExtraRightColumnText;
		public bool EncodeHtml = true;
		/// <summary>The row's input is checked (its validators are added); false leaves it unchecked.</summary>
		public bool Validate = true;

		protected FormTableRow(string label, FormTableFlags flags)
		{
			Label = label;
			Flags = flags;
		}

		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public bool Required
		{
			get { return (Flags & FormTableFlags.Required) != 0; }
			set { Flags = value ? Flags | FormTableFlags.Required : Flags & ~FormTableFlags.Required; }
		}

		/// <summary>The row's style in the form's current mode.</summary>
		public FormTableRowStyle CurrentStyle
		{
			get
			{
				if (Form != null && Form.Mode == FormTableMode.Add)
					return AddStyle;
				if (Form != null && Form.IsReadOnly)
					return OverviewStyle;
				return EditStyle;
			}
		}

		public virtual bool IsShown
		{
			get { return CurrentStyle != FormTableRowStyle.Hidden; }
		}

		/// <summary>The control showing or taking the value (a TextBox, CheckBox, Label ...).</summary>
		protected Control m_dataControl;
		private object m_value;
		private bool m_hasValue;

		/// <summary>The row's value: what the field holds, or what was set while there is no field.</summary>
		public object DataItem
		{
			get { return m_dataControl != null ? GetDataItem() : m_value; }
			set
			{
				m_value = value;
				m_hasValue = true;
				if (m_dataControl != null)
					OnDataItem(value);
			}
		}

		/// <summary>The value set last (SetFormProperties), whatever the field shows.</summary>
		protected object StoredValue
		{
			get { return m_value; }
		}

		/// <summary>Called by the form once the row's controls exist: shows the value set before.</summary>
		public virtual void Created()
		{
			if (m_hasValue)
				OnDataItem(m_value);
		}

		/// <summary>Reads the value from the field.</summary>
		protected virtual object GetDataItem()
		{
			if (m_dataControl is TextBox)
				return ((TextBox)m_dataControl).Text;
			if (m_dataControl is CheckBox)
				return ((CheckBox)m_dataControl).Checked;
			if (m_dataControl is ListControl)
				return ((ListControl)m_dataControl).SelectedValue;
			if (m_dataControl is HiddenField)
				return ((HiddenField)m_dataControl).Value;
			return m_value;
		}

		/// <summary>Puts a value into the field (or the shown text).</summary>
		protected virtual void OnDataItem(object item)
		{
			if (m_dataControl is TextBox)
				((TextBox)m_dataControl).Text = Convert.ToString(item);
			else if (m_dataControl is CheckBox)
				((CheckBox)m_dataControl).Checked = Convert.ToBoolean(item);
			else if (m_dataControl is ListControl)
			{
				ListItem li = ((ListControl)m_dataControl).Items.FindByValue(Convert.ToString(item));
				if (li != null)
					((ListControl)m_dataControl).SelectedValue = li.Value;
			}
			else if (m_dataControl is HiddenField)
				((HiddenField)m_dataControl).Value = Convert.ToString(item);
			else if (m_dataControl is Label)
				((Label)m_dataControl).Text = Text(DisplayText(item));
		}

		/// <summary>How a value reads when the form only shows it.</summary>
		protected virtual string DisplayText(object item)
		{
			return Convert.ToString(item);
		}

		protected string Text(string text)
		{
			return EncodeHtml ? HttpUtility.HtmlEncode(text) : text;
		}

		public virtual void CreateEditRow(TableRow row)
		{
			TableCell labelCell = new TableCell();
			labelCell.CssClass = "tableContent-leftColumn-rightAlign";
			row.Cells.Add(labelCell);
			CreateLeftColumn(labelCell);
			TableCell dataCell = new TableCell();
			dataCell.CssClass = "tableContent-rightColumn";
			row.Cells.Add(dataCell);
			CreateEditColumn(dataCell);
			AddEmbeddedHelp(dataCell);
		}

		public virtual void CreateOverviewRow(TableRow row)
		{
			TableCell labelCell = new TableCell();
			labelCell.CssClass = "tableContent-leftColumn-rightAlign";
			row.Cells.Add(labelCell);
			CreateLeftColumn(labelCell);
			TableCell dataCell = new TableCell();
			dataCell.CssClass = "tableContent-rightColumn";
			row.Cells.Add(dataCell);
			CreateRightOverviewColumn(dataCell);
		}

		/// <summary>The label; a required field gets a mark when the form takes input.</summary>
		public void CreateLeftColumn(TableCell cell)
		{
			cell.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(Label)));
			if (Required && Form != null && !Form.IsReadOnly && CurrentStyle == FormTableRowStyle.Normal)
				cell.Controls.Add(new LiteralControl("<span class=\"required\">*</span>"));
		}

		/// <summary>The field column when the form edits: the field, then the extra text.</summary>
		public virtual void CreateEditColumn(TableCell cell)
		{
			extraTextAdded = false;
			CreateRightEditColumn(cell);
			AddExtraText(cell);
		}

		private bool extraTextAdded;

		/// <summary>Adds ExtraRightColumnText after the field (once, whether the row or the form adds it).</summary>
		protected void AddExtraText(TableCell cell)
		{
			if (ExtraRightColumnText != null && !extraTextAdded)
				cell.Controls.Add(new LiteralControl(Text(ExtraRightColumnText)));
			extraTextAdded = true;
		}

		public abstract void CreateRightEditColumn(TableCell cell);

		public abstract void CreateRightOverviewColumn(TableCell cell);

		protected void AddEmbeddedHelp(TableCell cell)
		{
			if (EmbeddedHelpMsg != null && EmbeddedHelpMsg != "")
				cell.Controls.Add(new LiteralControl("<div class=\"embedded-help\">" + Text(EmbeddedHelpMsg) + "</div>"));
		}
	}

	/// <summary>A heading line between groups of rows; with NavigateUrl the heading is a link to that address.</summary>
	public class SubtitleRow : FormTableRow
	{
		public string NavigateUrl;
		protected string CssClass = "tableContent-subtitle";

		public SubtitleRow(string text) : base(text, FormTableFlags.None) { }

		public SubtitleRow(string text, string navigateUrl) : this(text)
		{
			NavigateUrl = navigateUrl;
		}

		public override void CreateEditRow(TableRow row)
		{
			CreateOverviewRow(row);
		}

		public override void CreateOverviewRow(TableRow row)
		{
			TableCell cell = new TableCell();
			cell.ColumnSpan = 2;
			cell.CssClass = CssClass;
			if (NavigateUrl != null)
				cell.Controls.Add(new LiteralControl("<a href=\"" + HttpUtility.HtmlAttributeEncode(NavigateUrl) + "\" target=\"_blank\">" + Text(Label) + "</a>"));
			else
				cell.Controls.Add(new LiteralControl(Text(Label)));
			row.Cells.Add(cell);
		}

		public override void CreateRightEditColumn(TableCell cell) { }

		public override void CreateRightOverviewColumn(TableCell cell) { }
	}

	/// <summary>The heading of a part of a form (larger than a SubtitleRow).</summary>
	public class TitleRow : SubtitleRow
	{
		public TitleRow(string text) : base(text)
		{
			CssClass = "tableContent-title";
		}
	}

	/// <summary>A row holding a value under its ID (GetFormProperties/SetFormProperties).</summary>
	public class FormTableDataRow : FormTableRow
	{
		public string ID;

		public FormTableDataRow(string id, string label, FormTableFlags flags) : base(label, flags)
		{
			ID = id;
		}

		public override bool IsShown
		{
			get
			{
				if ((Flags & FormTableFlags.NoDisplayIfEmpty) != 0 && (StoredValue == null || Convert.ToString(StoredValue) == ""))
					return false;
				return base.IsShown;
			}
		}

		public override void CreateRightEditColumn(TableCell cell)
		{
			TextBox box = new TextBox();
			box.ID = ID;
			cell.Controls.Add(box);
			m_dataControl = box;
			CreateRightCellControls(cell);
			AddValidators(cell, box);
		}

		/// <summary>Controls a row adds after its field (before the validators).</summary>
		protected virtual void CreateRightCellControls(TableCell cell) { }

		public override void CreateRightOverviewColumn(TableCell cell)
		{
			Label label = new Label();
			label.ID = ID;
			cell.Controls.Add(label);
			m_dataControl = label;
			if (ExtraRightColumnText != null)
				cell.Controls.Add(new LiteralControl(Text(ExtraRightColumnText)));
		}

		/// <summary>Checks of the field's input; a required field must not be empty.</summary>
		protected virtual void AddValidators(TableCell cell, Control text_control)
		{
			if (!Validate || !Required)
				return;
			RequiredFieldValidator required = new RequiredFieldValidator();
			required.ControlToValidate = text_control.ID;
			required.ErrorMessage = Label + ": a value is required.";
			required.Text = "*";
			required.Display = ValidatorDisplay.Dynamic;
			cell.Controls.Add(required);
		}
	}

	/// <summary>
	/// A text field (several lines when Rows is more than 1). StringLenValidationRequired checks the length of
	/// the input (StringLenMin to StringLenMax, no upper bound when StringLenMax is 0);
	/// SpecialCharValidationRequired refuses the characters of InvalidCharacterValidator.
	/// </summary>
	public class TextBoxRow : FormTableDataRow
	{
		public int Rows = 1;
		public int MaxLength;
		/// <summary>Unit shown after the box or value (seconds, MB ...).</summary>
		public Units Unit = Units.None;
		/// <summary>Width of the box; TextWidth is its width in characters.</summary>
		public System.Web.UI.WebControls.Unit InputWidth = System.Web.UI.WebControls.Unit.Empty;
		public int TextWidth;
		public bool StringLenValidationRequired;
		public int StringLenMin;
		public int StringLenMax;
		public bool SpecialCharValidationRequired;

		public TextBoxRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public TextBoxRow(string id, string label, FormTableFlags flags) : base(id, label, flags) { }

		public TextBoxRow(string id, string label, FormTableFlags flags, bool specialCharValidationRequired) : base(id, label, flags)
		{
			SpecialCharValidationRequired = specialCharValidationRequired;
		}

		/// <summary>The row's text box (ID, lines, length and width set), not yet added.</summary>
		protected virtual WebControl CreateTextBox()
		{
			TextBox box = new TextBox();
			box.ID = ID;
			if (Rows > 1)
			{
				box.TextMode = TextBoxMode.MultiLine;
				box.Rows = Rows;
			}
			if (MaxLength > 0)
				box.MaxLength = MaxLength;
			if (!InputWidth.IsEmpty)
				box.Width = InputWidth;
			if (TextWidth > 0)
				box.Columns = TextWidth;
			return box;
		}

		public override void CreateRightEditColumn(TableCell cell)
		{
			WebControl box = CreateTextBox();
			cell.Controls.Add(box);
			m_dataControl = box;
			AddUnits(cell);
			CreateRightCellControls(cell);
			AddValidators(cell, box);
		}

		public override void CreateRightOverviewColumn(TableCell cell)
		{
			base.CreateRightOverviewColumn(cell);
			AddUnits(cell);
		}

		protected override void AddValidators(TableCell cell, Control text_control)
		{
			base.AddValidators(cell, text_control);
			if (!Validate)
				return;
			if (StringLenValidationRequired)
				cell.Controls.Add(new StringLengthValidator(text_control, Label, StringLenMin, StringLenMax));
			if (SpecialCharValidationRequired)
				cell.Controls.Add(new InvalidCharacterValidator(text_control, Label));
		}

		public static string UnitText(Units unit)
		{
			switch (unit)
			{
				case Units.None: return "";
				case Units.Seconds: return "seconds";
				case Units.Minute: return "minutes";
				case Units.Day: return "days";
				case Units.Percent: return "%";
				case Units.SecondsPerMinute: return "seconds per minute";
				default: return unit.ToString();
			}
		}

		protected void AddUnits(TableCell cell)
		{
			if (Unit != Units.None)
				cell.Controls.Add(new LiteralControl(" " + UnitText(Unit)));
		}
	}

	/// <summary>A text field of several lines.</summary>
	public class TextAreaRow : TextBoxRow
	{
		public TextAreaRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public TextAreaRow(string id, string label, FormTableFlags flags) : base(id, label, flags)
		{
			Rows = 5;
		}

		public TextAreaRow(string id, string label, int rows) : base(id, label, FormTableFlags.None)
		{
			Rows = rows;
		}
	}

	/// <summary>A value carried by the form without showing it.</summary>
	public class HiddenRow : FormTableDataRow
	{
		public HiddenRow(string id) : base(id, "", FormTableFlags.None) { }

		private void CreateHidden(TableRow row)
		{
			row.Style["display"] = "none";
			TableCell cell = new TableCell();
			HiddenField field = new HiddenField();
			field.ID = ID;
			cell.Controls.Add(field);
			row.Cells.Add(cell);
			m_dataControl = field;
		}

		public override void CreateEditRow(TableRow row) { CreateHidden(row); }

		public override void CreateOverviewRow(TableRow row) { CreateHidden(row); }
	}

	/// <summary>A yes/no field; shown as a check icon (from the icon folder) when the form only shows it.</summary>
	public class CheckBoxRow : FormTableDataRow
	{
		public string IconPath;

		public CheckBoxRow(string id, string label) : this(id, label, null) { }

		public CheckBoxRow(string id, string label, string iconPath) : base(id, label, FormTableFlags.None)
		{
			IconPath = iconPath;
		}

		public override void CreateRightEditColumn(TableCell cell)
		{
			CheckBox box = new CheckBox();
			box.ID = ID;
			cell.Controls.Add(box);
			m_dataControl = box;
		}

		public override void CreateRightOverviewColumn(TableCell cell)
		{
			if (IconPath != null)
			{
				Image image = new Image();
				image.ID = ID;
				cell.Controls.Add(image);
				m_dataControl = image;
			}
			else
				base.CreateRightOverviewColumn(cell);
		}

		protected override object GetDataItem()
		{
			if (m_dataControl is Image || m_dataControl is Label)
				return StoredValue == null ? false : Convert.ToBoolean(StoredValue);
			return base.GetDataItem();
		}

		protected override void OnDataItem(object item)
		{
			bool on = item != null && Convert.ToBoolean(item);
			if (m_dataControl is Image)
			{
				((Image)m_dataControl).ImageUrl = IconPath + (on ? "checked.gif" : "unchecked.gif");
				((Image)m_dataControl).AlternateText = on ? "Yes" : "No";
			}
			else
				base.OnDataItem(on);
		}

		protected override string DisplayText(object item)
		{
			return Convert.ToBoolean(item) ? "Yes" : "No";
		}
	}

	/// <summary>A whole-number field, with an optional unit after it.</summary>
	public class NumericRow : TextBoxRow
	{
		public NumericRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public NumericRow(string id, string label, FormTableFlags flags) : base(id, label, flags) { }

		/// <summary>The number in the field; an empty field reads 0.</summary>
		protected override object GetDataItem()
		{
			object value = base.GetDataItem();
			if (!(m_dataControl is TextBox))
				return value;
			string text = ((string)value).Trim();
			return text == "" ? 0 : Int32.Parse(text);
		}

		protected override void AddValidators(TableCell cell, Control text_control)
		{
			base.AddValidators(cell, text_control);
			if (Validate)
				cell.Controls.Add(new IntegerValidator(text_control, String.Format("{0} must be a whole number.", Label)));
		}
	}

	/// <summary>A number between Min and Max.</summary>
	public class RangeNumericRow : NumericRow
	{
		public int Min;
		public int Max;

		public RangeNumericRow(string id, string label, int min, int max) : this(id, label, min, max, FormTableFlags.None) { }

		public RangeNumericRow(string id, string label, int min, int max, FormTableFlags flags) : base(id, label, flags)
		{
			Min = min;
			Max = max;
		}

		protected override void AddValidators(TableCell cell, Control text_control)
		{
			base.AddValidators(cell, text_control);
			if (!Validate)
				return;
			System.Web.UI.WebControls.RangeValidator range = new System.Web.UI.WebControls.RangeValidator();
			range.ControlToValidate = text_control.ID;
			range.Type = ValidationDataType.Integer;
			range.MinimumValue = Min.ToString();
			range.MaximumValue = Max.ToString();
			range.ErrorMessage = String.Format("{0} must be between {1} and {2}.", Label, Min, Max);
			range.Text = "*";
			range.Display = ValidatorDisplay.Dynamic;
			cell.Controls.Add(range);
		}
	}

	/// <summary>The level (percent of a limit, 0 to 100) at which a warning is given.</summary>
	public class WarningRow : RangeNumericRow
	{
		public WarningRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public WarningRow(string id, string label, FormTableFlags flags) : base(id, label, 0, 100, flags) { }
	}

	/// <summary>
	/// A number that may be unlimited (the value -1). With ShowUnlimited the field gets an "Unlimited" box;
	/// a shown value of -1 reads "Unlimited".
	/// </summary>
	public class InfiniteNumericRow : NumericRow
	{
		public const int Unlimited = -1;
		public bool ShowUnlimited;
		private CheckBox unlimitedBox;

		public InfiniteNumericRow(string id, string label) : this(id, label, false) { }

		public InfiniteNumericRow(string id, string label, bool showUnlimited) : base(id, label, FormTableFlags.None)
		{
			ShowUnlimited = showUnlimited;
		}

		protected override void CreateRightCellControls(TableCell cell)
		{
			base.CreateRightCellControls(cell);
			if (!ShowUnlimited)
				return;
			unlimitedBox = new CheckBox();
			unlimitedBox.ID = ID + "_unlimited";
			unlimitedBox.Text = "Unlimited";
			cell.Controls.Add(new LiteralControl(" "));
			cell.Controls.Add(unlimitedBox);
		}

		protected override void AddValidators(TableCell cell, Control text_control)
		{
			// An unlimited value needs no number.
			if (!ShowUnlimited)
				base.AddValidators(cell, text_control);
			else if (Validate)
				cell.Controls.Add(new IntegerValidator(text_control, String.Format("{0} must be a whole number.", Label)));
		}

		protected override object GetDataItem()
		{
			if (unlimitedBox != null && unlimitedBox.Checked)
				return Unlimited;
			return base.GetDataItem();
		}

		protected override void OnDataItem(object item)
		{
			bool unlimited = item != null && Convert.ToString(item) != "" && Convert.ToInt64(item) < 0;
			if (unlimitedBox != null)
			{
				unlimitedBox.Checked = unlimited;
				base.OnDataItem(unlimited ? "" : item);
			}
			else
				base.OnDataItem(item);
		}

		protected override string DisplayText(object item)
		{
			if (item != null && Convert.ToString(item) != "" && Convert.ToInt64(item) < 0)
				return "Unlimited";
			return base.DisplayText(item);
		}
	}

	/// <summary>A text field whose input must match a pattern (e-mail address, host name, IP address, user name).</summary>
	public class PatternTextBoxRow : TextBoxRow
	{
		private string pattern;
		private string what;

		protected PatternTextBoxRow(string id, string label, FormTableFlags flags, string pattern, string what) : base(id, label, flags)
		{
			this.pattern = pattern;
			this.what = what;
		}

		protected override void AddValidators(TableCell cell, Control text_control)
		{
			base.AddValidators(cell, text_control);
			if (!Validate)
				return;
			RegularExpressionValidator format = new RegularExpressionValidator();
			format.ControlToValidate = text_control.ID;
			format.ValidationExpression = pattern;
			format.ErrorMessage = String.Format("{0} is not a valid {1}.", Label, what);
			format.Text = "*";
			format.Display = ValidatorDisplay.Dynamic;
			cell.Controls.Add(format);
		}
	}

	public class EmailRow : PatternTextBoxRow
	{
		public const string Pattern = @"[\w.+'-]+@([a-zA-Z0-9]([a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+[a-zA-Z]{2,}";

		public EmailRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public EmailRow(string id, string label, FormTableFlags flags) : base(id, label, flags, Pattern, "e-mail address") { }
	}

	public class FQDNRow : PatternTextBoxRow
	{
		public const string Pattern = @"([a-zA-Z0-9]([a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?\.)+[a-zA-Z]{2,63}\.?";

		public FQDNRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public FQDNRow(string id, string label, FormTableFlags flags) : base(id, label, flags, Pattern, "domain name") { }
	}

	/// <summary>
	/// Host names or IP addresses, separated by commas, semicolons or spaces; the row's value is the list
	/// (string[]).
	/// </summary>
	public class FQDNListRow : PatternTextBoxRow
	{
		private const string Item = "(" + FQDNRow.Pattern + "|" + IPRow.Pattern + ")";
		public const string Pattern = @"\s*" + Item + @"([\s,;]+" + Item + @")*[\s,;]*";
		private static readonly char[] Separators = new char[] { ',', ';', ' ', '\t', '\r', '\n' };

		public FQDNListRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public FQDNListRow(string id, string label, FormTableFlags flags) : base(id, label, flags, Pattern, "list of host names or IP addresses") { }

		protected override object GetDataItem()
		{
			object value = base.GetDataItem();
			if (m_dataControl is TextBox)
				return ((string)value).Split(Separators, StringSplitOptions.RemoveEmptyEntries);
			return value;
		}

		protected override void OnDataItem(object item)
		{
			base.OnDataItem(item is string[] ? String.Join(", ", (string[])item) : item);
		}
	}

	/// <summary>A list of host names or IP addresses kept as it was typed: the row's value is the text.</summary>
	public class StoreFQDNListRow : FQDNListRow
	{
		public StoreFQDNListRow(string id, string label) : base(id, label) { }

		public StoreFQDNListRow(string id, string label, FormTableFlags flags) : base(id, label, flags) { }

		protected override object GetDataItem()
		{
			object value = base.GetDataItem();
			return value is string[] ? String.Join(", ", (string[])value) : value;
		}
	}

	public class IPRow : PatternTextBoxRow
	{
		public const string Pattern = @"((25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)";

		public IPRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public IPRow(string id, string label, FormTableFlags flags) : base(id, label, flags, Pattern, "IP address") { }
	}

	public class UsernameRow : PatternTextBoxRow
	{
		public const string Pattern = @"[a-zA-Z0-9][a-zA-Z0-9._-]*";

		public UsernameRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public UsernameRow(string id, string label, FormTableFlags flags) : base(id, label, flags, Pattern, "user name") { }
	}

	/// <summary>A choice from a list: AddItem(value, text); the value of the chosen item is the row's value.</summary>
	public class DropDownListRow : FormTableDataRow
	{
		protected ListItemCollection m_items = new ListItemCollection();

		public DropDownListRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public DropDownListRow(string id, string label, FormTableFlags flags) : base(id, label, flags) { }

		/// <summary>The items; one marked Selected is chosen when the form shows no other value.</summary>
		public ListItemCollection Items
		{
			get { return m_items; }
		}

		public void AddItem(string value, string text)
		{
			m_items.Add(new ListItem(text, value));
		}

		/// <summary>An item whose value is its text.</summary>
		public void AddItem(string text)
		{
			AddItem(text, text);
		}

		public override void CreateRightEditColumn(TableCell cell)
		{
			ListControl list = CreateList();
			list.ID = ID;
			foreach (ListItem item in m_items)
			{
				ListItem copy = new ListItem(item.Text, item.Value);
				copy.Selected = item.Selected;
				list.Items.Add(copy);
			}
			cell.Controls.Add(list);
			m_dataControl = list;
		}

		/// <summary>The control offering the items.</summary>
		protected virtual ListControl CreateList()
		{
			return new DropDownList();
		}

		protected override string DisplayText(object item)
		{
			ListItem li = m_items.FindByValue(Convert.ToString(item));
			return li != null ? li.Text : Convert.ToString(item);
		}
	}

	/// <summary>A choice of radio buttons, one per item (AddItem(value, text)); the chosen item's value is the row's value.</summary>
	public class RadioButtonsRow : DropDownListRow
	{
		public RadioButtonsRow(string id, string label) : base(id, label) { }

		public RadioButtonsRow(string id, string label, FormTableFlags flags) : base(id, label, flags) { }

		protected override ListControl CreateList()
		{
			RadioButtonList list = new RadioButtonList();
			list.RepeatLayout = RepeatLayout.Flow;
			return list;
		}
	}

	/// <summary>A list of which several items may be chosen; the row's value is the list's items, the chosen ones Selected.</summary>
	public class ListboxRow : DropDownListRow
	{
		public ListboxRow(string id, string label) : base(id, label) { }

		protected override ListControl CreateList()
		{
			ListBox list = new ListBox();
			list.SelectionMode = ListSelectionMode.Multiple;
			list.Rows = Math.Min(Math.Max(m_items.Count, 2), 10);
			return list;
		}

		protected override object GetDataItem()
		{
			if (m_dataControl is ListBox)
				return ((ListBox)m_dataControl).Items;
			return base.GetDataItem();
		}
	}

	/// <summary>
	/// A choice of radio buttons added with AddItem(text); the row's value is the chosen item's index.
	/// ClientFunctionName (defined by ClientFunctionDefinition) is called in the browser with the index chosen.
	/// </summary>
	public class AutoRadioButtonsRow : FormTableDataRow
	{
		public string ClientFunctionName;
		public string ClientFunctionDefinition;
		protected ListItemCollection m_items = new ListItemCollection();

		public AutoRadioButtonsRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public AutoRadioButtonsRow(string id, string label, FormTableFlags flags) : base(id, label, flags) { }

		public void AddItem(string text)
		{
			m_items.Add(new ListItem(text, m_items.Count.ToString()));
		}

		public override void CreateRightEditColumn(TableCell cell)
		{
			RadioButtonList list = new RadioButtonList();
			list.ID = ID;
			list.RepeatLayout = RepeatLayout.Flow;
			foreach (ListItem item in m_items)
			{
				ListItem copy = new ListItem(item.Text, item.Value);
				if (ClientFunctionName != null)
					copy.Attributes["onclick"] = ClientFunctionName + "(" + item.Value + ");";
				list.Items.Add(copy);
			}
			if (ClientFunctionDefinition != null)
				cell.Controls.Add(new LiteralControl("<script type=\"text/javascript\">\n" + ClientFunctionDefinition + "</script>"));
			cell.Controls.Add(list);
			m_dataControl = list;
		}

		protected override object GetDataItem()
		{
			if (m_dataControl is RadioButtonList)
			{
				string value = ((RadioButtonList)m_dataControl).SelectedValue;
				return value == "" ? 0 : Int32.Parse(value);
			}
			return base.GetDataItem();
		}

		protected override void OnDataItem(object item)
		{
			// Choices stored as yes/no take the second (yes) or first (no) item.
			if (item is bool)
				item = (bool)item ? 1 : 0;
			base.OnDataItem(item);
		}

		protected override string DisplayText(object item)
		{
			if (item is bool)
				item = (bool)item ? 1 : 0;
			ListItem li = m_items.FindByValue(Convert.ToString(item));
			return li != null ? li.Text : Convert.ToString(item);
		}
	}

	/// <summary>Checks that a field holds a whole number (an empty field passes; Required rows check that).</summary>
	public class IntegerValidator : BaseValidator
	{
		public IntegerValidator(Control controlToValidate, string errorMessage)
		{
			ControlToValidate = controlToValidate.ID;
			ErrorMessage = errorMessage;
			Text = "*";
			Display = ValidatorDisplay.Dynamic;
		}

		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		protected override bool EvaluateIsValid()
		{
			string value = GetControlValidationValue(ControlToValidate);
			if (value == null || value.Trim() == "")
				return true;
			long number;
			return Int64.TryParse(value.Trim(), out number);
		}
	}
}

namespace Minonex.Lib.UI.FormTable
{
	/// <summary>
	/// A file to upload. Its value is the posted file (HttpPostedFile); Extensions (".gif", ...) limit
	/// what the browser offers and what the form accepts; FileName names what the file becomes ("": the posted file's name).
	/// </summary>
	public class InputFileRow : FormTableDataRow
	{
		public string FileName;
		public string[] Extensions;

		public InputFileRow(string id, string label, string targetName, string[] extensions) : base(id, label, FormTableFlags.None)
		{
			FileName = targetName;
			Extensions = extensions;
		}

		public override void CreateRightEditColumn(TableCell cell)
		{
			System.Web.UI.HtmlControls.HtmlInputFile file = new System.Web.UI.HtmlControls.HtmlInputFile();
			file.ID = ID;
			if (Extensions != null)
				file.Accept = String.Join(",", Extensions);
			cell.Controls.Add(file);
			m_dataControl = file;
			AddValidators(cell, file);
		}

		protected override object GetDataItem()
		{
			if (m_dataControl is System.Web.UI.HtmlControls.HtmlInputFile)
				return ((System.Web.UI.HtmlControls.HtmlInputFile)m_dataControl).PostedFile;
			return base.GetDataItem();
		}

		protected override void OnDataItem(object item)
		{
			// A file field cannot be filled in; only a shown value is.
			if (!(m_dataControl is System.Web.UI.HtmlControls.HtmlInputFile))
				base.OnDataItem(item);
		}

		/// <summary>True when the file's name ends in one of the Extensions (or there are none).</summary>
		public bool IsAllowed(string fileName)
		{
			if (Extensions == null || Extensions.Length == 0)
				return true;
			foreach (string ext in Extensions)
				if (fileName.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
	}
}

namespace Minonex.Lib.UI.FormTable
{
	/// <summary>
	/// A value shown as a link when the form shows it: an e-mail address as a mail link, anything else as an
	/// address; a text field when the form edits.
	/// </summary>
	public class HyperLinkRow : TextBoxRow
	{
		public HyperLinkRow(string id, string label) : base(id, label) { }

		public override void CreateRightOverviewColumn(TableCell cell)
		{
			HyperLink link = new HyperLink();
			link.ID = ID;
			cell.Controls.Add(link);
			m_dataControl = link;
		}

		protected override void OnDataItem(object item)
		{
			HyperLink link = m_dataControl as HyperLink;
			if (link == null)
			{
				base.OnDataItem(item);
				return;
			}
			string value = Convert.ToString(item);
			link.Text = HttpUtility.HtmlEncode(value);
			link.NavigateUrl = value == "" ? "" : (value.IndexOf('@') > 0 && value.IndexOf(':') < 0 ? "mailto:" + value : value);
		}
	}
}

namespace Minonex.Lib.UI.FormTable
{
	/// <summary>A password field (the browser hides what is typed); a shown value reads as stars.</summary>
	public class PasswordRow : TextBoxRow
	{
		public PasswordRow(string id, string label) : this(id, label, FormTableFlags.None) { }

		public PasswordRow(string id, string label, FormTableFlags flags) : base(id, label, flags) { }

		public override void CreateRightEditColumn(TableCell cell)
		{
			base.CreateRightEditColumn(cell);
			((TextBox)m_dataControl).TextMode = TextBoxMode.Password;
		}

		protected override string DisplayText(object item)
		{
			string value = Convert.ToString(item);
			return value == "" ? "" : "********";
		}
	}
}

namespace Minonex.Lib.UI.FormTable
{
	/// <summary>A second password box that must repeat the password of another row (CompareRowID) of the form.</summary>
	public class ConfirmPWRow : PasswordRow
	{
		public string CompareRowID;

		public ConfirmPWRow(string id, string label, string compareRowID) : this(id, label, compareRowID, FormTableFlags.None) { }

		public ConfirmPWRow(string id, string label, string compareRowID, FormTableFlags flags) : base(id, label, flags)
		{
			CompareRowID = compareRowID;
		}

		protected override void AddValidators(TableCell cell, Control text_control)
		{
			base.AddValidators(cell, text_control);
			if (!Validate)
				return;
			CompareValidator same = new CompareValidator();
			same.ControlToValidate = text_control.ID;
			same.ControlToCompare = CompareRowID;
			same.ErrorMessage = String.Format("{0}: the passwords differ.", Label);
			same.Text = "*";
			same.Display = ValidatorDisplay.Dynamic;
			cell.Controls.Add(same);
		}
	}
}

namespace Minonex.Lib.UI.FormTable
{
	/// <summary>A row that only shows (the same in every mode) and holds no value: subclasses build it in CreateOverviewRow.</summary>
	public abstract class FormTableStaticRow : FormTableRow
	{
		protected FormTableStaticRow() : base(null, FormTableFlags.None) { }

		public override void CreateEditRow(TableRow row)
		{
			CreateOverviewRow(row);
		}

		public override void CreateRightEditColumn(TableCell cell) { }

		public override void CreateRightOverviewColumn(TableCell cell) { }
	}

	/// <summary>Two date fields, from and to; FromDate and ToDate are what was entered (yyyy-mm-dd).</summary>
	public class DateRangeRow : FormTableDataRow
	{
		private TextBox from;
		private TextBox to;

		public DateRangeRow(string id, string label) : base(id, label, FormTableFlags.None) { }

		public string FromDate
		{
			get { return from == null ? null : from.Text; }
		}

		public string ToDate
		{
			get { return to == null ? null : to.Text; }
		}

		public override void CreateRightEditColumn(TableCell cell)
		{
			from = new TextBox();
			from.ID = ID + "_from";
			to = new TextBox();
			to.ID = ID + "_to";
			cell.Controls.Add(from);
			cell.Controls.Add(new LiteralControl(" - "));
			cell.Controls.Add(to);
			m_dataControl = from;
			foreach (TextBox box in new TextBox[] { from, to })
			{
				CompareValidator date = new CompareValidator();
				date.ControlToValidate = box.ID;
				date.Operator = ValidationCompareOperator.DataTypeCheck;
				date.Type = ValidationDataType.Date;
				date.ErrorMessage = Label + ": not a date.";
				date.Text = "*";
				date.Display = ValidatorDisplay.Dynamic;
				cell.Controls.Add(date);
			}
		}
	}
}
