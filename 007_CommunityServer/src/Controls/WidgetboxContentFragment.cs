/*
 * Provides a configurable content fragment that renders a Widgetbox embed code entered in its
 * settings. Its settings are a title, used as the fragment header, and an HTML "embed" property
 * edited through the nested property control. That control's validator accepts only code matching
 * the Widgetbox script or object patterns once comments are stripped. At render time, a non-empty
 * embed value is placed inside a centered div.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;
using FormControl = System.Web.UI.Control;
using WebField = System.Web.UI.Control;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class WidgetboxContentFragment : ConfigurableContentFragmentBase
	{
		public override void AddContentControls(FormControl control)
		{
            // An empty value renders nothing at all, not even the wrapper div.
            string configurationStringValue = GetHtmlValue("embed", string.Empty);
            if (!string.IsNullOrEmpty(configurationStringValue))
            {
                control.Controls.Add(new LiteralControl("<div style=\"text-align: center;\">"));
                // The stored markup is written as-is through a literal, not HTML-encoded.
                control.Controls.Add(new LiteralControl(configurationStringValue));
                control.Controls.Add(new LiteralControl("</div>"));
            }
		}

		public override PropertyGroup[] GetPropertyGroups()
		{
			// Both properties sit in one group; the title defaults to the fragment's own name.
			PropertyGroup mainGroup = new PropertyGroup("group1", ResourceManager.GetString("Options"), 1);

			Property titleProperty = new Property("title", ResourceManager.GetString("CF_Title"), PropertyType.String, 1, FragmentName);
			mainGroup.Properties.Add(titleProperty);

			Property widgetBoxEmbedProperty = new Property("embed", ResourceManager.GetString("CF_WidgetBoxEmbed"), PropertyType.Html, 2, string.Empty);
			widgetBoxEmbedProperty.DescriptionText = ResourceManager.GetString("CF_WidgetBoxEmbedDesc");
			// Names the nested WidgetboxPropertyControl as the editor type for the embed property.
			widgetBoxEmbedProperty.ControlType = typeof(WidgetboxPropertyControl);
			mainGroup.Properties.Add(widgetBoxEmbedProperty);

			return new[] { mainGroup };
		}

		public override string GetFragmentHeader(FormControl control)
		{
			// Falls back to the fragment name when no title is stored.
			return GetStringValue("title", FragmentName);
		}

		public override string FragmentName
		{
			get { return ResourceManager.GetString("CF_WidgetBox"); }
		}

		public override string FragmentDescription
		{
			get { return ResourceManager.GetString("CF_WidgetBoxDesc"); }
		}

		#region WidgetboxPropertyControl
		/// <summary>
		/// Editor for the embed property: a multi-line textbox, plus a validator when placed inside
		/// a configuration form. It reports edits through ConfigurationValueChanged.
		/// </summary>
		public class WidgetboxPropertyControl : WebField, IPropertyControl
		{
			/// <summary>
			/// A static key object under which this event's handlers are stored in the control's
			/// Events list.
			/// </summary>
			private static readonly object EventConfigurationValueChanged = new object();

			private TextBox _textBox;
			protected override void CreateChildControls()
			{
				base.CreateChildControls();

				_textBox = new TextBox();
				_textBox.ID = "Text";
				_textBox.TextMode = TextBoxMode.MultiLine;
				_textBox.Rows = 10;
				_textBox.Columns = 60;
				Controls.Add(_textBox);

				// The validator is added only when the control sits within a configuration form;
				// otherwise any text is accepted here.
				ConfigurationForm form = ConfigurationControlUtility.Instance().GetCurrentConfigurationForm(this);
				if (form != null)
				{
					_validator = new CustomValidator();
					_validator.ID = "Validator";
					_validator.ControlToValidate = _textBox.ID;
					_validator.ErrorMessage = "<br />This embed code does not appear to come from Widgetbox.  It cannot be used.";

					Controls.Add(_validator);

					_validator.ServerValidate += GoogleGadgetPropertyControl_ServerValidate;
				}

				_textBox.TextChanged += GoogleGadgetPropertyControl_TextChanged;
			}

			private CustomValidator _validator;
			void GoogleGadgetPropertyControl_ServerValidate(object source, ServerValidateEventArgs args)
			{
				// An empty embed is valid and leaves the fragment blank.
				if (string.IsNullOrEmpty(args.Value))
				{
					args.IsValid = true;
					return;
				}

				// Matching runs on the text with comments removed and whitespace trimmed, the same
				// form GetConfigurationPropertyValue returns.
				string value = CSRegex.RemoveCommentsRegex().Replace(args.Value, string.Empty).Trim();
				args.IsValid = CSRegex.WidgetBoxScriptRegex().IsMatch(value) || CSRegex.WidgetBoxObjectRegex().IsMatch(value);
			}

			void GoogleGadgetPropertyControl_TextChanged(object sender, EventArgs e)
			{
				// Reports the cleaned value, not the raw textbox text.
				OnConfigurationValueChanged(GetConfigurationPropertyValue());
			}

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);

				// Creating the children during Init puts the textbox in place before posted data
				// and view state are loaded into it.
				EnsureChildControls();
			}

			#region IPropertyControl Members

			private Property _configurationProperty;

			public Property ConfigurationProperty
			{
				get { return _configurationProperty; }
				set { _configurationProperty = value; }
			}

			private ConfigurationDataBase _configurationData;

			public ConfigurationDataBase ConfigurationData
			{
				get { return _configurationData; }
				set { _configurationData = value; }
			}

			public void SetConfigurationPropertyValue(object value)
			{
				EnsureChildControls();

				// A null value shows as an empty textbox.
				_textBox.Text = (value == null) ? string.Empty : value.ToString();
			}

			public object GetConfigurationPropertyValue()
			{
				EnsureChildControls();

				if (!string.IsNullOrEmpty(_textBox.Text))
					return CSRegex.RemoveCommentsRegex().Replace(_textBox.Text, string.Empty).Trim();

				return string.Empty;
			}

			public event ConfigurationPropertyChanged ConfigurationValueChanged
			{
				add
				{
					EnsureChildControls();

					Events.AddHandler(EventConfigurationValueChanged, value);
					// Subscribing turns on AutoPostBack so each edit posts back and fires
					// TextChanged; removing a handler leaves it on.
					_textBox.AutoPostBack = true;
				}
				remove
				{
					Events.RemoveHandler(EventConfigurationValueChanged, value);
				}
			}

			protected virtual void OnConfigurationValueChanged(object value)
			{
				// Fetches the handlers stored under the static key; with no subscribers nothing is
				// raised.
				ConfigurationPropertyChanged handler = Events[EventConfigurationValueChanged] as ConfigurationPropertyChanged;

				if (handler != null)
					handler(this, value);
			}

			public System.Web.UI.Control Control
			{
				get { return this; }
			}

			#endregion
		}
		#endregion
	}
}
