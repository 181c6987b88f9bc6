/*
 * One choice in a property's choice list: Property.Parse builds one for each propertyValue child
 * and then sorts them by OrderNumber, with Value as the choice itself and Text as its label.
 */
using System.Xml;

namespace Valbeto.DynamicConfiguration.Components
{
    /// <summary>One of the values a property may be given (shown as a choice list).</summary>
    public class PropertyValue
    {
        private string _value;
        private string _text;
        private string _resourceName;
        private string _resourceFile;
        private int _orderNumber;

        public PropertyValue(string value, string text, int orderNumber)
        {
            _value = value;
            _text = text;
            _orderNumber = orderNumber;
        }

        /// <summary>Reads &lt;propertyValue value="" text="" resourceName="" resourceFile="" orderNumber="" /&gt;.</summary>
        public static PropertyValue Parse(XmlNode node)
        {
            // A missing value attribute gives an empty string rather than null, and a missing
            // orderNumber gives 0, so such a choice sorts among the others numbered 0.
            PropertyValue pv = new PropertyValue(XmlAttributes.Get(node, "value", string.Empty), XmlAttributes.Get(node, "text", null), XmlAttributes.GetInt(node, "orderNumber", 0));
            pv._resourceName = XmlAttributes.Get(node, "resourceName", null);
            pv._resourceFile = XmlAttributes.Get(node, "resourceFile", null);
            // Without a text attribute the label falls back to the value, so value="red" with no
            // text shows "red"; a resourceName does not stop this fallback.
            if (pv._text == null)
                pv._text = pv._value;
            return pv;
        }

        public string Value { get { return _value; } set { _value = value; } }
        public string Text { get { return _text; } set { _text = value; } }
        public string ResourceName { get { return _resourceName; } set { _resourceName = value; } }
        public string ResourceFile { get { return _resourceFile; } set { _resourceFile = value; } }
        public int OrderNumber { get { return _orderNumber; } set { _orderNumber = value; } }
    }
}
