using System.Collections.Generic;
using System.Xml;

namespace Valbeto.DynamicConfiguration.Components
{
    /// <summary>
    /// A titled set of properties (one page or section of a configuration form), which may hold
    /// sub-groups.
    /// <code>
    /// &lt;propertyGroup id="colors" text="Colors" orderNumber="1"&gt;
    ///   &lt;property id="background" text="Background" dataType="String" defaultValue="#fff" /&gt;
    ///   &lt;propertySubGroup id="links" text="Links"&gt;&lt;property ... /&gt;&lt;/propertySubGroup&gt;
    /// &lt;/propertyGroup&gt;
    /// </code>
    /// </summary>
    public class PropertyGroup
    {
        private string _id;
        private string _text;
        private string _resourceName;
        private string _resourceFile;
        private int _orderNumber;
        private readonly List<Property> _properties = new List<Property>();
        private readonly List<PropertySubGroup> _propertySubGroups = new List<PropertySubGroup>();

        public PropertyGroup(string id, string text, int orderNumber)
        {
            _id = id;
            _text = text;
            _orderNumber = orderNumber;
        }

        /// <summary>Reads one &lt;propertyGroup&gt; element.</summary>
        public static PropertyGroup Parse(XmlNode node)
        {
            PropertyGroup group = new PropertyGroup(XmlAttributes.Get(node, "id", null), XmlAttributes.Get(node, "text", null), XmlAttributes.GetInt(node, "orderNumber", 0));
            group._resourceName = XmlAttributes.Get(node, "resourceName", null);
            group._resourceFile = XmlAttributes.Get(node, "resourceFile", null);
            group._visible = XmlAttributes.Get(node, "visible", "true") != "false";
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                if (child.Name == "property")
                    group._properties.Add(Property.Parse(child));
                else if (child.Name == "propertySubGroup")
                    group._propertySubGroups.Add(PropertySubGroup.Parse(child));
            }
            return group;
        }

        /// <summary>
        /// Reads every &lt;propertyGroup&gt; element among nodes (other nodes are skipped), in
        /// order of their orderNumber.
        /// </summary>
        public static PropertyGroup[] ParseAll(XmlNodeList nodes)
        {
            List<PropertyGroup> groups = new List<PropertyGroup>();
            foreach (XmlNode node in nodes)
                if (node.NodeType == XmlNodeType.Element && node.Name == "propertyGroup")
                    groups.Add(Parse(node));
            // A stable sort, so groups with equal order numbers keep their document order.
            List<PropertyGroup> sorted = new List<PropertyGroup>(groups.Count);
            foreach (PropertyGroup g in groups)
            {
                int i = sorted.Count;
                while (i > 0 && sorted[i - 1].OrderNumber > g.OrderNumber)
                    i--;
                sorted.Insert(i, g);
            }
            return sorted.ToArray();
        }

        public string ID { get { return _id; } set { _id = value; } }
        public string Text { get { return _text; } set { _text = value; } }
        public string ResourceName { get { return _resourceName; } set { _resourceName = value; } }
        public string ResourceFile { get { return _resourceFile; } set { _resourceFile = value; } }
        public int OrderNumber { get { return _orderNumber; } set { _orderNumber = value; } }
        /// <summary>Whether the group is shown in configuration forms (attribute visible="false" hides it).</summary>
        public bool Visible { get { return _visible; } set { _visible = value; } }
        private bool _visible = true;
        public List<Property> Properties { get { return _properties; } }
        public List<PropertySubGroup> PropertySubGroups { get { return _propertySubGroups; } }

        /// <summary>The group's own properties followed by those of its sub-groups.</summary>
        public Property[] GetAllProperties()
        {
            List<Property> all = new List<Property>(_properties);
            foreach (PropertySubGroup subGroup in _propertySubGroups)
                all.AddRange(subGroup.Properties);
            return all.ToArray();
        }
    }
}
