/*
 * Runs site operations for the command line from an EXML tree. Each public operation first logs in
 * to the backend, allowing the SP or RS role. It then hands the tree to a helper that reads
 * property nodes and calls the provisioning engine or a SiteObject. Creation builds the site,
 * admin and service records from the generalinfo, admin and service nodes. An update patches the
 * admin user, then the site contact fields, then the service config, then its components, in that
 * order. The info operation prints the stored site and its services to the console, while export
 * and import turn each org element into an options record and make one batch engine call.
 */
using System;
using System.Collections;
using Minonex.Client;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Lib.Backend;

namespace Minonex.WinPro.CLI
{
    /// <summary>
    /// Provisions, updates, deletes, shows, exports and imports sites
    /// using the input data in the EXML file root.
    /// </summary>
    public class OrganizationObject : IObjectOperations 
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        public OrganizationObject()
        {
        }
        
        /// <summary>
        /// Logs in with the credentials held by Operation before createsite, so the SiteObject and
        /// backend calls made by createsite run under that session.
        /// </summary>
        public void Provision(EXMLNode root)
        {
            LocalLog.Log("Inside Provision");
            
            string username = Operation.UserName;
	        string password = Operation.UserPass;
 	        LoginRole[] x	= {LoginRole.SPRole,LoginRole.RSRole};
            Minonex.Client.Backend.LogIn(username,password,x);
            LocalLog.Log("login done");	            
		    createsite(root);
            LocalLog.Log("site created");

        }
        
        /// <summary>
        /// Uses the same login step as Provision, then deletes the site named by the ShortName
        /// property. The closing log line is reached only if deleteSite returns without throwing.
        /// </summary>
        public void Destroy(EXMLNode root)
        {
            string username = Operation.UserName;
	        string password = Operation.UserPass;
 	        LoginRole[] x	= {LoginRole.SPRole,LoginRole.RSRole};
            Minonex.Client.Backend.LogIn(username,password,x);
            LocalLog.Log("login done");	            
		    deleteSite(root);
            LocalLog.Log("site deleted");
		
        }
        
        
        /// <summary>
        /// Logs in, then runs UpdateItemsSite. That method can return early when the service node
        /// or its name or version is missing, and 'site updated' is still logged in that case.
        /// </summary>
        public void UpdateItems(EXMLNode root)
        {
            string username = Operation.UserName;
	        string password = Operation.UserPass;
 	        LoginRole[] x	= {LoginRole.SPRole,LoginRole.RSRole};
            Minonex.Client.Backend.LogIn(username,password,x);
            LocalLog.Log("login done");	            
		    UpdateItemsSite(root);
            LocalLog.Log("site updated");
        }
        
        /// <summary>
        /// Logs in and prints the site's information to the console; nothing is returned to the
        /// caller.
        /// </summary>
        public void GetInfo(EXMLNode root)
        {
            string username = Operation.UserName;
	        string password = Operation.UserPass;
 	        LoginRole[] x	= {LoginRole.SPRole,LoginRole.RSRole};
            Minonex.Client.Backend.LogIn(username,password,x);
            LocalLog.Log("login done");	
            getInfoSite(root);                        
        }
        /// <summary>
        /// Looks the site up by its ShortName property and prints six general fields. It then
        /// prints each service's config, followed by the config of each of that service's
        /// components.
        /// </summary>
        public void getInfoSite(EXMLNode root)
        {
            string _ShortName   = Operation.GetPropertyValue(root,"ShortName");         

            SiteInfo siInfo   = new SiteInfo();            
            // The SiteInfo created above is replaced by the engine's result. Its Site record feeds
            // the general section and its Services list feeds the rest.
            siInfo = Minonex.Client.Backend.ProvEngine.GetSiteInfo (new OUKey (_ShortName));
            SiteData siSiteData   = siInfo.Site;
            
            // The keys here are the labels that writeOutPut prints; for example, the site's Name
            // is shown under 'domain'.
            Hashtable hsGeneralSiteInfo = new Hashtable();
            hsGeneralSiteInfo.Add ("displayname", siSiteData.DisplayName);   
            hsGeneralSiteInfo.Add ("domain", siSiteData.Name);      
            hsGeneralSiteInfo.Add ("shortname", siSiteData.ShortName);
            hsGeneralSiteInfo.Add ("contactname", siSiteData.ContactName);
            hsGeneralSiteInfo.Add ("email", siSiteData.ContactEmail);
            hsGeneralSiteInfo.Add ("phone", siSiteData.ContactPhone);
                      
            Console.WriteLine("*********general Site Info**********");			
            Minonex.WinPro.CLI.Operation.writeOutPut(hsGeneralSiteInfo);

            Console.WriteLine("*********   Service Info   **********");
			foreach (VirtualServiceInfo si in siInfo.Services)			
			{				
				Hashtable hsgensvc   = new Hashtable();                
                // The service's config is cast to Hashtable, so a config of any other type throws
                // InvalidCastException here.
                hsgensvc=(Hashtable)si.Data.config;                               
				Console.WriteLine(si.Name); 
				Minonex.WinPro.CLI.Operation.writeOutPut(hsgensvc);                
				for(int k=0;k<si.VirtualServiceComponents.Length;k++)				
				{					
					Console.WriteLine("*********   Component Info   **********");					
					Hashtable hscompsvc   = new Hashtable();
					hscompsvc=(Hashtable)si.VirtualServiceComponents[k].config;
					// AnonymousUserPassword and CPUrl are removed from the component table before
					// printing, so neither reaches the console.
					if(hscompsvc.Contains("AnonymousUserPassword"))                    
                        hscompsvc.Remove("AnonymousUserPassword");                    
                    if(hscompsvc.Contains("CPUrl"))
                        hscompsvc.Remove("CPUrl");
                    // A ZoneList held as an ArrayList of strings is flattened into one
                    // comma-joined string, and the trailing comma left by the loop is trimmed. For
                    // example, ["a","b"] becomes "a,b".
                    if(hscompsvc.ContainsKey("ZoneList"))
                        {
                            string val = "";
                            ArrayList vars = (ArrayList)hscompsvc["ZoneList"];
                            foreach (string var in vars)
                            {
                                val=val+var+",";
                            }
                            val = val.TrimEnd(',');
                            hscompsvc["ZoneList"]=val;
                        }
                    // A component that has PowerToolList prints only that list, one [id] per line;
                    // for example, {3,7} prints [3] and [7]. Because of the else branch its other
                    // keys are not written, while components without the list are printed whole.
                    if(hscompsvc.ContainsKey("PowerToolList"))
                        {
                            int[] val = (int[])hscompsvc["PowerToolList"];
                            Console.WriteLine("PowerToolList");
                            for(int p=0 ; p < val.Length ; p++)
                                Console.WriteLine("["+val[p]+"]");
                        }
                    else
                        Minonex.WinPro.CLI.Operation.writeOutPut(hscompsvc);					
				}
			}

        }
        
        /// <summary>
        /// Logs in, then exports every org element under root in one engine call.
        /// </summary>
        public void Export(EXMLNode root)
        {
            string username = Operation.UserName;
	        string password = Operation.UserPass;
 	        LoginRole[] x	= {LoginRole.SPRole,LoginRole.RSRole};
            Minonex.Client.Backend.LogIn(username,password,x);
            LocalLog.Log("login done");	            
		    exportSite(root);
            LocalLog.Log("site(s) Exported");
        }
            
        /// <summary>
        /// Logs in, then imports every org element under root in one engine call.
        /// </summary>
        public void Import(EXMLNode root)
        {
            string username = Operation.UserName;
	        string password = Operation.UserPass;
 	        LoginRole[] x	= {LoginRole.SPRole,LoginRole.RSRole};
            Minonex.Client.Backend.LogIn(username,password,x);
            LocalLog.Log("login done");	            
		    importSite(root);
            LocalLog.Log("site(s) Imported");
        }

        public void importSite(EXMLNode root)
        {
            LocalLog.Log("Creating import data structures");
            // Passing false marks an import, so each org's ExportImportPath property is read into
            // its options record.
            ExportImportOptionsSite[] eisites = this._PrepareOrgEIData(root,false);
            LocalLog.Log("Invoking import API");
            Minonex.Client.Backend.ProvEngine.ImportSites(eisites);
        }

        public void exportSite(EXMLNode root)
        {
            LocalLog.Log(" Creating export data structures");
            // Passing true marks an export, so each options record is given an empty string as its
            // path.
            ExportImportOptionsSite[] eisites = this._PrepareOrgEIData(root,true);
            LocalLog.Log(" Invoking export API");
            Minonex.Client.Backend.ProvEngine.ExportSites(eisites);
        }
        /// <summary>
        /// Builds one ExportImportOptionsSite per org element, in document order. Each record names
        /// the site by ShortName, takes WithAllUsers from its properties, sets WithAllServices to
        /// true, and carries a one-entry service list for WebHosting 2.0.0 on pool 1 at 127.0.0.1.
        /// Missing values pass through Convert, so an absent ShortName becomes an empty string and
        /// absent flags become false. An input with no org elements yields an empty array.
        /// </summary>
        private ExportImportOptionsSite [] _PrepareOrgEIData(EXMLNode root,bool IsExport)
        {
            SiteServiceOptions[] sitesvc = new SiteServiceOptions [1];
            SiteServiceOptions sitesvcopts = new SiteServiceOptions();
            sitesvcopts.ServiceName = "WebHosting";
            sitesvcopts.ServiceVersion = "2.0.0";

            EXMLNode[] siteOrgXMLs = root.GetElements("org");
            ExportImportOptionsSite [] eisites;
            eisites = new ExportImportOptionsSite [siteOrgXMLs.Length];
            Hashtable hssiteData = new Hashtable();
            int i = 0;
            foreach(EXMLNode siteOrgXML in siteOrgXMLs)
            {
                hssiteData=getnodehashtable(siteOrgXML);
                // ConfigOnly is read from the org's properties; a missing value converts to false.
                sitesvcopts.ConfigOnly = Convert.ToBoolean(hssiteData["ConfigOnly"]);
                sitesvcopts.PoolID = 1;
                sitesvcopts.Server = "127.0.0.1";
                string siteshortname = Convert.ToString(hssiteData["ShortName"]);
                string exportimportpath = "";
                if(!IsExport)
                {
                    exportimportpath = Convert.ToString(hssiteData["ExportImportPath"]);                    
                }
                sitesvc[0] = sitesvcopts;
                ExportImportOptionsSite eisite = new ExportImportOptionsSite(siteshortname,exportimportpath,sitesvc,false);
                eisite.WithAllUsers = Convert.ToBoolean(hssiteData["WithAllUsers"]);
                eisite.WithAllServices = true;
                eisites[i] = eisite;
                i++;
            }
            return eisites;
        }
        /// <summary>
        /// Creates a site from a template. The generalinfo node supplies the site record and the
        /// template name, and the admin node supplies the administrator record. The service node
        /// supplies the addressing mode, which is merged into the template's service config before
        /// a single Save.
        /// </summary>
        public void createsite(EXMLNode root)
        {
            /************************/
            //general info section
            /************************/            
            EXMLNode NodeSiteData   = root.GetElement ("generalinfo");
            EXMLNode NodeAdminUser  = root.GetElement ("admin");         
            SiteData sitedatarecord   = new SiteData(NodeSiteData);
            // New sites always start with administrative access and services enabled, and with the
            // admin account enabled, whatever the XML holds for these fields.
            sitedatarecord.AdministrativeAccess = true;
            sitedatarecord.EnableServices = true;            
            UserData adminuserrecord   = new UserData(NodeAdminUser);           
            adminuserrecord.Enabled = true;         
            /************************/
            //service info section
            /************************/

            //Get the site template name for the template which will be used for the 
            //creation of the site.
            string templateName = Operation.GetPropertyValue(NodeSiteData,"TemplateName");
            
            //Create the site object using the site template name, general site info and service nodes.
            SiteObject siteobj   = new SiteObject(templateName,sitedatarecord,adminuserrecord);            
            EXMLNode NodeService    = root.GetElement ("service");
            //Get the site/Org type(IP or Namebased). If IP based get the IP information
            string sitetype=Operation.GetPropertyValue(NodeService,"Type");         
            string IP = "";
            bool IsIPBased;
            bool UseAutoIP = true;
            if(sitetype.ToLower()=="namebased")
            {                    
                IsIPBased=false;
            }
            else if(sitetype.ToLower()=="ipbased")
            {
                IsIPBased=true;
                // IP-based sites need an IPSelection property, and a null value throws
                // MissingPropertyException.
                string IPtemp = Operation.GetPropertyValue(NodeService,"IPSelection"); 
                if (IPtemp==null)
                {
                    throw new MissingPropertyException();
                }
                // The value 'auto', in any case, leaves IP empty and stores false under
                // IPSelection. Any other value is kept as the address, with IPSelection left true.
                if(IPtemp.ToLower()=="auto")
                {
                                        //Auto IP Selection
                    UseAutoIP = false;
                }
                else
                {
                    //IP Provided for IP based sites.
                    IP=IPtemp.ToString();
                }
            }
            else
            {
                throw new MissingPropertyException();
            }

            string svcname = NodeService.GetAttribute("name");
            string svcversion = NodeService.GetAttribute("version");
            // The template's config for the named service is fetched, extended and written back.
            // Hashtable.Add throws ArgumentException if the template config already holds
            // IPSelection, IsIpbased or ip.
            Hashtable svcinfo = siteobj.GetServiceConfig(svcname,svcversion);
            svcinfo.Add("IPSelection",UseAutoIP);
            svcinfo.Add("IsIpbased",IsIPBased);
            svcinfo.Add("ip",IP);
            siteobj.SetServiceConfig(svcname,svcversion,svcinfo);

            /**************************/
            //save info
            /**************************/

           
            siteobj.Save();           
        }
        /// <summary>
        /// Deletes the site whose ShortName property is given, passing true as the second argument.
        /// </summary>
        public void deleteSite(EXMLNode root)
        {
            string siteshortname   = Operation.GetPropertyValue(root,"ShortName");
            Minonex.Client.Backend.ProvEngine.DeleteSite(new OUKey(siteshortname),true);
        }
        /// <summary>
        /// Applies an update tree to an existing site in four stages: admin user, site contact
        /// fields, service config, then service components. The site is identified by the ShortName
        /// in generalinfo. Each stage writes to the backend before the next begins, so a failure
        /// part-way leaves the earlier stages saved. MissingPropertyException keeps its type for
        /// the caller; any other failure is rethrown as a plain Exception.
        /// </summary>
        public void UpdateItemsSite(EXMLNode root)
        {
            try
                    {
                        EXMLNode sitexmlinfo   = root.GetElement("generalinfo");
                        string sipk = Operation.GetPropertyValue(sitexmlinfo,"ShortName");
                        
                        EXMLNode admininfo   = root.GetElement("admin");
                        try
                        {
                            // Calling ToString on a node that came back null throws, and the catch
                            // turns that into MissingPropertyException.
                            bool tagsEmpty = sitexmlinfo.ToString()=="" || admininfo.ToString()=="";
                        }
                        catch
                        {
                            LocalLog.Log(String.Format("tag generalinfo or admin is absent"));
                            throw new MissingPropertyException();
                        }
                        SiteData siteinfo = new SiteData(sitexmlinfo);
                        UserData admin		= new UserData (admininfo);
                        string password = Operation.GetPropertyValue(admininfo,"Password");
                        
                        //Get the admin username
                        string adminusername = Operation.GetPropertyValue(admininfo,"UserName");
                        
                        //Get the admin display name
                        string admindisplayname = Operation.GetPropertyValue(admininfo,"DisplayName");
                        
                        //Get the email id
                        string adminemail = Operation.GetPropertyValue(admininfo,"Email");
                        //find whether juser is correct
                        if(!(adminusername.EndsWith("@"+sipk)))
                        {
                            // The admin name must belong to this site, meaning it must end with
                            // '@' plus the ShortName. For site 'acme', 'admin@acme' passes and
                            // 'admin@other' is rejected.
                            throw new Exception("Incorrect user name");
                        }	
                        UserInfo	userinfo = Minonex.Client.Backend.ProvEngine.GetAdminUserInfo (new UserKey (adminusername));
                        //conditions of update
                        string passwordDecrypted = Util.SimpleDecrypt(userinfo.User.EPassword, Util.USERPWD_KEY);

                        // The admin record is rewritten only when the email, display name or
                        // password differs from what is stored; otherwise this whole block,
                        // including SetAdminUserData, is skipped.
                        if ((userinfo.User.Email!=adminemail) || (userinfo.User.FullName!=admindisplayname) ||(passwordDecrypted!=password))
                        {
                            userinfo.User.Email = adminemail;
                            userinfo.User.FullName = admindisplayname;
                            // The display name is split on single spaces. 'Ann B Lee' gives first
                            // Ann, middle B and last Lee. 'Ann Lee' gives first Ann and last Lee,
                            // leaving the middle name as stored. 'Ann' clears the middle and last
                            // names, and any words after the third are dropped.
                            string [] var = admindisplayname.Split(' ');
                            userinfo.User.FirstName = var[0];
                            if(var.Length > 1)
                            {
                                if(var.Length > 2)
                                {
                                    userinfo.User.MiddleName=var[1];
                                    userinfo.User.LastName = var[2];
                                }
                                else
                                {
                                    userinfo.User.LastName = var[1];
                                }
                            }
                            else
                            {   
                                userinfo.User.MiddleName="";
                                userinfo.User.LastName = "";
                            }
                                
                            // The password field is set only when it differs from the stored one.
                            if(passwordDecrypted!=password)
                            {
                                userinfo.User.Password = password;
                            }         
                                    
		                    // When serialized details exist, the address and contact fields are
		                    // copied from them onto the user. The whole user record is then
		                    // serialized back into UserDetails.
		                    if (userinfo.User.UserDetails != null)
		                    {
			                    UserData details = MinonexFormatter.Deserialize (userinfo.User.UserDetails) as UserData;
			                    //	update userinfo here
			                    userinfo.User.Street = details.Street;
			                    userinfo.User.City = details.City;
			                    userinfo.User.State = details.State;
			                    userinfo.User.Country = details.Country;
			                    userinfo.User.Company = details.Company;
			                    userinfo.User.Department = details.Department;
			                    userinfo.User.Office = details.Office;
			                    userinfo.User.Phone = details.Phone;
			                    userinfo.User.Description = details.Description;
			                    userinfo.User.POBox = details.POBox;
			                    userinfo.User.Zip = details.Zip;
                                //update userinfo ends here	
			                    //serializing it back
			                    string updateduserdetails = MinonexFormatter.Serialize (userinfo.User);
			                    userinfo.User.UserDetails = updateduserdetails;			
		                    }
    		                Minonex.Client.Backend.ProvEngine.SetAdminUserData(userinfo.User, null);
                        } //admin data change block ends here


                        /* 
                        ***********************************************************
                            Site property udate block starts here.
                        ***********************************************************
                        */
                        string templateName = Operation.GetPropertyValue(sitexmlinfo,"TemplateName");
                        SiteData newSiteData;
                        // Opens a SiteObject on the existing site by short name. The component
                        // stages below reuse it unless the general-info stage replaces it.
                        SiteObject siteobj   = new SiteObject(sipk);
                        SiteInfo siInfo   = new SiteInfo();
		                siInfo = Minonex.Client.Backend.ProvEngine.GetSiteInfo (new OUKey (sipk));
		                newSiteData = new SiteData();
                        //The xml should contain the value of the type as System.string for those items that are not changed.
                        newSiteData = this.GetxmlSiteData(sitexmlinfo);
                        siInfo.Site.ContactEmail = newSiteData.ContactEmail;
                        siInfo.Site.ContactPhone = newSiteData.ContactPhone;
                        siInfo.Site.ContactName = newSiteData.ContactName;
                        Minonex.Client.Backend.ProvEngine.SetSiteData (new OUKey (sipk), siInfo.Site);
                        //Site property update block ends here.

                        /*
                        ***********************************************************
                            Service property udate block starts here.
                        ***********************************************************
                        */
                        EXMLNode NodeService    = root.GetElement ("service");
                        //if service info is not present then return
                        if(NodeService==null)
                        {
                            return;
                        }
                        
                        //Get the Service name and version
                        string svcname = NodeService.GetAttribute("name");
                        string svcversion = NodeService.GetAttribute("version");
                        if(svcname==null || svcversion==null)
                        {                            
                            return;
                        }

                        //Get the old service property set
                        Hashtable oldsvcinfo = siteobj.GetServiceConfig(svcname,svcversion);

                        //Starts updating the service specific property
                        EXMLNode servicegenprop = NodeService.GetElement("generalinfo");
                        // Service general info is applied only when it has at least one property
                        // node. The parsed table is passed whole to SetServiceConfig on a freshly
                        // opened SiteObject and saved at once.
                        if(servicegenprop!=null)
                        {
                            EXMLNode [] Nodes = servicegenprop.GetElements("property");                            
                            if(Nodes.Length > 0)
                            {
                                Hashtable servicegenInfo = getnodehashtable(servicegenprop);
                                siteobj=null;                                
                                siteobj   = new SiteObject(sipk);
                                siteobj.SetServiceConfig(svcname,svcversion,servicegenInfo);
                                siteobj.Save();
                            }
                        }
                        //update service speciifc property ends here.

                        //Get the service component list
                        EXMLNode[] svccomponents = NodeService.GetElements("ServiceComponent");

                        //process the service component list.
                        //First update all the service componets which are already available.
                        foreach(EXMLNode svccomponent in svccomponents)
                        {
                            string compname = svccomponent.GetAttribute("name");
                            string compversion = svccomponent.GetAttribute("version");
                            Hashtable compconfig = this.getnodehashtable(svccomponent);
                            string enabled = svccomponent.GetAttribute("enabled");

                            if(enabled=="1")
                            {
                                bool check = checkifsvcPresent(siInfo,compname);    
                                //if present update the component
                                //if not present add the component
                                if(check)
                                {
                                    //if present update the component
                                    Hashtable oldconfig = siteobj.GetServiceComponentConfig(svcname,svcversion,compname,compversion);
                                    // An existing component whose stored config is empty is left
                                    // untouched. Otherwise the XML values overwrite only matching
                                    // keys in the stored table, which is then written back and
                                    // saved.
                                    if(oldconfig.Count>0)
                                    {
                                        this.GetFinalTable(compconfig,oldconfig);
                                        siteobj.SetServiceComponentConfig(svcname,svcversion,compname,compversion,oldconfig);
                                        siteobj.Save();
                                    }

                                }
                                else
                                {
                                    //if not present add the component
                                    siteobj.AddServiceComponent(svcname,svcversion,compname,compversion,compconfig);
                                    siteobj.Save();
                                }
                            }
                        }
                        
                        //Now remove all the service compoents that need to be removed.
                        foreach(EXMLNode svccomponent in svccomponents)
                        {
                            string compname = svccomponent.GetAttribute("name");
                            string compversion = svccomponent.GetAttribute("version");
                            this.getnodehashtable(svccomponent);
                            string enabled = svccomponent.GetAttribute("enabled");                        
                            if(enabled=="0")
                            {
                                siteobj.RemoveServiceComponent(svcname,svcversion,compname,compversion);
                                siteobj.Save();
                            }
                        }
                        //service update block ends here.
                    }
                    /************/
                    //catch
                    /************/     
                    catch(MissingPropertyException)
                    {
                        throw new MissingPropertyException();
                    }
                    catch(Exception)
                    {
                        throw new Exception();
                    }
        }
        /// <summary>
        /// Fills a new SiteData from the contact properties, putting DisplayName into Name. Values
        /// are stored exactly as GetPropertyValue returns them.
        /// </summary>
        public SiteData GetxmlSiteData(EXMLNode sitexmlinfo)
        {
            SiteData NewData = new SiteData();
            NewData.ContactEmail = Operation.GetPropertyValue(sitexmlinfo,"ContactEmail");
            NewData.ContactPhone = Operation.GetPropertyValue(sitexmlinfo,"ContactPhone");
            NewData.ContactName = Operation.GetPropertyValue(sitexmlinfo,"ContactName");        
            NewData.Name = Operation.GetPropertyValue(sitexmlinfo,"DisplayName");
            return NewData;
        }
        /// <summary>
        /// Turns each property child into a name-to-value entry, converting its text by the type
        /// attribute, compared case-insensitively. The supported types are 'string',
        /// 'system.double', 'system.boolean', 'system.int', 'system.int32', 'system.int64' and
        /// 'system.int32[]' as a comma list. Hashtable.Add throws ArgumentException on a repeated
        /// property name, and text that does not fit its type throws from Convert.
        /// </summary>
        public Hashtable getnodehashtable(EXMLNode root)
        {
            Hashtable tbl = new Hashtable();
            EXMLNode[] xnodes = root.GetElements("property");            
            object value = new object();
            foreach(EXMLNode var in xnodes)
            {
                string type = var.GetAttribute("type").ToLower();
                switch(type)
                {
                    case "string":
                        value = (object)Convert.ToString(var.Text);
                        break;
                    case "system.double":
                        value = (object)Convert.ToDouble(var.Text);
                        break;
                    case "system.boolean":
                        value = (object)Convert.ToBoolean(var.Text);
                        break;
                    case "system.int":
                        // 'system.int' maps to Int16, so values outside -32768..32767 throw
                        // OverflowException.
                        value = (object)Convert.ToInt16(var.Text);
                        break;
                    case "system.int32":
                        value = (object)Convert.ToInt32(var.Text);
                        break;
                    case "system.int64":
                        value = (object)Convert.ToInt64(var.Text);
                        break;
                    case "system.int32[]":
                        // For example, '3,5,7' becomes the int array {3,5,7}, while an empty field
                        // between commas makes Convert.ToInt32 throw FormatException.
                        string [] temp = var.Text.Split(',');
                        int[] val = new int[temp.Length];
                        for(int j=0; j<temp.Length;j++)
                        {
                            val[j] = Convert.ToInt32(temp[j]);
                        }
                        value = (object)val;
                        break;
                    default:
                        break;
                    }
                    tbl.Add(var.GetAttribute("name"),value);

                }            
            return tbl;
        }
        /// <summary>
        /// Returns true as soon as any component of any service on the site has this name;
        /// component versions are not compared.
        /// </summary>
        public bool checkifsvcPresent(SiteInfo si,string CompName)
        {
            foreach(VirtualServiceInfo var in si.Services)
            {
                for(int i=0; i<var.VirtualServiceComponents.Length; i++)
                {
                    if(var.VirtualServiceComponents[i].ComponentName==CompName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the lowercased type attribute of the property with this name. With several
        /// matches the last one wins, and with none the result is an empty string.
        /// </summary>
        public string gettype(EXMLNode root,string propertyname)
        {
            string type = "";
            EXMLNode [] NodeArray = root.GetElements("property");
            foreach(EXMLNode var in NodeArray)
            {
                if(var.GetAttribute("name")==propertyname)
                {
                    type = var.GetAttribute("type").ToLower();
                }
            }
            return type;
        }
        /// <summary>
        /// Merges XML values into the stored config in place and returns that same table. A key is
        /// overwritten only when it is present in both tables with unequal values, and keys found
        /// only in the XML are ignored. For example, xml {A:1,B:2} with config {A:0,C:3} leaves
        /// config as {A:1,C:3}.
        /// </summary>
        public Hashtable GetFinalTable(Hashtable xml,Hashtable config)
        {
            IDictionaryEnumerator CFGEnumerator = config.GetEnumerator();
            IDictionaryEnumerator EXMLEnumerator = xml.GetEnumerator();
            while(EXMLEnumerator.MoveNext())
            {
                if(config.ContainsKey(EXMLEnumerator.Key))
                {
                    // Equals on boxed values also compares their types, so an Int16 1 and an Int32
                    // 1 count as different and the XML value replaces the stored one.
                    if(!(config[EXMLEnumerator.Key].Equals(EXMLEnumerator.Value)))
                    {
                        config[EXMLEnumerator.Key]=xml[EXMLEnumerator.Key];
                    }
                }
            }
            return config;
        }
        
        
    }//Org class
}//namespaces
