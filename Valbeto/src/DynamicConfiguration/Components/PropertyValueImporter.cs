using System;
using System.Xml;

namespace Valbeto.DynamicConfiguration.Components
{
    /// <summary>
    /// Reads values written by PropertyValueExporter into configuration data. Elements for
    /// properties the data does not have are skipped. Committing is left to the caller.
    /// </summary>
    public class PropertyValueImporter
    {
        private readonly ConfigurationDataBase _data;

        public PropertyValueImporter(ConfigurationDataBase data)
        {
            _data = data;
        }

        public ConfigurationDataBase ConfigurationData { get { return _data; } }

        /// <summary>Imports the &lt;property&gt; children of node; returns how many values were set.</summary>
        public virtual int Import(XmlNode node)
        {
            int count = 0;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element || child.Name != "property")
                    continue;
                Property property = _data.GetProperty(XmlAttributes.Get(child, "id", null));
                string value = XmlAttributes.Get(child, "value", null);
                if (property == null || value == null)
                    continue;

                _data.SetValue(property, value);
                count++;

                XmlNode content = child.SelectSingleNode("content");
                if (content != null && property.DataType == PropertyType.Url)
                    WriteUrlContent(value, property, Convert.FromBase64String(content.InnerText));
            }
            return count;
        }

        /// <summary>
        /// Called with the bytes carried for an address property, to store them where this site
        /// can serve them (and point the property there); by default they are not kept.
        /// </summary>
        public virtual void WriteUrlContent(string url, Property property, byte[] content)
        {
        }
    }
}
