/*
 * Parses a power tool's dsp XML descriptor into key, names, type, URL, upgrade keys, dependencies
 * and options. Every constructor first sets empty Upgrades and Options, then loads XML from a
 * file, stream, text reader or an instance's Data text. All paths end in LoadXml(XmlDocument),
 * which requires /dsp/dspDescription.
 */
using System;
using System.IO;
using System.Xml;

namespace Minonex.Services.PowerTools
{
	[Serializable]
	public class PowerToolXMLData
	{
		public PowerToolKey									Key;
		public string										Name;
		public string										Description;
		public string										Type;
		public string										Url;
		public PowerToolKey[]								Upgrades;
		public PowerToolOptionCollection					Options;
		public PowerToolDependingList						DependingList;

		/// The full path to this specific PowerTool. Only useful for locally 
		/// installed PowerTools. The PowerTool package maintainers _MUST_ not 
		/// include a path element in the dspDeclaration file. Confusion would
		/// result from conflicting values.
		public string										LocalPath;

		/// <summary>
		/// Upgrades and Options start empty, while DependingList stays null unless LoadXml finds a
		/// dependinglist element.
		/// </summary>
		public PowerToolXMLData()
		{
			Upgrades							= new PowerToolKey[0];
			Options								= new PowerToolOptionCollection();
		}


		/// <summary>
		/// The Upgrades array and option collection are cloned, but the option objects are shared
		/// because PowerToolOptionCollection.Clone adds the same instances.
		/// </summary>
		public PowerToolXMLData(PowerToolXMLData p) : this()
		{
			Key									= p.Key;
			Name								= p.Name;
			Description							= p.Description;
			Type								= p.Type;
			Url									= p.Url;
			Upgrades							= (PowerToolKey[])p.Upgrades.Clone();
			Options								= (PowerToolOptionCollection)p.Options.Clone();
		}

		public PowerToolXMLData(string filename) : this()
		{
			XmlTextReader reader = new XmlTextReader(filename);
			// Setting XmlResolver to null stops the reader from fetching external DTDs or
			// entities.
			reader.XmlResolver = null;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				LoadXml(doc);
				// LocalPath is the file's directory, so <root>\blog\2\dsp2.xml gives
				// <root>\blog\2. The other constructors leave it null.
				LocalPath = Path.GetDirectoryName(filename);
			}
			finally
			{
				reader.Close();
			}
		}

		public PowerToolXMLData(Stream inStream) : this()
		{
			LoadXml(inStream);
		}
		
		public PowerToolXMLData(TextReader reader) : this()
		{
			LoadXml(reader);
		}

		public PowerToolXMLData(PowerToolInstanceData ptidata) : this()
		{
			StringReader reader = new StringReader(ptidata.Data);
			LoadXml(reader);
		}

		public void LoadXml(TextReader reader)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(reader);
			LoadXml(doc);
		}

		public void LoadXml(Stream inStream)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(inStream);
			LoadXml(doc);
		}

		public void LoadXml(XmlDocument doc)
		{
			XmlNode dspDescNode = doc.SelectSingleNode("/dsp/dspDescription");
			if ( dspDescNode == null )
			{
				// This throws when the root is not dsp or has no dspDescription child.
				throw new Exception("No dspDescription found.");
			}

			// Each missing child element yields an empty string.
			Key.ShortName						= GetSingleXMLString(dspDescNode,	"shortname");
			Key.Version							= GetSingleXMLString(dspDescNode,	"version");
			Key.DAPIVersion						= GetSingleXMLString(dspDescNode,	"dapiversion");
			Key.DAPIRelease						= GetSingleXMLString(dspDescNode,	"dapirelease");
			Name								= GetSingleXMLString(dspDescNode,	"longname");
			Description							= GetSingleXMLString(dspDescNode,	"shortDescription");
			Type								= GetSingleXMLString(dspDescNode,	"type");
			Url									= GetSingleXMLString(dspDescNode,	"url");

			XmlNode upgradesNode = dspDescNode.SelectSingleNode( "upgrades" );
			if (upgradesNode != null)
			{
				XmlNodeList upgradeNodeList = upgradesNode.SelectNodes( "oldversion" );
				// The array gets one key per oldversion child, in document order.
				Upgrades = new PowerToolKey[upgradeNodeList.Count];
				for(int ii = 0; ii < upgradeNodeList.Count; ++ii)
				{
					XmlNode node = upgradeNodeList.Item( ii );
					PowerToolKey key;
					key.ShortName = GetSingleXMLString( node, "shortname" );
					key.Version = GetSingleXMLString( node, "version" );
					key.DAPIVersion = GetSingleXMLString( node, "dapiversion" );
					key.DAPIRelease = GetSingleXMLString( node, "dapirelease" );
					Upgrades[ii] = key;
				}
			}

			XmlNode depListNode = dspDescNode.SelectSingleNode("dependinglist");
			if ( depListNode != null )
			{
				DependingList = new PowerToolDependingList( depListNode );
			}

			XmlNodeList optionNodeList = dspDescNode.SelectNodes( "option" );
			for(int ii = 0; ii < optionNodeList.Count; ++ ii)
			{
				XmlNode node = optionNodeList.Item(ii);
				// Options are appended, so loading twice into one object throws at the first
				// repeated name.
				Options.Add(new PowerToolOption(node));
			}
		}


		private static string GetSingleXMLString( XmlNode root, string tagname )
		{
			XmlNode node2 = root.SelectSingleNode( tagname );
			if ( null == node2 )
			{
				return "";
			}
			return node2.InnerText;
		}
	}
}
