/*
 * Adds or removes elements in an XML file under the tool's folder and then saves the file back;
 * toolPath and the file name are joined with no separator. In add mode, each hashtable value is a
 * spec of the form xpath+name#value#name#value. The element is appended to the node above the last
 * / of the xpath, unless an element matching the path and every attribute already exists. In
 * remove mode, each value is an XPath, and its first match is removed.
 */
using System;
using System.Xml;
using MinonexBackendLib;
using System.Collections;
using Minonex.WVH;
using System.Xml;


namespace Minonex.Services.PowerTools
{
		public class UpdateXMLFileContent : BaseAction
		{
			private bool _Add;
			private Hashtable _ht;
			private string _FileName;

			public UpdateXMLFileContent(bool Add,string FileName, Hashtable ht)
			{
				_Add = Add;
				_ht = ht;
				_FileName = FileName;

			}

			public override void Execute(PowerTool pt)
			{
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, loading fetches no external resources such as a DTD.
				xmlDoc.XmlResolver = null;

				//Load WebApplication config
				xmlDoc.Load(pt.toolPath + _FileName);

				string query = "";

				XmlAttribute att = null;

				XmlNode n = null;

				XmlNode [] parentNode = new XmlNode[_ht.Count];

				if(_Add)
				{

					IDictionaryEnumerator itr = _ht.GetEnumerator();
					int count=0;
					while(itr.MoveNext())
					{
						string keyVal = itr.Value.ToString();

						string[] path = keyVal.Split('+');

						bool found = false;

						parentNode[count] = xmlDoc.SelectSingleNode (path[0].Substring(0,path[0].LastIndexOf("/")));

						foreach(string str in path)
						{
							if(!found)
							{
								query = path[0];
								n = xmlDoc.CreateNode(XmlNodeType.Element,str.Substring(str.LastIndexOf("/")+1),null);
								found = true;
							}
							else
							{
								string[] attribute = str.Split('#');

								for(int i = 0; i < attribute.Length; i++)
								{
									if(i % 2 == 0)
									{
										att = xmlDoc.CreateAttribute(attribute[i]);
										if(query.IndexOf('[') <0)
										{
											query = query + "[";
										}
										else
										{
											query = query + "and";
										}
										query = query + "@" + attribute[i];
									}
									else
									{
										att.Value = attribute[i];
										n.Attributes.Append(att);

										query = query + "="+"'"+attribute[i]+"'";
									}
								}
							}
						}

						if(query.IndexOf("[") >0)
						{
							query = query + "]";
						}
						// For "/a/b/add+key#k1#value#v" this checks
						// "/a/b/add[@key='k1'and@value='v']" and, if nothing matches, appends a
						// new add element with both attributes to /a/b.
						if(xmlDoc.SelectSingleNode(query) == null)
						{
							parentNode[count].AppendChild (n);
							count ++;
						}

						query = "";
					}
				}
				else
				{

					IDictionaryEnumerator itr = _ht.GetEnumerator();
					while(itr.MoveNext())
					{
						XmlNode n1 = xmlDoc.SelectSingleNode(itr.Value.ToString());
						if(n1 != null) n1.ParentNode.RemoveChild(n1);
					}
				}

				xmlDoc.Save(pt.toolPath + _FileName);

			}
		}
	}
