/*
 * Command-line tool that edits one entry inside SOAP-serialized arrays of DictionaryEntry
 * configuration values. It runs in one of three modes. Direct arguments print one rewritten
 * string. "-f" reads an XML file of config elements and appends the rewritten configs to an output
 * file. "-d" loads strings from a database column through DB, rewrites each one and writes them
 * back. Every mode goes through GetUpdatedSOAP, which deserializes the array, rebuilds it in a
 * Hashtable with the requested action applied, and serializes it again.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Soap;
using Minonex.Lib.WVH;
namespace ConfigModifier
{
	class ConfigModifier
	{
		private static void PrintUsage()
		{
			Console.Out.WriteLine("ConfigModifier soapstring property value type action");
			Console.Out.WriteLine("Where");
			Console.Out.WriteLine("soapstring");
			Console.Out.WriteLine("property = Name of the property");
			Console.Out.WriteLine("value = Value of the property");
			Console.Out.WriteLine("type = Type of the property. It can be bool/int/long/string. For bool specify true/false as the value");
			Console.Out.WriteLine("action = Action to be perfomed. It can be Add/Delete/Modify");


		}
		[STAThread]
		private static void Main(string[] args)
		{
			string soapstring_in = "";
			/*
			 * "soapstring property value type action"
			 */

			
			string property = "";
			string type = "";
			object val = "";
			string action = "";
			if(args.Length == 0)
			{
				PrintUsage();
				return;
			}
			// File mode takes exactly two paths: the input XML and the output file.
			if(args[0] == "-f")
			{
				if(args.Length != 3)
				{
					PrintUsage();
					return;
				}

				UpdateFile(args[1], args[2]);
				return;
				
			}
			// Database mode takes eight values, passed in order as property, type, value, action,
			// table, key column, config column and component name.
			if(args[0] == "-d")
			{
				if(args.Length != 9)
				{
					PrintUsage();
					return;
				}

				UpdateDB(args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8]);
				return;
				
			}
	
			// passed in the individual config attributes
			if(args.Length != 5)
			{
				PrintUsage();
				return;
			}

			// Positional order used here is soapstring, property, type, value, action.
			soapstring_in = args[0];
			property = args[1];
			type = args[2];
			action = args[4];
			
			val = args[3];
				
		

			Console.Out.WriteLine(GetUpdatedSOAP(soapstring_in, property, val, type, action));
		}

		/// <summary>
		/// Expects each config element to hold property children whose name attributes are
		/// soapstring, property, val, type, action and id; the rewritten SOAP is wrapped with the
		/// id in a config element.
		/// </summary>
		private static void UpdateFile(string xmlfile, string outputfile)
		{
			
			EXMLNode node;
			string str="";
			Hashtable temp = new Hashtable();
			// Opened for appending, so a second run adds another main block to the same file.
			TextWriter tw = new StreamWriter(outputfile, true);

			tw.WriteLine("<main>");
			node = EXMLParser.EXMLParse(xmlfile);		
			EXMLNode[] configs = node.GetElements("config");
			foreach(EXMLNode config in configs)
			{				
				EXMLNode[] props = config.GetElements("property");
				foreach(EXMLNode prop in props)
				{
				
					// The soapstring property carries an XML envelope element rather than text, so
					// its child node is turned back into XML text; GetElement throws if the
					// property has more than one envelope.
					if(prop.GetAttribute("name") == "soapstring")
					{
						temp.Add(prop.GetAttribute("name"), prop.GetElement("SOAP-ENV:Envelope").ToString());
					}
					else
					{
						// Hashtable.Add throws if one config repeats a property name.
						temp.Add(prop.GetAttribute("name"), prop.Text);
					}

				}

				
				str = GetUpdatedSOAP((string)temp["soapstring"], (string)temp["property"], (string)temp["val"], (string)temp["type"], (string)temp["action"]);
				str = "<config><id>"+(string)temp["id"]+"</id><soapstring>"+str+"</soapstring></config>";
				tw.WriteLine(str);
				// Cleared so the next config's names can be added again.
				temp.Clear();
			}			
			tw.WriteLine("</main>");
			tw.Close();
			
		}
		/// <summary>
		/// Each stage logs its failure to the console and to conf.txt on the system drive and then
		/// carries on. If GetData fails, the table stays empty and nothing is updated. If a rewrite
		/// fails partway, the entries already rewritten are still written back.
		/// </summary>
		private static void UpdateDB(string property, string type, object val, string action, string table, string primarykey, string config, string component)
		{

			Hashtable fielddata = new Hashtable();
			Hashtable newfielddata = new Hashtable();
			string str = "";
			DB objDB = new DB();

				
				try
				{
					fielddata = objDB.GetData(table, primarykey, config, component);
				}
				catch(Exception ex)
				{
					Console.WriteLine("Error: "+ex.Message);
					string error = "Error while retrieving information from database: "+ex.Message;
					StreamWriter sw = new StreamWriter(Environment.GetEnvironmentVariable("SystemDrive") + "\\conf.txt", true);
					sw.WriteLine(error);
					sw.WriteLine();
					sw.Close();
				}
				try
				{
					foreach(string id in fielddata.Keys)
					{
						str = GetUpdatedSOAP((string)fielddata[id], property, val, type, action);
						newfielddata.Add(id, str);
					}
				}
				catch(Exception ex)
				{
					Console.WriteLine("Error while processing config: "+ex.Message);
					string error = "Error while processing config: "+ex.Message;
					StreamWriter sw = new StreamWriter(Environment.GetEnvironmentVariable("SystemDrive") + "\\conf.txt", true);
					sw.WriteLine(error);
					sw.WriteLine();
					sw.Close();
				}
				{
					try
					{
						objDB.SetData(table, primarykey, config, newfielddata);
					}
					catch(Exception ex)
					{
						Console.WriteLine("Error while updating config: "+ex.Message);
						string error = "Error while updating config: "+ex.Message;
						StreamWriter sw = new StreamWriter(Environment.GetEnvironmentVariable("SystemDrive") + "\\conf.txt", true);
						sw.WriteLine(error);
						sw.WriteLine();
						sw.Close();
					}
				}

		}
		/// <summary>
		/// Returns "" for an unknown type. A value that cannot be converted makes Convert throw.
		/// </summary>
		private static string GetUpdatedSOAP(string strSOAP, string property, object val, string type, string action)
		{
			switch(type)
			{
				case "bool": val = Convert.ToBoolean(val);
						break;
				case "int": val = Convert.ToInt32(val);
						break;
				case "string": break;
				case "long": val = Convert.ToInt64(val);
						break;
				default: 
						Console.Out.WriteLine("Unsupported value type");
						PrintUsage();
						return "";
 
			}

			string strSOAP_out = "";
			Hashtable temphash = new Hashtable();
			SoapFormatter formatter = new SoapFormatter();
			
			// convert to bytearray from string
			byte[] bytes = Encoding.UTF8.GetBytes(strSOAP);
			
			
			MemoryStream mstream = new MemoryStream(bytes);		
			object o = formatter.Deserialize(mstream);
			// The cast throws unless the SOAP holds a DictionaryEntry array.
			DictionaryEntry[] hashsource = (DictionaryEntry[])o;

			bool dotnetdisabled = false;
			foreach(DictionaryEntry de in hashsource)
			{
				// Only changes to EnableDotNet are checked, and the stored value must be a bool.
				if((string)de.Key == "EnableDotNet" && property == "EnableDotNet")
				{
					
					if((bool)de.Value)
					{
						break;
					}
					else
					{
						// When the stored EnableDotNet is false, the second loop copies no
						// EnableDotNet entry and Add is skipped, so that entry is dropped from the
						// output whatever the action.
						dotnetdisabled = true;
						break;
					}

				}
			}
			foreach(DictionaryEntry de in hashsource)
			{
		
				// Keys are cast to string, so a non-string key throws.
				if((string)de.Key != property)
				{
					temphash[de.Key] = de.Value;
				}
				else
				{
					if(dotnetdisabled == false)
					{
						// Any action other than Modify or Replace leaves the matching entry out.
						// For Add, the entry is then put back with the new value at the end of the
						// method, so Add on an existing key overwrites it.
						if(action == "Modify")
						{
							temphash[de.Key] = val;
						}
						else if(action == "Delete")
						{
							// Don't do anything
						}
						else if(action == "Replace")
						{
							string s;
							s = (string)de.Value;
							// The value must contain a '|'. For example, with "old|new" and a
							// stored "C:\old\x", the result is "C:\new\x".
							string[] temparr = val.ToString().Split('|');
							temphash[de.Key] = s.Replace(temparr[0], temparr[1]);
						}
					}
				}
				}
			if(action == "Add" && dotnetdisabled == false)
			{
				temphash.Add(property, val);
			}
			MemoryStream mstrm;
			{
					
			

				object tempobj=null;
				
				DictionaryEntry[] tempDE;
				// Enumerating a Hashtable yields DictionaryEntry items, so the output has the same
				// array shape as the input, but in hash order.
				tempDE = (DictionaryEntry[])new ArrayList(temphash).ToArray(typeof(DictionaryEntry));

				tempobj = (object)tempDE;
				mstrm = new MemoryStream ();

				//serialize the temporary object into the memory stream.
				if (tempobj != null)
				{	
					
			
					formatter.Serialize(mstrm, tempobj);
				}
				else
				{
					formatter.Serialize(mstrm, new Object());
				}			
				
				// GetBuffer returns the whole capacity, which can be longer than the data written.
				// The unused bytes are zero, so the trailing '\0' characters are trimmed off.
				strSOAP_out = Encoding.UTF8.GetString(mstrm.GetBuffer(), 0, mstrm.Capacity);
				strSOAP_out = strSOAP_out.TrimEnd('\0');
			}

		
			return strSOAP_out;		
		}
		
		
	}
}
