/*
 * Builds one input on first use, chosen by the property's settings. It is a drop-down list when
 * the property has selectable values, a check box for Bool, and otherwise a text box sized by data
 * type. Integer and regular-expression types also get a validator. ConfigurationProperty must be
 * set before child controls are created, because CreateChildControls reads it.
 * SetConfigurationPropertyValue and GetConfigurationPropertyValue convert between stored values
 * and the input. Change events of the input are forwarded as ConfigurationValueChanged with the
 * current value.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valbeto.DynamicConfiguration.Components;

namespace Valbeto.DynamicConfiguration.Controls
{
    /// <summary>
    /// The editing control a ConfigurationForm uses for a property without a ControlType: a list
    /// of its choices, a check box for true/false, a text box (several lines for long text, markup
    /// and expressions) otherwise; numbers and regular expressions are validated.
    /// </summary>
    internal class StandardPropertyControl : Control, IPropertyControl, INamingContainer
    {
        /// <summary>
        /// One key object shared by all instances for the handlers stored in Events.
        /// </summary>
        private static readonly object EventConfigurationValueChanged = new object();
        private Property _configurationProperty;
        private ConfigurationDataBase _configurationData;
        private WebControl _input;

        protected override void CreateChildControls()
        {
            Property p = _configurationProperty;
            // Selectable values are checked before DataType. A Bool or Int property with choices
            // therefore gets a drop-down and returns the selected value as a string.
            if (p.SelectableValues.Count > 0)
            {
                DropDownList list = new DropDownList();
                foreach (PropertyValue pv in p.SelectableValues)
                    list.Items.Add(new ListItem(_configurationData == null ? pv.Text : _configurationData.GetResourceOrText(pv.ResourceName, pv.ResourceFile, pv.Text), pv.Value));
                list.SelectedIndexChanged += new EventHandler(Input_Changed);
                _input = list;
            }
            else if (p.DataType == PropertyType.Bool)
            {
                CheckBox box = new CheckBox();
                box.CheckedChanged += new EventHandler(Input_Changed);
                _input = box;
            }
            else
            {
                TextBox box = new TextBox();
                switch (p.DataType)
                {
                    case PropertyType.LargeString:
                    case PropertyType.PlainText:
                    case PropertyType.Html:
                    case PropertyType.HtmlString:
                    case PropertyType.HtmlBody:
                    case PropertyType.RegEx:
                        box.TextMode = TextBoxMode.MultiLine;
                        box.Rows = 6;
                        box.Columns = 50;
                        break;
                    case PropertyType.Int:
                    case PropertyType.Integer:
                        box.Columns = 10;
                        break;
                    default:
                        box.Columns = 40;
                        break;
                }
                box.TextChanged += new EventHandler(Input_Changed);
                _input = box;
            }
            _input.ID = "Input";
            // A property that is not editable gets a disabled input, and ConfigurationForm.Commit
            // also skips such properties.
            _input.Enabled = p.Editable;
            // The optional "width" attribute of the property is copied as is into the input's
            // inline style.
            if (p.Attributes["width"] != null)
                _input.Style["width"] = p.Attributes["width"];
            Controls.Add(_input);

            if (p.DataType == PropertyType.Int || p.DataType == PropertyType.Integer)
            {
                CompareValidator validator = new CompareValidator();
                validator.ID = "Validator";
                // The validators find the input by its ID, so the ID "Input" must already be set
                // at this point. Only one validator is ever added, so both kinds can use the ID
                // "Validator".
                validator.ControlToValidate = _input.ID;
                // DataTypeCheck only checks that the text parses as an integer. CompareValidator
                // skips empty text, so an empty box passes and the get method returns null.
                validator.Operator = ValidationCompareOperator.DataTypeCheck;
                validator.Type = ValidationDataType.Integer;
                validator.Display = ValidatorDisplay.Dynamic;
                validator.Text = "*";
                Controls.Add(validator);
            }
            else if (p.DataType == PropertyType.RegEx)
            {
                CustomValidator validator = new CustomValidator();
                validator.ID = "Validator";
                validator.ControlToValidate = _input.ID;
                validator.Display = ValidatorDisplay.Dynamic;
                validator.Text = "*";
                // No client function is given, so patterns are checked only on the server, when
                // the page validates after postback.
                validator.ServerValidate += new ServerValidateEventHandler(RegexValidate);
                Controls.Add(validator);
            }
        }

        /// <summary>Every non-empty line has to be a valid regular expression.</summary>
        static void RegexValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = true;
            // Carriage returns are dropped before splitting. "a\r\n[" becomes "a" and "[", and the
            // second fails to parse, so the whole value is invalid.
            foreach (string line in args.Value.Replace("\r", "").Split('\n'))
            {
                if (line.Length == 0)
                    continue;
                try
                {
                    // The Regex is built only to see whether the pattern parses and is then
                    // discarded.
                    new Regex(line);
                }
                catch (ArgumentException)
                {
                    args.IsValid = false;
                    return;
                }
            }
        }

        void Input_Changed(object sender, EventArgs e)
        {
            ConfigurationPropertyChanged handler = (ConfigurationPropertyChanged)Events[EventConfigurationValueChanged];
            if (handler != null)
                handler(this, GetConfigurationPropertyValue());
        }

        public Property ConfigurationProperty
        {
            get { return _configurationProperty; }
            set { _configurationProperty = value; }
        }

        public ConfigurationDataBase ConfigurationData
        {
            get { return _configurationData; }
            set { _configurationData = value; }
        }

        public void SetConfigurationPropertyValue(object value)
        {
            EnsureChildControls();
            // Converting with the invariant culture keeps number text such as 1.5 as "1.5"
            // whatever the thread culture, so it matches list values and text box input.
            string text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (_input is DropDownList)
            {
                DropDownList list = (DropDownList)_input;
                // If no item has that value, nothing is selected explicitly, and the drop-down
                // falls back to showing its first item.
                list.ClearSelection();
                ListItem item = list.Items.FindByValue(text);
                if (item != null)
                    item.Selected = true;
            }
            else if (_input is CheckBox)
            {
                bool check;
                ((CheckBox)_input).Checked = value is bool ? (bool)value : (bool.TryParse(text, out check) && check);
            }
            else
                ((TextBox)_input).Text = text;
        }

        /// <summary>The entered value: true/false, a number (null when left empty or not a number), or text.</summary>
        public object GetConfigurationPropertyValue()
        {
            EnsureChildControls();
            if (_input is DropDownList)
                return ((DropDownList)_input).SelectedValue;
            if (_input is CheckBox)
                return ((CheckBox)_input).Checked;

            string text = ((TextBox)_input).Text;
            if (_configurationProperty.DataType == PropertyType.Int || _configurationProperty.DataType == PropertyType.Integer)
            {
                int number;
                // Whitespace is trimmed first. "12" gives the int 12, while "", "1.5" or
                // "99999999999" give null.
                return int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? (object)number : null;
            }
            return text;
        }

        public event ConfigurationPropertyChanged ConfigurationValueChanged
        {
            add
            {
                EnsureChildControls();
                Events.AddHandler(EventConfigurationValueChanged, value);
                // Auto-postback is turned on for whichever input was built, so its change event is
                // raised as soon as the user changes it.
                if (_input is ListControl) ((ListControl)_input).AutoPostBack = true;
                else if (_input is CheckBox) ((CheckBox)_input).AutoPostBack = true;
                else ((TextBox)_input).AutoPostBack = true;
            }
            remove { Events.RemoveHandler(EventConfigurationValueChanged, value); }
        }

        public Control Control
        {
            get { return this; }
        }
    }
}
