using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Valbeto.MailGateway.Common.Configuration
{
    /// <summary>Writes lists of settings objects into XML elements and reads them back (XML serialization).</summary>
    public static class XmlLoader
    {
        /// <summary>
        /// Adds one element named elementName per item under the node selected by xpath (from
        /// node); with no such node nothing is written.
        /// </summary>
        public static void SetNode<T>(ref XmlNode node, string xpath, string elementName, IList<T> items)
        {
            XmlNode target = node.SelectSingleNode(xpath);
            if (target == null || items == null)
                return;
            XmlDocument owner = target.OwnerDocument ?? (XmlDocument)target;
            XmlSerializer serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(elementName));
            XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add(string.Empty, string.Empty);
            foreach (T item in items)
            {
                XmlDocument itemDoc = new XmlDocument();
                using (XmlWriter writer = itemDoc.CreateNavigator().AppendChild())
                    serializer.Serialize(writer, item, noNamespaces);
                target.AppendChild(owner.ImportNode(itemDoc.DocumentElement, true));
            }
        }

        /// <summary>
        /// Reads every node selected by xpath as an object of the type of prototype; false (and
        /// null) when the xpath selects nothing.
        /// </summary>
        public static bool GetCollectionValue<T>(XmlNode node, string xpath, T prototype, out IList<T> values)
        {
            values = null;
            XmlNodeList nodes = node.SelectNodes(xpath);
            if (nodes == null || nodes.Count == 0)
                return false;
            List<T> list = new List<T>();
            foreach (XmlNode item in nodes)
            {
                XmlSerializer serializer = new XmlSerializer(prototype.GetType(), new XmlRootAttribute(item.Name));
                using (XmlNodeReader reader = new XmlNodeReader(item))
                    list.Add((T)serializer.Deserialize(reader));
            }
            values = list;
            return true;
        }
    }
}
