using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Minonex.Lib.WVH
{
	/// <summary>
	/// The name/value table the engine uses for every configuration (service, component, OU
	/// settings). It travels in SOAP messages, so it writes itself as XML: one &lt;item&gt; per
	/// entry with the key and the value's type.
	/// </summary>
	[Serializable]
	public class EDictionary : Hashtable, IXmlSerializable
	{
		public EDictionary() {}

		public EDictionary(IDictionary d) : base(d) {}

		/// <summary>
		/// Reads a configuration as the engine stores it: the SOAP serialization (UTF-8 text) of
		/// the table's entries as a DictionaryEntry array.
		/// </summary>
		public EDictionary(string soap)
		{
			MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(soap));
			foreach (DictionaryEntry e in (DictionaryEntry[])new SoapFormatter().Deserialize(ms))
			{
				this[e.Key] = e.Value;
			}
		}

		protected EDictionary(SerializationInfo info, StreamingContext context) : base(info, context) {}

		/// <summary>
		/// Reads the &lt;property name="..."&gt;text&lt;/property&gt; children of an EXML node:
		/// one entry per property, the text as the value.
		/// </summary>
		public EDictionary(EXMLNode node)
		{
			foreach (EXMLNode p in node.GetElements("property"))
			{
				this[p.GetAttribute("name")] = p.Text;
			}
		}

		/// <summary>A typed view of this table through a plugin's config interface.</summary>
		public Minonex.WVH.ServicePlugin.IPluginConfig GetMapper(Type configInterface)
		{
			return Minonex.WVH.ServicePlugin.PluginConfig.Create(this, configInterface);
		}

		/// <summary>Copies the public fields and readable properties of an object into a new table.</summary>
		public static EDictionary Class2EDictionary(object o)
		{
			EDictionary d = new EDictionary();
			foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				d[f.Name] = f.GetValue(o);
			}
			foreach (PropertyInfo p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (p.CanRead && p.GetIndexParameters().Length == 0 && !d.ContainsKey(p.Name))
				{
					d[p.Name] = p.GetValue(o, null);
				}
			}
			return d;
		}

		/// <summary>
		/// Sets each public field or writable property of the object whose name matches a key
		/// (ignoring case); values of another type are converted to the member's type. Keys that
		/// match no member are skipped. Returns the object.
		/// </summary>
		public static object EDictionary2Class(EDictionary d, object o)
		{
			BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
			foreach (DictionaryEntry e in d)
			{
				string name = e.Key.ToString();
				FieldInfo f = o.GetType().GetField(name, flags);
				if (f != null)
				{
					f.SetValue(o, ConvertTo(e.Value, f.FieldType));
					continue;
				}
				PropertyInfo p = o.GetType().GetProperty(name, flags);
				if (p != null && p.CanWrite)
				{
					p.SetValue(o, ConvertTo(e.Value, p.PropertyType), null);
				}
			}
			return o;
		}

		private static object ConvertTo(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (type.IsEnum)
				return Enum.Parse(type, value.ToString(), true);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		#region IXmlSerializable
		public XmlSchema GetSchema()
		{
			return null;
		}

		public void WriteXml(XmlWriter writer)
		{
			foreach (DictionaryEntry e in this)
			{
				writer.WriteStartElement("item");
				writer.WriteAttributeString("key", e.Key.ToString());
				if (e.Value != null)
				{
					Type t = e.Value.GetType();
					writer.WriteAttributeString("type", t.AssemblyQualifiedName);
					if (e.Value is IConvertible)
						writer.WriteString(Convert.ToString(e.Value, CultureInfo.InvariantCulture));
					else
						new XmlSerializer(t).Serialize(writer, e.Value);
				}
				writer.WriteEndElement();
			}
		}

		public void ReadXml(XmlReader reader)
		{
			bool empty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (empty)
				return;
			reader.MoveToContent();
			while (reader.NodeType == XmlNodeType.Element)
			{
				string key = reader.GetAttribute("key");
				string typeName = reader.GetAttribute("type");
				object value = null;
				if (typeName == null)
				{
					reader.Skip();
				}
				else
				{
					Type t = Type.GetType(typeName, true);
					if (typeof(IConvertible).IsAssignableFrom(t))
					{
						string text = reader.ReadElementString();
						value = t.IsEnum ? Enum.Parse(t, text) : Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
					}
					else
					{
						reader.ReadStartElement();
						reader.MoveToContent();
						value = new XmlSerializer(t).Deserialize(reader);
						reader.MoveToContent();
						reader.ReadEndElement();
					}
				}
				this[key] = value;
				reader.MoveToContent();
			}
			reader.ReadEndElement();
		}
		#endregion
	}
}
