/*
 * Renders a configured HTML embed snippet centered inside a div, and uses the configured title, or
 * else the localized fragment name, as its header. GetPropertyGroups declares two settings, title
 * and embed, and hands the embed setting to the nested property control for editing. That control
 * is a multiline text box. Inside a configuration form it gets a custom validator that accepts
 * empty text, or else requires the comment-stripped, trimmed text to match
 * CSRegex.SpringWidgetsRegex. Text changes are raised as ConfigurationValueChanged, and
 * subscribing to that event turns on postback for the text box.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.Glow;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;
using System.Web.Caching;
using System.Text;

namespace CommunityServer.Controls
{
	public class SpringWidgetContentFragment : ConfigurableContentFragmentBase
	{
		public override void AddContentControls(Control control)
		{
			// An empty embed value writes nothing, not even the wrapper div.
			string embed = GetHtmlValue("embed", "");

			if(!string.IsNullOrEmpty(embed))
			{
				control.Controls.Add(new LiteralControl("<div style=\"text-align: center;\">"));
				control.Controls.Add(new LiteralControl(embed));
				control.Controls.Add(new LiteralControl("</div>"));
			}
		}

		public override PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup group = new PropertyGroup("group1", ResourceManager.GetString("Options"), 1);
			Property property = new Property("title", ResourceManager.GetString("CF_Title"), PropertyType.String, 1, FragmentName);
			group.Properties.Add(property);
			property = new Property("embed", ResourceManager.GetString("CF_SpringWidgetsEmbed"), PropertyType.Html, 2, "");
			property.DescriptionText = ResourceManager.GetString("CF_SpringWidgetsEmbedDesc");
			// Makes the embed setting be edited through SpringWidgetPropertyControl, so its
			// validation and comment stripping apply to the stored value.
			property.ControlType = typeof(SpringWidgetPropertyControl);
			group.Properties.Add(property);

			return new PropertyGroup[] { group };
		}

		public override string GetFragmentHeader(Control control)
		{
			// Falls back to the localized fragment name when no title was configured.
			return GetStringValue("title", FragmentName);
		}

		public override string FragmentName
		{
			get { return ResourceManager.GetString("CF_SpringWidgets"); }
		}

		public override string FragmentDescription
		{
			get { return ResourceManager.GetString("CF_SpringWidgetsDesc"); }
		}

		public class SpringWidgetPropertyControl : Control, IPropertyControl
		{
			private static readonly object EventConfigurationValueChanged = new object();

			private TextBox _textBox;
			private CustomValidator _validator;
			private Property _configurationProperty;
			private ConfigurationDataBase _configurationData;

			protected override void CreateChildControls()
			{
				base.CreateChildControls();

				_textBox = new TextBox();
				_textBox.ID = "Text";
				_textBox.TextMode = TextBoxMode.MultiLine;
				_textBox.Rows = 10;
				_textBox.Columns = 60;
				this.Controls.Add(_textBox);

				// The validator is only created when a configuration form is found; otherwise any
				// text is accepted.
				ConfigurationForm configurationForm = ConfigurationControlUtility.Instance().GetCurrentConfigurationForm(this);

				if (configurationForm != null)
				{
					_validator = new CustomValidator();
					_validator.ID = "Validator";
					_validator.ControlToValidate = _textBox.ID;
					_validator.ErrorMessage = "<br />This embed code does not appear to come from SpringWidgets.  It cannot be used.";
					this.Controls.Add(_validator);

					_validator.ServerValidate += new ServerValidateEventHandler(GoogleGadgetPropertyControl_ServerValidate);					
				}

				_textBox.TextChanged += new EventHandler(GoogleGadgetPropertyControl_TextChanged);
			}

			private void GoogleGadgetPropertyControl_ServerValidate(object source, ServerValidateEventArgs args)
			{
				if (string.IsNullOrEmpty(args.Value))
				{
					args.IsValid = true;
					return;
				}

				// Strips comments and trims before matching, the same normalization
				// GetConfigurationPropertyValue applies, so the text that is checked is the text
				// that is returned.
				args.IsValid = CSRegex.SpringWidgetsRegex().IsMatch(CSRegex.RemoveCommentsRegex().Replace(args.Value, "").Trim());
			}

			private void GoogleGadgetPropertyControl_TextChanged(object sender, EventArgs e)
			{
				OnConfigurationValueChanged( GetConfigurationPropertyValue() );
			}

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);

				// Building children during Init means the text box exists before postback data is
				// loaded, so TextChanged can fire.
				EnsureChildControls();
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
				// EnsureChildControls lets this run even before Init has built the text box.
				EnsureChildControls();

				_textBox.Text = value == null ? string.Empty : value.ToString();
			}

			public object GetConfigurationPropertyValue()
			{
				EnsureChildControls();

				// Blank text returns an empty string rather than running the comment regex.
				if (!string.IsNullOrEmpty(_textBox.Text))
					return CSRegex.RemoveCommentsRegex().Replace(_textBox.Text, "").Trim();

				return string.Empty;
			}

			public event ConfigurationPropertyChanged ConfigurationValueChanged
			{
				add
				{
					EnsureChildControls();

					Events.AddHandler(EventConfigurationValueChanged, value);
					// Postback on edit is enabled only once a listener exists, so unobserved edits
					// cause no extra round trips.
					_textBox.AutoPostBack = true;
				}
				remove
				{
					Events.RemoveHandler(EventConfigurationValueChanged, value);
				}
			}

			protected virtual void OnConfigurationValueChanged(object value)
			{
				// The handler is looked up by the static key object and is null when nobody has
				// subscribed.
				ConfigurationPropertyChanged handler = (ConfigurationPropertyChanged) Events[EventConfigurationValueChanged];

				if (handler != null)
				{
					handler(this, value);
				}
			}

			public Control Control
			{
				get { return this;}
			}
		}
	}
}
