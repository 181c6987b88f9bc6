using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valbeto.DynamicConfiguration.Components;

namespace Valbeto.DynamicConfiguration.Controls
{
    /// <summary>
    /// A form that edits the properties of its ConfigurationData: one titled section per property
    /// group (and sub-group), one row per property with its label, its editing control (the
    /// property's ControlType, else a standard control) and, when given, the PropertyTemplate
    /// (e.g. a help icon). Commit writes the entered values back.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ConfigurationForm : WebControl, INamingContainer
    {
        private ConfigurationDataBase _configurationData;
        private ITemplate _propertyTemplate;
        private readonly List<ConfigurationPropertyContainer> _containers = new List<ConfigurationPropertyContainer>();

        public ConfigurationForm() : base(HtmlTextWriterTag.Div) { }

        /// <summary>The data the form edits; set it (each request) before DataBind.</summary>
        [Browsable(false)]
        public ConfigurationDataBase ConfigurationData
        {
            get { return _configurationData; }
            set
            {
                _configurationData = value;
                ChildControlsCreated = false;
            }
        }

        /// <summary>Shown after the editing control of every property.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(ConfigurationPropertyContainer))]
        [Browsable(false)]
        public ITemplate PropertyTemplate
        {
            get { return _propertyTemplate; }
            set { _propertyTemplate = value; }
        }

        /// <summary>Builds the form and, on the first request of the page, fills it from the data.</summary>
        public override void DataBind()
        {
            ChildControlsCreated = false;
            EnsureChildControls();
            base.DataBind();
            if (Page == null || !Page.IsPostBack)
                ReloadControlValuesFromConfigurationData();
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            _containers.Clear();
            if (_configurationData == null || _configurationData.PropertyGroups == null)
                return;

            int groupIndex = 0;
            foreach (PropertyGroup group in _configurationData.PropertyGroups)
            {
                Controls.Add(new LiteralControl("<fieldset class=\"ConfigurationGroup\"><legend>" + HttpUtility.HtmlEncode(_configurationData.GetResourceOrText(group.ResourceName, group.ResourceFile, group.Text)) + "</legend><table>"));
                AddProperties(group.Properties, "g" + groupIndex);
                int subGroupIndex = 0;
                foreach (PropertySubGroup subGroup in group.PropertySubGroups)
                {
                    Controls.Add(new LiteralControl("<tr><td colspan=\"2\"><fieldset class=\"ConfigurationSubGroup\"><legend>" + HttpUtility.HtmlEncode(_configurationData.GetResourceOrText(subGroup.ResourceName, subGroup.ResourceFile, subGroup.Text)) + "</legend><table>"));
                    AddProperties(subGroup.Properties, "g" + groupIndex + "s" + subGroupIndex);
                    Controls.Add(new LiteralControl("</table></fieldset></td></tr>"));
                    subGroupIndex++;
                }
                Controls.Add(new LiteralControl("</table></fieldset>"));
                groupIndex++;
            }
        }

        private void AddProperties(List<Property> properties, string idPrefix)
        {
            List<Property> sorted = new List<Property>(properties);
            sorted.Sort(delegate(Property a, Property b) { return a.OrderNumber != b.OrderNumber ? a.OrderNumber.CompareTo(b.OrderNumber) : properties.IndexOf(a).CompareTo(properties.IndexOf(b)); });

            int index = 0;
            foreach (Property property in sorted)
            {
                ConfigurationPropertyContainer container = new ConfigurationPropertyContainer(property, _configurationData);
                container.ID = idPrefix + "p" + index++;

                IPropertyControl propertyControl = CreatePropertyControl(property);
                propertyControl.ConfigurationProperty = property;
                propertyControl.ConfigurationData = _configurationData;
                propertyControl.Control.ID = "Value";
                container.PropertyControl = propertyControl;

                container.Controls.Add(new LiteralControl("<tr><th>" + HttpUtility.HtmlEncode(_configurationData.GetResourceOrText(property.ResourceName, property.ResourceFile, property.Text)) + "</th><td>"));
                container.Controls.Add(propertyControl.Control);
                if (_propertyTemplate != null)
                    _propertyTemplate.InstantiateIn(container);
                container.Controls.Add(new LiteralControl("</td></tr>"));

                Controls.Add(container);
                _containers.Add(container);
            }
        }

        private static IPropertyControl CreatePropertyControl(Property property)
        {
            if (property.ControlType == null)
                return new StandardPropertyControl();
            IPropertyControl control = Activator.CreateInstance(property.ControlType) as IPropertyControl;
            if (control == null || !(control.Control is Control))
                throw new InvalidOperationException(string.Format("The control type {0} of the property '{1}' is no IPropertyControl.", property.ControlType.FullName, property.ID));
            return control;
        }

        /// <summary>Writes the entered values to the data and commits the data.</summary>
        public void Commit()
        {
            Commit(true);
        }

        /// <summary>
        /// Writes the entered values of the editable properties to the data; commits the data (to
        /// its store) only when commitData.
        /// </summary>
        public void Commit(bool commitData)
        {
            if (_configurationData == null)
                return;
            EnsureChildControls();
            foreach (ConfigurationPropertyContainer container in _containers)
                if (container.Property.Editable)
                    _configurationData.SetObjectValue(container.Property, container.PropertyControl.GetConfigurationPropertyValue());
            if (commitData)
                _configurationData.Commit();
        }

        /// <summary>Sets every editing control to the value the data holds (or the property's default).</summary>
        public void ReloadControlValuesFromConfigurationData()
        {
            if (_configurationData == null)
                return;
            EnsureChildControls();
            foreach (ConfigurationPropertyContainer container in _containers)
                container.PropertyControl.SetConfigurationPropertyValue(_configurationData.GetObjectValue(container.Property, container.Property.DefaultValue));
        }
    }
}
