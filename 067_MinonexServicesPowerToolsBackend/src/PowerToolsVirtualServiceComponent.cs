using System;
using System.Collections;
using System.IO;
using System.Xml;
using Minonex.Lib.DataBase;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;

using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Services.PowerTools;
using MinonexBackendLib;

namespace Minonex.Services.PowerTools.Backend
{
	// ----------------------------------------------------------------

	/// <summary>
	/// The class for the Virtual Service Component, the class is needed by the Framework.
	/// The usage is that it derives from VirtualServiceComponent
	/// </summary>
	public class PowerToolsVirtualServiceComponent : VirtualServiceComponent
	{
		#region Constructor and Utility function

		private const string c_pt_instance = "ptinstance.xml";

		[Import("Index", "w3svc")]
		IntProperty IISIndex;

		[Import("URL", "w3svc")]
		StringProperty SiteURL;

		//Server Version Plugin
		// w3svc configuration 
		[Import("EnableDotNet", PluginType.Strategy, "w3svc", optional = true)]
		BoolProperty IsDotNetEnabled;

		[Import("ASPNetVersion", PluginType.Strategy, "w3svc", optional = true)]
		StringProperty ASPDotNetVersion;

		[Import("TotalDatabaseCount", PluginType.Strategy, "mysql", optional = true)]
		IntProperty TotalMySQLDatabaseCount;

		[Import("CurrentDatabaseCount", PluginType.Strategy, "mysql", optional = true)]
		IntProperty CurrentMySQLDatabaseCount;

		[Import("UpdateMySQLConfig", PluginType.Strategy, "mysql", optional = true)]
		UpdateMySQLConfigDelegate UpdateMySQLConfig;

		[Import("TotalDatabaseCount", PluginType.Strategy, "mssql", optional = true)]
		IntProperty TotalMSSQLDatabaseCount;

		[Import("CurrentDatabaseCount", PluginType.Strategy, "mssql", optional = true)]
		IntProperty CurrentMSSQLDatabaseCount;

		[Import("UpdateMSSQLConfig", PluginType.Strategy, "mssql", optional = true)]
		UpdateMSSQLConfigDelegate UpdateMSSQLConfig;

		[Import("homedir", PluginType.Resource)]
		StringProperty HomeDirectory;
		
		[Import("GetMainAdminData", PluginType.Function, "ConfigManager")]
		ConfigGetMainAdminData GetMainAdminData;

		[Import("GetDBConnection", PluginType.Function, "ConfigManager")]
		ConfigGetDBConnection GetDBConnection;


		public delegate void UpdateMySQLConfigDelegate(string ConfigValue, string Operation);
		public delegate void UpdateMSSQLConfigDelegate(string ConfigValue, string Operation);

		private SiteData siteData;
		private VirtualServiceInfo vsi;


		public MinonexServiceBackend m_eblib_RemoteObject;
		
		/// <summary>
		/// Component configuration in parsed form
		/// </summary>
		public PowerToolsVSCConfig config;

		protected PowerToolsRemotingInterface _RemoteObject;

		/// <summary>
		/// The base constructor for the VSC, the derived class does not
		/// need to add a constructor
		/// </summary>
		/// <param name="vscData"> the base VirtualService's Data object (VirtualServiceComponentData) </param>
		/// <param name="vs"> the base VirtualService object </param>
		/// <param name="site"> Site data for the site to which the VS belongs</param>
		public PowerToolsVirtualServiceComponent( VirtualServiceComponentData vscData,
			IVirtualService vs, SiteData site)
			: base(vscData, vs, site)
		{
			this.siteData = site;
			this.vsi = vs.Info;

			_RemoteObject = new PowerToolsBackendServer();

			m_eblib_RemoteObject = new MinonexServiceBackend();
	
		}
		#endregion

		/// <summary>
		/// Helper method to indicate strings which will be translated.
		/// </summary>
		/// <param name="str"> String to translate.</param>
		/// <returns> Just returns the parameter as-is. </returns>
		public static string _(string str)
		{
			return str;
		}

		#region Component Methods






		/// <summary>
		/// The handler for the virtual service provisioning. The VirtualServicePlugin
		/// must override this function if it intends to take some action at the
		/// time of virtual service component provisioning.
		/// The PowerTool list of the site is updated in the database from the configuration.
		/// </summary>

		public override void Provision()
		{
			ActionLog.Info(_("MSGID_WVH_28B66E51"));
			UpdatePowerToolDatabase(config.PowerToolList);
		}

		/// <summary>
		/// The handler for the virtual service component destroy. The VSC must override
		/// this function if it intends to take some action at the time of virtual service
		/// component destruction. The VSC component information can be obtained using the
		/// base propeties of the VSC.
		/// </summary>
		public override void Destroy()
		{
			ActionLog.Info(_("MSGID_WVH_24F11D76"));

			//the following is not the ideal order of the deleting PowerTools
			//what should set up linear PowerTool dependency
			//e.g. delete D that depend on C first, 
			//then delete C that depend on B, 
			//after all delete B that depend on A, 
			//finally delete A and do backup on D C B A
			//however, we did not set up PowerTools dependency, so what's below works OK

			try
			{
				//update database
				UpdatePowerToolDatabase(new int[] { });

				PowerToolInstanceData[] plist = GetPowerToolInstanceDataList(null);

				ArrayList arr = new ArrayList();
				arr.Add(vsi);
				SiteInfo si = new SiteInfo(siteData, (VirtualServiceInfo[])arr.ToArray(typeof(VirtualServiceInfo)));

				// Each instance is uninstalled in its own transaction; no dependency order is
				// applied.
				foreach (PowerToolInstanceData ptid in plist)
				{      
					//uninstall powertools instance
					Uninstall(ptid.InstanceID, si);
				}
			}
			catch (Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_189F30F1"), e.Message);
			}
		}

		/// <summary>
		/// The handler for the virtual service start. The VirtualServicePlugin
		/// must override this function if it intends to take some action at the
		/// time of virtual service start.
		/// </summary>
		public override void Start()
		{
		}

		/// <summary>
		/// The handler for the virtual service stop. The VSC must override
		/// this function if it intends to take some action at the time of
		/// virtual service stop.
		/// </summary>
		public override void Stop()
		{
		}

		public override void Refresh()
		{
			//do nothing
		}

		/// <summary>
		/// The handler for the change password. The VirtualServicePlugin
		/// must override this function if it intends to take some action at the
		/// time of password modification.
		/// </summary>
		/// <param name="username">admin user Name.</param>
		/// <param name="newPassword">New password of the admin user </param>
		public override void ChangeMainAdminPassword(string username, string newPassword)
		{
			ActionLog.Info(_("MSGID_WVH_182FE5EC"));

			try
			{
				PowerToolInstanceData[] plist = GetPowerToolInstanceDataList(null);
				SiteInfo si = new SiteInfo(siteData);
				foreach (PowerToolInstanceData removableInst in plist)
				{
					PowerToolXMLData data = new PowerToolXMLData(removableInst);
					IDictionary instConfig = MinonexFormatter.Deserialize(removableInst.InstanceData) as IDictionary;
					_RemoteObject.ChangePassword(data.Key, si, username, newPassword, instConfig);
				}
			}
			catch (Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_F857CDE"), e.Message);
			}
		}
		#endregion

		/// <summary>
		/// The handler for the virtual service component update. This is
		/// the method which gets called when the configuration for a
		/// virtual service component is changed. The plugin must override
		/// this function if it intends to take some action at the time of 
		/// virtual service component update.
		/// </summary>
		/// <param name="items">The configuration items that were updated. This contains
		/// what the manager feels has changed. The actual updated
		/// configuration can be retrieved using appropriate propeties.</param>
		/// <param name="oldConfig">The old configuration to determine what exactly changed
		/// in case the manager screwed up.</param>
		protected override void UpdateItems(string[] items, IPluginConfig oldConfig)
		{
			foreach (string item in items)
			{
				if (item == "PowerToolList")
				{
					ActionLog.Info(_("MSGID_WVH_3270C999"));			
					// The disabled check runs before the database update, so selecting a newly
					// added disabled tool throws and leaves the stored list unchanged.
					IsDisabledPowerToolSelected((PowerToolsVSCConfig)oldConfig);
					UpdatePowerToolDatabase(config.PowerToolList);
				}
			}
		}

		private void IsPowerToolDisabled(int typeid)
		{
			PowerToolTypeData ptd = GetPowerToolTypeData(new PowerToolTypeKey(typeid));
			if (!ptd.Status)
			{
				throw new Exception(String.Format(_("MSGID_WVH_129FE7EA"), ptd.Name));
			}
		}

		/// <summary>
		///  Helper method to check whether the selected powertool is disabled
		/// </summary>
		private void IsDisabledPowerToolSelected(PowerToolsVSCConfig oldconfig)
		{
			bool contain;
			//for each new power tool, check know its status is false or not
			//if status is false, throw exception message false
			for (int i = 0; i < config.PowerToolList.Length; i++)
			{
				contain = false;
				for (int j = 0; j < oldconfig.PowerToolList.Length; j++)
				{
					if (config.PowerToolList[i] == oldconfig.PowerToolList[j])
					{
						contain = true;
						break;
					}
				}
				if (!contain)
				{
					IsPowerToolDisabled(config.PowerToolList[i]);
				}
			}
		}

		/// <summary>
		/// This is called upon change in SSL setting
		/// </summary>
		/// <param name="configValue"></param>
		[Import("ModifiedSSL", PluginType.Strategy, "w3svc")]
		private void ModifiedSSL(int configValue)
		{
			DBManager dbm = GetDBConnection();

			try
			{
				PowerToolInstanceData[] plist = GetPowerToolInstanceDataList(null);
				ArrayList arr = new ArrayList();
				arr.Add(vsi);
				SiteInfo si = new SiteInfo(siteData, (VirtualServiceInfo[])arr.ToArray(typeof(VirtualServiceInfo)));
				foreach (PowerToolInstanceData ptid in plist)
				{		
					// Read with an update lock, but no transaction is opened here, so the lock is
					// not held across the remote edit and set.
					PowerToolInstanceData data2 = GetPowerToolInstanceData(ptid.InstanceID, true);
					IDictionary ht = data2.ToHashtable();
					IDictionary instance_conf = null;
					instance_conf = MinonexFormatter.Deserialize(data2.InstanceData) as IDictionary;

					// A configValue of 1 switches instance URLs to https; any other value switches
					// them to http. Only descriptions that start with the other scheme change, and
					// Replace affects every occurrence in the string.
					if (configValue == 1)
					{
						if (data2.InstanceDescription.StartsWith("http://"))
						{
							data2.InstanceDescription = data2.InstanceDescription.Replace("http://", "https://");
							ht["InstanceDescription"] = data2.InstanceDescription;
							instance_conf["url_loc"] = data2.InstanceDescription;
							instance_conf["inst_description"] = data2.InstanceDescription;
						}					
					}
					else
					{
						if (data2.InstanceDescription.StartsWith("https://"))
						{
							data2.InstanceDescription = data2.InstanceDescription.Replace("https://", "http://");
							ht["InstanceDescription"] = data2.InstanceDescription;
							instance_conf["url_loc"] = data2.InstanceDescription;
							instance_conf["inst_description"] = data2.InstanceDescription;
						}
					}
				
					//update the database table PowerToolInstance
					IDictionaryEnumerator en = instance_conf.GetEnumerator();
					while (en.MoveNext())
					{
						ht[en.Key] = en.Value;
					}

					PowerToolXMLData toolXml = new PowerToolXMLData(data2);
					_RemoteObject.Edit(toolXml.Key, si, ht);

					//update PowerToolInstance table
					string instConfig = MinonexFormatter.Serialize(instance_conf);	
					data2.InstanceData = instConfig;
					data2.set(dbm);
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// This method is called by the Framework to export the Virtual Service Component.
		/// This is used in a later load operation.
		/// The Export archive must be created in the <paramref name="datafolderpath"/> folder.
		/// </summary>
		/// <param name="datafolderpath">The path to the folder where the backend plugin must
		/// create the exported archive</param>
		[ExecutionTimeoutAttribute(ExecutionTimeoutType.Time5mins)]
		public override void Export(string datafolderpath)
		{	
			// export the PowerToolsInstance file 
			// export files in each powertool instance
			ActionLog.Info(_("MSGID_WVH_BAD146D"));

			ArrayList arr = new ArrayList();
			arr.Add(vsi);
			SiteInfo si = new SiteInfo(siteData, (VirtualServiceInfo[])arr.ToArray(typeof(VirtualServiceInfo)));

			try
			{
				PowerToolInstanceData[] plist = GetPowerToolInstanceDataList(null);
				foreach (PowerToolInstanceData ptid in plist)
				{
					PowerToolXMLData toolXml = new PowerToolXMLData(ptid);
					_RemoteObject.Export(datafolderpath, ptid, toolXml.Key, si);

					//get the install location (installdataloc), it stores the files for the instance
					IDictionary dict = MinonexFormatter.Deserialize(ptid.InstanceData) as IDictionary;
					// Throws if an instance has no "install_loc" or "url_path", which ends the
					// whole export; the error is only logged and the instance list file is not
					// written.
					string installdataloc = dict["install_loc"].ToString();

					//install_loc does not include appdata folder
					string folder = String.Format(@"{0}\{1}", datafolderpath, dict["url_path"].ToString());

					//create new folder under datafolderpath with instance name 
					m_eblib_RemoteObject.RecursiveDirectoryCopy(installdataloc, folder, null);

				}

				string filename = String.Format(@"{0}\{1}", datafolderpath, c_pt_instance);

				//export the serialized ArrayList which holds the instance into file
				ExportInstance(filename, datafolderpath);
			}
			catch (Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_2728C195"), e.Message);
			}
		}

		/// <summary>
		/// This method is called by the Framework to import the Virtual Service Component.
		/// This contains all the data which was exported in a Export operation.
		/// The Import archive is contained in the <paramref name="datafolderpath"/> folder.
		/// The backend plugin is responsible for creating the archive in the exported file,
		/// and reading it from the datafolderpath folder.
		/// </summary>
		/// <param name="datafolderpath">The path to the archive containing the exported
		/// data</param>
		[ExecutionTimeoutAttribute(ExecutionTimeoutType.Time5mins)]
		public override void Import(string datafolderpath)
		{
			// imports the PowerToolsInstance.xml 
			// for each tool we need to import the appropriate folder
			ActionLog.Info(_("MSGID_WVH_2CA4B997"));

			//import ptinstance.xml file
			ArrayList arr = new ArrayList();
			arr.Add(vsi);
			SiteInfo si = new SiteInfo(siteData, (VirtualServiceInfo[])arr.ToArray(typeof(VirtualServiceInfo)));

			try
			{
				string filename = String.Format(@"{0}\{1}", datafolderpath, c_pt_instance);

				//import the serialized ArrayList that holds the instance
				ImportInstances(filename);
			}
			catch (Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1FA60A6D"), e.Message);
			}

			//update each tool in the folder given
			try
			{
				PowerToolInstanceData[] plist = GetPowerToolInstanceDataList(null);

				//for each instance, copy the directory and database under the directory
				foreach (PowerToolInstanceData ptid in plist)
				{
					PowerToolXMLData toolXml = new PowerToolXMLData(ptid);
					_RemoteObject.Import(datafolderpath, ptid, toolXml.Key, si);

					IDictionary instConfig = MinonexFormatter.Deserialize(ptid.InstanceData) as IDictionary;
					// The MySQL notification is sent only when a folder named after the database
					// exists in the import folder and the tool depends on mysql.
					if (instConfig.Contains("dbname"))
					{
						string databaseDataLocation = String.Format(@"{0}\{1}", datafolderpath, instConfig["dbname"].ToString());
						if (Directory.Exists(databaseDataLocation))
						{
							foreach (string servicecomponent in toolXml.DependingList.scht.Keys)
							{
								if (servicecomponent == "mysql" && UpdateMySQLConfig != null)
								{
									UpdateMySQLConfig((string)instConfig["dbname"], "PTupdate");
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_38A2D47"), e.Message);
			}
		}

		private void ExportInstance(string c_pt_instance, string datafolderpath)
		{
			ArrayList list = new ArrayList();
			PowerToolInstanceData[] plist = GetPowerToolInstanceDataList(null);

			foreach (PowerToolInstanceData ptid in plist )
			{
				// Instances with no stored configuration are left out of the exported list.
				if (ptid.InstanceData != null)
				{
					list.Add(ptid.ToHashtable());
				}
			}
			m_eblib_RemoteObject.SerializeToFile(c_pt_instance, list);
		}

		private void ImportInstances(string c_pt_instance)
		{
			DBManager dbm = GetDBConnection();
			ArrayList list = (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(c_pt_instance);
			foreach (Hashtable ht in list)
			{
				PowerToolInstanceData insert = new PowerToolInstanceData(ht);
				insert.OUID = siteData.OUID;
				insert.insert(dbm);
			}
		}

		private void UpdatePowerToolDatabase(int[] new_powertool_list)
		{
			//get the entire list of PowerTools <- powertoollist and build dictionary
			PowerToolData[] powertoollist = GetPowerToolsList(null);
			//build dictionary for PowerTool table
  
			IDictionary dicttable = new Hashtable();
			
			foreach ( PowerToolData ptdata in powertoollist )
			{
				dicttable[ptdata.TypeID.ID] = ptdata;
			}

			//build dictionary 
		    IDictionary dictNewPowerToolList = new Hashtable();
			// The guard tests config.PowerToolList but iterates the parameter, so Destroy's empty
			// array yields an empty new list and every current tool is marked for deletion.
			if (config.PowerToolList != null)
			{
				foreach (int typeid in new_powertool_list)
				{
					dictNewPowerToolList[typeid] = typeid;
				}
			}

			//get list of powertools to be deleted
			//for all the PowerTools in powertoollist, get its typeid
			//build the typelist_todelete by checl if current powertool's typeid is in the new list, if not, 
			//then add it to the list to delete
			int typeid_current;
			ArrayList typelist_todelete = new ArrayList();
			foreach (PowerToolData ptdata in powertoollist )
			{
				typeid_current = ptdata.TypeID.ID;
				if (!dictNewPowerToolList.Contains(typeid_current))
				{
					typelist_todelete.Add(typeid_current);
				}
			}
	
			//get list of powertools to be added
			//for all the PowerToolList (tools checked in WHM), 
			//build the typelist_toadd by checl if current powertool's typeid is in the existing list (powertoollist), if not, 
			//then add it to the list to add
			ArrayList typelist_toadd = new ArrayList();
			// Additions come from config.PowerToolList, not the parameter, so Destroy still
			// re-adds configured tools missing from the current list.
			if (config.PowerToolList != null)
			{
				foreach (int typeid in config.PowerToolList)
				{
					if (!dicttable.Contains(typeid))
					{
						// Dependencies are checked for new tools only and before the transaction
						// opens, so an unmet dependency throws before any row changes.
						CheckDependingList(typeid);	
						typelist_toadd.Add(typeid);
					}
				}
			}

			OUKey ou = virtualService.Data.OUID;
			DBManager dbm = GetDBConnection();
			// Deletions and insertions are queued and applied in one transaction, so the tool list
			// changes fully or not at all.
			dbm.beginTransaction();
			try
			{
				//delete the powertools that need to be deleted
				//foreach powertool in typelist_todelete,
				// first get type id
				// get the pid from dict table
				// delete the entry  with pid and ou
				PowerToolData ptd;
				foreach (int typeid in typelist_todelete)
				{
					ptd = (PowerToolData)dicttable[typeid];
					DeleteQ_PowerToolData(dbm, ou, ptd.PTID);
				}
				//insert the powertools that need to be added
				//foreach powertool in typelist_toadd,
				// default values for INSTCOUNT AND STATUS
				foreach (int typeid in typelist_toadd)
				{
					InsertQ_PowerToolData(dbm, ou, typeid);
				}

				dbm.commitTransaction();
			}
			catch
			{
				dbm.rollbackTransaction();
				throw;
			}
		}

		private void InsertQ_PowerToolData(DBManager dbm, OUKey ouid, int typeid)
		{
			PowerToolData insert = new PowerToolData();
			insert.OUID = ouid;
			insert.TypeID = new PowerToolTypeKey(typeid);
			insert.insertQ(dbm);
		}

		private void DeleteQ_PowerToolData(DBManager dbm, OUKey ouid, PowerToolKey2 ptkey)
		{
			DBManager.SearchString search = new DBManager.SearchString(ouid.WhereClause);
			search.AddWhere(ptkey.WhereClause);
			dbm.QueueRequests(new DBManager.Delete(PowerToolData.TABLE_NAME, search));
		}

		private void CheckDependingList(int typeid)
		{
			//get the depending list of the PowerTool given a Type ID
			PowerToolTypeData ptypedata = GetPowerToolTypeData(new PowerToolTypeKey(typeid));
			string configvalue;
			Hashtable hash_configlist = new Hashtable();

			StringReader stream = new StringReader(ptypedata.DependingList);
			XmlDocument doc	= new XmlDocument();
			// External entity resolution is disabled while parsing the stored dependency list.
			doc.XmlResolver = null;
			doc.Load(stream);

			XmlNode root = doc.SelectSingleNode("/dependinglist");
			PowerToolDependingList dependlist = new PowerToolDependingList(root);

			//for each PowerTool's dependency service, check if the service exists
			//and check its configuration
			foreach (string servicecomponent in dependlist.scht.Keys)
			{		
				if (!CheckVirtualServiceComponent(servicecomponent))
				{
					throw new Exception("Powertool depends on "+servicecomponent +" which is not selected");
				}

				//if the service exists, then check the configuration value
				hash_configlist = (Hashtable)dependlist.scht[servicecomponent];
				foreach (string configname in hash_configlist.Keys)
				{
					configvalue = (string)hash_configlist[configname];
					CheckVirtualServiceComponentConfig(configname,configvalue);
				}
			}
		}
		
		/// <summary>
		/// Check whether the virtual service component is part of the virtual service
		/// </summary>
		/// <param name="servicecomponent"></param>
		/// <returns>servicecomponent exists or not</returns>
		private bool CheckVirtualServiceComponent(string servicecomponent)
		{
			VirtualServiceComponentData[] vslist = vsi.VirtualServiceComponents;
			foreach (VirtualServiceComponentData vs in vslist)
			{
				if (vs.ComponentName == servicecomponent )
				{					
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checking configuration value 
		/// And these are done by calling plugin that handles on this parameter
		/// e.g. check version of apache, or .net
		/// </summary>
		/// <param name="configName"></param>
		/// <param name="configValue"></param>
		private void CheckVirtualServiceComponentConfig(string configName, string configValue)
		{
			switch (configName)
			{
				case "EnableDotNet":
					// An absent EnableDotNet import is treated as satisfied; the ASPNetVersion
					// check has no such guard.
					if ((IsDotNetEnabled != null) && !IsDotNetEnabled())
					{
						throw new Exception("Tool selected in powertool requires .Net enabled");
					}
					break;
				case "ASPNetVersion":
					if (ASPDotNetVersion() != configValue)
					{
						throw new Exception("Tool selected in powertool requires ASP.Net version: " + configValue);
					}
					break;
			}
		} 
		#region functions to get Powertool data from database


		[SvcMethod (UpdateMode.None), ActionLogVerbose("MSGID_WVH_28409E5E")]
		public PowerToolData[] GetPowerToolsList( SearchObject search )
		{
			DBManager dbm = GetDBConnection();
			if ( search == null )
				search = new SearchObject();

			search.AddComparison("OUID", virtualService.Data.OUID.ID);
			DataSelect dbs = new DataSelect( 
				new DBManager.TableSpec(PowerToolData.VIEW_NAME,null), 
				search, 
				typeof(PowerToolData));

			dbm.ExecuteBatch(dbs);

			return (PowerToolData[])dbs.result;
		}

		[Import("HandlePowertoolsVirtualDirectoryList", PluginType.Strategy, "w3svc")]
		public string PowertoolsVirtualDirectoryList(int ouid)
		{	
			string directoryList = "";
			SearchObject search = new SearchObject();
			search.AddComparison("OUID", ouid);
			PowerToolInstanceData[] plist = GetPowerToolInstanceDataList(search);
			
			// Returns a comma-separated list of url_path values, e.g. "blog,forum", skipping tools
			// named "gallery" in any letter case; empty when there are none.
			if(plist.Length > 0)
			{
				foreach (PowerToolInstanceData ptid in plist)
				{
					IDictionary dict = MinonexFormatter.Deserialize(ptid.InstanceData) as IDictionary;
					if (ptid.Name.ToLower() != "gallery")
					{
						string directory = (string)dict["url_path"];
						if (directoryList.Length>0)
						{
							directoryList = directoryList + "," + directory;
						}
						else
						{
							directoryList = directory;
						}
					}
				}
			}
				
			return directoryList;
		}
		[Import("HandleCheckForPowertools", PluginType.Strategy, "w3svc")]
		public bool CheckForPowertools(int ouid, string dependency)
		{	
			SearchObject search = new SearchObject();
			search.AddComparison("OUID", ouid);

			bool returnValue = false;
			PowerToolData[] powerToolData = GetPowerToolsList(search);
			if(powerToolData.Length>0)
			{
				// True only for dependency "dotnet" when the site has a tool named exactly
				// "dotnetnuke" or "CommunityServer"; any other dependency value gives false.
				if (dependency == "dotnet")
				{
					foreach(PowerToolData powerTool in powerToolData)
					{
						if(powerTool.Name =="dotnetnuke" ||  powerTool.Name=="CommunityServer")
						{
							returnValue = true;
						}
					}
				}
			}
			return returnValue;	
		}

		[SvcMethod(UpdateMode.None), ActionLogVerbose("MSGID_WVH_37CE7D00")]
		public EDictionary[] GetPowerToolsListAsDictionary(SearchObject search)
		{
			PowerToolData[] powerToolData = GetPowerToolsList(search);
			ArrayList powerToolDictList = new ArrayList();

			foreach (PowerToolData ptd in powerToolData)
			{
				EDictionary dict = new EDictionary();
				dict["Version"] = ptd.Version;
				dict["DisplayName"] = ptd.DisplayName;
				dict["Description"] = ptd.Description;
				dict["IconMimeType"] = ptd.IconMimeType;
				dict["URL"] = ptd.URL;
				dict["Status"] = ptd.Status;
				dict["InstanceCount"] = ptd.InstanceCount;
				// add the above dictionary in the dict
				powerToolDictList.Add(dict);
			}

			// convert the powerToolDictList arraylist to dictionary[]
			return (EDictionary[])powerToolDictList.ToArray(typeof(EDictionary));
		}

		[ActionLogVerbose("MSGID_WVH_37CE7D00"), SvcMethod(UpdateMode.None)]
		public EDictionary GetProvisionedPowerToolsListAsDictionary()
		{
			SearchObject search = new SearchObject();
			search.AddComparison("OUID", virtualService.Data.OUID.ID);
			PowerToolData[] powerToolData = GetPowerToolsList(search);
			EDictionary dict = new EDictionary();

			foreach (PowerToolData ptd in powerToolData)
			{
				// Add throws if two provisioned tools share a name.
				dict.Add(ptd.Name, ptd);
			}

			return (EDictionary)dict;
		}

		[SvcMethod(UpdateMode.None), ActionLogVerbose("MSGID_WVH_29615420")]
		public PowerToolInstanceData[] GetPowerToolInstanceDataList(SearchObject search)
		{
			DBManager dbm = GetDBConnection();
			if ( search == null )
				search = new SearchObject();

			search.AddComparison("OUID", virtualService.Data.OUID.ID);
			DataSelect dbs = new DataSelect( 
				new DBManager.TableSpec(PowerToolInstanceData.VIEW_NAME,null), 
				search, 
				typeof(PowerToolInstanceData));

			dbm.ExecuteBatch(dbs);

			return (PowerToolInstanceData[])dbs.result;
		}

		[ActionLogVerbose("MSGID_WVH_24005E4"), SvcMethod(UpdateMode.None)]
		public PowerToolInstanceData GetPowerToolInstanceData(PowerToolInstanceKey key)
		{
			return GetPowerToolInstanceData(key, false);
		}

		protected PowerToolInstanceData GetPowerToolInstanceData(PowerToolInstanceKey key, bool forUpdate)
		{
			DBManager dbm = GetDBConnection();

			OUKey ouid = virtualService.Data.OUID;
			DBManager.SearchString where = new DBManager.SearchString(ouid.WhereClause);
			where.AddWhere(key.WhereClause);

			DBManager.TableSpec ts = new DBManager.TableSpec(
				PowerToolInstanceData.VIEW_NAME, (forUpdate ? "(UPDLOCK)" : null));

			PowerToolInstanceData data = new PowerToolInstanceData();
			dbm.ExecuteBatch( 
				new SingleDataSelect(ts, where, data) );

			return data;
		}

		/// <summary>
		/// Get the icon, the return PowerToolImage is specific for PT because
		/// there is no backend icon table to stream the icon to the frontend
		/// </summary>
		/// <param name="key">PowerTool Type key<see cref="Minonex.Services.PowerTools.PowerToolTypeKey"/> object</param>
		/// <returns><see cref="Minonex.Services.PowerTools.PowerToolImage"/> object</returns>
		[SvcMethod(UpdateMode.None), ActionLogVerbose("MSGID_WVH_37C52CD1")]
		public PowerToolImage GetPowerToolImage( PowerToolTypeKey key )
		{
			DBManager dbm = GetDBConnection();
			DBManager.SearchString where = new DBManager.SearchString(key.WhereClause);

			string tableName = PowerToolTypeData.TABLE_NAME;

			PowerToolImage returnValue = new PowerToolImage();
			returnValue.MimeType = "image/gif";
			returnValue.Data = dbm.getLargeObject(tableName, where, "Icon");
			// Returns null when no icon is stored; the MIME type is always reported as
			// "image/gif".
			if (returnValue.Data != null) return returnValue;
			else return null;
		}

		[SvcMethod(UpdateMode.None), ActionLogVerbose("MSGID_WVH_249E3A35")]
		public PowerToolXMLData GetPowerToolXMLData(PowerToolTypeKey key)
		{
			DBManager dbm = GetDBConnection();
			DBManager.SearchString where = new DBManager.SearchString(key.WhereClause);
			string tableName = PowerToolTypeData.TABLE_NAME;

			string data = dbm.singleSelect(tableName, "Data", where) as string;
			if(data==null)
				return null;
			return new PowerToolXMLData(new StringReader(data));
		}

		[SvcMethod(UpdateMode.None), ActionLogVerbose("MSGID_WVH_1D1663BF")]
		public PowerToolTypeData GetPowerToolTypeData(PowerToolTypeKey typeid)
		{
			DBManager dbm = GetDBConnection();
			DBManager.SearchString where = new DBManager.SearchString(typeid.WhereClause);
			DBManager.TableSpec ts = new DBManager.TableSpec( PowerToolTypeData.TABLE_NAME, null);

			PowerToolTypeData data = new PowerToolTypeData();
			dbm.ExecuteBatch( 
				new SingleDataSelect(ts, where, data) );

			return data;
		}
		#endregion

		#region functions for Install, Edit and Uninstall
		[SvcMethod(UpdateMode.None)]
		[ActionLog("MSGID_WVH_2137E80B")]
		public void Install(PowerToolTypeKey typeid, SiteInfo siteinfo, IDictionary instance_conf)
		{
			//if any of the selected tool in powertool is disabled, the install would fail
			IsPowerToolDisabled(typeid.ID);

			//get the database connection
			DBManager dbm = GetDBConnection();
			
			//get the PTXML, which contains instance infomation, 
			//dependency list, content dir and data dir
			PowerToolXMLData data = GetPowerToolXMLData(typeid);
			// fill in site properties given the siteinfo object
			FillSiteProperties(siteinfo, data);

			// IsDotNetEnabled and ASPDotNetVersion are optional imports but are called here
			// without a null check, unlike in CheckVirtualServiceComponentConfig.
			if (IsDotNetEnabled())
			{
				instance_conf.Add("ASPNetVersion", ASPDotNetVersion());
			}
			else
			{
				instance_conf.Add("ASPNetVersion", "");
			}
			bool isMySQLPowerTool = false;
			bool isMSSQLPowerTool = false;

			//if databases are greater than quota, during instance install
			//it fails during creating database
			foreach (string servicecomponent in data.DependingList.scht.Keys)
			{
				if (servicecomponent == "mysql" && TotalMySQLDatabaseCount != null && CurrentMySQLDatabaseCount != null)				
				{
					//if the database quota is used up, throw exception
					if (TotalMySQLDatabaseCount() == CurrentMySQLDatabaseCount())
					{
						throw new Exception("Creating MySQL database failed since database Quota exceeded");
					}

					// The flag is set only when both count delegates were imported, so the "Add"
					// notification below is skipped otherwise, even if UpdateMySQLConfig exists.
					isMySQLPowerTool = true;
				}

				if (servicecomponent == "mssql" && TotalMSSQLDatabaseCount != null && CurrentMSSQLDatabaseCount != null)				
				{
					if (TotalMSSQLDatabaseCount() == CurrentMSSQLDatabaseCount())
					{
						throw new Exception("Creating Microsoft SQL Server 2005 database failed since database Quota exceeded");
					}
					isMSSQLPowerTool = true;
				}
			}

			//call install in toollib to install the powertool instance
			//then  update database
			_RemoteObject.Install(data.Key, siteinfo, instance_conf);

			if (isMySQLPowerTool && UpdateMySQLConfig != null)
			{
				UpdateMySQLConfig((string)instance_conf["dbname"], "Add");
			}
			if (isMSSQLPowerTool && UpdateMSSQLConfig != null)
			{
				UpdateMSSQLConfig((string)instance_conf["dbname"], "Add");
			}

			string instConfig = MinonexFormatter.Serialize(instance_conf);
			// update the database table PowerToolInstance
			PowerToolInstanceData insert= new PowerToolInstanceData();
			insert.OUID= siteinfo.Site.OUID;
			insert.OUName = siteinfo.Site.Name;
			insert.TypeID = typeid;
			insert.InstanceDescription = instance_conf["inst_description"] as string;
			insert.InstanceData = instConfig;
			// The insert is not in a transaction; if it fails after the remote install succeeded,
			// the installed files and database have no instance record.
			insert.insert(dbm);
			// After install, tools on this runtime version get the version handler with false,
			// matching the mapping in HandleASPNetVersionChangeAfterUpdate for the same string.
			if (ASPDotNetVersion() == "2.0.50727.0")
			{
				_RemoteObject.HandleASPNetVersionChange(data.Key, siteinfo, instance_conf, false);
			}
		}

		[SvcMethod(UpdateMode.None)]
		[ActionLog("MSGID_WVH_1F0297F7")]
		public void Edit(PowerToolInstanceKey ptikey,SiteInfo siteinfo, IDictionary instance_conf)
		{
			DBManager dbm = GetDBConnection();
			// The instance row is read with an update lock inside the transaction, so concurrent
			// edits of the same instance are serialized until commit or rollback.
			dbm.beginTransaction();
			try
			{
				//get the PowerTool instance data, 
				PowerToolInstanceData data2 = GetPowerToolInstanceData(ptikey, true);

				IDictionary instance_conf_editfromDB;
				if(data2.InstanceData == null)
					instance_conf_editfromDB = new Hashtable();
				else
					instance_conf_editfromDB = MinonexFormatter.Deserialize(data2.InstanceData) as IDictionary;

				// Incoming values overwrite stored keys one by one; keys absent from instance_conf
				// keep their stored values, so a partial dictionary is enough to edit.
				IDictionaryEnumerator en =  instance_conf.GetEnumerator();
				while ( en.MoveNext() )							
				{
					instance_conf_editfromDB[en.Key] = en.Value;
				}

				PowerToolXMLData toolXml=new PowerToolXMLData(data2);
				_RemoteObject.Edit(toolXml.Key, siteinfo, instance_conf_editfromDB);

				//update the database table PowerToolInstance
				string instConfig = MinonexFormatter.Serialize(instance_conf_editfromDB);	
				data2.InstanceData = instConfig;
				data2.set(dbm);

				// commit the database transaction and thereby make the update effective
				dbm.commitTransaction();
			}
			catch
			{
				dbm.rollbackTransaction();
				throw;
			}
		}

		[SvcMethod(UpdateMode.None)]
		[ActionLog("MSGID_WVH_35446CD5")]
		public void Uninstall(PowerToolInstanceKey ptikey , SiteInfo siteinfo)
		{
			DBManager dbm = GetDBConnection();
			//get the PowerTool instance data
			PowerToolInstanceData data2 = GetPowerToolInstanceData(ptikey, false);
		
			//get PowerToolXMLData, 
			PowerToolXMLData data_toolXML = new PowerToolXMLData(data2);

			//get instance_conf_editfromDB,should contain dbname
			IDictionary instance_conf_editfromDB = MinonexFormatter.Deserialize(data2.InstanceData) as IDictionary;

			dbm.beginTransaction();
			try
			{
				//delete that instance from the database
				OUKey ouid = virtualService.Data.OUID;
				DBManager.SearchString where = new DBManager.SearchString(ouid.WhereClause);
				where.AddWhere(ptikey.WhereClause);
				// The row is deleted before the remote uninstall, inside the transaction, so a
				// failing uninstall rolls the deletion back and the record stays.
				dbm.delete(PowerToolInstanceData.TABLE_NAME, where);

				//call uninstall in toollib to remove the powertool instance
				_RemoteObject.Uninstall(data_toolXML.Key, siteinfo, instance_conf_editfromDB);
				// Only the first database dependency found is released: the loop breaks after
				// "mysql" or "mssql", whichever comes first in key order, so a tool depending on
				// both releases only one.
				foreach (string servicecomponent in data_toolXML.DependingList.scht.Keys)
				{
					if (servicecomponent == "mysql")
					{
						if (UpdateMySQLConfig != null)
						{
							UpdateMySQLConfig((string)instance_conf_editfromDB["dbname"], "Del");
						}
						// The break fires even when the delegate is absent, so nothing further is
						// released.
						break;
					}

					if (servicecomponent == "mssql")
					{
						if (UpdateMSSQLConfig != null)
						{
							UpdateMSSQLConfig((string)instance_conf_editfromDB["dbname"], "Del");
						}
						break;
					}
				}
				// commit the database queue and thereby make the deletion effective
				dbm.commitTransaction();
			}
			catch
			{
				dbm.rollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// Pass along generic site properties 
		/// </summary>
		/// <param name="siteinfo"></param>
		/// <param name="ptdata"></param>
		private Hashtable FillSiteProperties(SiteInfo siteinfo, PowerToolXMLData ptdata)
		{
			// The built table is returned, but Install ignores the return value, so these
			// properties do not reach instance_conf.
			Hashtable newInstanceData = new Hashtable();
			// Site props
			newInstanceData.Add("SiteName", siteinfo.Site.Name) ;
			
			// MSSql Specific
			newInstanceData.Add("TrustedConnection", 1);
			// The anonymous user name is "W#" followed by the site's OUID, e.g. OUID 42 gives
			// "W#42".
			newInstanceData.Add("AnonymousUserName", "W#"+siteinfo.Site.OUID.ID);
			newInstanceData.Add("SQLServerIP", "(local)");
			
			UserData adminData = GetMainAdminData(siteinfo.Site.OUID);
			newInstanceData.Add("AdminUserName",adminData.UserName);
			
			// Gets the site IIS specific props
			// Index
			newInstanceData.Add("Index", IISIndex());
			newInstanceData.Add("URL", SiteURL());
			newInstanceData.Add("homedir",HomeDirectory());
			newInstanceData.Add("ToolXML",ptdata);
			
			return newInstanceData;
		}
		#endregion

		[SvcMethod(UpdateMode.None), ActionLogVerbose("MSGID_WVH_9A566DC")]
		public IDictionary GetInstanceConfiguration(PowerToolTypeKey key, SiteInfo siteinfo)
		{			
			PowerToolXMLData toolXML = GetPowerToolXMLData(key);
			return _RemoteObject.GetInstanceConfiguration(toolXML.Key, siteinfo);
		}

		//This can be called from both deploy and edit: in the deploy we need to rollback the function
		[Import("HandleASPNetVersionChangeAfterUpdate", PluginType.Strategy, "w3svc")]
		public void HandleASPNetVersionChangeAfterUpdate(string ASPDotNetVersion)
		{
			// Dependency checks run before any instance is touched, so an unmet dependency aborts
			// the change without altering instances.
			foreach (int typeid in config.PowerToolList)
			{
				CheckDependingList(typeid);	
			}

			PowerToolInstanceData[] plist = GetPowerToolInstanceDataList(null);
			bool isV2;
			IDictionary prevData = new Hashtable();

			// The version string is mapped inversely: when the new runtime version equals
			// "2.0.50727.0" the flag passed on is false, and for any other value it is true. The
			// rollback below passes the negation.
			if (ASPDotNetVersion == "2.0.50727.0")
			{
				isV2 = false;
			}
			else
			{
				isV2 = true;
			}

			ArrayList arr = new ArrayList();
			arr.Add(vsi);
			SiteInfo si = new SiteInfo(siteData, (VirtualServiceInfo[])arr.ToArray(typeof(VirtualServiceInfo)));

			EDictionary provisionedPowerTools = GetProvisionedPowerToolsListAsDictionary();

			foreach (PowerToolInstanceData removableInst in plist)
			{
				// Do not update powertools which is not to be provisioned
				// For o-click install we do not wish to call the PowerToolLib
				if (!((PowerToolData)provisionedPowerTools[removableInst.Name]).Status)
				{
					PowerToolInstanceData data2 = GetPowerToolInstanceData(removableInst.InstanceID, false);
					PowerToolXMLData toolXml = new PowerToolXMLData(data2);

					IDictionary instConfig = MinonexFormatter.Deserialize(data2.InstanceData) as IDictionary;
					//check if the powertool instance is already has dependency on dotnet, then only updated it
					if (((Hashtable)toolXml.DependingList.scht["w3svc"]).Contains("EnableDotNet"))
					{
						try
						{
							_RemoteObject.HandleASPNetVersionChange(toolXml.Key, si, instConfig, isV2);
							// prevData is keyed by InstanceDescription, so two instances with the
							// same description make Add throw, which is then handled as a failure
							// and triggers the rollback.
							prevData.Add(removableInst.InstanceDescription, removableInst);
						}
						catch
						{
							// Rollback path: every instance already switched in this call is
							// switched back with the opposite flag, then the original exception is
							// rethrown. The instance that failed is not in prevData, so it is not
							// reverted.
							foreach (object obj in prevData.Values)
							{
								PowerToolInstanceData data = (PowerToolInstanceData)obj;
								data2 = GetPowerToolInstanceData(data.InstanceID, false);
								toolXml = new PowerToolXMLData(data2);

								instConfig = MinonexFormatter.Deserialize(data2.InstanceData) as IDictionary;
								if (((Hashtable)toolXml.DependingList.scht["w3svc"]).Contains("EnableDotNet"))
								{
									_RemoteObject.HandleASPNetVersionChange(toolXml.Key, si, instConfig, !isV2);
								}
							}
							throw;
						}
					}

				}
			}

		}
	}
}
