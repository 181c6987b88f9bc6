/*
 * Content fragment that shows a stored gadget embed snippet, centered, with a configurable title
 * as its header. GetPropertyGroups declares a title property and an embed property, and the embed
 * property is edited through the nested property control. That control shows a multiline text box.
 * Inside a configuration form it checks the text against a gadget pattern. Its value is the text
 * with comments removed and whitespace trimmed. Subscribing to ConfigurationValueChanged switches
 * the box to AutoPostBack, so edits post back and raise the event.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;

namespace CommunityServer.Controls
{
	public class GoogleGadgetContentFragment : ConfigurableContentFragmentBase
	{
		public override void AddContentControls(Control control)
		{
			// An empty stored value renders nothing at all.
			string controlText = GetHtmlValue("embed", string.Empty);

			if (!string.IsNullOrEmpty(controlText))
			{
				control.Controls.Add(new LiteralControl("<div style=\"text-align: center;\">"));
				// The stored markup is written as given between the div tags.
				control.Controls.Add(new LiteralControl(controlText));
				control.Controls.Add(new LiteralControl("</div>"));
			}
		}

		public override PropertyGroup[] GetPropertyGroups()
		{
			// A single group; the order numbers 1 and 2 place the title before the embed code.
			PropertyGroup group = new PropertyGroup("group1", ResourceManager.GetString("Options"), 1);
			Property prop;

			// title <input>
			prop = new Property("title", ResourceManager.GetString("CF_Title"), PropertyType.String, 1, FragmentName);
			group.Properties.Add(prop);

			// Empty default; ControlType swaps in the nested editor for this Html property.
			prop = new Property("embed", ResourceManager.GetString("CF_GoogleEmbedCode"), PropertyType.Html, 2, "");
			prop.DescriptionText = ResourceManager.GetString("CF_GoogleEmbedCodeDesc");
			prop.ControlType = typeof(GoogleGadgetPropertyControl);
			group.Properties.Add(prop);

			return new PropertyGroup[] { group };
		}

		public override string GetFragmentHeader(Control control)
		{
			// Falls back to FragmentName as the default when no title is stored.
			return GetStringValue("title", FragmentName);
		}

		public override string FragmentName
		{
			get { return ResourceManager.GetString("CF_GoogleGadget"); }
		}

		public override string FragmentDescription
		{
			get { return ResourceManager.GetString("CF_GoogleGadgetDesc"); }
		}


		public class GoogleGadgetPropertyControl : Control, IPropertyControl
		{
			private TextBox _textBox;
			private CustomValidator _validator;

			protected override void CreateChildControls()
			{
				base.CreateChildControls();
				_textBox = new TextBox();
				_textBox.ID = "Text";
				_textBox.TextMode = TextBoxMode.MultiLine;
				_textBox.Rows = 10;
				_textBox.Columns = 60;
				Controls.Add(_textBox);

				// The validator is added only when the control sits inside a configuration form.
				if (ConfigurationControlUtility.Instance().GetCurrentConfigurationForm(this) != null)
				{
					_validator = new CustomValidator();
					_validator.ID = "Validator";
					_validator.ControlToValidate = _textBox.ID;
					_validator.ErrorMessage = "<br />This embed code does not appear to come from Google Gadgets.  It cannot be used.";
					Controls.Add(_validator);
					_validator.ServerValidate += new ServerValidateEventHandler(GoogleGadgetPropertyControl_ServerValidate);
				}

				_textBox.TextChanged += new EventHandler(GoogleGadgetPropertyControl_TextChanged);
			}

			void GoogleGadgetPropertyControl_ServerValidate(object source, ServerValidateEventArgs args)
			{
				// Empty input is valid, so the embed can be cleared. Otherwise the text gets the
				// same comment removal and trim as GetConfigurationPropertyValue before matching.
				if (string.IsNullOrEmpty(args.Value))
				{
					args.IsValid = true;
					return;
				}

				args.IsValid = CSRegex.GoogleGadgetRegex().IsMatch(CSRegex.RemoveCommentsRegex().Replace(args.Value, string.Empty).Trim());
			}

			void GoogleGadgetPropertyControl_TextChanged(object sender, EventArgs e)
			{
				OnConfigurationValueChanged(GetConfigurationPropertyValue());
			}

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				// Creating children in OnInit means the text box exists before view state and post
				// data load into it.
				EnsureChildControls();
			}

			#region IPropertyControl Members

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
				// A null value becomes empty text.
				_textBox.Text = value == null ? string.Empty : value.ToString();
			}

			public object GetConfigurationPropertyValue()
			{
				EnsureChildControls();
				// Stores the cleaned text; empty text gives an empty string.
				if (!string.IsNullOrEmpty(_textBox.Text))
					return CSRegex.RemoveCommentsRegex().Replace(_textBox.Text, string.Empty).Trim();

				return string.Empty;
			}

			/// <summary>
			/// Key for this event in the Events list.
			/// </summary>
			private static readonly object EventConfigurationValueChanged = new object();

			public event ConfigurationPropertyChanged ConfigurationValueChanged
			{
				add
				{
					// The text box must exist before AutoPostBack can be set. With a subscriber
					// present, each edit posts back immediately so TextChanged raises
					// ConfigurationValueChanged.
					EnsureChildControls();
					Events.AddHandler(EventConfigurationValueChanged, value);
					_textBox.AutoPostBack = true;
				}
				remove
				{
					Events.RemoveHandler(EventConfigurationValueChanged, value);
				}
			}

			protected virtual void OnConfigurationValueChanged(object value)
			{
				var handler = (ConfigurationPropertyChanged)Events[EventConfigurationValueChanged];
				if (handler != null)
					handler(this, value);
			}

			private Property _configurationProperty;
			private ConfigurationDataBase _configurationData;

			#endregion

			#region IPropertyControl Members


			public Control Control
			{
				// The control places itself on the configuration form.
				get { return this; }
			}

			#endregion
		}
	}
}
