/*
 * Record of one power tool instance, tied through the three overrides to the PowerToolInstance
 * table, its view and the InstanceID primary key. Constructors hand a dictionary, data reader or
 * EXMLNode to the base Data class. InstanceData holds the serialized instance configuration that
 * PTManager deserializes into an IDictionary for Export and Import. Data holds the dsp XML text
 * that PowerToolXMLData parses.
 */
using System;
using System.Data;
using System.Collections;

using Minonex.WVH;
using Minonex.Lib.WVH;


namespace Minonex.Services.PowerTools
{
	[Serializable]
	public class PowerToolInstanceData : Data
	{
		public static string PRIMARY_KEY = "InstanceID";
		public static string TABLE_NAME = "Minonex_WVH_Configuration.dbo.PowerToolInstance";
		public static string VIEW_NAME = "Minonex_WVH_Configuration.dbo.PowerToolInstanceView";

		public PowerToolInstanceKey InstanceID;
		public PowerToolTypeKey TypeID;
		public OUKey OUID;
		public string OUName;
		public string InstanceDescription;
		public string InstanceData;

		[View]
		public string Name;

		[View]
		public string Version;

		[View]
		public string DisplayName;

		[View]
		public string Description;

		[View]
		public string IconMimeType;

		[View]
		public string URL;

		[View]
		public bool Status;

		[View]
		public string Data;

		public PowerToolInstanceData()
		{
		}

		public PowerToolInstanceData(IDictionary dict)
		:
			base(dict)
		{
		}

		public PowerToolInstanceData(IDataReader rdr)
		:
			base(rdr)
		{
		}

		public PowerToolInstanceData(EXMLNode root)
		:
			base(root)
		{
		}

		override public string getPrimaryKey()
		{
			return PRIMARY_KEY;
		}

		override public string getTableName()
		{
			return TABLE_NAME;
		}

		override public string getViewName()
		{
			return VIEW_NAME;
		}

		public Hashtable ToHashtable()
		{
			// Keys use type names for the three key fields (PowerToolInstanceKey,
			// PowerToolTypeKey, OUKey) and field names for the rest.
			Hashtable ht = new Hashtable();
			ht.Add("PowerToolInstanceKey",		InstanceID);
			ht.Add("PowerToolTypeKey",			TypeID);
			ht.Add("OUKey",						OUID);
			ht.Add("OUName",					OUName);
			ht.Add("InstanceDescription",		InstanceDescription);
			ht.Add("InstanceData",				InstanceData);
			ht.Add("Name",						Name);
			ht.Add("Version",					Version);
			ht.Add("DisplayName",				DisplayName);
			ht.Add("Description",				Description);
			ht.Add("IconMimeType",				IconMimeType);
			ht.Add("URL",						URL);
			ht.Add("Status",					Status);
			ht.Add("Data",						Data);
			return ht;
		}

		public PowerToolInstanceData(Hashtable ht)
		{
			// Reads the keys InstanceID, PowerToolTypeKey and OUID. Missing string entries become
			// null, while a missing Status entry throws when unboxed to bool.
			InstanceID			= (PowerToolInstanceKey)ht["InstanceID"];
			TypeID				= (PowerToolTypeKey)ht["PowerToolTypeKey"];
			OUID				= (OUKey)ht["OUID"];
			OUName				= (string)ht["OUName"];
			InstanceDescription = (string)ht["InstanceDescription"];
			InstanceData		= (string)ht["InstanceData"];
			Name				= (string)ht["Name"];
			Version				= (string)ht["Version"];
			DisplayName			= (string)ht["DisplayName"];
			Description			= (string)ht["Description"];
			IconMimeType		= (string)ht["IconMimeType"];
			URL					= (string)ht["URL"];
			Status				= (bool)ht["Status"];
			Data				= (string)ht["Data"];

		}

	}
}
