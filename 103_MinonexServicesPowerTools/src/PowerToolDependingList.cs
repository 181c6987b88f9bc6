/*
 * Parses a dependinglist node into scht, mapping each servicecomponent's name to a table of its
 * config name/value pairs. For example, component a with config x=1 gives scht["a"]["x"] == "1".
 */
using System;
using System.Xml;
using System.Collections;

namespace Minonex.Services.PowerTools
{
	/// <summary>
	/// List of Service Component Depedencies.
	/// </summary>
	[Serializable]
	public class PowerToolDependingList
	{
		public Hashtable scht				= new Hashtable();

		public PowerToolDependingList( XmlNode node )
		{
			Parse( node );
		}

		public void Parse( XmlNode node )
		{
			XmlNodeList scnodes				=  node.SelectNodes( "servicecomponent" ) ;
			Hashtable ht					= new Hashtable();

			for (int i=0; i<scnodes.Count; i++)
			{
				XmlNode scnode				= scnodes.Item(i);
				ht							= new Hashtable();

				XmlNodeList cnodes			= scnode.SelectNodes( "config" );
				for(int j=0; j< cnodes.Count; j++)
				{
					XmlNode cnode			= cnodes.Item(j);
					// This throws when a config lacks name or value or repeats a name within one
					// component. A repeated component name throws at scht.Add.
					ht.Add(cnode.Attributes["name"].Value,cnode.Attributes["value"].Value );
				}

				scht.Add( scnode.Attributes["name"].Value, ht );
			}
		}
	}
}
