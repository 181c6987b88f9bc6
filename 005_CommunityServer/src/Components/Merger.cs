/*
 * Merges XML configuration and copies member values between objects. MergeXmlFiles loads a base
 * document and an override document, then applies each /Overrides/Override element to the base in
 * document order. Each override picks one base node by its xpath attribute and, by its mode
 * attribute, removes, replaces, inserts into or edits that node or one of its attributes. Because
 * overrides run in order, a later xpath sees the changes made by earlier ones. Merge uses
 * reflection to overwrite the public fields and then the public properties of one object with
 * those of another object of the same type.
 */
using System;
using System.Xml;
using System.Reflection;

namespace CommunityServer.Components
{
	/// <summary>
	/// Applies override files to XML documents, supporting nodes as well as attributes,
	/// and copies member values between objects of the same type.
	/// </summary>
	public class Merger
	{
		private Merger()
		{
		}

		/// <summary>
		/// Writes the merged result to newFileName, so the two input files are left as they were.
		/// </summary>
		public static void MergeXmlFiles(string baseFileName, string overrideFileName, string newFileName)
		{
			MergeXmlFiles(baseFileName, overrideFileName).Save(newFileName);
		}

		public static XmlDocument MergeXmlFiles(string baseFileName, string overrideFileName)
		{
			XmlDocument baseDoc = new XmlDocument();
			XmlDocument overrideDoc = new XmlDocument();
			// Resolution of external resources such as DTDs or entities is turned off before
			// either file is loaded.
			baseDoc.XmlResolver = null;
			overrideDoc.XmlResolver = null;
			baseDoc.Load(baseFileName);
			overrideDoc.Load(overrideFileName);

			// Only Override elements directly under an Overrides root are applied, and any other
			// content in the override file is ignored.
			XmlNodeList overrides = overrideDoc.SelectNodes("/Overrides/Override");
			foreach (XmlNode overrideNode in overrides)
			{
				if (overrideNode.NodeType == XmlNodeType.Comment)
					continue;

				XmlAttribute xPathAttribute = overrideNode.Attributes["xpath"];
				XmlAttribute modeAttribute = overrideNode.Attributes["mode"];

				if (xPathAttribute == null)
				{
					throw new Exception("No xpath attribute defined for " + overrideNode.Name);
				}

				if (modeAttribute == null)
				{
					throw new Exception("No mode attribute defined for " + overrideNode.Name);
				}

				String xPath = xPathAttribute.Value;
				String mode = modeAttribute.Value;

				if (string.IsNullOrEmpty(xPath))
				{
					throw new Exception("XPath attribute is defined, but is empty");
				}

				if (string.IsNullOrEmpty(mode))
				{
					throw new Exception("Mode attribute is defined, but is empty");
				}

				// Only the first match of the xpath is changed, and an xpath that matches nothing
				// stops the merge with an exception, which leaves later overrides unapplied.
				XmlNode selectedNode = baseDoc.SelectSingleNode(xPath);
				if (selectedNode == null)
				{
					throw new Exception("Could not find the requested node " + xPath);
				}

				switch (mode)
				{
					case "remove":

						// Check to see if an attribute has been applied.  If so, remove just that node.
						XmlAttribute attributeToRemove = overrideNode.Attributes["name"];
						// A non-empty name attribute limits "remove" to that attribute, and naming
						// an attribute the node lacks throws rather than being skipped.
						if (attributeToRemove != null && !string.IsNullOrEmpty(attributeToRemove.Value))
						{
							XmlAttribute attribute = selectedNode.Attributes[attributeToRemove.Value];
							if (attribute == null)
							{
								throw new Exception("Remove attribute cannot be null");
							}
							else
							{
								selectedNode.Attributes.Remove(attribute);
							}
						}
						else
						{

							// Without a name, the whole selected node and its subtree are deleted.
							selectedNode.CreateNavigator().DeleteSelf();
						}
						break;

					case "update":
						// The selected node is swapped for the override element's child markup, so
						// an override with no children removes the node.
						selectedNode.CreateNavigator().ReplaceSelf(overrideNode.InnerXml);
						break;

					case "add":
						XmlAttribute whereAttribute = overrideNode.Attributes["where"];

						// A missing where attribute means "start" (first child), while any other
						// value, including an empty string, falls through to append as the last
						// child.
						string where = whereAttribute == null ? "start" : whereAttribute.Value;

						switch (where)
						{
							case "after":
								selectedNode.CreateNavigator().InsertAfter(overrideNode.InnerXml);
								break;

							case "before":
								selectedNode.CreateNavigator().InsertBefore(overrideNode.InnerXml);
								break;

							case "start":
								selectedNode.CreateNavigator().PrependChild(overrideNode.InnerXml);
								break;

							default:
								selectedNode.CreateNavigator().AppendChild(overrideNode.InnerXml);
								break;
						}
						break;

					case "change":

						// Operator can use "change" to replace the value of an existing attribute
						XmlAttribute attrAttribute = overrideNode.Attributes["name"];
						if (attrAttribute == null || string.IsNullOrEmpty(attrAttribute.Value))
						{
							throw new Exception("Change Attribute is not defined");
						}

						XmlAttribute valueAttribute = overrideNode.Attributes["value"];
						// Only a missing value attribute is rejected, so value="" sets the
						// attribute to an empty string.
						if (valueAttribute == null)
						{
							throw new Exception("Change value is not defined");
						}

						XmlNode xmlNode = selectedNode.Attributes[attrAttribute.Value];
						if (xmlNode == null)
						{
							throw new Exception("Changed Attribute cannot be null");
						}
						xmlNode.Value = valueAttribute.Value;
						break;

					case "new":
						XmlAttribute newAttribute = overrideNode.Attributes["name"];
						if (newAttribute == null || string.IsNullOrEmpty(newAttribute.Value))
						{
							throw new Exception("New attribute name is not defined");
						}

						XmlAttribute attributevalueAttribute = overrideNode.Attributes["value"];
						if (attributevalueAttribute == null)
						{
							throw new Exception("New attribute value is not defined");
						}
						selectedNode.CreateNavigator().CreateAttribute(null, newAttribute.Value, null, attributevalueAttribute.Value);
						break;

					default:
						throw new Exception("Invalid mode attribute value");
				}
			}
			return baseDoc;
		}

		/// <summary>
		/// Copies each public, writable member of objectToMerge over baseObject, including null or
		/// default values, so this is a full overwrite and not a fill-in of missing values.
		/// </summary>
		public static void Merge(object baseObject, object objectToMerge)
		{
			if (baseObject == null)
				throw new Exception("Base Object to merge is null");

			// A null source is a no-op, while a null target is an error.
			if (objectToMerge == null)
				return;

			// The runtime types must match exactly, so a subclass instance is rejected even though
			// it would share the base's members.
			if (baseObject.GetType() != objectToMerge.GetType())
				throw new Exception("Objects to merge must be of the same type");

			// Fields are copied before properties, so a property setter that also writes a public
			// field has the final say.
			ProcessFields(baseObject, objectToMerge);
			ProcessProperties(baseObject, objectToMerge);
		}

		private static void ProcessProperties(object baseObject, object objectToMerge)
		{
			PropertyInfo[] properties = baseObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
			foreach (PropertyInfo mi in properties)
			{
				try
				{
					if (!mi.CanRead)
						continue;

					if (!mi.CanWrite)
						continue;

					// Members marked ReadFromConfigurationFileOnlyAttribute keep their current
					// value on baseObject.
					if (IsReadOnly(mi))
						continue;

					mi.SetValue(baseObject, mi.GetValue(objectToMerge, null), null);
				}
				catch
				{
					// If reading or writing the member throws, the member is set to its
					// DeafaultMergeValue, or to null when it has none.
					mi.SetValue(baseObject, DefaultMergeValue(mi), null);
				}
			}
		}

		private static void ProcessFields(object baseObject, object objectToMerge)
		{
			FieldInfo[] fields = baseObject.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
			foreach (FieldInfo mi in fields)
			{
				try
				{
					if (!mi.IsPublic)
						continue;

					if (IsReadOnly(mi))
						continue;

					mi.SetValue(baseObject, mi.GetValue(objectToMerge));
				}
				catch
				{
					mi.SetValue(baseObject, DefaultMergeValue(mi));
				}
			}
		}

		private static bool IsReadOnly(MemberInfo mi)
		{
			return mi.IsDefined(typeof(ReadFromConfigurationFileOnlyAttribute), true);
		}

		/// <summary>
		/// Returns the DeafaultValue of the first DeafaultMergeValue attribute on the member,
		/// including inherited ones, and null when there is none.
		/// </summary>
		private static object DefaultMergeValue(MemberInfo mi)
		{
			if (mi.IsDefined(typeof(DeafaultMergeValue), true))
			{
				DeafaultMergeValue defaultAttribute = ((DeafaultMergeValue)mi.GetCustomAttributes(typeof(DeafaultMergeValue), true)[0]);
				return defaultAttribute.DeafaultValue;
			}
			return null;
		}
	}
}
