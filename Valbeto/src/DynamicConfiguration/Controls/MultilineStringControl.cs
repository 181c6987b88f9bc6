/*
 * Edits a configuration property in a multi-line text box and converts line breaks in both
 * directions. Values are shown with the platform's line break and returned with bare "\n". The
 * text box is built lazily, so each public member that touches it calls EnsureChildControls first.
 * Subscribing to ConfigurationValueChanged also turns on auto-postback, so TextChanged is
 * forwarded with the normalized value.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valbeto.DynamicConfiguration.Components;

namespace Valbeto.DynamicConfiguration.Controls
{
    /// <summary>
    /// Edits a property as several lines of text (one entry per line); the value comes back with
    /// "\n" between lines.
    /// </summary>
    public class MultilineStringControl : Control, IPropertyControl, INamingContainer
    {
        /// <summary>
        /// Shared key under which ConfigurationValueChanged handlers are kept in the control's
        /// Events list.
        /// </summary>
        private static readonly object EventConfigurationValueChanged = new object();
        private TextBox _textBox;
        private Property _configurationProperty;
        private ConfigurationDataBase _configurationData;

        protected override void CreateChildControls()
        {
            _textBox = new TextBox();
            _textBox.ID = "Text";
            _textBox.TextMode = TextBoxMode.MultiLine;
            _textBox.Rows = 8;
            _textBox.Columns = 50;
            _textBox.TextChanged += new EventHandler(TextBox_TextChanged);
            Controls.Add(_textBox);
        }

        void TextBox_TextChanged(object sender, EventArgs e)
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
            // Converting to "\n" first stops an existing "\r\n" from becoming "\r\r\n" when
            // Environment.NewLine is "\r\n".
            _textBox.Text = value == null ? string.Empty : value.ToString().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }

        public object GetConfigurationPropertyValue()
        {
            EnsureChildControls();
            // For example, "a\r\nb\r\r\n" becomes "a\nb\n\n", and TrimEnd then gives "a\nb". Empty
            // lines in the middle are kept.
            return _textBox.Text.Replace("\r\n", "\n").Replace('\r', '\n').TrimEnd('\n');
        }

        public event ConfigurationPropertyChanged ConfigurationValueChanged
        {
            add
            {
                EnsureChildControls();
                Events.AddHandler(EventConfigurationValueChanged, value);
                // Without auto-postback, a text change would only be noticed on a later postback
                // caused by some other control.
                _textBox.AutoPostBack = true;
            }
            remove { Events.RemoveHandler(EventConfigurationValueChanged, value); }
        }

        public Control Control
        {
            get { return this; }
        }
    }
}
