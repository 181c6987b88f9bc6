/*
 * Creates and deletes Microsoft SQL Server databases on a hosting site through the backend
 * provisioning engine. Provision and Destroy first log in with the shared command-line credentials
 * under the Customer role, then pass the request node to CreateDatabase or DeleteDatabase. Each
 * helper reads the site and database names from the request and looks up the site. It then invokes
 * a named service method on the first component called "mssql" within each of the site's services.
 * The other interface operations do nothing.
 */
using System;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.Backend;
using Minonex.Client;
using Minonex.WVH;
using Minonex.ResourceManager;
using System.Security.Cryptography;
		
namespace Minonex.WinPro.CLI
{
	/// <summary>
	/// Summary description for MSSQLDatabase.
	/// </summary>
	public class MSSQLDatabase : IObjectOperations
	{
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public MSSQLDatabase()
		{
		}
		#endregion

		#region Provision
		public void Provision(EXMLNode root)
		{
			LocalLog.Log("Inside Add Database");

			string username = Operation.UserName;			
			string userpass = Operation.UserPass;				

			LoginRole[] roles = new LoginRole[] {LoginRole.Customer};
			// The login comes before CreateDatabase so that its backend calls run under this
			// session.
			Backend.LogIn(username, userpass, roles);			
			
			LocalLog.Log("login done");
			CreateDatabase(root);			
		}
		#endregion
		
		#region Destroy
		public void Destroy(EXMLNode root)
		{
			LocalLog.Log("Inside Delete Database");

			string username = Operation.UserName;			
			string userpass = Operation.UserPass;				

			LoginRole[] roles = new LoginRole[] {LoginRole.Customer};
			Backend.LogIn(username, userpass, roles);			

			LocalLog.Log("login done");
			DeleteDatabase(root);			
		}
		#endregion
		
		#region UpdateItems
		/// <summary>
		/// Updating, querying, exporting and importing databases are not handled; these four calls
		/// return without doing anything.
		/// </summary>
		public void UpdateItems(EXMLNode root)
		{}
		#endregion 

		#region GetInfo
		public void GetInfo(EXMLNode root)
		{}
		#endregion

		#region Export
		public void Export(EXMLNode root)
		{}
		#endregion

		#region Import
		public void Import(EXMLNode root)
		{}
		#endregion

		#region CreateDatabase
		private void CreateDatabase(EXMLNode root)
		{
			string dbname				= "";
			dbname								= Operation.GetPropertyValue(root, "databasename");
			string sitename				= Operation.GetPropertyValue(root, "sitename");
			SiteInfo siteinfo			= new SiteInfo();
			siteinfo					=  Backend.ProvEngine.GetSiteInfo(new OUKey(sitename));
			// When the site lookup returns null, the method returns without any output.
			if(siteinfo != null)
			{
				// The stored name is prefixed with the site name, with dots turned into
				// underscores: site "example.com" and database "shop" give
				// "example_com_db___shop".
				dbname					= sitename.Replace(".", "_") + "_db___" + dbname;
				foreach(VirtualServiceInfo virtualserviceinfo in siteinfo.Services)
				{
					foreach(VirtualServiceComponentData virtualcompdata in virtualserviceinfo.VirtualServiceComponents)
					{
						if( virtualcompdata.Name == "mssql" )
						{
							object[] arg = new object[]{dbname};
							try
							{
								Backend.ProvEngine.InvokeSvcMethodOnSite(new VirtualServiceComponentKey(virtualcompdata.VirtualServiceComponentID.ID), "AddMSSQLDatabase", arg);
								LocalLog.Log("Database created");
							}
							catch (Exception e)
							{
								// Failures go straight to the console rather than through
								// LocalLog, so they show even in quiet mode.
								Console.WriteLine("Cannot create database." + e.Message);
							}
							// This break leaves only the inner loop, so later services on the site
							// are still searched for their own "mssql" component.
							break;
						}
						else
						{
							continue;
						}
					}//end inner for
				}//end outer foreach
			}//end if
		}//end CreateDatabase
		#endregion

		#region DeleteDatabase
		private void DeleteDatabase(EXMLNode root)
		{
			string dbname = "";
			dbname								= Operation.GetPropertyValue(root, "databasename");
			string sitename				= Operation.GetPropertyValue(root, "sitename");
			SiteInfo siteinfo			= new SiteInfo();
			siteinfo					= Backend.ProvEngine.GetSiteInfo(new OUKey(sitename));
			if(siteinfo != null)
			{
				foreach(VirtualServiceInfo virtualserviceinfo in siteinfo.Services)
				{
					foreach(VirtualServiceComponentData virtualcompdata in virtualserviceinfo.VirtualServiceComponents)
					{
						if( virtualcompdata.Name == "mssql" )
						{
							object[] arg			= new object[]{dbname};
							try
							{
								// Deletion requires the component's EnableDBMgmt setting to parse
								// as true. A missing value throws here, and a non-boolean string
								// makes bool.Parse throw; the catch below reports both.
								if((virtualcompdata.config["EnableDBMgmt"] == null) || !bool.Parse((virtualcompdata.config["EnableDBMgmt"]).ToString()))
								{
									throw new Exception("Microsoft SQL Server 2005 Database Management is not enabled for this site.");
								}
								else
								{
									Backend.ProvEngine.InvokeSvcMethodOnSite(new VirtualServiceComponentKey(virtualcompdata.VirtualServiceComponentID.ID), "DeleteMSSQLDatabase", arg);
									LocalLog.Log("Database deleted");
								}
							}
							catch (Exception e)
							{
								Console.WriteLine("Cannot delete database." + e.Message);
							}
							break;
						}
						else
						{
							continue;
						}
					}//end inner for
				}//end outer foreach
			}//end if
		}
		#endregion
	}
}
