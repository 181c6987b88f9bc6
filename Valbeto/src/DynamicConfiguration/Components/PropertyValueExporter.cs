using System;
using System.Xml;

namespace Valbeto.DynamicConfiguration.Components
{
    /// <summary>
    /// Writes the stored values of configuration data as XML, one element per property that has a
    /// value: &lt;property id="..." value="..."&gt;; for an address property whose target can be
    /// fetched (GetUrlContent), the target's bytes follow as &lt;content&gt;base64&lt;/content&gt;.
    /// PropertyValueImporter reads it back.
    /// </summary>
    public class PropertyValueExporter
    {
        private readonly ConfigurationDataBase _data;

        public PropertyValueExporter(ConfigurationDataBase data)
        {
            _data = data;
        }

        public ConfigurationDataBase ConfigurationData { get { return _data; } }

        public void ExportToXml(XmlWriter writer)
        {
            PropertyGroup[] groups = _data.PropertyGroups;
            if (groups == null)
                return;
            foreach (PropertyGroup group in groups)
            {
                foreach (Property property in group.GetAllProperties())
                {
                    string value = _data.GetValue(property);
                    if (value == null)
                        continue;
                    writer.WriteStartElement("property");
                    writer.WriteAttributeString("id", property.ID);
                    writer.WriteAttributeString("value", value);
                    if (property.DataType == PropertyType.Url && value.Length > 0)
                    {
                        byte[] content = GetUrlContent(value, property);
                        if (content != null)
                        {
                            writer.WriteStartElement("content");
                            writer.WriteBase64(content, 0, content.Length);
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>The bytes an address property points at, to carry them along; null to carry only the address.</summary>
        protected virtual byte[] GetUrlContent(string url, Property property)
        {
            return null;
        }
    }
}
