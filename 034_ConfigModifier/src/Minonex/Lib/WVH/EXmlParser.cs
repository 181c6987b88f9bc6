using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.IO;
using System.Diagnostics;

namespace Minonex.Lib.WVH
{
	// Node object built by EXMLParser
	public class EXMLNode
	{
		public EXMLNode(string nodeName)
		{
			Name = nodeName;
			Text = "";
			children = new ArrayList();
			attributes = new ListDictionary();
		}

		public void AddAttribute(string name, string val) { attributes.Add(name, val); }
		public void AppendToText(string text) { Text = Text + text; }
		public void AddElement(EXMLNode element) { children.Add(element); }

		public string Name;
		public string Text;

		// Pass in root node for name, gets element with that name, error if more than one
		public EXMLNode GetElement(string name)
		{
			EXMLNode[] elements = GetElements(name);
			if(elements.Length > 1)
				throw new Exception("Element [" + name + "] is not unique, use GetElements() instead");
			else if( elements.Length == 0)
				return null;
			else return elements[0];
		}

		// Pass in root node for name, gets array of all elements with the specificed name
		public EXMLNode[] GetElements(string name)
		{
			ArrayList a = new ArrayList();

			foreach(EXMLNode node in this.children)
			{
				if(node.Name.CompareTo(name) == 0)
				{
					a.Add(node);
				}
			}

			return (EXMLNode[])a.ToArray(typeof(EXMLNode));
		}

		// Gets array of all children
		public EXMLNode[] GetElements()
		{
			return (EXMLNode[])children.ToArray(typeof(EXMLNode));
		}

		// get number of contained elements
		public int NumElements { get { return children.Count; } }

		// return attribute value for this node
		public string GetAttribute(string attributeKey) { return (string)attributes[attributeKey]; }
		
		public override string ToString() { return ToXML(); }
		public string ToXML() { return ToXML(""); }
		
		public string ToXML(string indent)
		{
			string ret = indent + "<" + Name;

			foreach(string key in this.attributes.Keys)
			{
				ret = ret + " "+key+"=\""+attributes[key]+"\"";
			}
			ret = ret + ">";
			ret = ret + Text;
			if(children.Count != 0) ret += "\n";
			foreach(EXMLNode node in children)
			{
				ret = ret + node.ToXML(indent + "  ") + "\n";
			}
			if(children.Count != 0) ret += indent;
			ret = ret + "</" + Name + ">";

			return ret;
		}
		
		
		ArrayList children;
		IDictionary attributes;
	}

	// EXML parser
	// -usage: this class is not instantiated, a static member is simply called, which returns an EXML object, read below for parsing details
  public class EXMLParser
  {
		// Call this to for Minonex XML parsing, creating a parse tree
    public static EXMLNode EXMLParse(string filename)
		{
			Stream inputStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
			
			EXMLNode node = EXMLParse(inputStream);
			
			inputStream.Close();
			
			return node;
		}

    public static EXMLNode EXMLParse(Stream inputStream)
    {
      XmlTextReader reader = new XmlTextReader(inputStream);
			reader.Normalization = true;
			reader.WhitespaceHandling = WhitespaceHandling.Significant;
			reader.XmlResolver = null;

      if (!reader.Read())
      {
        throw new Exception("Reached end of file before reading root node");
      }

      // root node
      while (reader.NodeType != XmlNodeType.Element)
      {
        if (!reader.Read())
        {
          throw new Exception("Reached end of file before reading root node");
        }
      }


			// Read the root node
			// root node needs attributes and text that does not contain children stored in tree structure
			EXMLNode rootNode = ReadElement(reader);
      if (reader.NodeType != XmlNodeType.EndElement)
      {
        throw new Exception("For some reason didn't hit EndElement when done with root node");
      }
      reader.Close();

      return rootNode;
    }

    private static EXMLNode ReadElement(XmlTextReader reader)
    {
		// store name
		EXMLNode node = new EXMLNode(reader.Name);

		// write attributes
		for (int i = 0; i < reader.AttributeCount; i++)
		{
		    reader.MoveToAttribute(i);
		    node.AddAttribute(reader.Name, reader.Value);
		}

		while (reader.Read())
		{
		    switch (reader.NodeType)
		    {
			case XmlNodeType.Element:
				if (reader.IsEmptyElement)
				{
				  node.AddElement(ReadEmptyElement(reader));
				}
				else
				{
				  node.AddElement(ReadElement(reader));
				}
				break;

			case XmlNodeType.EndElement:
				return node;

			case XmlNodeType.Text:
				node.AppendToText(reader.Value);
				break;

			default:
				Trace.WriteLine("Unknown type has been read: " + reader.Name);
				break;
			}
		}
      
		throw new Exception("Reached end of file before getting an end element");
    }

    private static EXMLNode ReadEmptyElement(XmlTextReader reader)
    {
		  EXMLNode node = new EXMLNode(reader.Name);
		  
		  // write attributes
		  for(int i = 0; i < reader.AttributeCount; i++)
		  {
		      reader.MoveToAttribute(i);
				  node.AddAttribute(reader.Name, reader.Value);
		  }

			return node;
    }
  }
}
