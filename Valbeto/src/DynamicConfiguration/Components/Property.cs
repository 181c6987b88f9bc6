using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;

namespace Valbeto.DynamicConfiguration.Components
{
    /// <summary>
    /// One configurable setting: its id (the key its value is stored under), label, kind, place in
    /// its group, default value, help text, choices, and optionally the control that edits it.
    /// </summary>
    public class Property
    {
        private static readonly string[] KnownAttributes = { "id", "text", "resourceName", "resourceFile", "dataType", "orderNumber", "defaultValue", "descriptionText", "descriptionResourceName", "descriptionResourceFile", "editable", "controlType" };

        private string _id;
        private string _text;
        private string _resourceName;
        private string _resourceFile;
        private PropertyType _dataType;
        private int _orderNumber;
        private string _defaultValue;
        private string _descriptionText;
        private string _descriptionResourceName;
        private string _descriptionResourceFile;
        private bool _editable = true;
        private Type _controlType;
        private readonly List<PropertyValue> _selectableValues = new List<PropertyValue>();
        private readonly NameValueCollection _attributes = new NameValueCollection();

        public Property(string id, string text, PropertyType dataType, int orderNumber, string defaultValue)
        {
            _id = id;
            _text = text;
            _dataType = dataType;
            _orderNumber = orderNumber;
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// Reads a &lt;property&gt; element: id, text or resourceName/resourceFile, dataType (a
        /// PropertyType name), orderNumber, defaultValue, descriptionText or
        /// descriptionResourceName/descriptionResourceFile, editable, controlType (a type name);
        /// &lt;propertyValue&gt; children are its choices; other attributes go to Attributes.
        /// An unknown dataType or controlType throws.
        /// </summary>
        public static Property Parse(XmlNode node)
        {
            string dataType = XmlAttributes.Get(node, "dataType", "String");
            Property p = new Property(
                XmlAttributes.Get(node, "id", null),
                XmlAttributes.Get(node, "text", null),
                (PropertyType)Enum.Parse(typeof(PropertyType), dataType, true),
                XmlAttributes.GetInt(node, "orderNumber", 0),
                XmlAttributes.Get(node, "defaultValue", null));
            if (string.IsNullOrEmpty(p._id))
                throw new FormatException("A configuration property has no id.");

            p._resourceName = XmlAttributes.Get(node, "resourceName", null);
            p._resourceFile = XmlAttributes.Get(node, "resourceFile", null);
            p._descriptionText = XmlAttributes.Get(node, "descriptionText", null);
            p._descriptionResourceName = XmlAttributes.Get(node, "descriptionResourceName", null);
            p._descriptionResourceFile = XmlAttributes.Get(node, "descriptionResourceFile", null);
            p._editable = !string.Equals(XmlAttributes.Get(node, "editable", "true"), "false", StringComparison.OrdinalIgnoreCase);
            string controlType = XmlAttributes.Get(node, "controlType", null);
            if (!string.IsNullOrEmpty(controlType))
                p._controlType = Type.GetType(controlType, true);

            foreach (XmlAttribute attribute in node.Attributes)
                if (Array.IndexOf(KnownAttributes, attribute.Name) < 0)
                    p._attributes[attribute.Name] = attribute.Value;

            foreach (XmlNode child in node.ChildNodes)
                if (child.NodeType == XmlNodeType.Element && child.Name == "propertyValue")
                    p._selectableValues.Add(PropertyValue.Parse(child));
            p._selectableValues.Sort(delegate(PropertyValue a, PropertyValue b) { return a.OrderNumber.CompareTo(b.OrderNumber); });
            return p;
        }

        public string ID { get { return _id; } set { _id = value; } }
        public string Text { get { return _text; } set { _text = value; } }
        public string ResourceName { get { return _resourceName; } set { _resourceName = value; } }
        public string ResourceFile { get { return _resourceFile; } set { _resourceFile = value; } }
        public PropertyType DataType { get { return _dataType; } set { _dataType = value; } }
        public int OrderNumber { get { return _orderNumber; } set { _orderNumber = value; } }
        public string DefaultValue { get { return _defaultValue; } set { _defaultValue = value; } }
        public string DescriptionText { get { return _descriptionText; } set { _descriptionText = value; } }
        public string DescriptionResourceName { get { return _descriptionResourceName; } set { _descriptionResourceName = value; } }
        public string DescriptionResourceFile { get { return _descriptionResourceFile; } set { _descriptionResourceFile = value; } }

        /// <summary>False shows the value without letting it be changed.</summary>
        public bool Editable { get { return _editable; } set { _editable = value; } }

        /// <summary>
        /// A Control type implementing IPropertyControl that edits this property instead of the
        /// standard control for its DataType; null for the standard one.
        /// </summary>
        public Type ControlType { get { return _controlType; } set { _controlType = value; } }

        /// <summary>The allowed values; empty when any value may be entered.</summary>
        public List<PropertyValue> SelectableValues { get { return _selectableValues; } }

        /// <summary>Further named settings of the property (e.g. descriptionImageUrl, width).</summary>
        public NameValueCollection Attributes { get { return _attributes; } }
    }
}
