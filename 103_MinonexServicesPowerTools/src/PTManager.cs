/*
 * Serves install, edit, removal, password, export, import and query requests for registered power
 * tools by compiling each tool's dapi.cs at call time. The tool list is rebuilt from the registry
 * entries under the powertools tools key. Each entry names a tool and version whose dsp2.xml under
 * the archive root becomes a PowerToolXMLData. A request looks up the tool by PowerToolKey, and
 * GetScript reads and compiles its script through DAPICompiler. GetScript then constructs the
 * script with the site and tool data, plus the instance configuration when one is given. Finally
 * the matching IDAPIInterface method runs.
 */
using System;
using System.Collections;
using System.IO;
using System.CodeDom;
using System.CodeDom.Compiler;

using Microsoft.Win32;
using Microsoft.CSharp;
using Microsoft.VisualBasic;

using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.Services.PowerTools
{
	/// <summary>
	/// Deriving from MarshalByRefObject lets callers in another AppDomain use an instance by
	/// reference.
	/// </summary>
	public class PTManager : MarshalByRefObject
	{
		public static string archiveRootPath;

		private static Hashtable _PowerToolListCache;
		
		public PTManager()
		{
		}
		
		internal static string POWERTOOLROOT
		{
			get
			{
				// The root is read from the registry only while archiveRootPath is null, so a
				// value assigned beforehand, or found once, is reused. A null lookup result is
				// retried on the next read.
				if (archiveRootPath == null)
				{
					archiveRootPath = RegistryManager.GetValue(Registry.LocalMachine, Constants.SVCCOMPKEY + "\\powertools\\backend", "archivePath");
				}

				return archiveRootPath;
			}
		}

		public PowerToolXMLData[] GetPowerToolsList()
		{
			// PowerToolListCache rebuilds the table on every read, so the array is filled from a
			// single fresh snapshot. Its order follows Hashtable enumeration.
			PowerToolXMLData[] powertools = new PowerToolXMLData[PowerToolListCache.Values.Count];
			PowerToolListCache.Values.CopyTo(powertools, 0);
			return powertools;
		}
#region UTILITY functions
        public PowerToolXMLData GetPowerToolData(PowerToolKey key)
		{
			// Linear scan returning the first tool whose Key equals key under PowerToolKey's ==
			// operator, or null when none matches.
			foreach (PowerToolXMLData data in GetPowerToolsList())
			{
				if (data.Key == key)
					return data;
			}
			return null;
		}

#endregion

		public void Install(
			PowerToolKey            key,
			SiteInfo				siteInfo,
			IDictionary				instance_conf)
		{
			// Install, Edit, ChangePassword, Uninstall and HandleASPNetVersionChange share one
			// pattern: find the tool, compile its script with instance_conf as third constructor
			// argument, then call one IDAPIInterface method. Edit maps to Reconfigure and
			// Uninstall maps to Remove.
			PowerToolXMLData		ptdata = GetPowerToolData(key);
			IDAPIInterface			script = GetScript(ptdata, siteInfo, instance_conf);
			script.Install();
		}

		public void Edit(
			PowerToolKey			key,
			SiteInfo				siteInfo,
			IDictionary				instance_conf)

		{
			PowerToolXMLData		ptdata = GetPowerToolData(key);
			IDAPIInterface			script = GetScript(ptdata, siteInfo, instance_conf);
			script.Reconfigure();
		}

		public void ChangePassword(
			PowerToolKey			key,
			SiteInfo				siteInfo,
			string					username,
			string					newPassword,
			IDictionary				instance_conf)
		{
			PowerToolXMLData		ptdata = GetPowerToolData(key);
			IDAPIInterface			script = GetScript(ptdata, siteInfo, instance_conf);
			script.ChangePassword(username, newPassword);
		}

		public void Uninstall(
			PowerToolKey			key,
			SiteInfo				siteInfo,
			IDictionary				instance_conf)
		{
			PowerToolXMLData		ptdata = GetPowerToolData(key);
			IDAPIInterface			script = GetScript(ptdata, siteInfo, instance_conf);
			script.Remove();
		}

		public IDictionary GetInstanceConfiguration(
			PowerToolKey key,
			SiteInfo	 siteInfo
			)
		{
			PowerToolXMLData ptdata		= GetPowerToolData(key);
			// A null instance_conf makes GetScript use the two-argument constructor (siteInfo,
			// ptdata).
			IDAPIInterface script		= GetScript(ptdata, siteInfo, null);
			return script.GetInstanceConfiguration();
		}

		//
		//	GetInstance: Obtain data about a specific tool instance.
		//				 Do not include sensitive configuration data.
		//
		public IDictionary GetInstance(
			PowerToolKey key,
			SiteInfo	 siteInfo
			)
		{
			PowerToolXMLData ptdata		= GetPowerToolData(key);
			IDAPIInterface script		= GetScript(ptdata, siteInfo, null);
			return script.GetInstance();
		}

		//
		//	GetInstances: Returns a dictionary keyed by tool name, holding
		//				  each tool's instance summary.
		//	
		public IDictionary GetInstances(
			SiteInfo siteInfo
			)
		{
			PowerToolXMLData[] ptdataarr	= GetPowerToolsList();
			IDictionary ht					= new Hashtable();

			foreach(PowerToolXMLData ptdata in ptdataarr)
			{
				IDAPIInterface script		= PTManager.GetScript(ptdata, siteInfo, null);
				// Results are keyed by the tool's long name, and Hashtable.Add throws if two tools
				// share a Name. Each tool's script is compiled separately.
				ht.Add(ptdata.Name, script.GetInstance());
			}
			return ht;
		}

		public void Export(string datafolderpath, PowerToolInstanceData ptidata, PowerToolKey key, SiteInfo siteInfo)
		{
			// InstanceData is deserialized back into a dictionary. If the result is not an
			// IDictionary, the cast gives null and the script is built with the two-argument
			// constructor.
			IDictionary		instance_conf	= MinonexFormatter.Deserialize(ptidata.InstanceData) as IDictionary;
			PowerToolXMLData		ptdata	= GetPowerToolData(key);
			IDAPIInterface		script		= GetScript(ptdata, siteInfo, instance_conf);
			script.Export(datafolderpath);

		}

		public void Import(string datafolderpath, PowerToolInstanceData ptidata,PowerToolKey key, SiteInfo siteInfo)
		{
			IDictionary		instance_conf	= MinonexFormatter.Deserialize(ptidata.InstanceData) as IDictionary;
			PowerToolXMLData		ptdata	= GetPowerToolData(key);
			IDAPIInterface		script		= GetScript(ptdata, siteInfo, instance_conf);
			script.Import(datafolderpath);

		}

				public void HandleASPNetVersionChange(
			PowerToolKey            key,
			SiteInfo				siteInfo,
			IDictionary				instance_conf,
			bool                    Add)
		{
			PowerToolXMLData		ptdata = GetPowerToolData(key);
			IDAPIInterface			script = GetScript(ptdata, siteInfo, instance_conf);
			script.HandleASPNetVersionChange(Add);

		}


		//
		// Create an instance of the powertool's C# interface
		//
		static private IDAPIInterface GetScript(PowerToolXMLData ptdata, SiteInfo siteInfo, IDictionary instance_conf)
		{
			string source = LoadDapiScript(ptdata);

			// Every call reads and compiles dapi.cs again; nothing compiled is kept between calls.
			CompilerResults			results	= DAPICompiler.CompileScript( source, DAPICompiler.Languages.CSharp );

			// CompilerResults.Errors holds warnings too, so a compile that yields only warnings
			// also reaches the throw branch.
			if (results.Errors.Count == 0)
			{
				// compiled successfully!
				return (instance_conf == null) ?
					DAPICompiler.CreateInstance(results.CompiledAssembly, new object[] { siteInfo, ptdata }) :
					DAPICompiler.CreateInstance(results.CompiledAssembly, new object[] { siteInfo, ptdata, instance_conf });
			}
			else
			{
				// Example: two errors give "Failed to compile script for 'X'. Error: " followed by
				// each error text, each ending in a newline.
				string errmsg = string.Format("Failed to compile script for '{0}'. Error: ", ptdata.Name);
				foreach (CompilerError e in results.Errors)
				{
					errmsg += e.ErrorText + "\n";
				}
				throw new Exception(errmsg);
			}
		}

	

		//
		//	Load and do basic processing on a local DAPI script.
		//
		static private string LoadDapiScript(PowerToolXMLData ptdata)
		{
			// dapi.cs is expected beside dsp2.xml, because LocalPath is that file's directory when
			// GetToolFromXML loads it.
			string dapiPath				= ptdata.LocalPath + "\\dapi.cs";
			using (StreamReader reader	= new StreamReader(dapiPath))
			{
				return reader.ReadToEnd();
			}

		}

		public System.Collections.Hashtable  PowerToolListCache
		{
			get
			{
				_PowerToolListCache = this.GetToolsFromArchive();
				return _PowerToolListCache;

			}

		}

		private System.Collections.Hashtable GetToolsFromArchive()
		{
			Hashtable ht = new Hashtable();
			Hashtable listFromRegistry = GetToolsListFromRegistry();
			foreach (string key in listFromRegistry.Keys)
			{
				// Only Hashtable values count, and each must hold name and version strings. The
				// registry key name becomes the table key.
				if (listFromRegistry[key] is Hashtable)
				{
					Hashtable value = (Hashtable)listFromRegistry[key];
					PowerToolXMLData ptoo = this.GetToolFromXML((string) value["name"], (string) value["version"]);
					ht.Add(key, ptoo);
				}
			}
			return ht;
		}

		private PowerToolXMLData GetToolFromXML(string name, string version)
		{
			// Example: name blog and version 2 give <root>\blog\2\dsp2.xml.
			string toolPath = POWERTOOLROOT + "\\" + name + "\\" + version + "\\" +	"dsp2.xml";
			PowerToolXMLData toolXML = new PowerToolXMLData(toolPath);
			return toolXML;
		}

		//
		//	Load XML data from the registry.
		//
		static private Hashtable GetToolsListFromRegistry()
		{
			return RegistryManager.Registry2Hashtable(Registry.LocalMachine, Constants.SVCCOMPKEY + "\\powertools\\tools");
		}
	}
}
