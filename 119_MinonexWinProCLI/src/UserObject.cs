/*
 * Provisions, deletes and updates a single user on the Minonex backend from an EXMLNode tree
 * passed in by the CLI. Each of the three active entry points first logs in with the credentials
 * held in Operation under a single Admin role, then hands the node to a private worker. Creation
 * packs the node's properties into one comma-separated record, and constructUserInfo splits it
 * back into UserData and expands the named user template's services against the site's services.
 * Updating rewrites the user's data, then rebuilds the component list of one service from
 * ServiceComponent nodes; getnodehashtable turns each node's typed property children into a table.
 * GetInfo, Export and Import have empty bodies.
 */
using System;

namespace Minonex.WinPro.CLI
{
    /// <summary>
    /// Holds no state of its own; every method reads its credentials and helpers from the static
    /// Operation and Minonex.Client.Backend members, so any instance behaves the same.
    /// </summary>
    public class UserObject : IObjectOperations
    {
        public UserObject()
        {
        }

        /// <summary>
        /// The login runs before CreateUser so that the ProvEngine calls it makes happen after an
        /// Admin login; the role array holds exactly one entry.
        /// </summary>
        public void Provision( Minonex.Lib.WVH.EXMLNode root )
        {
            LocalLog.Log("Inside User Provision");

            String userName = Operation.UserName;
            String password = Operation.UserPass;
            
            Minonex.WVH.LoginRole[] loginroles = new Minonex.WVH.LoginRole[1];
            loginroles[0] = Minonex.WVH.LoginRole.Admin;

            Minonex.Client.Backend.LogIn(userName, password, loginroles);
            LocalLog.Log("login done");
                        
            CreateUser(root);
            LocalLog.Log("User created");
            
        }
        
        /// <summary>
        /// Uses the same login step as Provision; the user to remove is taken from the node's
        /// 'name' property, not 'username' as in creation.
        /// </summary>
        public void Destroy( Minonex.Lib.WVH.EXMLNode root )
        {            
            String userName = Operation.UserName;
            String password = Operation.UserPass;

            Minonex.WVH.LoginRole[] loginroles = new Minonex.WVH.LoginRole[1];
            loginroles[0] = Minonex.WVH.LoginRole.Admin;

            Minonex.Client.Backend.LogIn(userName, password, loginroles);
            LocalLog.Log("login done");
            
            DeleteUser(root);
            LocalLog.Log("User deleted");
        }
        
        
        /// <summary>
        /// Uses the same login step as Provision; UpdateItemsUser then expects 'generalinfo' and
        /// 'service' child elements under root.
        /// </summary>
        public void UpdateItems( Minonex.Lib.WVH.EXMLNode root )
        {
            String userName = Operation.UserName;
            String password = Operation.UserPass;

            Minonex.WVH.LoginRole[] loginroles = new Minonex.WVH.LoginRole[1];
            loginroles[0] = Minonex.WVH.LoginRole.Admin;

            Minonex.Client.Backend.LogIn(userName, password, loginroles);
            LocalLog.Log("login done");
            
            UpdateItemsUser(root);
            LocalLog.Log("User updated");

        }
        
        
        public void GetInfo( Minonex.Lib.WVH.EXMLNode root )
        {
        }


        public void Export( Minonex.Lib.WVH.EXMLNode root )
        {
        }

        
        public void Import( Minonex.Lib.WVH.EXMLNode root )
        {  
        }
        
        
        
#region  ------ Private methods ------

        /// <summary>
        /// Builds a record in a fixed order that constructUserInfo reads by position: 0 username, 1
        /// password, 2 template, 3 to 5 names, 6 admin, 10 enabled, 11 to 17 address and
        /// organisation fields, 21 retrieval attempts. A null property value joins as an empty
        /// field, because string concatenation treats null as empty.
        /// </summary>
        private void CreateUser(Minonex.Lib.WVH.EXMLNode root)
        {
            string userDetails = "";
            userDetails = Operation.GetPropertyValue(root, "username");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "password");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "template");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "firstname");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "middlename");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "lastname");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "admin");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "email");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "phone");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "description");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "enabled");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "street");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "city");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "state");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "country");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "company");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "department");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "office");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "alternateemail");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "secretquestion");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "secretanswer");
            userDetails = userDetails + "," + Operation.GetPropertyValue(root, "passwordretrievalattempts");

            // The site is looked up by its short name, and its OUID becomes the organisational
            // unit key passed on to constructUserInfo.
            string shortname = Operation.GetPropertyValue(root, "shortname");
                  
            Minonex.WVH.SiteInfo siteInfo = new Minonex.WVH.SiteInfo();
            siteInfo = Minonex.Client.Backend.ProvEngine.GetSiteInfo(new Minonex.WVH.OUKey(shortname));
            
            Minonex.WVH.UserInfo userObject = constructUserInfo(userDetails, siteInfo.Site.OUID);

            Minonex.Client.Backend.ProvEngine.AddUser(userObject);

        }

        private void DeleteUser(Minonex.Lib.WVH.EXMLNode root)        
        {
            string username = Operation.GetPropertyValue(root, "name");

            Minonex.Client.Backend.ProvEngine.DeleteUser(new Minonex.WVH.UserKey(username), true);
        }
        
        /// <summary>
        /// Works in two stages: it first replaces the user's profile from the generalinfo node,
        /// then rebuilds the component list of the one service named in the service node. It writes
        /// each affected service back through UserUpdateServices.
        /// </summary>
        private void UpdateItemsUser(Minonex.Lib.WVH.EXMLNode root)
        {
            Minonex.Lib.WVH.EXMLNode generalinfo = root.GetElement("generalinfo");
            
            string username = Operation.GetPropertyValue(generalinfo, "username");
            
            Minonex.WVH.UserData u = new Minonex.WVH.UserData();
            
            //user data
            u.UserName = username;
            u.FirstName = Operation.GetPropertyValue(generalinfo, "firstname");
            u.MiddleName = Operation.GetPropertyValue(generalinfo, "middlename");
            u.LastName = Operation.GetPropertyValue(generalinfo, "lastname");
            // A blank middle name is left out of FullName. For example, "Ann", "  ", "Lee" gives
            // "Ann Lee", and a middle name of " B " gives "Ann B Lee". First and last names are
            // not trimmed, so an empty first name yields " Lee".
            if(u.MiddleName.Trim().Length > 0)
            {                 
                 string[] allnames={u.FirstName, u.MiddleName.Trim(),u.LastName};
                 u.FullName=String.Join(" ",allnames);
            }
            else
            {
                 string[] allnames={u.FirstName,u.LastName};
                 u.FullName=String.Join(" ",allnames);
            }

            String isAdmin = Operation.GetPropertyValue(generalinfo, "admin");
            // Trimmed values "1", "true" or "yes" (any case) mean true; anything else, including
            // an empty value, means false. For example, " Yes " becomes "yes", which is true, and
            // "0" is false.
            u.IsAdmin = (isAdmin.Trim() == "") ? (false) :
                                           (isAdmin.Trim() == "1")
                                              ? (true)
                                              : (isAdmin.Trim().ToLower() == "true")
                                                    ? (true)
                                                    : (isAdmin.Trim().ToLower() == "yes")
                                                          ? (true)
                                                          : (false);

            u.Email = Operation.GetPropertyValue(generalinfo, "email");
            u.Phone = Operation.GetPropertyValue(generalinfo, "phone");
            u.Description = Operation.GetPropertyValue(generalinfo, "description");

            String isEnabled = Operation.GetPropertyValue(generalinfo, "enabled");
            // Uses the same parsing as the admin flag. Here an empty value means disabled, which
            // matches creation, where CreateUser always supplies the field.
            u.Enabled = (isEnabled.Trim() == "") ? (false) :
                                           (isEnabled.Trim() == "1")
                                              ? (true)
                                              : (isEnabled.Trim().ToLower() == "true")
                                                    ? (true)
                                                    : (isEnabled.Trim().ToLower() == "yes")
                                                          ? (true)
                                                          : (false);

            u.Street = Operation.GetPropertyValue(generalinfo, "street");
            u.City = Operation.GetPropertyValue(generalinfo, "city");
            u.State = Operation.GetPropertyValue(generalinfo, "state");
            u.Country = Operation.GetPropertyValue(generalinfo, "country");
            u.Company = Operation.GetPropertyValue(generalinfo, "company");
            u.Department = Operation.GetPropertyValue(generalinfo, "department");
            u.Office = Operation.GetPropertyValue(generalinfo, "office");
            u.AlternateEMail = Operation.GetPropertyValue(generalinfo, "alternateemail");
            u.SecretQuestion = Operation.GetPropertyValue(generalinfo, "secretquestion");
            u.SecretAnswer = Operation.GetPropertyValue(generalinfo, "secretanswer");
            // Reads the property named passwordretrievalthreshold, not the name CreateUser uses.
            // Convert.ToInt32 gives 0 for null but throws FormatException on an empty or
            // non-numeric string.
            u.PasswordRetrievalAttempts = Convert.ToInt32(Operation.GetPropertyValue(generalinfo, "passwordretrievalthreshold"));

            // Serializing happens before UserDetails is assigned, so the stored details hold every
            // other field but not themselves.
            string userdetails = Minonex.Lib.WVH.MinonexFormatter.Serialize(u);
            
            u.UserDetails = userdetails;

            
            Minonex.Client.Backend.ProvEngine.SetUserData(u, null);

             //service plan options
             string shortname = Operation.GetPropertyValue(generalinfo, "shortname");

             // The user's current services are read after SetUserData. Their component entries are
             // reused below, so existing components keep their IDs, name and version and only get
             // new config.
             Minonex.WVH.UserInfo userInfo = Minonex.Client.Backend.ProvEngine.GetUserInfo(new Minonex.WVH.UserKey(username));
             
             Minonex.Lib.WVH.EXMLNode service = root.GetElement("service");
             string servicename = service.GetAttribute("name");

             Minonex.WVH.SiteInfo siteInfo = Minonex.Client.Backend.ProvEngine.GetSiteInfo(new Minonex.WVH.OUKey(shortname));      
             
             // These are the component names the site offers under the chosen service; a requested
             // component outside this list is ignored.
             System.Collections.ArrayList enabledservicecomponents = GetEnabledServiceComponents(siteInfo, servicename);
             
             // Holds the service name plus the wanted component names, so the same list is checked
             // against both service names and component names below.
             System.Collections.ArrayList requiredcomponents = new System.Collections.ArrayList();
             requiredcomponents.Add(servicename);
             
             Minonex.Lib.WVH.EXMLNode[] servicecomponents = service.GetElements("ServiceComponent");
             foreach (Minonex.Lib.WVH.EXMLNode servicecomponent in servicecomponents)
             {
                 string name = servicecomponent.GetAttribute("name");
                 string isenabled = servicecomponent.GetAttribute("enabled");
                 // Only the exact string "1" enables a component here. Unlike the admin and
                 // enabled flags, "true" or "yes" leave it out.
                 if (isenabled == "1" && enabledservicecomponents.Contains(name))
                 {
                     requiredcomponents.Add(name);
                 }
             }
             
             //service component options

             System.Collections.Specialized.ListDictionary currentserviceComponent = new System.Collections.Specialized.ListDictionary();
             // Indexes every component the user already has, across all services, by its
             // ServiceComponentID.ID; a later duplicate ID overwrites an earlier one.
             foreach (Minonex.WVH.VirtualServiceUserInfo virtualserviceuserinfo in userInfo.Services)
             {
                 foreach (Minonex.WVH.VirtualServiceComponentUserData virtualservicecomponentuserdata in virtualserviceuserinfo.Components)
                 {
                     currentserviceComponent[virtualservicecomponentuserdata.ServiceComponentID.ID] = virtualservicecomponentuserdata;
                 }
             }


             Minonex.WVH.VirtualServiceComponentUserData vscompudata = null;
             
             foreach (Minonex.WVH.VirtualServiceInfo virtualserviceinfo in siteInfo.Services)
             {
                // Only the site service whose name is in the required list is rebuilt, which in
                // practice is the service named in the node.
                if (requiredcomponents.Contains(virtualserviceinfo.Name))
                {
                 System.Collections.ArrayList vscudata = new System.Collections.ArrayList();
                 foreach (Minonex.WVH.VirtualServiceComponentData virtualservicecomponentdata in virtualserviceinfo.VirtualServiceComponents)
                 {
                     if (requiredcomponents.Contains(virtualservicecomponentdata.Name))
                     {
                       System.Collections.Hashtable vscomphashtable = null;

                       // Scans all ServiceComponent nodes again for the one with this component's
                       // name; if several match, the last one's properties win. If none match, the
                       // table stays null.
                       Minonex.Lib.WVH.EXMLNode[] sercomps = service.GetElements("ServiceComponent");
                       foreach (Minonex.Lib.WVH.EXMLNode sercomp in sercomps)
                       {
                           if (sercomp.GetAttribute("name") == virtualservicecomponentdata.Name)
                           {
                               vscomphashtable = this.getnodehashtable(sercomp);
                           }
                       }

                       
                       // The site component's ComponentID.ID is looked up among the user's current
                       // components. A missing key gives null from ListDictionary, so a fresh
                       // entry is built from the site's IDs, name and version.
                       vscompudata = currentserviceComponent[virtualservicecomponentdata.ComponentID.ID] as Minonex.WVH.VirtualServiceComponentUserData;
                       if (vscompudata == null)
                       {
                          vscompudata = new Minonex.WVH.VirtualServiceComponentUserData();
                          vscompudata.ServiceComponentID = virtualservicecomponentdata.ServiceComponentID;
                          vscompudata.VirtualServiceComponentID = virtualservicecomponentdata.VirtualServiceComponentID;
                          vscompudata.Name = virtualservicecomponentdata.ComponentName;
                          vscompudata.Version = virtualservicecomponentdata.ComponentVersion;
                       }
                       // The config is always replaced, so a component with no matching node gets
                       // a null config.
                       vscompudata.config = (Minonex.Lib.WVH.EDictionary) vscomphashtable;
                       vscudata.Add(vscompudata);
                     }
                 }
                  
                  // Only a service the user already has is updated. Its component array is
                  // replaced wholesale by the rebuilt list, so components not required are
                  // dropped, and the loop stops after the first name match.
                  foreach (Minonex.WVH.VirtualServiceUserInfo virtualserviceuserinfo in userInfo.Services)
                  {  
                   if (virtualserviceuserinfo.Name == virtualserviceinfo.Name)
                   {
                    virtualserviceuserinfo.Components = (Minonex.WVH.VirtualServiceComponentUserData[])vscudata.ToArray(typeof(Minonex.WVH.VirtualServiceComponentUserData));
                    Minonex.Client.Backend.ProvEngine.UserUpdateServices(new Minonex.WVH.UserKey(username), new Minonex.WVH.VirtualServiceUserInfo[1] { virtualserviceuserinfo });              
                    break;
                   }
                  }
                }
              }
             
        }
        
        /// <summary>
        /// Turns the record from CreateUser into a UserInfo. It parses the user fields by position,
        /// then, if a template is named, builds one service entry per plan service from the plan's
        /// config and the site's IDs.
        /// </summary>
        private Minonex.WVH.UserInfo constructUserInfo(string user, Minonex.WVH.OUKey oukey)
    {
      string details = user;
      string[] attributes = details.Split(',');
      // Fewer than three fields, or a blank username, password or template, throws
      // InvalidCSVRecordFormatException. For example, "bob,,Basic" fails on the empty password.
      if (attributes.Length < 3 || ((attributes[0].Trim().Length == 0) || (attributes[1].Trim().Length == 0) || (attributes[2].Trim().Length == 0)))
      {
        throw new Minonex.WVH.InvalidCSVRecordFormatException();
      }
      Minonex.WVH.UserData userdata = new Minonex.WVH.UserData();
      userdata.UserName = attributes[0].Trim();
      userdata.Password = attributes[1].Trim();
      string servicePlanName = attributes[2].Trim();
      // Each optional field is trimmed when present and becomes "" when the record is too short.
      userdata.FirstName = (attributes.Length >= 4) ? ((attributes[3].Trim() == "") ? "" : attributes[3].Trim()) : "";
      userdata.MiddleName = (attributes.Length >= 5) ? ((attributes[4].Trim() == "") ? "" : attributes[4].Trim()) : "";
      userdata.LastName = (attributes.Length >= 6) ? ((attributes[5].Trim() == "") ? "" : attributes[5].Trim()) : "";

      if (userdata.MiddleName.Trim().Length > 0)                         
      {
             string[] allnames={userdata.FirstName, userdata.MiddleName.Trim(),userdata.LastName};
             userdata.FullName=String.Join(" ",allnames);
      }
      else
      {
             string[] allnames={userdata.FirstName,userdata.LastName};
             userdata.FullName=String.Join(" ",allnames);
      }
      
      bool isAdmin = false;
      if (attributes.Length >= 7)
      {
        isAdmin = (attributes[6].Trim() == "") ? (false) :
                                                           (attributes[6].Trim() == "1")
                                                              ? (true)
                                                              : (attributes[6].Trim().ToLower() == "true")
                                                                    ? (true)
                                                                    : (attributes[6].Trim().ToLower() == "yes")
                                                                          ? (true)
                                                                          : (false);
      }
      userdata.IsAdmin = isAdmin;
      userdata.Email = (attributes.Length >= 8) ? ((attributes[7].Trim() == "") ? "" : attributes[7].Trim()) : "";
      // Phone and Description become null rather than "" when blank or absent.
      userdata.Phone = (attributes.Length >= 9) ? ((attributes[8].Trim() == "") ? null : attributes[8].Trim()) : null;
      userdata.Description = (attributes.Length >= 10) ? ((attributes[9].Trim() == "") ? null : attributes[9].Trim()) : null;

      // Enabled defaults to true only when the record has fewer than 11 fields; an empty field
      // that is present means false.
      bool enabled = true;
      if (attributes.Length >= 11)
      {
        enabled = (attributes[10].Trim() == "") ? (false) :
                                                           (attributes[10].Trim() == "1")
                                                              ? (true)
                                                              : (attributes[10].Trim().ToLower() == "true")
                                                                    ? (true)
                                                                    : (attributes[10].Trim().ToLower() == "yes")
                                                                          ? (true)
                                                                          : (false);
      }
      userdata.Enabled = enabled;

      // These reads expect at least 18 fields. CreateUser's record always contains 21 commas, so
      // Split yields at least 22.
      userdata.Street = attributes[11].Trim();
      userdata.City = attributes[12].Trim();
      userdata.State = attributes[13].Trim();
      userdata.Country = attributes[14].Trim();
      userdata.Company = attributes[15].Trim();
      userdata.Department = attributes[16].Trim();
      userdata.Office = attributes[17].Trim();
      userdata.AlternateEMail = (attributes.Length >= 19) ? ((attributes[18].Trim() == "") ? "" : attributes[18].Trim()) : "";
      userdata.SecretQuestion = (attributes.Length >= 20) ? ((attributes[19].Trim() == "") ? "" : attributes[19].Trim()) : "";
      userdata.SecretAnswer = (attributes.Length >= 21) ? ((attributes[20].Trim() == "") ? "" : attributes[20].Trim()) : "";
      userdata.PasswordRetrievalAttempts = (attributes.Length >= 22) ? ((attributes[21].Trim() == "") ? 0 : Convert.ToInt32(attributes[21])) : 0;

      // As in UpdateItemsUser, the serialized snapshot is taken before UserDetails is set.
      string userdetails = Minonex.Lib.WVH.MinonexFormatter.Serialize(userdata);
      userdata.UserDetails = userdetails;

      Minonex.WVH.UserInfo userinfo = null;
      Minonex.WVH.PlanDefInfo plandefinfo = null;
      Minonex.WVH.SiteInfo siteinfo = null;
      // An empty template name skips the plan lookup and returns the user with a zero-length
      // service array.
      if (servicePlanName != "")
      {
        userinfo = new Minonex.WVH.UserInfo();
        try
        {
          // The template is looked up as a "User" plan definition; a disabled plan throws
          // PlanDisabledException carrying the plan's name.
          plandefinfo = Minonex.Client.Backend.ProvEngine.GetUserTemplateInfo(new Minonex.WVH.PlanDefKey(servicePlanName, "User"));
          if (!plandefinfo.Plan.Enabled)
          {
            throw new Minonex.WVH.PlanDisabledException(plandefinfo.Plan.Name);
          }
        }
        catch (Exception exc)
        {
          throw exc;
        }

        siteinfo = Minonex.Client.Backend.ProvEngine.GetSiteInfo(new Minonex.WVH.OUKey(oukey));
        // Services is sized to the plan's service list, and slot i is filled only when a site
        // service with the same ServiceID is found. ServicePlanConfigs is read at the same index i
        // as ServiceList.
        userinfo.Services = new Minonex.WVH.VirtualServiceUserInfo[plandefinfo.ServiceList.Length];
        userinfo.User = userdata;

        Minonex.WVH.VirtualServiceUserData vs = null;
        Minonex.WVH.VirtualServiceComponentUserData vsc = null;
     
        for (int i = 0; i < plandefinfo.ServiceList.Length; i++)
        {
          for (int j = 0; j < siteinfo.Services.Length; j++)
          {
            // Any site service whose status is false throws ServiceDisabledException, whether or
            // not the plan lists it, because the check comes before the ID comparison.
            if (siteinfo.Services[j].VirtualService.Status)
            {
              if (plandefinfo.ServiceList[i].ServiceID.ID == siteinfo.Services[j].ServiceID.ID)
              {
                vs = new Minonex.WVH.VirtualServiceUserData();
                vs.VirtualServiceID = siteinfo.Services[j].VirtualService.VirtualServiceID;
                vs.config = plandefinfo.ServicePlanConfigs[i].ServicePlanConfig.config;
                vs.ServiceName = siteinfo.Services[j].VirtualService.ServiceName;
                vs.ServiceVersion = siteinfo.Services[j].VirtualService.ServiceVersion;

                // Slot k matches plan component k. It is filled from site index l, where
                // ComponentList[l] has the same ComponentID, and VirtualServiceComponents is read
                // at that same index l.
                Minonex.WVH.VirtualServiceComponentUserData[] vscud = new Minonex.WVH.VirtualServiceComponentUserData[plandefinfo.ServiceList[i].ComponentList.Length];
                for (int k = 0; k < plandefinfo.ServiceList[i].ComponentList.Length; k++)
                {
                  for (int l = 0; l < siteinfo.Services[j].ComponentList.Length; l++)
                  {
                    if (siteinfo.Services[j].ComponentList[l].ComponentID.ID == plandefinfo.ServiceList[i].ComponentList[k].ComponentID.ID)
                    {
                      vsc = new Minonex.WVH.VirtualServiceComponentUserData();
                      // Config comes from the plan, while every ID, the display name, the name and
                      // the version come from the site's virtual component.
                      vsc.config = plandefinfo.ServiceList[i].ComponentList[k].config;
                      vsc.VirtualServiceID = siteinfo.Services[j].VirtualServiceComponents[l].VirtualServiceID;
                      vsc.ServiceID = siteinfo.Services[j].VirtualServiceComponents[l].ServiceID;
                      vsc.DisplayName = siteinfo.Services[j].VirtualServiceComponents[l].DisplayName;
                      vsc.ServiceComponentID = siteinfo.Services[j].VirtualServiceComponents[l].ServiceComponentID;
                      vsc.VirtualServiceComponentID = siteinfo.Services[j].VirtualServiceComponents[l].VirtualServiceComponentID;
                      vsc.Name = siteinfo.Services[j].VirtualServiceComponents[l].Name;
                      vsc.Version = siteinfo.Services[j].VirtualServiceComponents[l].Version;

                      vsc.VirtualServiceComponentID = siteinfo.Services[j].VirtualServiceComponents[l].VirtualServiceComponentID;

                      vscud[k] = vsc;
                    }
                  }
                }

                Minonex.WVH.VirtualServiceUserInfo ret = new Minonex.WVH.VirtualServiceUserInfo(vs, vscud);

                userinfo.Services[i] = ret;
              }
            }
            else
            {
              throw new Minonex.WVH.ServiceDisabledException(siteinfo.Services[j].Name);
            }
          }
        }
      }
      else
      {
         userinfo = new Minonex.WVH.UserInfo(userdata, new Minonex.WVH.VirtualServiceUserInfo[0]);
      }

      return userinfo;
    }
        
        
         /// <summary>
         /// Maps each 'property' child to name → value converted by its 'type' attribute. For
         /// example, type "System.Int32[]" with text "1,2,3" gives int[] {1, 2, 3}.
         /// </summary>
         private System.Collections.Hashtable getnodehashtable(Minonex.Lib.WVH.EXMLNode root)
        {
            System.Collections.Hashtable returnVal = new System.Collections.Hashtable();
            object propValue = new object();

            Minonex.Lib.WVH.EXMLNode[] nodes = root.GetElements("property");
            foreach (Minonex.Lib.WVH.EXMLNode node in nodes)
            {
                // The type is lowercased, so "System.Boolean" and "system.boolean" match the same
                // case.
                string propType = node.GetAttribute("type").ToLower();

                switch (propType)
                {
                    case "string": propValue = Convert.ToString(node.Text);
                        break;
                    case "system.double": propValue = Convert.ToDouble(node.Text);
                        break;
                    case "system.boolean": propValue = Convert.ToBoolean(node.Text);
                        break;
                    // "system.int" is converted with ToInt16, while "system.int32" uses ToInt32.
                    case "system.int": propValue = Convert.ToInt16(node.Text);
                        break;
                    case "system.int32": propValue = Convert.ToInt32(node.Text);
                        break;
                    case "system.int64": propValue = Convert.ToInt64(node.Text);
                        break;
                    case "system.int32[]":
                        string[] strs = node.Text.Split(',');
                        int[] intvals = new int[strs.Length];
                        for (int index = 0; index < strs.Length; index++)
                        {
                            intvals[index] = Convert.ToInt32(strs[index]);
                        }
                        propValue = intvals;
                        break;
                }
                // Hashtable.Add throws ArgumentException if two properties share a name.
                returnVal.Add(node.GetAttribute("name"), propValue);
            }
            return returnVal;
        }
        
         /// <summary>
         /// Collects the ComponentName of every virtual component on site services whose Name
         /// equals servicename. No status flag is checked here, and the list is empty when no
         /// service matches.
         /// </summary>
         private System.Collections.ArrayList GetEnabledServiceComponents(Minonex.WVH.SiteInfo siteInfo, string servicename)
        {
            System.Collections.ArrayList returnVal = new System.Collections.ArrayList();
            
            foreach (Minonex.WVH.VirtualServiceInfo virtualserviceinfo in siteInfo.Services)
            {
                if(virtualserviceinfo.Name == servicename)
                {
                   foreach (Minonex.WVH.VirtualServiceComponentData virtualservicecomponentdata in virtualserviceinfo.VirtualServiceComponents)
                   {
                       returnVal.Add(virtualservicecomponentdata.ComponentName);
                   }
                }
            }
            return returnVal;
        }
              
#endregion  ---------- Private methods ------
    }
}
