/*
 * Holds one sub-group of a configuration property group. Parse reads a propertySubGroup element's
 * id, text, resource names and orderNumber, then builds each property child through
 * Property.Parse. PropertyGroup.Parse creates these sub-groups, and PropertyGroup.GetAllProperties
 * appends each sub-group's Properties after the group's own, which is how
 * ConfigurationDataBase.GetProperty finds them.
 */
using System.Collections.Generic;
using System.Xml;

namespace Valbeto.DynamicConfiguration.Components
{
    /// <summary>A titled set of properties inside a property group.</summary>
    public class PropertySubGroup
    {
        private string _id;
        private string _text;
        private string _resourceName;
        private string _resourceFile;
        private int _orderNumber;
        private readonly List<Property> _properties = new List<Property>();

        public PropertySubGroup(string id, string text, int orderNumber)
        {
            _id = id;
            _text = text;
            _orderNumber = orderNumber;
        }

        /// <summary>Reads a &lt;propertySubGroup id="" text="" resourceName="" resourceFile="" orderNumber=""&gt; with its &lt;property&gt; children.</summary>
        public static PropertySubGroup Parse(XmlNode node)
        {
            // Missing attributes leave id and text null and orderNumber 0; unlike Property.Parse,
            // a sub-group without an id is accepted.
            PropertySubGroup group = new PropertySubGroup(XmlAttributes.Get(node, "id", null), XmlAttributes.Get(node, "text", null), XmlAttributes.GetInt(node, "orderNumber", 0));
            group._resourceName = XmlAttributes.Get(node, "resourceName", null);
            group._resourceFile = XmlAttributes.Get(node, "resourceFile", null);
            // Only element children named property are kept; text, comments and other elements are
            // skipped, and properties keep document order rather than being sorted by orderNumber.
            foreach (XmlNode child in node.ChildNodes)
                if (child.NodeType == XmlNodeType.Element && child.Name == "property")
                    group._properties.Add(Property.Parse(child));
            return group;
        }

        public string ID { get { return _id; } set { _id = value; } }
        public string Text { get { return _text; } set { _text = value; } }
        public string ResourceName { get { return _resourceName; } set { _resourceName = value; } }
        public string ResourceFile { get { return _resourceFile; } set { _resourceFile = value; } }
        public int OrderNumber { get { return _orderNumber; } set { _orderNumber = value; } }
        public List<Property> Properties { get { return _properties; } }
    }
}
