namespace CommunityServer.Controls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Valbeto.DynamicConfiguration.Components;

	using CommunityServer.Components;

	/// <summary>
	/// A control for editing string configuration values via an HTML Editor.
	/// </summary>
    public class HtmlEditorStringControl : Editor, IPropertyControl
	{
		#region Private fields

        private Property _configurationProperty;
        private ConfigurationDataBase _configurationData;

		#endregion

        protected override void OnPreRender(EventArgs e)
        {
            if (ConfigurationProperty != null && !string.IsNullOrEmpty(ConfigurationProperty.Attributes["width"]))
                Width = Unit.Parse(ConfigurationProperty.Attributes["width"]);
            else
                Width = Unit.Pixel(300);

            if (ConfigurationProperty != null && !string.IsNullOrEmpty(ConfigurationProperty.Attributes["height"]))
                Height = Unit.Parse(ConfigurationProperty.Attributes["height"]);
            else
                Height = Unit.Pixel(250);

            base.OnPreRender(e);
        }

		#region Properties

		/// <summary>
		/// Indicates if HTML strings returned from this control should be cleaned via the HTML scrubber.
		/// </summary>
		public virtual bool EnableHtmlScrubbing
		{
			get
			{
				if (ConfigurationProperty != null && !string.IsNullOrEmpty(ConfigurationProperty.Attributes["enableHtmlScrubbing"]))
					return bool.Parse(ConfigurationProperty.Attributes["enableHtmlScrubbing"]);

				ThemeConfigurationData configData = ConfigurationData as ThemeConfigurationData;
				if (configData != null && configData.SectionID == -1 || (this.Page.Request.QueryString["SectionID"] == "-1" && CSContext.Current.User.IsAdministrator))
					return false;
				return true;
			}
		}

		#endregion

        #region IPropertyControl Members

        /// <summary>
		/// Returns the property being edited by the control.
		/// </summary>
		public Property ConfigurationProperty
		{
			get { return _configurationProperty; }
			set { _configurationProperty = value; }
		}
		/// <summary>
		/// Returns the data being edited by the control.
		/// </summary>
		public ConfigurationDataBase ConfigurationData
		{
			get { return _configurationData; }
			set { _configurationData = value; }
		}

		/// <summary>
		/// Assigns a value to the property value editor.
		/// </summary>
		/// <param name="value">The value to set.</param>
		public void SetConfigurationPropertyValue(object value)
		{
            Text = (value == null ? string.Empty : value.ToString());
		}


        /// <summary>
        /// Retrieves the value from the property value editor.
        /// </summary>
        /// <returns>The value retrieved from the editor.</returns>
        public object GetConfigurationPropertyValue()
        {
            if (string.IsNullOrEmpty(Text))
                return string.Empty;

            if (EnableHtmlScrubbing)
                return HtmlScrubber.Clean(Text, false, false);

            return Text;
        }

        /// <summary>
        /// Raised when a property value has changed.
        /// </summary>
        public event ConfigurationPropertyChanged ConfigurationValueChanged
        {
            add { throw new InvalidOperationException("The HtmlEditorStringControl does not support the ConfigurationValueChanged event"); }
            remove { throw new InvalidOperationException("The HtmlEditorStringControl does not support the ConfigurationValueChanged event"); }
        }

        /// <summary>
        /// The control to be rendered.
        /// </summary>
        public Control Control
        {
            get { return this; }
        }

        #endregion
    }
}
