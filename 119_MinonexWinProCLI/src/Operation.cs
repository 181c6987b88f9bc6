/*
 * Runs one command-line request by parsing the arguments, loading the request XML and then calling
 * PerformOperationOnObject, which does nothing here and is left to subclasses. Credentials and
 * quiet mode are static, so the object classes read Operation.UserName and Operation.UserPass
 * after argument parsing has set them. ParseCommandline must run before ParseXML, because it fills
 * XMLFileName. ObjectInstance maps the chosen ObjectType to a class instance, and GetPropertyValue
 * is the shared reader the object classes use for property elements.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using Minonex.Client;
using Minonex.Lib.WVH;
using Minonex.Utils.Net;

namespace Minonex.WinPro.CLI
{
	public class Operation
	{
		/// <summary>
		/// Static, so IObjectOperations implementations can read the login credentials without
		/// holding a reference to this instance.
		/// </summary>
		private static string m_username;
		private static string m_userpass;
		private static bool m_quietmode;

		private ObjectType m_objecttype;

		protected ObjectType CurrentObjectType
		{
			get{	return m_objecttype; }
			set{	m_objecttype = value; }
		}

		private string m_xmlfile;
		private bool m_isxmlfile;
		protected bool XMLInFile
		{
			get{	return m_isxmlfile; }
			set{	m_isxmlfile = value; }
		}

		public static bool QuietMode
		{
			get{	return m_quietmode; }
			set{	m_quietmode = value; }
		}
		public static string UserName
		{
			get{	return m_username; }
			set{	m_username = value; }
		}
		public static string UserPass
		{
			get{	return m_userpass; }
			set{	m_userpass = value; }
		}

		protected string XMLFileName
		{
			get{	return m_xmlfile; }
			set{	m_xmlfile = value; }
		}

		private EXMLNode root;
		protected EXMLNode XMLData
		{
			get{	return root; }
			set{	root = value; }
		}

		/// <summary>
		/// The type name in the enum must match a class in this namespace and assembly. For
		/// example, DatabaseToolObject resolves to Minonex.WinPro.CLI.DatabaseToolObject. A new
		/// instance is made on every read.
		/// </summary>
		protected IObjectOperations ObjectInstance	// Throws an exception if not found.
		{
			get
			{
				string ObjectType = CurrentObjectType.ToString();
				string AssemblyName = System.Reflection.Assembly.GetExecutingAssembly().ToString();
				ObjectType = "Minonex.WinPro.CLI." + ObjectType;
				// Activator.CreateInstance with an assembly name and a type name returns an
				// ObjectHandle. The cast after Unwrap throws InvalidCastException if the class
				// does not implement IObjectOperations.
				System.Runtime.Remoting.ObjectHandle objhandle = Activator.CreateInstance(AssemblyName,ObjectType);
				return (IObjectOperations) objhandle.Unwrap();
			}
		}

		public static string GetPropertyValue(EXMLNode node, string propertyname)
		{
			// Uses the first property element whose name attribute equals propertyname exactly,
			// case-sensitively. Null means there is no such property, and callers either check for
			// it or pass it on.
			EXMLNode[] pp = node.GetElements("property");
			foreach(EXMLNode p in pp)
			{
				if(p.GetAttribute("name").Equals(propertyname))
				{
					return p.Text;
				}
			}
			return null;
		}

		public static void writeOutPut(System.Collections.Hashtable ht)
		{
			System.Collections.IDictionaryEnumerator idict = ht.GetEnumerator();
			while(idict.MoveNext())
			{
				// Prints each entry as key[value]. Hashtable enumeration order is unspecified.
				Console.WriteLine(idict.Key + "["+idict.Value+"]");
			}
		}

		public Operation()
		{
			// Resetting the static flag here means each new Operation starts in non-quiet mode
			// until -q is parsed.
			QuietMode = false;
    	}
            
		public virtual void PerformOperation(string[] args)
		{
			ParseCommandline(args);
			try{
				// Parse failures are logged and rethrown with their original stack.
				// ParseCommandline errors are not caught here and reach the caller directly.
				ParseXML();
			}catch(Exception e){
				LocalLog.Log(String.Format("An error was encountered while parsing the xml. Error : {0}",e.Message));
				throw;
			}
      
			// Inside this try the web service proxy's Timeout is set to -1, which means no time
			// limit, before the object operation runs.
			try{
                ((WebClientProtocol)Backend.ProvEngine).Timeout = -1;
				PerformOperationOnObject();
			}
			catch(MissingPropertyException){
				LocalLog.Log(String.Format("An error was encountered while reading property "));
				throw;
			}
			catch(Exception e){
                String strMessage = e.StackTrace.ToString() + " Message: " + e.Message.ToString();
				LocalLog.Log(String.Format("An error was encountered while performing the operation. Error : {0}",strMessage));
				throw;
			}
		}

		protected virtual void ParseCommandline(string[] args)
		{
			// StoredState -1 means the next argument must be a flag; 1 to 5 mean it is the value
			// for -t, -f, -s, -u or -p. Each flag uses continue to skip the reset at the end of
			// the loop, so the state carries over to the next argument. Example: "-t dbtool -u
			// admin -p pw -f job.xml" sets the type, user, password and file in four flag/value
			// pairs.
			int StoredState = -1;
			int xmlLastIndexofxml =-1;
			for(int i =0;i<args.Length;i++)
			{
				int CurrentState = StoredState;
				if(CurrentState == -1)
				{
					switch (args[i].ToLower())
					{
						case "-t": 
							StoredState=1; continue;
						case "-f":
							this.XMLInFile = true;
							StoredState=2; continue;
						case "-s":
							this.XMLInFile = false;
							StoredState=3; continue;
						case "-u":
							StoredState=4; continue;
						case "-p":
							StoredState=5; continue;
						// -q takes no value, so the state stays -1.
						case "-q":
							QuietMode=true; continue;
						default: 
							// Any unknown flag, or a value where a flag was expected, throws
							// UsageException.
							throw new UsageException();
					}
				}



				switch(CurrentState)
				{
					// Type of the object to be recorded.
					case 1:
						// Each keyword picks an ObjectType whose name ObjectInstance later
						// resolves to a class, for example "dbtool" to DatabaseToolObject.
						switch (args[i].ToLower())
						{
							case "org": 
								CurrentObjectType = ObjectType.OrganizationObject;
								break;
							case "reseller": 
								CurrentObjectType = ObjectType.ResObject;
								break;
							case "user":
								CurrentObjectType = ObjectType.UserObject;
								break;
							case "template":
								CurrentObjectType = ObjectType.TemplateObject;
								break;
							case "usertemplate":
								CurrentObjectType = ObjectType.UserTemplateObject;
								break;
							case "updatelicense":
								CurrentObjectType = ObjectType.LicenseObject;
								break;
							case "mssqldb":
								CurrentObjectType = ObjectType.MSSQLDatabase;
								break;
							case "setconfig":
								CurrentObjectType = ObjectType.SetconfigObject;
								break;
							case "dbtool":
								CurrentObjectType = ObjectType.DatabaseToolObject;
								break;
							case "suspendorg":
								CurrentObjectType = ObjectType.SuspendOrgObject;
								break;
							case "suspendreseller":
								CurrentObjectType = ObjectType.SuspendResObject;
								break;
							case "skin":
								CurrentObjectType = ObjectType.SkinObject;
								break;
							case "powertool":
								CurrentObjectType = ObjectType.PowerToolObject;
								break;
							default:
								throw new UsageException();
						}
						break;
					// Name of the xml file.
					case 2:
						xmlLastIndexofxml = -1;
						// The path is lower-cased and must contain "xml" somewhere. "Job.XML" is
						// stored as "job.xml" and passes; "job.txt" throws UsageException.
						XMLFileName = args[i].ToLower();
						xmlLastIndexofxml = XMLFileName.LastIndexOf("xml");
						if(xmlLastIndexofxml == -1) 
						{
							throw new UsageException();
						}
						break;
					// XML Content as string
					case 3:
						
                        // Inline XML is written to a new temp file, so ParseXML reads it the same
                        // way as a -f file.
                        string tempXMLFileName = Path.GetTempFileName();
                        StreamWriter sw = new StreamWriter(tempXMLFileName);
						sw.Write( args[i] );
						sw.Close();
                        XMLFileName = tempXMLFileName;
                        break;
					// Username to login to with
					case 4:
						UserName = args[i];
						break;
					// Password to login to with
					case 5:
						UserPass = args[i];
						break;
				}
				// Cancel the current stored state, i.e waiting again for a new state (-t,-s,-f,-u,-p,-q)
				StoredState=-1;
			}
			// A flag given last without its value leaves its field unset, so this final check
			// reports it as a usage error.
			if(CurrentObjectType == ObjectType.Unknown || XMLFileName == null || UserName == null || UserPass == null)
			{
				throw new UsageException();
			}
		}

		protected virtual void ParseXML()
		{
			root = EXMLParser.EXMLParse(XMLFileName);
		}

		protected virtual void PerformOperationOnObject()
		{
		}
	}
}
