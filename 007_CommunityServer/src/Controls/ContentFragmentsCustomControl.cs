/*
 * Edits a configuration property that holds an ordered, serialized list of content fragments.
 * CreateChildControls builds three parts: a drop-down of available fragments, an Add button whose
 * client script moves the chosen fragment into the ordered list, and a placeholder div. The
 * placeholder holds one hidden input per list item, carrying that fragment's type and settings.
 * SetConfigurationPropertyValue turns a stored value into list items and hidden inputs.
 * GetConfigurationPropertyValue does the reverse on postback: it reads the posted list order and
 * hidden inputs, rebuilds the fragments and serializes them. OnPreRender sends the configure URL
 * and both item templates to the client script, so items added in the browser match those rendered
 * by the server.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;
namespace CommunityServer.Controls
{
	/// <summary>
	/// A special control that allows for setting and managing the state for content fragment lists
	/// </summary>
	public class ContentFragmentsCustomControl : Control, Valbeto.DynamicConfiguration.Components.IPropertyControl
	{
		/// <summary>
		/// _currentValue caches the serialized property value for this instance; null means it has
		/// not been computed yet.
		/// </summary>
		Valbeto.Glow.DropDownList _dropDownList;
		Valbeto.Glow.OrderedList _orderedList;
		Control _configurationPlaceholder;
		string _currentValue;

		/// <summary>
		/// Placeholders are name, description and fragment ID, which ContentFragments_Configure
		/// receives. The no-config template has no {2}, so string.Format ignores the ID passed to
		/// it.
		/// </summary>
		private const string ItemHtmlWithConfig = "<div style=\"padding: 4px; border: solid 1px #ccc;\"><b>{0}</b> (<a href=\"#\" onclick=\"ContentFragments_Configure('{2}'); return false;\">Configure</a>)<div style=\"font-size: 90%;\">{1}</div></div>";
		private const string ItemHtmlNoConfig = "<div style=\"padding: 4px; border: solid 1px #ccc;\"><b>{0}</b><div style=\"font-size: 90%;\">{1}</div></div>";

		Button _button;

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// This opening div wraps the drop-down and the Add button and is closed after the
			// button.
			Controls.Add(new LiteralControl("<div style=\"border: solid 1px #999; border-bottom-width: 0px; background-color: #ccc; padding: 4px; width: 342px;\">"));

			_dropDownList = new Valbeto.Glow.DropDownList();
			_dropDownList.ID = "cfoptions";
			_dropDownList.ShowHtmlWhenSelected = false;
			_dropDownList.SelectListWidth = 300;
			_dropDownList.SelectListHeight = 250;
			_dropDownList.Width = new Unit(250);
			Controls.Add(_dropDownList);

			Controls.Add(new LiteralControl("&nbsp;"));

			_button = new Button();
			_button.ID = "addButton";
			_button.Text = "Add Item";
			Controls.Add(_button);

			Controls.Add(new LiteralControl("</div>"));

			_orderedList = new Valbeto.Glow.OrderedList();
			_orderedList.ID = "cflist";
			_orderedList.Width = new Unit(350);
			_orderedList.Height = new Unit(300);
			_orderedList.EnableDeleteButton = true;
			_orderedList.EnableMoveDownButton = true;
			_orderedList.EnableMoveUpButton = true;
			_orderedList.OrderChanged += new EventHandler(_orderedList_OrderChanged);
			Controls.Add(_orderedList);

			// Holds the ContentFragments_{id} hidden inputs that GetConfigurationPropertyValue
			// reads back from the posted form.
			_configurationPlaceholder = new HtmlGenericControl("div");
			_configurationPlaceholder.ID = "config";
			Controls.Add(_configurationPlaceholder);

			// Drop-down values are "flag&name&description&type". The flag is "1" for configurable
			// fragments. Each text part is HTML-encoded and then URL-encoded, which turns any '&'
			// inside it into %26, so only the separators remain literal.
			const string itemValueTemplate =
				"{0}&{1}&{2}&{3}";

			_dropDownList.Items.Clear();
			List<ApplicationType> applicationTypes = new List<ApplicationType>();
			// The attribute is a comma-separated list of ApplicationType names, parsed without
			// regard to case. Names that fail to parse are skipped by the empty catch, and
			// repeated names are added only once.
			if (!string.IsNullOrEmpty(ConfigurationProperty.Attributes["applicationTypes"]))
			{
				string[] applicationTypesListValue = ConfigurationProperty.Attributes["applicationTypes"].Split(new Char[] { ',' });
				foreach (string applicationTypeValue in applicationTypesListValue)
				{
					try
					{
						ApplicationType applicationType = (ApplicationType)Enum.Parse(typeof(ApplicationType), applicationTypeValue, true);
						if (!applicationTypes.Contains(applicationType))
							applicationTypes.Add(applicationType);
					}
					catch
					{ }
				}
			}
			foreach (IContentFragment contentFragment in ContentFragments.GetAvailableContentFragments(applicationTypes.ToArray()))
			{
				_dropDownList.Items.Add(new Valbeto.Glow.DropDownListItem
					(
					string.Format(ItemHtmlNoConfig, HttpUtility.HtmlEncode(contentFragment.FragmentName), HttpUtility.HtmlEncode(contentFragment.FragmentDescription)),
					HttpUtility.HtmlEncode(contentFragment.FragmentName),
					string.Format(itemValueTemplate,
						(contentFragment is ConfigurableContentFragmentBase) ? "1" : "0",
						HttpUtility.UrlEncode(HttpUtility.HtmlEncode(contentFragment.FragmentName)),
						HttpUtility.UrlEncode(HttpUtility.HtmlEncode(contentFragment.FragmentDescription)),
						HttpUtility.UrlEncode(HttpUtility.HtmlEncode(contentFragment.GetType().AssemblyQualifiedName))
					)
					));
			}

			// Set after the children are added, so the ClientIDs are final. The trailing "return
			// false" stops the button from posting back, so adding an item happens entirely on the
			// client.
			_button.OnClientClick =
				"ContentFragments_Create(eval('" + _dropDownList.ClientID + "').GetValue(), '" + _orderedList.ClientID + "', '" + _configurationPlaceholder.ClientID + "'); return false;";
		}

		/// <summary>
		/// On postback, reading the value rebuilds it from the posted order and hidden inputs.
		/// Writing it back then re-renders the list and placeholder to match.
		/// </summary>
		void _orderedList_OrderChanged(object sender, EventArgs e)
		{
			if (Page.IsPostBack)
				SetConfigurationPropertyValue(GetConfigurationPropertyValue());
		}

        protected override void OnInit(EventArgs e)
		{
 			base.OnInit(e);

			// Creates the children during Init so that they exist before postback data and events
			// reach them.
			EnsureChildControls();
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// For theme configuration, the configure URL gets a section prefix; for example,
			// SectionID 5 yields "...SectionID=5&".
			string context = string.Empty;
			ThemeConfigurationData themeConfigurationData = ConfigurationData as ThemeConfigurationData;
			if (themeConfigurationData != null)
				context = "SectionID=" + themeConfigurationData.SectionID.ToString() + "&";
			CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(ContentFragmentsCustomControl), "CommunityServer.Controls.PropertyControls.ContentFragmentsCustomControl.js");
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(ContentFragmentsCustomControl), "initialize", string.Format("ContentFragments_Initialize('{0}','{1}','{2}');",
				JavaScript.Encode(SiteUrls.Instance().ControlPanel_Settings_ConfigureContentFragment + context),
				JavaScript.Encode(ItemHtmlWithConfig),
				JavaScript.Encode(ItemHtmlNoConfig)),
				true);
		}

		#region IPropertyControl Members

		private Valbeto.DynamicConfiguration.Components.Property _configurationProperty;
		/// <summary>
		/// The property being bound to this control
		/// </summary>
		public Valbeto.DynamicConfiguration.Components.Property ConfigurationProperty
		{
			get { return _configurationProperty; }
			set { _configurationProperty = value; }
		}

		private Valbeto.DynamicConfiguration.Components.ConfigurationDataBase _configurationData;
		/// <summary>
		/// The configuration data instance being bound to this control
		/// </summary>
		public Valbeto.DynamicConfiguration.Components.ConfigurationDataBase ConfigurationData
		{
			get { return _configurationData; }
			set { _configurationData = value; }
		}

		/// <summary>
		/// Sets the configuration property's value
		/// </summary>
		/// <param name="value">Property value</param>
		public void SetConfigurationPropertyValue(object value)
		{
			// Callers may set the value before the child controls are created, so creation is
			// forced first.
			EnsureChildControls();

			List<IContentFragment> contentFragments = ContentFragments.DeserializeContentFragments(value.ToString());

			this._orderedList.Items.Clear();
			this._configurationPlaceholder.Controls.Clear();

			// Each input is named after the fragment ID and holds "type:data". The reader splits
			// on the first ':' only, so the data may itself contain colons.
			const string itemValueTemplate =
				"<input type=\"hidden\" id=\"ContentFragments_{0}\" name=\"ContentFragments_{0}\" value=\"{1}:{2}\" />";

			foreach (IContentFragment contentFragment in contentFragments)
			{
				// Configurable fragments get a Configure link and their serialized settings. Other
				// fragments get an empty data part.
				if (contentFragment is ConfigurableContentFragmentBase)
				{
					this._orderedList.Items.Add(new Valbeto.Glow.OrderedListItem(
						string.Format(ItemHtmlWithConfig, HttpUtility.HtmlEncode(contentFragment.FragmentName), HttpUtility.HtmlEncode(contentFragment.FragmentDescription), contentFragment.FragmentID.ToString()),
						HttpUtility.HtmlEncode(contentFragment.FragmentName),
						contentFragment.FragmentID.ToString())
						);
					this._configurationPlaceholder.Controls.Add(new LiteralControl(
						string.Format(itemValueTemplate,
							contentFragment.FragmentID.ToString(),
							HttpUtility.HtmlEncode(contentFragment.GetType().AssemblyQualifiedName),
							HttpUtility.HtmlEncode(((ConfigurableContentFragmentBase)contentFragment).SerializePropertyData())
						)));
				}
				else
				{
					this._orderedList.Items.Add(new Valbeto.Glow.OrderedListItem(
						string.Format(ItemHtmlNoConfig, HttpUtility.HtmlEncode(contentFragment.FragmentName), HttpUtility.HtmlEncode(contentFragment.FragmentDescription), contentFragment.FragmentID.ToString()),
						HttpUtility.HtmlEncode(contentFragment.FragmentName),
						contentFragment.FragmentID.ToString())
						);
					this._configurationPlaceholder.Controls.Add(new LiteralControl(
						string.Format(itemValueTemplate,
							contentFragment.FragmentID.ToString(),
							HttpUtility.HtmlEncode(contentFragment.GetType().AssemblyQualifiedName),
							string.Empty
						)));
				}
			}
		}

		/// <summary>
		/// Gets the configuration property's value
		/// </summary>
		/// <returns>Property value</returns>
		public object GetConfigurationPropertyValue()
		{
			EnsureChildControls();

			// The first call computes the value and later calls return the cached string.
			if (this._currentValue == null)
			{
				if (Page.IsPostBack)
				{
					List<IContentFragment> contentFragments = new List<IContentFragment>();
					int fragmentOrder = 1;
					// Items are read in their current on-screen order. An item is skipped if its
					// hidden input is missing (the split yields one part) or if its type cannot be
					// instantiated. fragmentOrder advances only for kept items, so three items
					// with the middle one skipped get order numbers 1 and 2.
					foreach (Valbeto.Glow.OrderedListItem item in _orderedList.Items)
					{
						string[] info = (Page.Request.Form["ContentFragments_" + item.Value] ?? "").Split(new Char[] { ':' }, 2);
						if (info.Length == 2)
						{
							IContentFragment contentFragment = ContentFragments.GetNewContentFragment(info[0]);
							if (contentFragment != null)
							{
								// Values starting with "N" are not parsed and get a fresh Guid.
								// Any other value must be a valid GUID string, or the Guid
								// constructor throws.
								if(item.Value.StartsWith("N"))
									contentFragment.FragmentID = Guid.NewGuid() ;
								else
									contentFragment.FragmentID = new Guid(item.Value);
								contentFragment.OrderNumber = fragmentOrder;
								if (contentFragment is ConfigurableContentFragmentBase)
									((ConfigurableContentFragmentBase)contentFragment).DeserializePropertyData(info[1]);
								contentFragments.Add(contentFragment);
								fragmentOrder++;
							}
						}
					}
					_currentValue = ContentFragments.SerializeContentFragments(contentFragments);
				}
				else
					_currentValue = ConfigurationData.GetStringValue(ConfigurationProperty);
			}

			return _currentValue;
		}

		/// <summary>
		/// Never used
		/// </summary>
		public event Valbeto.DynamicConfiguration.Components.ConfigurationPropertyChanged ConfigurationValueChanged
		{
			// Subscribing or unsubscribing always throws, so no change notifications are raised.
			add { throw new InvalidOperationException("The ContentFragmentsCustomControl does not support the ConfigurationValueChanged event"); }
			remove { throw new InvalidOperationException("The ContentFragmentsCustomControl does not support the ConfigurationValueChanged event"); }
		}

		/// <summary>
		/// This control instance
		/// </summary>
		public System.Web.UI.Control Control
		{
			get { return this; }
		}

		#endregion
	}
}
