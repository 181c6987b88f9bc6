using Minonex.Lib.WVH;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.PEConnection;
using System;
using System.Management;
using Minonex.WVH;
using Microsoft.Win32;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;

namespace NetworkConfigurationLib
{
	/// <summary>
	/// Summary description for SimpleConnection.
	/// </summary>
	public class SimpleConnection{
		private Minonex.PEConnection.ProvEngineConn pe;
		private string user;
		private string password;
		public SimpleConnection(string user, string password, string child)	{
			pe = new Minonex.PEConnection.ProvEngineConn();
			pe.SetLoginInfo(user, password, null, true);
			this.user = user;
			this.password = password;
		}
		public void LogOut(){
			pe.Logout();
			pe =null;
		}
		public static void UpdateDBComputerName() 
		{
			try
			{
				string newName = Environment.MachineName;
				string connstr = "Data Source=" + newName + ";Trusted_Connection=Yes";
				SqlConnection sqlcon = new SqlConnection(connstr);
				string sqlcmd = "select Name from Minonex_ResourceManager.dbo.Role where RoleTypeId=1";
				SqlCommand sqlcom = new SqlCommand(sqlcmd, sqlcon);
				sqlcom.CommandText = sqlcmd;
				sqlcon.Open();
				object oldname = sqlcom.ExecuteScalar();
				// Role type 1 holds the server's own computer name. When the machine was renamed,
				// the role and the matching OU row are both renamed so they stay in step.
				if (newName!=oldname.ToString())
				{
					string cmd = "Update Minonex_ResourceManager.DBO.Role set Name=@newName where RoleTypeId=1";
					sqlcom.CommandText = cmd;
					sqlcom.Parameters.AddWithValue("@newName", newName);
					sqlcom.ExecuteNonQuery();
					cmd = "Update Minonex_WVH_Configuration.DBO.OU set ShortName=@newName, Name=@newName where shortname=@oldName";
					sqlcom.CommandText = cmd;
					// The command object is reused, so @newName from the first update is still
					// bound and serves the second statement too.
					sqlcom.Parameters.AddWithValue("@oldName", oldname.ToString());
					sqlcom.ExecuteNonQuery();
				}
			}
			catch
			{
			}
			
		}
		public void SetRedirect(string newServerFQDN)
		{
			try
			{
				// Set IIS defualt web site's redirect url
				string iisStr="IIS://LocalHost/w3svc/1/ROOT";
				string filename="";
				DirectoryEntry obDir = new DirectoryEntry(iisStr);
				PropertyValueCollection collection = obDir.Properties["Path"];
				if(collection!=null&&collection.Count>0)
				{
					filename = collection[0] + @"\default.asp";
				}
				// The default web site's root page becomes a redirect to the admin pages on the
				// new host name, using HTTPS.
				string url ="<html><body><%response.redirect(\"https://" + newServerFQDN + "/admin\")%></body></html>";
				StreamWriter sw=new StreamWriter(filename, false);
				sw.WriteLine(url);
				sw.Close();
			}
			catch 
			{
			}
		}
		public bool ChangeServerIP(string newServerIP, string newServerFQDN)
		{
			string OldServerIP=GetServerIPAddress();
			string OldServerFQDN=GetServerFQDN().ToLower();
			// A host-name change rebuilds the forward zone under the new name, and that rebuild
			// already writes the new IP. A change of IP alone only rewrites the A records in the
			// existing zone.
			if(OldServerFQDN!=newServerFQDN)
			{
				updateDB(newServerFQDN);
				configureMysql(OldServerFQDN, newServerFQDN); 
				// The registry is read again here instead of using OldServerFQDN. OldServerFQDN
				// was lower-cased, while zone names are compared case-sensitively in
				// GetAllDNSRecords.
				CopyDNSFQDNZone(GetServerFQDN(), newServerFQDN, newServerIP);
				configureDNS(OldServerFQDN, newServerFQDN, newServerIP);
			}
			else
			{
				if(OldServerIP!=newServerIP)
				{
					UpdateDNSFQDNZone(GetServerFQDN(), OldServerIP, newServerIP);
		
				}
			}
			if(OldServerIP!=newServerIP)
			{
				ConfigureW3svc_DWS(newServerIP);
			}
			// This runs on every call, even when neither IP nor FQDN changed. It then rewrites the
			// reverse zone in place.
			CopyDNSRevZone(OldServerIP, newServerIP, OldServerFQDN, newServerFQDN);

			// A failure in the mail add-on script must not stop the site and tool updates that
			// follow.
			try
			{
				ConfigureMail(OldServerIP, newServerIP, OldServerFQDN, newServerFQDN);
			}
			catch
			{
			}

			// Site updates run after DNS and IIS so that the new address already resolves when
			// hosting services are reconfigured.
			if(OldServerIP!=newServerIP)
			{
				UpdateSites(OldServerIP, newServerIP);
				//Set Server IP for all sites
				UpdateTools(OldServerIP , newServerIP);
			}
			if(OldServerFQDN!=newServerFQDN)
			{
				UpdateSitesFQDN(OldServerFQDN, newServerFQDN);
				UpdateTools(OldServerFQDN, newServerFQDN);
			}
			return true;
		}	
		/*
		 * To update tools accross all VS's If Target or Help Target contains OldServerIP or OldServerFQDN
		 * This happens when client switches from IP to FQDN or vice versa
		 */
		private void UpdateTools(string Old,string New)
		{
			string t,h;
			t="";
			h="";
			SearchObject s=new SearchObject();
			Comparison c1,c2;
			c1=new Comparison("Target", CompareType.LIKE , "%"+Old+"%");
			c2=new Comparison("HelpTarget", CompareType.LIKE , "%"+Old+"%");
			CompositeComparison cc=new CompositeComparison(new Comparison[] { c1, c2 },CompositeComparison.ComparisonType.OR);
			s.AddComparison(cc);
			DataTable dt=pe.GetDBToolsList("", s);
			foreach(DataRow dr in dt.Rows)
			{
				t=dr["target"].ToString();
				h=dr["helptarget"].ToString();
				t=t.Replace(Old,New);
				h=h.Replace(Old,New);
				DatabaseToolsData dbDd=new DatabaseToolsData();									
				dbDd.ToolName=dr["toolname"].ToString();
				dbDd.ToolType=dr["tooltype"].ToString();
				dbDd.Target=t;
				dbDd.Helptarget=h;
				dbDd.ID=new DatabaseToolsKey(int.Parse(dr["id"].ToString()));									
				dbDd.SystemGenerated = int.Parse(dr["systemGenerated"].ToString());
				pe.EditDatabaseTool(dbDd, "edit");
			}
		}
		/*
		 * This function will search thru the components in all virtual services
		 * which are configured for a vs in our server and will update the component if the 
		 * the component is w3svc 
		 */
		private void UpdateSites(string OldServerIP, string NewServerIP)
		{
            // Get All Sites Using Super Administrator
            SearchObject so =new SearchObject();
            SiteDataList sdl=pe.GetSiteDataList(so);
            foreach(SiteData sd in sdl.sites)
            {
                OUKey ouk=new OUKey(sd.OUID);
                SiteInfo si=pe.GetSiteInfo(ouk);
                VirtualServiceInfo[] serv=new VirtualServiceInfo[si.Services.Length];
                int j=0;
                foreach(VirtualServiceInfo vsi in si.Services)
                {                                   
                    // Only name-based WebHosting services bound to the old shared IP are moved.
                    // IP-based sites keep their own addresses.
                    if(vsi.Name=="WebHosting" && !(bool)vsi.VirtualService.config["IsIpbased"] && (string)vsi.VirtualService.config["ip"]==OldServerIP)
                    {
                        vsi.VirtualService.config["ip"]=NewServerIP;
                        vsi.VirtualService.config["ChangeIPNotification"] = true;
                        vsi.VirtualService.config["GlobalChangeIPNotification"] = true;
                        // serv is sized for every service on the site, but only the first j slots
                        // are filled. Unused slots stay null when the array is passed on.
                        serv[j]=vsi;
                        j++;
                    }					
                }
                if(j>0)
                try
                {
                    pe.SiteUpdateServices(ouk,serv);
                    }
                catch 
                {
                }
            }

            // Get All Resellers
            ResellerInfoList ril=pe.GetResellerInfoList(so);
            ResellerInfo[] Res=ril.resellers;
            DBManager DbManager = new DBManager(System.Environment.MachineName,Constants.WVHDB);
            DbManager.connect();
            for(int i=0; i<Res.Length; i++)
            {
                ResellerData resell=Res[i].Reseller;
                SearchObject search =new SearchObject();
                search.AddComparison("OUID", resell.OUID.ID);
                try
                {
                    // The provisioning engine only lists a reseller's own sites, so the session
                    // switches to each reseller's login. The password is read and decrypted from
                    // the User table of the configuration database.
                    string user_password=DbManager.singleSelect("\"User\"","EPassword",search) as string;
                    user_password=Util.SimpleDecrypt(user_password,Util.USERPWD_KEY);
                    string user_name= DbManager.singleSelect("\"User\"","UserName",search) as string;
                    char[] aChar = new char[1]{'@'};
                    string[]	tempname=user_name.Split(aChar);
                    // The text after '@' in the reseller user name is passed as the login suffix.
                    // A name without '@' throws, the login is left unchanged, and the listing
                    // below runs under the previous login.
                    string suffix=tempname[1];
                    pe.SetLoginInfo(user_name, user_password, suffix, true);
                }
                catch(Exception)
                {
                }
                // We have All Reseller Now we will call GetSiteDataList
                SearchObject so1=new SearchObject();
                SiteDataList sdl1=pe.GetSiteDataList(so1);
                // We Have List of All Sites for this reseller - Now Itirate to update each sites.
                foreach(SiteData sd in sdl1.sites)
                {
                    OUKey ouk=new OUKey(sd.OUID);
                    SiteInfo si=pe.GetSiteInfo(ouk);
                    VirtualServiceInfo[] serv=new VirtualServiceInfo[si.Services.Length];
                    int j=0;
                    foreach(VirtualServiceInfo vsi in si.Services)
                    {                                   
                        if(vsi.Name=="WebHosting" && !(bool)vsi.VirtualService.config["IsIpbased"] && (string)vsi.VirtualService.config["ip"]==OldServerIP)
                        {
                            vsi.VirtualService.config["ip"]=NewServerIP;
                            vsi.VirtualService.config["ChangeIPNotification"] = true;
                            vsi.VirtualService.config["GlobalChangeIPNotification"] = true;
                            serv[j]=vsi;
                            j++;
                        }					
                    }
                    if(j>0)
                    try
                    {
                        pe.SiteUpdateServices(ouk, serv);
                    }
                    catch 
                    {
                    }
                }
                // Set Login Info Back to Original
                pe.SetLoginInfo(user, password, null, true);
            }
            
		}
		/*
		 * This function will search thru the components in all virtual services
		 * which are configured for a vs in our server and will update the component if the 
		 * the component is w3svc
		 */
		private void UpdateSitesFQDN(string OldServerFQDN, string NewServerFQDN)
		{
			char[] aChar = new char[1]{'.'}; 
			string OldUsername;
			string NewUsername;
			string prefix1=OldServerFQDN.Split(aChar)[0] + @"\"; 
			string prefix2=NewServerFQDN.Split(aChar)[0] + @"\"; 
			prefix1=prefix1.ToUpper();
			prefix2=prefix2.ToUpper();
			OldUsername="";
			NewUsername="";

			// Get All Sites Using Super Administrator
			SearchObject so =new SearchObject();
			SiteDataList sdl=pe.GetSiteDataList(so);
			foreach(SiteData sd in sdl.sites)
			{
				OUKey ouk=new OUKey(sd.OUID);
				SiteInfo si=pe.GetSiteInfo(ouk);
				foreach(VirtualServiceInfo vsi in si.Services)
				{                                   
					if(vsi.Name=="WebHosting")
					{
						// Let's iterate through the sevice components and look for w3svc, 
						// use SetVirtualServiceComponent call inorder to change the info.
						foreach (VirtualServiceComponentData vscd in vsi.VirtualServiceComponents)
						{
							if (vscd.Name=="w3svc") 
							{
								VirtualServiceComponentInfo temp = pe.GetVirtualServiceComponent(vscd.VirtualServiceComponentID);
								ConfigData newTempConfig= temp.config;
								// These names come from the most recent w3svc component seen. The
								// mssql branch reads them, so it depends on w3svc appearing before
								// mssql in the component list.
								OldUsername=prefix1 + newTempConfig["AnonymousUserName"];
								NewUsername=prefix2 + newTempConfig["AnonymousUserName"];
								if(!(bool)vsi.VirtualService.config["IsIpbased"])
								{
									// The preview URL is only used for name-based sites, which are
									// reached as a path under the server's own host name.
									newTempConfig["PreviewURL"]="http://" + NewServerFQDN + "/"+ si.Site.Name;
									pe.SetVirtualServiceComponent(vscd.VirtualServiceComponentID, newTempConfig);
								}
							}
							if (vscd.Name=="mssql")
							{
								VirtualServiceComponentInfo temp = pe.GetVirtualServiceComponent(vscd.VirtualServiceComponentID);
								ConfigData newTempConfig= temp.config;
								string DatabaseList=((object)(newTempConfig["DatabaseList"])).ToString();
								if (DatabaseList!="")
								{
									try
									{
										string newName = Environment.MachineName;
										SqlConnection sqlcon = new SqlConnection("Initial Catalog=master;Data Source=" + newName + ";Trusted_Connection=Yes;Pooling=false");
										sqlcon.Open();
										// The login is revoked under the old machine prefix and
										// granted under the new one. Pooling is off so each
										// connection is really closed and not reused.
										string sqlcmd = "EXEC sp_revokelogin @loginame";
										SqlCommand sqlCm = new SqlCommand(sqlcmd, sqlcon);
										sqlCm.Parameters.AddWithValue("@loginame", OldUsername);
										sqlCm.ExecuteNonQuery();

										sqlcmd = "EXEC sp_grantlogin @loginame";
										sqlCm = new SqlCommand(sqlcmd, sqlcon); 
										sqlCm.Parameters.AddWithValue("@loginame", NewUsername);
										sqlCm.ExecuteNonQuery();
									}
									catch
									{
									}
								}
							}
						}
					}					
				}
			}
			// Get All Resellers
			ResellerInfoList ril=pe.GetResellerInfoList(so);
			ResellerInfo[] Res=ril.resellers;
			DBManager DbManager = new DBManager(System.Environment.MachineName,Constants.WVHDB);
			DbManager.connect();
			// These values are overwritten inside the loop before any use. The reseller pass
			// builds names from prefix1 and prefix2, the same as the administrator pass.
			OldUsername=OldServerFQDN.Split(aChar)[0] + @"\"; 
			NewUsername=NewServerFQDN.Split(aChar)[0] + @"\"; 
			OldUsername=OldUsername.ToUpper();
			NewUsername=NewUsername.ToUpper();
			for(int i=0; i<Res.Length; i++)
			{
				ResellerData resell=Res[i].Reseller;
				SearchObject search =new SearchObject();
				search.AddComparison("OUID", resell.OUID.ID);
				try
				{
					string user_password=DbManager.singleSelect("\"User\"","EPassword",search) as string;
					user_password=Util.SimpleDecrypt(user_password,Util.USERPWD_KEY);
					string user_name= DbManager.singleSelect("\"User\"","UserName",search) as string;
					char[] aChar1 = new char[1]{'@'};
					string[]	tempname=user_name.Split(aChar1);
					string suffix=tempname[1];
					pe.SetLoginInfo(user_name, user_password, suffix, true);
				}
				catch(Exception)
				{
				}
				// We have All Reseller Now we will call GetSiteDataList
				SearchObject so1=new SearchObject();
				SiteDataList sdl1=pe.GetSiteDataList(so1);
				// We Have List of All Sites for this reseller - Now Itirate to update each sites.
				foreach(SiteData sd in sdl1.sites)
				{
					OUKey ouk=new OUKey(sd.OUID);
					SiteInfo si=pe.GetSiteInfo(ouk);
					foreach(VirtualServiceInfo vsi in si.Services)
					{                                   
						if(vsi.Name=="WebHosting")
						{
							// Let's iterate through the sevice components and look for w3svc, 
							// use SetVirtualServiceComponent call inorder to change the info.
							foreach (VirtualServiceComponentData vscd in vsi.VirtualServiceComponents)
							{
								if (vscd.Name=="w3svc") 
								{
									VirtualServiceComponentInfo temp = pe.GetVirtualServiceComponent(vscd.VirtualServiceComponentID);
									ConfigData newTempConfig= temp.config;
									OldUsername=prefix1 + newTempConfig["AnonymousUserName"];
									NewUsername=prefix2 + newTempConfig["AnonymousUserName"];
									if(!(bool)vsi.VirtualService.config["IsIpbased"])
									{
										newTempConfig["PreviewURL"]="http://" + NewServerFQDN + "/"+ si.Site.Name;
										pe.SetVirtualServiceComponent(vscd.VirtualServiceComponentID, newTempConfig);
									}
								}
								if (vscd.Name=="mssql")
								{
									VirtualServiceComponentInfo temp = pe.GetVirtualServiceComponent(vscd.VirtualServiceComponentID);
									ConfigData newTempConfig= temp.config;
									string DatabaseList=((object)(newTempConfig["DatabaseList"])).ToString();
									if (DatabaseList!="")
									{
										try
										{
											string newName = Environment.MachineName;
											SqlConnection sqlcon = new SqlConnection("Initial Catalog=master;Data Source=" + newName + ";Trusted_Connection=Yes;Pooling=false");
											sqlcon.Open();
											string sqlcmd = "EXEC sp_revokelogin @loginame";
											SqlCommand sqlCm = new SqlCommand(sqlcmd, sqlcon);
											sqlCm.Parameters.AddWithValue("@loginame", OldUsername);
											sqlCm.ExecuteNonQuery();

											sqlcmd = "EXEC sp_grantlogin @loginame";
											sqlCm = new SqlCommand(sqlcmd, sqlcon); 
											sqlCm.Parameters.AddWithValue("@loginame", NewUsername);
											sqlCm.ExecuteNonQuery();
										}
										catch
										{
										}
									}
								}
							}
						}					
					}
				}
				// Set Login Info Back to Original
				pe.SetLoginInfo(user, password, null, true);
			}
		}

		private void ConfigureW3svc_DWS(string newServerIP)
		{
			DirectoryEntry sites = new DirectoryEntry ("IIS://localhost/W3SVC");
			string serverType = "IIsWebServer";
			string keyType = "KeyType";
			try
			{
				// Iterate all the sub IIS://localhost/W3SVC/N
				foreach (DirectoryEntry site in sites.Children)
				{
					string siteType = (string) GetProperty (site, keyType);
					if (siteType == serverType)
					{
						// get comment property, edit default web site
						string comment=(string) GetProperty(site, "ServerComment");
						// Only the site whose comment is exactly "Default Web Site" is changed,
						// and the loop stops at the first match.
						if(comment=="Default Web Site")
						{
							// create new list of ip
							ArrayList bindings = new ArrayList();
							// SecureBindings take the form "IP:port:host". Here the host is empty,
							// so HTTPS on port 443 is bound to the new IP for any host header.
							string secure=newServerIP+":443:";
							bindings.Add(secure);
							ArrayList2Bindings("w3svc", int.Parse(site.Name),bindings, "SecureBindings");
							//break out of the loop since we found what we were looking for.
							break;
						}
					}
				}
			}
			finally
			{
				if (sites != null)
				{
					sites.Close ();
				}
			}
		}
		private void ConfigureMail(string OldServerIP, string NewServerIP, string OldServerFQDN, string NewServerFQDN) 
		{

            string mailApiInterpreterParams = string.Empty;
            string directory;
            string mailApiInterpreter;

            string installPath = getOSIndependantRegistryValue("InstallPath");
			string mailApiHomeDir = installPath.TrimEnd('\\') + @"\mailapi\";
            // Get the necessary information
            RegistryKey cpKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance\mailaddon");
            if (cpKey != null)
            {
                string extension = (string) cpKey.GetValue("MailAPIExtension");
                string fileName = mailApiHomeDir + @"EChangeNetworkSettings." + extension;
                mailApiInterpreter = (string) cpKey.GetValue("MailAPIInterpreter");
                string mailApiInterpreterParamsRaw = (string) cpKey.GetValue("MailAPIInterpreterParams");

                if (File.Exists(fileName))
                {
                    // Check for a specified interpreter
                    if (mailApiInterpreter == "")
                    {
                        directory = fileName;
                    }
                    else // An interpreter was specified
                    {
                        directory = mailApiInterpreter;
                        // Add the intperpreter parameters
                        mailApiInterpreterParams = mailApiInterpreterParamsRaw + " \"" + fileName + "\"";
                    }

                    // First 1/2 of the space
                    if (mailApiInterpreterParams != "")
                    {
                        mailApiInterpreterParams = mailApiInterpreterParams + " ";
                    }

                    // Build the arguments passed to the CP

                    string[] args = new string [4];
                    args[0] = OldServerIP;
                    args[1] = OldServerFQDN;
                    args[2] = NewServerIP;
                    args[3] = NewServerFQDN;
                    foreach(string tempParam in args)
                    {
                        // Each argument is wrapped in double quotes after its own quotes are
                        // removed, so an empty or null value still takes a position. The order is
                        // old IP, old FQDN, new IP, new FQDN.
                        mailApiInterpreterParams = mailApiInterpreterParams +
                                                    "\"" + (tempParam ?? "").Replace("\"", "") + "\"" +
                                                    " "; // ending space for each add on
                    }

                    // Remove the last space at the end
                    if (mailApiInterpreterParams != "")
                    {
                        // This removes the single trailing space left after the last quoted
                        // argument.
                        mailApiInterpreterParams = mailApiInterpreterParams.Substring(0,
                            mailApiInterpreterParams.Length - 1);
                    }
                    Execute(directory, mailApiInterpreterParams);
                }
            }
            
		}//end of method

		public void Execute(string command, string args)
		{
			//Create a new process info structure.
			try
			{
				Process comm = new Process();
				comm.StartInfo.FileName = command;
				comm.StartInfo.UseShellExecute = false;
				comm.StartInfo.RedirectStandardOutput = true;
				comm.StartInfo.Arguments = args;
				//Launch the process
				comm.Start();
				// WaitForExit makes the caller block until the script finishes. Standard output is
				// redirected but never read.
				comm.WaitForExit();
				comm.Close();
			}	
			catch 
			{
			}
		}

		private void updateDB(string NewServerFQDN) 
		{
			try
			{
				string newName = Environment.MachineName;
				char[] aChar = new char[1]{'.'}; 
				// The short name is the first label of the FQDN, and both values are stored in
				// upper case. For example, web1.example.com is stored as WEB1 with the external
				// name WEB1.EXAMPLE.COM.
				string sname=NewServerFQDN.Split(aChar)[0];
				string connstr = "Data Source=" + newName + ";Trusted_Connection=Yes";
				SqlConnection sqlcon = new SqlConnection(connstr);
				sqlcon.Open();
				string strcmd = 
					"Update Minonex_WVH_Configuration.DBO.SystemServer set Name=@name,ExternalName=@externalName";
				SqlCommand sqlcom = new SqlCommand(strcmd, sqlcon);
				sqlcom.CommandText = strcmd;
				sqlcom.Parameters.AddWithValue("@name", sname.ToUpper());
				sqlcom.Parameters.AddWithValue("@externalName", NewServerFQDN.ToUpper());
				sqlcom.ExecuteNonQuery();
			}
			catch
			{
			}
		}

		private void configureMysql(string OldServerFQDN, string NewServerFQDN)
		{			
			Process p = new Process();
			p.EnableRaisingEvents = false;
			//finding out the drive where the windows folder is
			string winLocation=System.Environment.SystemDirectory;
			string[] aWinLoc;
			char[] splitter = new char[1]{':'};
			aWinLoc=winLocation.Split(splitter);

			//set the file location manually
			p.StartInfo.FileName=aWinLoc[0] + ":\\mysql\\bin\\mysql.exe";
			string strArgs; 
			//add the parameters, the statement is passed with --execute
			strArgs = " -u minonex -p" + GetRootPassword() + 
				" --execute=\"update user set Host='" + (NewServerFQDN ?? "").Replace("'", "").Replace("\"", "").Replace("\\", "") + 
				"' where Host='" + (OldServerFQDN ?? "").Replace("'", "").Replace("\"", "").Replace("\\", "") +"'\" mysql";

			p.StartInfo.Arguments = strArgs ;
			
			try 
			{
				p.Start();
			}
			catch (Exception ex) { }
		}
		public void configureDNS(string OldServerFQDN, string NewServerFQDN,string newIP)
		{
			string[] sDNSRecord;
			string[] zones=GetZones();
			foreach (string zone in zones)
			{
				// get all dns records of this zone.
				if(zone!=NewServerFQDN)
				{
					string[] records=GetAllDNSRecords(zone);
					foreach (string record in records)
					{
						char[] aChar = new char[1]{'|'}; 
						sDNSRecord=record.Split(aChar);
						// check if record is 'NS' or 'CNAME' type and data is the old server FQDN
						if(sDNSRecord[1]=="NS" || sDNSRecord[1]=="CNAME")
						{
							// Record data from WMI ends with a dot, so the old FQDN gets one
							// before it is compared.
							if(GetDNSRecord(sDNSRecord[0], sDNSRecord[1] ,OldServerFQDN+ ".", zone)!=null)
							{
								//for sites name based
								EDictionary newRecord=new EDictionary();
								newRecord.Add("Type", sDNSRecord[1]);
								newRecord.Add("Data", NewServerFQDN);
								newRecord.Add("ContainerName", zone );
								newRecord.Add("OwnerName", sDNSRecord[0]);
								AddDNSRecord(newRecord);
								// The delete call uses the zone name as the owner, so only NS or
								// CNAME records owned by the zone apex are removed here. Other
								// owners keep their old record next to the new one.
								DeleteDNSRecord(zone, sDNSRecord[1],OldServerFQDN+ ".", zone);
							}
						}
						else if(sDNSRecord[1]=="SOA")
						{
							EDictionary record1=GetSOARecord(zone);
							SOARecord dns_soa_rec=new SOARecord();
							EDictionary.EDictionary2Class(record1, dns_soa_rec);

							// Replace the serverName 
							if(dns_soa_rec.Server== OldServerFQDN + ".")
							{

								dns_soa_rec.Server=NewServerFQDN;
								EDictionary rec=EDictionary.Class2EDictionary(dns_soa_rec);
								SetSOARecord(zone,rec);
							}

						}

						else if(sDNSRecord[1]=="MX")
						{
							// Some old records might not have changed Data field as well as Host
							if(sDNSRecord[2]==OldServerFQDN + ".")
							{
								if(GetDNSRecord(sDNSRecord[0], sDNSRecord[1], sDNSRecord[2], zone)!=null)
								{
									EDictionary record1=GetDNSRecord(sDNSRecord[0], sDNSRecord[1], sDNSRecord[2], zone);
									DNS_MX_Record ruletemp=new DNS_MX_Record();
									EDictionary.EDictionary2Class(record1, ruletemp);
									// Find  values in the Old record and call Add , Del
									int index=ruletemp.DeliveryPrecedence;

									// remove entry and copy to new
									EDictionary newRecord=new EDictionary();
									newRecord.Add("Type", sDNSRecord[1]);
									newRecord.Add("Data", NewServerFQDN);
									newRecord.Add("Preference", index);
									newRecord.Add("ContainerName", zone );
									newRecord.Add("OwnerName", sDNSRecord[0]);
									AddDNSRecord(newRecord);
									DeleteDNSRecord(sDNSRecord[0], sDNSRecord[1],sDNSRecord[2], zone);
								}
							}
						}
					}					 
				}
			}
		}	// end of configureDNS
		/* 
		 * This function Will create a named based IP zone for the new server
		 * Returns FALSE if Could not add the zone or TRUE if zone added successfully.
		 */
		private bool AddDNSZone(string Host) 
		{
			ManagementClass WMIClass = null;
			ManagementScope Connectionscope ;
			ManagementPath DNSPath;
			ObjectGetOptions SetOption;
			try {
				Connectionscope = ConnectToDNS();
				DNSPath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
				SetOption = new ObjectGetOptions();
				WMIClass = new ManagementClass(Connectionscope,DNSPath,SetOption);
			}
			catch (Exception ex) 
			{
			}

			object[] arguments = null;
			try
			{
				arguments = new object[7];
				//Zone Name (FQDN/DNS Name of the Zone)
				arguments.SetValue(Host, 0);
				//Zone Type (0 is Primary)
				arguments.SetValue(0, 1);
				//UseDS is set to false so that no AD integration
				arguments.SetValue(false, 2);
				//Add is set to false;
				arguments.SetValue(false, 2);
				//No Admin email is passed
				arguments.SetValue("", 3);
				//Char = \0 set to null as is clear from the docs
				//http://msdn.microsoft.com/library/en-us/dns/setservertype_41ou.asp?frame=true
				arguments.SetValue("", 5);
				//SetNSRecords - decides 
				arguments.SetValue(false, 6);
			}
			catch (Exception ex) 
			{
			}
			
			try
			{
				WMIClass.InvokeMethod("CreateZone", arguments);
			}
			catch (Exception ex)
			{
			}
			return true;		
		}//end of method

		private void CopyDNSFQDNZone(string OldServerFQDN, string NewServerFQDN, string newIP)
		{
			string Host=NewServerFQDN;
			// Add DNS Zone, but Firs delete this server A record.
			string[] sDNSRecord;
			// AddDNSZone always returns true, so the copy below always runs once the zone creation
			// has been attempted.
			bool NewZone=AddDNSZone(Host);

			// if server is using minonex AD then we would have created a new A record matching with this server.
			// Besides maring A for gateway record, we also delete A record for this server in names based DNS.
			// '..' Because dns.getAllRecords() dose not work until a named based dns zone for this server is added
			// getAllDNSRecords work only after the zone is added. (buggy activated-1.01 version.)
			string[] records=GetAllDNSRecords(Host);
			foreach (string record in records)
			{
				char[] aChar = new char[1]{'|'}; 
				sDNSRecord=record.Split(aChar);
				// always delete 'A' record of the new server in name based dns.
				if(sDNSRecord[1]=="A")
				{
					DeleteDNSRecord(sDNSRecord[0], "A", sDNSRecord[2],Host);
				}
			}
			if(NewZone)
			{
				records=GetAllDNSRecords(OldServerFQDN);
				foreach (string record in records)
				{
					char[] aChar = new char[1]{'|'}; 
					sDNSRecord=record.Split(aChar);

					//---------------------------- Host entries ------------------------------------
					// Copy all 'NS' or 'CNAME' or 'A' type records with all "Data Field Values" to point to new server FQDN.
					if(sDNSRecord[1]=="NS" || sDNSRecord[1]=="CNAME" || sDNSRecord[1]=="A")
					{
						EDictionary newRecord=new EDictionary();
						newRecord.Add("Type", sDNSRecord[1]);

						// in here can happan, that the old server (newServer) can be a CNAME, but the server IP 
						// should be the one from the A record.. when the A record its changed, something should handle
						// this case.
						if(sDNSRecord[1]=="A")
						{
							newRecord.Add("Data", newIP);
						}
						else	// NS type or CNAME type
						{
							newRecord.Add("Data", NewServerFQDN);
						}
						newRecord.Add("ContainerName", Host);
						string newOwnerName=sDNSRecord[0].Replace(OldServerFQDN, Host);
						newRecord.Add("OwnerName", newOwnerName);
						AddDNSRecord(newRecord);

						// remove the old NS pointing to the old server
						if(sDNSRecord[1]=="NS")
						{
							// After the copy, any NS record in the new zone that still names the
							// old host is removed so that only the new name server remains.
							DeleteDNSRecord(Host, sDNSRecord[1], OldServerFQDN.ToLower() + ".", Host);
						}
					}
					//---------------------------SOA ------------------------------------------------
					else if (sDNSRecord[1]=="SOA")
					{
						// get old soa record
						EDictionary OldSoa=GetSOARecord(OldServerFQDN);
						SOARecord  Soa=new SOARecord();
						// copy to server object
						EDictionary.EDictionary2Class(OldSoa, Soa);
						// reset servername
						Soa.Server=NewServerFQDN;
						// Set new values
						EDictionary NewSoa= EDictionary.Class2EDictionary(Soa);
						SetSOARecord(Host, NewSoa);
					}
					//-------------------------------- MX record -----------------------------------
					else if(sDNSRecord[1]=="MX")
					{
						//  get oldRecord as edictionary
						EDictionary _OldMxRecord=GetDNSRecord( sDNSRecord[0], sDNSRecord[1], sDNSRecord[2], OldServerFQDN);

						// assign values of the record to MX record structure.
						DNS_MX_Record MxRecord=new DNS_MX_Record();
						EDictionary.EDictionary2Class(_OldMxRecord, MxRecord);

						// Find  values in the Old record and call Add , Del
						int index=MxRecord.DeliveryPrecedence;
						
						// remove entry and copy to new
						EDictionary newRecord=new EDictionary();
						newRecord.Add("Type", sDNSRecord[1]);
						// set data of the mx record to New server IP
						newRecord.Add("Data", newIP);
						newRecord.Add("Preference", index);
						newRecord.Add("ContainerName", Host);
						newRecord.Add("OwnerName", Host);
						AddDNSRecord(newRecord);
					}
				}	
				// At the very end delete the Old DNS server after all the changed has been worked out..
				DeleteZone(OldServerFQDN);
			}
		}	// end of CopyDNSFQDNZone

		/* 
		 * Update A record of the server in Minonex_AD_Protected_OU zone from Old IP to new IP.
		 * that case = switch FQDN and IP based
		 */
		private void UpdateDNSFQDNZone(string OldServerFQDN, string oldIP, string newIP)
		{
			string Host=OldServerFQDN;
			string[] sDNSRecord;
			// Change the A record for the old server from Old IP to the new IP-
			string[] records=GetAllDNSRecords(Host);
			foreach (string record in records)
			{
				char[] aChar = new char[1]{'|'}; 
				sDNSRecord=record.Split(aChar);
				// replace 'A' records that point to the old IP.
				if(sDNSRecord[1]=="A" && GetDNSRecord(sDNSRecord[0].ToLower(), "A", oldIP, Host)!=null)
				{
					EDictionary newRecord=new EDictionary();
					newRecord.Add("Type", "A");
					newRecord.Add("Data", newIP); 
					newRecord.Add("ContainerName", Host );
					newRecord.Add("OwnerName", sDNSRecord[0]);
					AddDNSRecord(newRecord);
					DeleteDNSRecord(sDNSRecord[0], "A",oldIP, Host);
				}
			}
		}
		
		/*
		 * Delete a zone from wmi. 
		 */
		public void DeleteZone(string ZoneName)
		{

			try
			{
				ManagementScope Connectionscope = ConnectToDNS();
				ManagementPath DNSPath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
				ObjectGetOptions SetOption1 = new ObjectGetOptions();
				ManagementClass HostReading = new ManagementClass(Connectionscope,DNSPath,SetOption1);
				ManagementObjectCollection machines = HostReading.GetInstances();
				foreach (ManagementObject machine in machines)
				{
					string coname=ZoneName.ToUpper();
					if(machine["ContainerName"].ToString().ToUpper()==coname)
					{
						machine.Delete();
					}
				}

			}
			catch (Exception ex)
			{
			}
		}
		private void CopyDNSRevZone(string OldServerIP, string NewServerIP, string OldServerFQDN, string NewServerFQDN)
		{
			// calculate reverse zone name using the server ip.
			string ServerIP=NewServerIP;

			// Get Reverse Zone Name From ServerIP
			string[] IPs =ServerIP.Split('.');
			string RevZone="";
			if(IPs.Length==4)
			{
				RevZone=IPs[2].ToString() + "." + IPs[1] + "." + IPs[0] + ".in-addr.arpa";
			}
			
			ServerIP=OldServerIP;
			string[] OldIPs =ServerIP.Split('.');
			string OldRevZone="";
			if(OldIPs.Length==4)
			{
				OldRevZone=OldIPs[2].ToString() + "." + OldIPs[1] + "." + OldIPs[0] + ".in-addr.arpa";
			}

			string[] sDNSRecord;
			bool NewZone;
		
			// A new reverse zone is created only when the /24 changes. Otherwise the old zone is
			// reused and its records are rewritten in place, which is why NewZone is forced true.
			if(OldRevZone!=RevZone)
			{
				// Copy all recods from the old zone to this new zone..
				NewZone=AddDNSRevZone(RevZone);		
				// Delete the old NS record.
				DeleteDNSRecord( RevZone, "NS",OldServerFQDN.ToLower()+".", RevZone);
			}
			else
			{
				NewZone=true;
			}
			if(NewZone)
			{
				string[] records=GetAllDNSRecords(OldRevZone);
				foreach (string record in records)
				{
					char[] aChar = new char[1]{'|'}; 
					sDNSRecord=record.Split(aChar);

					//---------------------------- Host entries ------------------------------------
					if(sDNSRecord[1]=="NS" || sDNSRecord[1]=="CNAME")
					{
						EDictionary newRecord=new EDictionary();
						newRecord.Add("Type", sDNSRecord[1]);
		
						if(sDNSRecord[2]==OldServerFQDN + ".")
						{
							newRecord.Add("Data", NewServerFQDN);
						}
						else
						{
							newRecord.Add("Data", sDNSRecord[2]);
						}
						newRecord.Add("ContainerName", RevZone );
						newRecord.Add("OwnerName", RevZone);

						// Just delete if Reverse Zone Server is same as older server because we cannot have.
						// a reverse zone which does not have PTR pointing to this zone for reverse zone.
						if(sDNSRecord[2]==OldServerFQDN + "." && NewServerFQDN!=OldServerFQDN)
						{
							AddDNSRecord(newRecord);
							DeleteDNSRecord( RevZone, sDNSRecord[1], OldServerFQDN + ".", RevZone);
						}
					}

					//------------------------ Reverse lookup ----------------------------
					else if(sDNSRecord[1]=="PTR")
					{
						EDictionary newRecord=new EDictionary();
						newRecord.Add("Type", sDNSRecord[1]);
						newRecord.Add("Data", sDNSRecord[2]);
						newRecord.Add("ContainerName", RevZone);

						
						// replace owner name if required.
						if(sDNSRecord[0]==OldIPs[3] + "." + RevZone)
						{
							newRecord.Add("OwnerName", IPs[3] + "." +RevZone);
						}
						else
						{
							newRecord.Add("OwnerName", sDNSRecord[0]);
						}
						AddDNSRecord(newRecord);
						// The delete targets the old-octet owner inside the new reverse zone. When
						// the zones are the same, this removes the record just replaced.
						DeleteDNSRecord(OldIPs[3] + "." +RevZone, "PTR",sDNSRecord[2], RevZone);
					}

						//--------------- SOA Record ----------------------------
					else if(sDNSRecord[1]=="SOA")
					{
						// get old soa record
						EDictionary OldSoa=GetSOARecord(OldRevZone);
						SOARecord  Soa=new SOARecord();
						// copy to server object
						EDictionary.EDictionary2Class(OldSoa, Soa);
						// reset servername
						Soa.Server=NewServerFQDN;
						EDictionary NewSoa= EDictionary.Class2EDictionary(Soa);
						SetSOARecord( RevZone, NewSoa);

					}

					//--------------- MX Records -------------------------------
					else if(sDNSRecord[1]=="MX")
					{
						//  get oldRecord as edictionary
						EDictionary _OldMxRecord=GetDNSRecord( sDNSRecord[0], sDNSRecord[1], sDNSRecord[2], RevZone);

						// assign values of the record to MX record structure.
						DNS_MX_Record MxRecord=new DNS_MX_Record();
						EDictionary.EDictionary2Class(_OldMxRecord, MxRecord);

						// Find  values in the Old record and call Add , Del
						int index=MxRecord.DeliveryPrecedence;
						
						// remove entry and copy to new
						EDictionary newRecord=new EDictionary();
						newRecord.Add("Type", sDNSRecord[1]);
						// Unlike the NS branch, this compares without a trailing dot.
						if(sDNSRecord[2]==OldServerFQDN)
						{
							newRecord.Add("Data",  NewServerFQDN);
						}
						else
						{
							newRecord.Add("Data",  sDNSRecord[2]);
						}
						newRecord.Add("Preference", index);
						newRecord.Add("ContainerName", RevZone);
						newRecord.Add("OwnerName", RevZone);
						AddDNSRecord(newRecord);
					}
				}
			}
		}	// end of CopyDNSRevZone
		
		public static string GetServerIPAddress()
        {
            return getOSIndependantRegistryValue("ServerIP");
        }
		/*
		 * Read a value of the product key, falling back to the 32-bit view on 64-bit operating systems
		 */
		private static string getOSIndependantRegistryValue(string key)
		{
			string value=null;
			try
			{
				// An absent value yields the default "". Only then, or on an exception, is the
				// 32-bit registry view on 64-bit Windows read.
				value=Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Minonex\WEBppliance", key, "").ToString();
				if(value==null || value.Length==0)
				{
					//offset for 64-bit operating systems
					value=Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Minonex\WEBppliance", key, "").ToString();
				}
			}
			catch(Exception)
			{
				value=Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Minonex\WEBppliance", key, "").ToString();
			}
			return value;
		}
		public static string GetServerFQDN()
		{
			string serverFQDN=getOSIndependantRegistryValue("ServerFQDN");
			return serverFQDN;
		}
		public static string GetNamebasedIP()
		{
			string NamebasedIP=getOSIndependantRegistryValue("NamebasedIP");
			return NamebasedIP;
		}
		public static string GetRootPassword()
		{
			string MysqlRootPassword="";
			RegistryKey cpKey=Registry.LocalMachine;
            try
            {
                // OpenSubKey returns null instead of throwing when a key is missing, so a missing
                // key leads to the GetValue catch, which returns "".
                cpKey = cpKey.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance\serviceComponents\mysql\backend");
            }
            catch
            {
                cpKey = cpKey.OpenSubKey(@"SOFTWARE\Wow6432Node\Minonex\WEBppliance\serviceComponents\mysql\backend");
            }
			try
			{
				MysqlRootPassword=cpKey.GetValue("MysqlMinonexPassword").ToString();

			}
			catch(Exception ex)
			{
			}			
			return MysqlRootPassword;
		}
		public void ArrayList2Bindings(string serviceName, int index, ArrayList al, string PropName)
		{
				DirectoryEntry iis = new DirectoryEntry("IIS://Localhost/"+ serviceName + "/" + index);
				try
				{
				string[] newArrayOfValues = new string[al.Count];
				al.CopyTo(newArrayOfValues);
				// Putting an empty value first clears the existing list, so the new bindings
				// replace the old ones instead of being appended.
				iis.Invoke("Put", new object[] {PropName, "" });
				iis.Properties[PropName].AddRange(newArrayOfValues);
				iis.CommitChanges();
				iis.Close();
					return ;
				}
				catch (Exception e)
				{
					if (iis != null)
					{
						iis.Close();
					}
					return ;
				}
		
		}
		public object GetProperty(DirectoryEntry entry, string property)
		{
			PropertyValueCollection values = entry.Properties[property];
			if (values != null && values.Count > 0)
			{
				return values[0];
			}
			return null;
		}
		public static void SetRegistryValue(RegistryKey parentkey, string subkeyName, string name, string namevalue)
		{
			try
			{
				RegistryKey subkey=parentkey.OpenSubKey(subkeyName, true);
				if(subkey==null)
				{
					subkey=parentkey.CreateSubKey(subkeyName);
				}
				subkey.SetValue(name, namevalue);
				subkey.Close();
			}
			catch(Exception ex)
			{
			}
		}	
		public string GetRegistryValue(RegistryKey parentkey, string subkeyName, string name)
		{
			try
			{
				RegistryKey subkey=parentkey.OpenSubKey(subkeyName);
				string strval=subkey.GetValue(name).ToString();
				subkey.Close();
				return strval;
			}
			catch(Exception ex)
			{
			}
			return "";
		}	
		public Hashtable Registry2Hashtable(RegistryKey parentkey, string subkeyName)
		{
			Hashtable ht=new Hashtable();
			try
			{
				string[] valuenames;
				string[] subkeynames;
				
				RegistryKey subkey=parentkey.OpenSubKey(subkeyName, false);
				if(subkey==null)
					return null;
				valuenames=subkey.GetValueNames();
				foreach(string valuename in valuenames)
				{
					ht.Add(valuename, subkey.GetValue(valuename));
				}
				subkeynames=subkey.GetSubKeyNames();
				foreach(string name in subkeynames)
				{
					ht.Add(name, Registry2Hashtable(subkey, name));
				}
				subkey.Close();
				return ht;
			}
			catch(Exception ex)
			{
			}
			return null;
		}
		
		private void RemoveSubKey(RegistryKey parentkey, string subkey)
		{
			try
			{
				parentkey.DeleteSubKeyTree(subkey);
			}
			catch(Exception ex)
			{
			}
		}
		
		private void Hashtable2Registry(RegistryKey parentkey, string subkeyName, Hashtable ht)
		{
			try
			{
				RegistryKey subkey=parentkey.OpenSubKey(subkeyName, true);
				if(subkey==null)
					subkey=parentkey.CreateSubKey(subkeyName);
				foreach(string key in ht.Keys)
				{
					if(ht[key]!=null)
					{
						if(ht[key] is Hashtable)
						{
							// Nested tables become subkeys, and string arrays are written
							// unchanged as multi-string values. Everything else is stored as a
							// string.
							Hashtable2Registry(subkey, key, (Hashtable)ht[key]);
						}
						else if(ht[key] is string[])
						{
							subkey.SetValue(key, ht[key]);
						}
						else 
							subkey.SetValue(key, ht[key].ToString());
					}
				}

				subkey.Close();
			}
			catch(Exception ex)
			{
			}
		}

		public void RenameRegistryKey(string OldRegistryPath, string NewRegistryPath)
		{
			try
			{
				// The key is copied into the new location before the old one is removed. If
				// reading fails, ht is null and the old key is still deleted.
				Hashtable ht=Registry2Hashtable(Registry.LocalMachine, OldRegistryPath);
				Hashtable2Registry(Registry.LocalMachine, NewRegistryPath, ht);
				RemoveSubKey(Registry.LocalMachine, OldRegistryPath);
			}
			catch(Exception ex)
			{
			}
		}

		public string[] GetZones()
		{
			ArrayList al;
			try
			{
				al=new ArrayList();
				ManagementScope Connectionscope = ConnectToDNS();
				ManagementPath DNSPath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
				ObjectGetOptions SetOption1 = new ObjectGetOptions();
				ManagementClass HostReading = new ManagementClass(Connectionscope,DNSPath,SetOption1);
				ManagementObjectCollection machines = HostReading.GetInstances();
				foreach (ManagementObject machine in machines)
				{
					al.Add(machine["ContainerName"].ToString());
				}
				// A WMI failure returns null, which makes callers that loop over the result throw.
				return (string[])al.ToArray(typeof(string));
			}
			catch (Exception ex)
			{
			}
			return null;
		}
		/*
		 * Return all the dns record for a zone
		 */
		public string[] GetAllDNSRecords(string ZoneName)
		{
			ArrayList alDNSRecords=new ArrayList();
			string[] TypeCollection={"A", "SOA", "NS", "CNAME", "MX", "PTR"};
			try
			{
				ManagementScope Connectionscope = ConnectToDNS();
				ManagementPath DNSPath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
				ObjectGetOptions SetOption = new ObjectGetOptions();
				ManagementClass Zone = new ManagementClass(Connectionscope,DNSPath,SetOption);
				foreach (string DNS_NAME in TypeCollection)
				{
					ManagementPath ARecPath = new ManagementPath(@"root\MicrosoftDNS:MicrosoftDNS_" + DNS_NAME+ "Type");
					ManagementClass ARec = new ManagementClass(Connectionscope,ARecPath,SetOption);
					foreach (ManagementObject ARecMachine in ARec.GetInstances())
					{
						// Each record is returned as "owner|type|data". Callers split on '|' and
						// read the type at index 1 and the data at index 2.
						if(ARecMachine["ContainerName"].ToString()==ZoneName)
						{
							string temp=ARecMachine["OwnerName"].ToString()+"|";
							temp=temp+DNS_NAME+"|";
							temp+=ARecMachine["RecordData"].ToString();
							alDNSRecords.Add(temp);
						}
					}
				}
				String[] dnsrecords=new String[alDNSRecords.Count];
				for(int i=0;i<alDNSRecords.Count;i++)
				{
					dnsrecords[i]=(string)alDNSRecords[i];
				}
				return dnsrecords;
			}
			catch (Exception ex)
			{
			}
			return null;
		}		

		/* 
		 * Returns the record of the given type matching host, data and zone, or null
		 */
		public EDictionary GetDNSRecord(string Host, string Type, string Data, string ZoneName)
		{
			char[] aChar = new char[1]{'.'}; 
			try
			{
				ManagementScope Connectionscope = ConnectToDNS();
				ManagementPath ARecPath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_" + Type+ "Type");
				ObjectGetOptions SetOption = new ObjectGetOptions();
				ManagementClass ARec = new ManagementClass(Connectionscope,ARecPath,SetOption);
				foreach (ManagementObject ARecMachine in ARec.GetInstances())
				{
					// The match is case-insensitive on zone, data and owner. DeleteDNSRecord
					// compares case-sensitively, so a record found here may still not be removed
					// there.
					if(ARecMachine["ContainerName"].ToString().ToUpper()==ZoneName.ToUpper() && ARecMachine["RecordData"].ToString().ToUpper()==Data.ToUpper() && ARecMachine["OwnerName"].ToString().ToUpper()==Host.ToUpper())
					{
						switch(Type)
						{
							case "A" :
							{
								DNS_A_Record Arec=new DNS_A_Record();
								Arec.Host=Host;
								Arec.IPAddr=Data;
								return EDictionary.Class2EDictionary(Arec);
							}
							case "NS" :
							{
								DNS_NS_Record NSrec=new DNS_NS_Record();
								NSrec.Host=Host;
								NSrec.NameServerZone=Data.Trim(aChar);
								return EDictionary.Class2EDictionary(NSrec);
							}
							case "MX" :
							{
								DNS_MX_Record MXrec=new DNS_MX_Record();
								MXrec.Host=Host;
								char[] aChar2 = new char[1]{' '}; 

								string[] strings;
								Data=Data.Trim();
								strings=Data.Split(aChar2);
								// MX data arrives as "preference host". The trailing dot is
								// stripped from the host, and the first token must parse as an
								// integer or the catch returns null.
								MXrec.MailDomain=strings[1].Trim(aChar);
								MXrec.DeliveryPrecedence=Convert.ToInt32(strings[0]);
								return EDictionary.Class2EDictionary(MXrec);
							}
							case "CNAME" :
							{
								DNS_CNAME_Record CNAMErec=new DNS_CNAME_Record();
								CNAMErec.Host=Host;
								CNAMErec.Alias=Data.Trim(aChar);
								return EDictionary.Class2EDictionary(CNAMErec);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
			}
			return null;
		}//end of GetDNSRecord

		/* 
		 * Connect To the WMI server on the locl host
		 */
		public ManagementScope ConnectToDNS()
		{
			ManagementScope Connectionscope = new ManagementScope();
			try
			{
				string machinename=@"\\localhost\root\MicrosoftDNS";
				//Setup  scope for the connection
				Connectionscope = new ManagementScope(machinename);
				// Connection errors are swallowed, so callers get an unconnected scope and fail on
				// their first WMI call instead.
				Connectionscope.Connect();
			}
			catch (Exception ex)
			{
			}
			return Connectionscope;
		}
		/* 
		 * Add a DNS Record depending on the Type..Passed in the RecData e-object
		 */
		public void AddDNSRecord(EDictionary RecData)
		{
			try
			{
				ManagementScope Connectionscope=ConnectToDNS();
				ManagementPath DNSPath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_" + RecData["Type"] + "Type");
				ObjectGetOptions SetOption = new ObjectGetOptions();
				ManagementClass WMIClass = new ManagementClass(Connectionscope,DNSPath,SetOption);

				// To add MX we should specify preference as 5th argument.
				// Not sure why this is so, but still..
				object[] arguments;
				// For MX records the preference goes in slot 5 and the target host in slot 6, so
				// the array is one element longer than for the other record types.
				if(RecData["Type"].ToString()=="MX")
				{
					arguments=new object[7];
					arguments.SetValue(RecData["Preference"], 5);	
					arguments.SetValue(RecData["Data"], 6);	
				}
				else
				{
					arguments=new object[6];
					arguments.SetValue(RecData["Data"], 5);	
				}
				//DNS Server Name
				arguments.SetValue("localhost", 0);
				//ZoneName
				arguments.SetValue(RecData["ContainerName"], 1);
				//Host
				arguments.SetValue(RecData["OwnerName"], 2);
				//ClassType (1 = IN)
				arguments.SetValue(1, 3);
				//TTL (3600 seconds)
				arguments.SetValue(3600, 4);
				// try to see if refferd record exists, if not then add it

				if(RecData["Type"].ToString()=="MX")
				{
					// Existing MX record data reads as "preference host." with a trailing dot.
					// This string is built in that form so the duplicate check can compare against
					// it. For example, preference 10 and host mail.example.com give " 10
					// mail.example.com.".
					string mxStr=" " + RecData["Preference"].ToString() + " " + RecData["Data"].ToString() +".";
					if(GetDNSRecord((RecData["OwnerName"].ToString()),(RecData["Type"].ToString()),mxStr,(RecData["ContainerName"].ToString()))==null)
					{
						WMIClass.InvokeMethod("CreateInstanceFromPropertyData", arguments);
					}
				}
				else
				{					
					// A record is only created when no record with the same owner, type, data and
					// zone already exists. This lets callers run an add then a delete without
					// first checking whether the new record is already there.
					if(GetDNSRecord((RecData["OwnerName"].ToString()),(RecData["Type"].ToString()),(RecData["Data"].ToString()),(RecData["ContainerName"].ToString()))==null)
					{
						try
						{
							WMIClass.InvokeMethod("CreateInstanceFromPropertyData", arguments);
						}
						catch(Exception ex)
						{
						}
					}
				}								
			}
			catch (Exception ex)
			{
			}
		}	//end of AddDNSRecord
		/* 
		 * Delete DNSRecord according to the Type, Data, Host
		 * always returns 0
		 */		
		public int DeleteDNSRecord(string Host, string Type, string Data, string ZoneName)
		{
			try
			{
				ManagementScope Connectionscope=ConnectToDNS();
				ManagementPath DNSPath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_" + Type + "Type");
				ObjectGetOptions SetOption = new ObjectGetOptions();
				ManagementClass HostReading = new ManagementClass(Connectionscope,DNSPath,SetOption);
				ManagementObjectCollection machines = HostReading.GetInstances();
				foreach (ManagementObject machine in machines)
				{
					// Only the first exact match is deleted. The comparison is case-sensitive and
					// the method returns 0 whether or not anything was found.
					if(machine["ContainerName"].ToString()==ZoneName  && machine["RecordData"].ToString()==Data && machine["OwnerName"].ToString()==Host)
					{
						machine.Delete();
						return 0 ;
					}
				}
			}	
			catch (Exception ex)
			{
			}
			return 0;
		}	// end of DeleteDNSRecord

			/*
			 * Get WMI SOA Record for the DNS zone Obect is null on FAILURE.
			 * WMI Get SOA
			 */
		public EDictionary GetSOARecord(string SiteName)
		{
			char[] aChar = new char[1]{' '}; 
			char[] aChar1 = new char[1]{'.'}; 
			try
			{
				ManagementScope Connectionscope=ConnectToDNS();
				ManagementPath SOAPath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_SOAType");
				ObjectGetOptions SetOption = new ObjectGetOptions();
				ManagementClass SOAReading = new ManagementClass(Connectionscope,SOAPath,SetOption);
				//Check for unsucessfull completion of the function
				SOARecord SOARecord= new SOARecord();
	
				foreach (ManagementObject SOA in SOAReading.GetInstances())
				{
					if(SOA["ContainerName"].ToString()==SiteName)
					{
						string[] SOAArray=SOA["RecordData"].ToString().Split(aChar);
						SOARecord.Server=SOAArray[0];
						string temp=null;
						// The record data is split on spaces. The first token is the primary
						// server and the last five are serial, refresh, retry, expire and minimum
						// TTL. Everything in between is joined back as the admin mailbox, so a
						// mailbox containing spaces still survives the split.
						for(int i=1;i < (SOAArray.Length - 6);i++)
						{
							temp=temp+" "+SOAArray[i];
						}
						SOARecord.AdminEmail=temp.Trim(aChar).TrimEnd(aChar1);
						SOARecord.SerialNumber=System.Convert.ToInt32(SOAArray[SOAArray.Length - 5]);
						// Refresh and retry are stored in minutes and expire in days. For example,
						// a raw refresh of 900 seconds becomes 15, and a raw expire of 86400
						// seconds becomes 1. SetSOARecord multiplies them back, so any remainder
						// below a whole minute or day is dropped.
						SOARecord.RefreshInterval=System.Convert.ToInt32(SOAArray[SOAArray.Length - 4])/60;
						SOARecord.RetryInterval=System.Convert.ToInt32(SOAArray[SOAArray.Length - 3]) /60;
						SOARecord.ExpireInterval=System.Convert.ToInt32(SOAArray[SOAArray.Length - 2])/(60*60*24);
						SOARecord.MinimumTTL=System.Convert.ToInt32(SOAArray[SOAArray.Length - 1]);
						return EDictionary.Class2EDictionary(SOARecord);
					}
				}
			}
			catch (Exception ex)
			{
			}
			return null;
		}	//end of GetSOARecord
		
		
		/* 
		 * WMI Set SOA for a site
		 * sets the DNSZoneSOA record.
		 */
		public int SetSOARecord(string SiteName, EDictionary NewSOARecData)
		{
			SOARecord SOARecord=new SOARecord();
			ManagementScope Connectionscope=ConnectToDNS();
			ManagementPath SOAPath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_SOAType");
			ObjectGetOptions SetOption = new ObjectGetOptions();
			ManagementClass SOAReading = new ManagementClass(Connectionscope,SOAPath,SetOption);
			// convert ruledata back to class
			EDictionary.EDictionary2Class(NewSOARecData, SOARecord);
			foreach (ManagementObject SOA in SOAReading.GetInstances())
			{
				if(SOA["ContainerName"].ToString()==SiteName)
				{
					object[] SOAArgs = new object[8];
					SOAArgs.SetValue(3600,0);
					//TTL (3600 Seconds)
					SOAArgs.SetValue(1,1);
					//SerialNumber
					SOAArgs.SetValue(SOARecord.Server,2);
					//PrimaryServer This is FDQN of the Primary will allways be One 
					//since cannot reset the NameServers there
					if(SOARecord.AdminEmail!="")
					{
						SOAArgs.SetValue(SOARecord.AdminEmail,3);
						//Contact -  this belongs to the administrator of that site
					}
					else
					{
						SOAArgs.SetValue("\\0",3);
					}
					// These multipliers undo the divisions made in GetSOARecord. A RefreshInterval
					// of 15 is sent as 900 seconds, and an ExpireInterval of 1 is sent as 86400
					// seconds.
					SOAArgs.SetValue(SOARecord.RefreshInterval*60,4);
					//Refresh Interval - self explanatory which is 15 minutes
					SOAArgs.SetValue(SOARecord.RetryInterval*60,5);
					//Retry Intervall - self explanatory and the documentation does not use seconds
					SOAArgs.SetValue(SOARecord.ExpireInterval*60*60*24,6);
					//Since this is TTL for deeper levels
					SOAArgs.SetValue(SOARecord.MinimumTTL,7);
					//the Modify method is used to set the values
					try 
					{
						SOA.InvokeMethod("Modify", SOAArgs);
					}
					catch (Exception ex)
					{
					}

					//the return value is void no need to check the dns server ?
				}//ENd of Machines
			}
			return 0;
		}	// end of SetSOAREcord
		
		/*
		 * Create a reverse DNS site which is named based
		 */
		public bool AddDNSRevZone(string Host) 
		{
			ManagementClass WMIClass = null;
			ManagementScope Connectionscope ;
			ManagementPath DNSPath;
			ObjectGetOptions SetOption;
			try
			{
				Connectionscope = ConnectToDNS();
				DNSPath = new ManagementPath(@"\root\MicrosoftDNS:MicrosoftDNS_Zone");
				SetOption = new ObjectGetOptions();
			
				WMIClass = new ManagementClass(Connectionscope,DNSPath,SetOption);
			}
			catch (Exception ex)
			{
				
			}
			// argument list
			object[] arguments = null;
			try
			{
				arguments = new object[7];
				//Zone Name (FQDN/DNS Name of the Zone)
				arguments.SetValue(Host, 0);
				//Zone Type (0 is Primary)
				arguments.SetValue(0, 1);
				//UseDS is set to false so that no AD integration
				arguments.SetValue(false, 2);
				//Add is set to false;
				arguments.SetValue(false, 2);
				//No Admin email is passed
				arguments.SetValue("", 3);
				//Char = \0 set to null as is clear from the docs
				//http://msdn.microsoft.com/library/en-us/dns/setservertype_41ou.asp?frame=true
				arguments.SetValue("", 5);
				//SetNSRecords - decides
				arguments.SetValue(true, 6);
			}
			catch (Exception ex)
			{					
			}
			
			try
			{
				WMIClass.InvokeMethod("CreateZone", arguments);
			}
			catch (Exception ex)
			{
			}
			return true;	
		}// end of AddDNSRevZone		
	}//end of class
}
