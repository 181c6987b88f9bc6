using System.Web.UI;
using Valbeto.DynamicConfiguration.Components;

namespace Valbeto.DynamicConfiguration.Controls
{
    /// <summary>
    /// Finds, for a control placed inside a configuration form, the form, the property and the
    /// configuration data it belongs to.
    /// </summary>
    public class ConfigurationControlUtility
    {
        private static readonly ConfigurationControlUtility instance = new ConfigurationControlUtility();

        protected ConfigurationControlUtility() { }

        public static ConfigurationControlUtility Instance()
        {
            return instance;
        }

        /// <summary>The nearest ConfigurationForm above control; null if there is none.</summary>
        public virtual ConfigurationForm GetCurrentConfigurationForm(Control control)
        {
            for (Control c = control == null ? null : control.Parent; c != null; c = c.Parent)
            {
                ConfigurationForm form = c as ConfigurationForm;
                if (form != null)
                    return form;
            }
            return null;
        }

        /// <summary>The property whose editing row holds control (or that control edits); null outside a form.</summary>
        public virtual Property GetCurrentProperty(Control control)
        {
            IPropertyControl propertyControl = control as IPropertyControl;
            if (propertyControl != null && propertyControl.ConfigurationProperty != null)
                return propertyControl.ConfigurationProperty;
            ConfigurationPropertyContainer container = GetContainer(control);
            return container == null ? null : container.Property;
        }

        /// <summary>The configuration data edited around control; null outside a form.</summary>
        public virtual ConfigurationDataBase GetCurrentConfigurationData(Control control)
        {
            IPropertyControl propertyControl = control as IPropertyControl;
            if (propertyControl != null && propertyControl.ConfigurationData != null)
                return propertyControl.ConfigurationData;
            ConfigurationPropertyContainer container = GetContainer(control);
            if (container != null)
                return container.ConfigurationData;
            ConfigurationForm form = GetCurrentConfigurationForm(control);
            return form == null ? null : form.ConfigurationData;
        }

        private static ConfigurationPropertyContainer GetContainer(Control control)
        {
            for (Control c = control; c != null; c = c.Parent)
            {
                ConfigurationPropertyContainer container = c as ConfigurationPropertyContainer;
                if (container != null)
                    return container;
            }
            return null;
        }
    }
}
