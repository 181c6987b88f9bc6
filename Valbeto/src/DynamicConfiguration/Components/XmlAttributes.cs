/*
 * Reads attributes of an XML node with a fallback. Get returns the attribute text or the given
 * default. GetInt builds on Get and parses that text as an integer that does not depend on
 * culture.
 */
using System.Globalization;
using System.Xml;

namespace Valbeto.DynamicConfiguration.Components
{
    /// <summary>Reads optional attributes of configuration XML.</summary>
    internal static class XmlAttributes
    {
        public static string Get(XmlNode node, string name, string defaultValue)
        {
            // Nodes such as text or comment nodes have no attribute collection, so they also get
            // the default.
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? defaultValue : attribute.Value;
        }

        public static int GetInt(XmlNode node, string name, int defaultValue)
        {
            int value;
            string text = Get(node, name, null);
            // Leading or trailing spaces and a sign are accepted, so " -5 " gives -5. Missing
            // text, "12a" or a number beyond int range gives defaultValue.
            return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
