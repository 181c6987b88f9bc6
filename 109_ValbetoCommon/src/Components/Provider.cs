using System.Collections.Specialized;
using System.Xml;

namespace Valbeto.Common.Components
{
    /// <summary>
    /// One provider entry of a configuration file: &lt;add name="..." type="..." other="..." /&gt;.
    /// Attributes other than name and type are kept in Attributes.
    /// </summary>
    public class Provider
    {
        private readonly string _name;
        private readonly string _type;
        private readonly NameValueCollection _attributes = new NameValueCollection();

        public Provider(XmlAttributeCollection attributes)
        {
            foreach (XmlAttribute attribute in attributes)
            {
                if (attribute.Name == "name")
                    _name = attribute.Value;
                else if (attribute.Name == "type")
                    _type = attribute.Value;
                else
                    _attributes.Add(attribute.Name, attribute.Value);
            }
        }

        public string Name { get { return _name; } }

        /// <summary>The provider class as an assembly-qualified type name.</summary>
        public string Type { get { return _type; } }

        public NameValueCollection Attributes { get { return _attributes; } }
    }
}
