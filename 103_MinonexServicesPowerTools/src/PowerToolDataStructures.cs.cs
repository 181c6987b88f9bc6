/*
 * Serializable records and keys that map power tool types and installed power tools onto
 * configuration tables through the Key and Data base classes. Each key class reports the
 * primary-key column and table of its data class by reading that class's static PRIMARY_KEY and
 * TABLE_NAME, so those names are defined in one place. PowerToolData marks its descriptive fields
 * with ViewAttribute and returns PowerToolView from getViewName, while PowerToolTypeData returns
 * null.
 */
using System;
using System.Collections;
using System.Data;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.Services.PowerTools
{
	/// <summary>
	/// Holds an image as raw bytes together with its MIME type.
	/// </summary>
	[Serializable]
	public class PowerToolImage
	{
		public string MimeType;
		public byte[] Data;

		public PowerToolImage()
		{
		}
	}

	[Serializable]
	public class PowerToolTypeKey:Key
	{
		public PowerToolTypeKey():base(){}
		public PowerToolTypeKey(int id):base(id){}
		public PowerToolTypeKey(Key key):base(key){}
		public override string getPrimaryKey(){return PowerToolTypeData.PRIMARY_KEY;}
		public override string getTableName(){return PowerToolTypeData.TABLE_NAME;}
	}

  	/// <summary>
  	/// One row of PowerToolType; its constructors build it empty, from a dictionary, from a data
  	/// reader row or from an XML node, and the Data base class does the filling.
  	/// </summary>
  	[Serializable]
	public class PowerToolTypeData:Data
	{
		public PowerToolTypeKey TypeID;
		public string Name;
		public string Version;
		public string DisplayName;
		public string Description;
		public string IconMimeType;
		public string URL;
		public bool Status;
		public string DependingList;

		public static string PRIMARY_KEY = "TypeID";
		public static string TABLE_NAME  = "Minonex_WVH_Configuration.dbo.PowerToolType";
			
		public PowerToolTypeData():base(){}
		public PowerToolTypeData(System.Collections.IDictionary dict):base(dict){}
		public PowerToolTypeData (IDataReader rdr) : base (rdr){}
		public PowerToolTypeData (EXMLNode root) : base (root){}
		public override string getPrimaryKey(){return PRIMARY_KEY;}
		public override string getTableName(){return TABLE_NAME;}
		public override string getViewName(){return null;}
	}

	
	[Serializable]
	public class PowerToolKey2:Key
	{
		public PowerToolKey2():base(){}
		public PowerToolKey2(int id):base(id){}
		public PowerToolKey2(Key key):base(key){}
		public override string getPrimaryKey(){return PowerToolData.PRIMARY_KEY;}
		public override string getTableName(){return PowerToolData.TABLE_NAME;}
	}
	

	/// <summary>
	/// One installed power tool, tying its own PTID to a type and an OU. The ViewAttribute fields
	/// mirror the type's descriptive columns and add InstanceCount.
	/// </summary>
	[Serializable]
	public class PowerToolData:Data
	{
		public PowerToolKey2 PTID;
		public PowerToolTypeKey TypeID;
		public OUKey OUID;
		
		[ViewAttribute]
		public string Name;
		[ViewAttribute]
		public string Version;
		[ViewAttribute]
		public string DisplayName;
		[ViewAttribute]
		public string Description;
		[ViewAttribute]
		public string IconMimeType;
		[ViewAttribute]
		public string URL;
		[ViewAttribute]
		public bool Status;
		[ViewAttribute]
		public string DependingList;
		[ViewAttribute]
		public int InstanceCount;

		public static string PRIMARY_KEY = "PTID";
		public static string TABLE_NAME  = "Minonex_WVH_Configuration.dbo.PowerTool";
		public static string VIEW_NAME   = "Minonex_WVH_Configuration.dbo.PowerToolView";

		public PowerToolData():base(){}
		public PowerToolData(System.Collections.IDictionary dict):base(dict){}
		public PowerToolData (IDataReader rdr) : base (rdr){}
		public PowerToolData (EXMLNode root) : base (root){}
		public override string getPrimaryKey(){return PRIMARY_KEY;}
		public override string getTableName(){return TABLE_NAME;}
		public override string getViewName(){return VIEW_NAME;}
	}

	/// <summary>
	/// Points at PowerToolInstanceData's key and table in the same way as the other key classes.
	/// </summary>
	[Serializable]
	public class PowerToolInstanceKey:Key
	{
		public PowerToolInstanceKey():base(){}
		public PowerToolInstanceKey(int id):base(id){}
		public PowerToolInstanceKey(Key key):base(key){}
		public override string getPrimaryKey(){return PowerToolInstanceData.PRIMARY_KEY;}
		public override string getTableName(){return PowerToolInstanceData.TABLE_NAME;}
	}

}
