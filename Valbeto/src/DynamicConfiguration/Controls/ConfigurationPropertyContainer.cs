using System.Web.UI;
using Valbeto.DynamicConfiguration.Components;

namespace Valbeto.DynamicConfiguration.Controls
{
    /// <summary>
    /// Holds the editing control of one property in a ConfigurationForm (and the form's
    /// PropertyTemplate, whose controls find their property through ConfigurationControlUtility).
    /// </summary>
    public class ConfigurationPropertyContainer : Control, INamingContainer
    {
        private readonly Property _property;
        private readonly ConfigurationDataBase _configurationData;
        private IPropertyControl _propertyControl;

        public ConfigurationPropertyContainer(Property property, ConfigurationDataBase configurationData)
        {
            _property = property;
            _configurationData = configurationData;
        }

        public Property Property { get { return _property; } }
        public ConfigurationDataBase ConfigurationData { get { return _configurationData; } }

        public IPropertyControl PropertyControl
        {
            get { return _propertyControl; }
            internal set { _propertyControl = value; }
        }
    }
}
