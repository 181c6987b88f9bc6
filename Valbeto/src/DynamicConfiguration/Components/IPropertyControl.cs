using System.Web.UI;

namespace Valbeto.DynamicConfiguration.Components
{
    /// <summary>Raised by a property control when the user changed its value.</summary>
    public delegate void ConfigurationPropertyChanged(object sender, object value);

    /// <summary>
    /// A control that edits the value of one configuration property (see Property.ControlType).
    /// </summary>
    public interface IPropertyControl
    {
        Property ConfigurationProperty { get; set; }
        ConfigurationDataBase ConfigurationData { get; set; }
        void SetConfigurationPropertyValue(object value);
        object GetConfigurationPropertyValue();
        event ConfigurationPropertyChanged ConfigurationValueChanged;
        Control Control { get; }
    }
}
