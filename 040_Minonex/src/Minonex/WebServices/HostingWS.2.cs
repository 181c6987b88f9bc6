/*
 * Exposes web methods that check the caller's credentials and then turn simple request objects
 * into calls on the Minonex.WVH hosting layer. Every method follows the same three steps: store an
 * AuthInfoHeader built from the username and password parameters on this instance, call
 * VerifyLogin with the roles allowed for that method, and only then read or change data. Methods
 * that act for a site take the site's short name from the text after the first "@" in the login
 * name. The operations cover a reseller quota report, users and user templates, per-site MSSQL
 * databases, database tool records and skins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
/// <summary>
/// HostingWS provides the APIs for integrating the control panel with TELVEMEX.
/// You can use this interface to control user and reseller operations.
/// </summary>
namespace Minonex.WebServices

{
    internal partial class HostingWS
    : Minonex.WebServices.PEConnectionProxyWrapper
    {
        /// <summary>
        /// This method gets resellers information.
        /// </summary>
        [System.Web.Services.WebMethod(false)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        public ResellerForUpdate GetResellerInfo(string resellershortname, string username, string password)
        {

            // The credentials come from the method parameters, not from an incoming SOAP header,
            // and are placed on this.AuthInfo before VerifyLogin runs; the role list for this
            // report holds only Admin.
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;


            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Admin
            };

            this.VerifyLogin(roles);

            // The short name is used to build three separate OUKey lookups below, for the reseller
            // record, the usage summary and the capacity list.
            string resellerShortName = resellershortname;
            Minonex.WVH.ResellerInfo resellerInfo = new global::Minonex.WVH.ResellerInfo();
            ResellerForUpdate resellerforupdate = new ResellerForUpdate();

            try { resellerInfo = this.GetResellerInfo(new Minonex.WVH.OUKey(resellerShortName)); }
            catch (System.Exception exp)
            {
                // The rethrown exception carries only the fixed text with the inner message
                // appended directly after the final period, with no space between them, and the
                // inner exception object is not attached.
                throw new System.Exception(String.Format("Could not obtain reseller info. Please verify the shortname.{0}", exp.Message));
            }

            Minonex.Lib.WVH.EDictionary resellerUsageSummary = this.GetResellerUsageSummary(new Minonex.WVH.OUKey(resellerShortName));
            // Capacity is requested with null as the second argument; the returned array drives
            // the quota mapping loop below.
            Minonex.WVH.ResellerServiceInfo[] resellercapcity = this.GetResellerCapacity(new Minonex.WVH.OUKey(resellerShortName), null);
            Minonex.WVH.ResellerData r = resellerInfo.Reseller;
            Hashtable resellerhash = new Hashtable();
            // Only the display name, short name and the three contact fields are copied from
            // ResellerData here; every quota field of the result is filled by MapQuotaValues in
            // the loops that follow.
            resellerforupdate.DisplayName = r.DisplayName;
            resellerforupdate.ShortName = r.ShortName;
            resellerforupdate.ContactName = r.ContactName;
            resellerforupdate.ContactEmail = r.ContactEmail;
            resellerforupdate.ContactPhone = r.ContactPhone;

            //Get the Quota values of the Reseller
            foreach (Minonex.WVH.ResellerServiceInfo UsageDetails in resellercapcity)
            {
                Hashtable dict = new Hashtable();
                dict = (Hashtable)UsageDetails.Data.config;
                // The service's own quotas are normalised and mapped first, then the quotas of
                // each of its service components with the same rules, so both levels are written
                // into the same ResellerForUpdate through the ref argument.
                for (int i = 0; i < UsageDetails.Quotas.Length; i++)
                {
                    // isFinite is "false" when the Quota is "Unlimited "
                    if ((UsageDetails.Quotas[i].isFinite).ToString() == "False")
                    {
                        // The test compares the text of isFinite, so a false value appears as
                        // "False"; the limit is then overwritten in place on the returned quota
                        // object, and MapQuotaValues receives the word "Unlimited" instead of the
                        // stored limit.
                        UsageDetails.Quotas[i].limit = "Unlimited";
                    }
                    if (UsageDetails.Quotas[i].subAllocated == null)
                    {
                        // A null subAllocated is replaced with "0" so that calling ToString on it
                        // in the MapQuotaValues argument list does not throw a
                        // NullReferenceException.
                        UsageDetails.Quotas[i].subAllocated = "0";
                    }
                    // Update the output structure with the Quota values
                    this.MapQuotaValues(ref resellerforupdate, UsageDetails.Quotas[i].quotaTypeData.name.ToString(), (UsageDetails.Quotas[i].subAllocated).ToString(), (UsageDetails.Quotas[i].limit).ToString(), (UsageDetails.Quotas[i].usage).ToString());
                }

                //Read the individual Quota values of the Resellers 
                for (int j = 0; j < UsageDetails.ServiceComponents.Length; j++)
                {
                    Hashtable hs = new Hashtable();
                    hs = (Hashtable)UsageDetails.ServiceComponents[j].config;
                    // Component quotas get the same two rewrites as the service quotas above: a
                    // non-finite limit becomes "Unlimited" and a missing sub-allocation becomes
                    // "0".
                    for (int k = 0; k < UsageDetails.ServiceComponents[j].Quotas.Length; k++)
                    {
                        // isFinite is "false" when the Quota is "Unlimited "
                        if ((UsageDetails.ServiceComponents[j].Quotas[k].isFinite).ToString() == "False")
                        {
                            // As at the service level, the limit text is replaced on the
                            // component's own quota object before it is mapped.
                            UsageDetails.ServiceComponents[j].Quotas[k].limit = "Unlimited";
                        }
                        if (UsageDetails.ServiceComponents[j].Quotas[k].subAllocated == null)
                        {
                            // Without this default the ToString call on subAllocated in the
                            // MapQuotaValues call below would throw for a component quota with no
                            // sub-allocation.
                            UsageDetails.ServiceComponents[j].Quotas[k].subAllocated = "0";
                        }
                        // Update the output structure with the Quota values
                        this.MapQuotaValues(ref resellerforupdate, UsageDetails.ServiceComponents[j].Quotas[k].quotaTypeData.name.ToString(), (UsageDetails.ServiceComponents[j].Quotas[k].subAllocated).ToString(), (UsageDetails.ServiceComponents[j].Quotas[k].limit).ToString(), (UsageDetails.ServiceComponents[j].Quotas[k].usage).ToString());

                    }
                }
            }
            Hashtable salesusage = new Hashtable();
            salesusage = (Hashtable)resellerUsageSummary;
            salesusage.Remove(salesusage["resellers"]);
            // Removing the "resellers" key keeps that entry out of the enumeration below, so only
            // the remaining summary entries can supply the site count.
            salesusage.Remove("resellers");
            IDictionaryEnumerator MyEnumerator = salesusage.GetEnumerator();
            while (MyEnumerator.MoveNext())
            {
                // The field is assigned once per remaining entry, so it ends with the value of the
                // entry enumerated last; when exactly one entry remains, that entry's value is the
                // result.
                resellerforupdate.NumberOfSitesCreated = MyEnumerator.Value.ToString();
            }
            return resellerforupdate;


        }

        /// <summary>
        ///     This method adds user to the TELVEMEX.
        /// </summary>
        /// <param name = "user"> </param>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        [System.Web.Services.WebMethod(false)]
        public void AddUser(User user, string username, string password)
        {
            // The role list holds only Site, because the user is created inside the site named by
            // the login.
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;


            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Site
            };

            this.VerifyLogin(roles);

            // The user fields are joined into one comma-separated string of 22 values in a fixed
            // order, from Username through PasswordRetrievalAttempts; an empty field leaves an
            // empty slot between two commas, and the string is handed to constructUserInfo below.
            string userDescription = "";
            userDescription = user.Username;
            userDescription = userDescription + "," + user.Password;
            userDescription = userDescription + "," + user.Template;
            userDescription = userDescription + "," + user.FirstName;
            userDescription = userDescription + "," + user.MiddleName;
            userDescription = userDescription + "," + user.LastName;
            userDescription = userDescription + "," + user.Admin.ToString();
            userDescription = userDescription + "," + user.Email;
            userDescription = userDescription + "," + user.Phone;
            userDescription = userDescription + "," + user.Description;
            userDescription = userDescription + "," + user.Enabled.ToString();
            userDescription = userDescription + "," + user.Street;
            userDescription = userDescription + "," + user.City;
            userDescription = userDescription + "," + user.State;
            userDescription = userDescription + "," + user.Country;
            userDescription = userDescription + "," + user.Company;
            userDescription = userDescription + "," + user.Department;
            userDescription = userDescription + "," + user.Office;
            userDescription = userDescription + "," + user.AlternateEMail;
            userDescription = userDescription + "," + user.SecretQuestion;
            userDescription = userDescription + "," + user.SecretAnswer;
            userDescription = userDescription + "," + user.PasswordRetrievalAttempts;

            string siteShortName = "";
            // For a login such as "u@s" the position is 1 and the short name becomes "s"; when "@"
            // is missing (position -1) or is the first character (position 0), siteShortName stays
            // empty and that empty key is what GetSiteInfo receives.
            int posn = username.IndexOf("@");
            if (posn > 0) { siteShortName = username.Substring(posn + 1); }

            Minonex.WVH.SiteInfo siteInfo = new global::Minonex.WVH.SiteInfo();
            siteInfo = this.GetSiteInfo(new Minonex.WVH.OUKey(siteShortName));

            // The site record's Site member is cast to OUData to read its OUID, which
            // constructUserInfo receives together with the description string.
            Minonex.WVH.UserInfo userinfo = constructUserInfo(userDescription, ((Minonex.WVH.OUData)(siteInfo.Site)).OUID);

            // This is the one-argument AddUser taking a UserInfo, a different overload from this
            // three-argument web method, so the call does not recurse.
            this.AddUser(userinfo);


        }

        /// <summary>
        ///     This method deletes user from the TELVEMEX.
        /// </summary>
        /// <param name = "name"> </param>
        /// 

        [System.Web.Services.WebMethod(false)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        public void DeleteUser(string name, string username, string password)
        {
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;

            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Site
            };

            this.VerifyLogin(roles);



            // The two-argument DeleteUser taking a UserKey is called here with true as its second
            // argument; it is a different overload from this web method.
            this.DeleteUser(new Minonex.WVH.UserKey(name), true);
        }

        /// <summary>
        ///     This method edit user to the TELVEMEX.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        [System.Web.Services.WebMethod(false)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        public void UpdateUser(UserForUpdate user, string username, string password)
        {
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;



            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Site
            };

            this.VerifyLogin(roles);



            // The Username of the update request identifies the account for every later step:
            // SetUserData, GetUserInfo and UserUpdateServices.
            string name = user.Username;



            Minonex.WVH.UserData userData = new Minonex.WVH.UserData();

            userData.UserName = name;
            userData.FirstName = user.FirstName;
            userData.MiddleName = user.MiddleName;
            userData.LastName = user.LastName;
            // Only a middle name that is non-blank after trimming is included, so first "Ann",
            // middle " B " and last "Lee" give "Ann B Lee", while a blank middle name gives "Ann
            // Lee"; a null MiddleName throws a NullReferenceException at the Trim call.
            if (userData.MiddleName.Trim().Length > 0)
            {
                string[] s = { userData.FirstName, userData.MiddleName.Trim(), userData.LastName };
                userData.FullName = String.Join(" ", s);
            }
            else
            {
                string[] s = { userData.FirstName, userData.LastName };
                userData.FullName = String.Join(" ", s);

            }


            string admin = user.Admin.ToString();
            // The flag is read from its text form: "1", or "true" or "yes" in any letter case,
            // gives true, while empty text or anything else, such as "0" or "no", gives false; a
            // bool true prints as "True", which lowercases to "true".
            userData.IsAdmin = (admin.Trim() == "") ? false :
            admin.Trim() == "1" ? true :
            (admin.Trim().ToLower() == "true") ? true :
            (admin.Trim().ToLower() == "yes") ? true :
            false;

            userData.Email = user.Email;
            userData.Phone = user.Phone;
            userData.Description = user.Description;
            string enable = user.Enabled.ToString();
            // Enabled uses the same text rules as IsAdmin, so "Yes" becomes true and "N" becomes
            // false.
            userData.Enabled = (enable.Trim() == "") ? false :
            enable.Trim() == "1" ? true :
            (enable.Trim().ToLower() == "true") ? true :
            (enable.Trim().ToLower() == "yes") ? true :
            false;
            userData.Street = user.Street;
            userData.City = user.City;
            userData.State = user.State;
            userData.Country = user.Country;
            userData.Company = user.Company;
            userData.Department = user.Department;
            userData.Office = user.Office;
            userData.AlternateEMail = user.AlternateEMail;
            userData.SecretQuestion = user.SecretQuestion;
            userData.SecretAnswer = user.SecretAnswer;
            userData.PasswordRetrievalAttempts = user.PasswordRetrievalAttempts;

            // The user data is serialized before UserDetails is assigned, so the stored details
            // hold the other fields without a copy of themselves.
            string UserDetails = Minonex.Lib.WVH.MinonexFormatter.Serialize(userData);

            userData.UserDetails = UserDetails;

            // The profile is saved before any service component work, so if a later step throws,
            // this change has already been stored.
            this.SetUserData(userData, null);


            // Update the Service Components for the User

            string siteShortName = "";
            // The site comes from the login name, as in AddUser, not from the user being updated.
            int posn = username.IndexOf("@");
            if (posn > 0) { siteShortName = username.Substring(posn + 1); }

            // The user's current services are read after SetUserData, and their component lists
            // are replaced below.
            Minonex.WVH.UserInfo userinfo = this.GetUserInfo(new Minonex.WVH.UserKey(name));
            string serviceName = "WebHosting";
            Minonex.WVH.SiteInfo siteInfo = this.GetSiteInfo(new Minonex.WVH.OUKey(siteShortName));
            ArrayList compsInSite = GetEnabledServiceComponents(siteInfo, serviceName);
            ArrayList compsInUserUpdate = new ArrayList();
            // The list starts with the service name so that the site service called "WebHosting"
            // passes the name filter in the loop below; component names are appended after it.
            compsInUserUpdate.Add(serviceName);

            Hashtable hs = GetServicComponentFromUser(user);
            IDictionaryEnumerator MyEnumerator = hs.GetEnumerator();
            while (MyEnumerator.MoveNext())
            {
                string enabled = MyEnumerator.Key.ToString();
                // A component is selected only when the request gives it a non-null value and the
                // site has it enabled; for example, request entries {"a": config, "b": null} with
                // site components {"a"} give the list {"WebHosting", "a"}.
                if ((MyEnumerator.Value != null) && (compsInSite.Contains(enabled)))
                {
                    compsInUserUpdate.Add(enabled);
                }
            }

            //Read the Service Components 
            System.Collections.Specialized.ListDictionary lstDict = new ListDictionary();
            // The user's existing component entries are indexed by ID so that an existing entry
            // can be reused instead of rebuilt; the ListDictionary indexer replaces the value on a
            // duplicate key instead of throwing.
            foreach (Minonex.WVH.VirtualServiceUserInfo virtualService in userinfo.Services)
            {
                foreach (Minonex.WVH.VirtualServiceComponentUserData vscUserData in virtualService.Components)
                    lstDict[vscUserData.ServiceComponentID.ID] = vscUserData;
            }
            Minonex.WVH.VirtualServiceComponentUserData vscUser = null;

            foreach (Minonex.WVH.VirtualServiceInfo service in siteInfo.Services)
            {
                // Site services whose names are not in the selection list are skipped entirely and
                // get no UserUpdateServices call.
                if (compsInUserUpdate.Contains(service.Name) == false)
                    continue;
                ArrayList vscUsers = new ArrayList();

                foreach (Minonex.WVH.VirtualServiceComponentData vscData in service.VirtualServiceComponents)
                {
                    if (compsInUserUpdate.Contains(vscData.Name) == false)
                        continue;
                    // The request's configuration for this component is looked up by component
                    // name and later assigned as an EDictionary.
                    Hashtable conf = (Hashtable)hs[vscData.Name];
                    vscUser = lstDict[vscData.ComponentID.ID] as Minonex.WVH.VirtualServiceComponentUserData;
                    // When the user has no entry for this component, a new one is built from the
                    // site component's IDs, name and version; an existing entry keeps its own
                    // identity fields.
                    if (vscUser == null)
                    {
                        vscUser = new Minonex.WVH.VirtualServiceComponentUserData();
                        vscUser.ServiceComponentID = vscData.ServiceComponentID;
                        vscUser.VirtualServiceComponentID = vscData.VirtualServiceComponentID;
                        vscUser.Name = vscData.ComponentName;
                        vscUser.Version = vscData.ComponentVersion;
                    }
                    // The configuration is replaced in both cases, reused or new, so the user gets
                    // exactly the configuration sent in the request.
                    vscUser.config = (EDictionary)conf;
                    vscUsers.Add(vscUser);
                }
                foreach (Minonex.WVH.VirtualServiceUserInfo vsUserInfo in userinfo.Services)
                {
                    if (vsUserInfo.Name != service.Name)
                        continue;
                    // The matching user service's component array is replaced wholesale, so it
                    // ends up holding only the components selected in this request.
                    vsUserInfo.Components = (Minonex.WVH.VirtualServiceComponentUserData[])vscUsers.ToArray(typeof(Minonex.WVH.VirtualServiceComponentUserData));
                    // One update call is made per matched service, and the break stops searching
                    // the user's services once the first service with that name has been handled.
                    this.UserUpdateServices(new global::Minonex.WVH.UserKey(name), new global::Minonex.WVH.VirtualServiceUserInfo[] { vsUserInfo });
                    break;
                }
            }

        }

        /// <summary>
        ///     This method adds user template to the TELVEMEX.
        /// </summary>
        /// <param name = "userTemplate"> </param>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        [System.Web.Services.WebMethod(false)]
        public void AddUserTemplate(UserTemplate userTemplate, string username, string password)
        {
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;


            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Site
            };

            // As in the other site-level methods, the template is created under the site taken
            // from the text after "@" in the login name.
            this.VerifyLogin(roles);

            string plantemplatename = userTemplate.Name;
            string plantemplatedesc = userTemplate.Description;
            bool planenable = userTemplate.Enabled;
            string siteShortName = "";
            int posn = username.IndexOf("@");
            if (posn > 0) { siteShortName = username.Substring(posn + 1); }

            Minonex.WVH.SiteInfo siteInfo = this.GetSiteInfo(new Minonex.WVH.OUKey(siteShortName));
            // A UserPlanInfo is created and viewed as its PlanDefInfo base, then cast back to
            // UserPlanInfo when AddUserTemplate is called at the end.
            Minonex.WVH.PlanDefInfo plandefinfo = Activator.CreateInstance(typeof(Minonex.WVH.UserPlanInfo)) as Minonex.WVH.PlanDefInfo;

            // The plan belongs to the login's site through the site's OUID; the name, description
            // and enabled flag are copied straight from the request.
            plandefinfo.Plan.OUID = ((Minonex.WVH.OUData)(siteInfo.Site)).OUID; ;
            plandefinfo.Plan.Name = plantemplatename;
            plandefinfo.Plan.Description = plantemplatedesc;
            plandefinfo.Plan.Enabled = planenable;
            // Update the Service Components for the User Plan
            string serviceName = "WebHosting";
            ArrayList compsInSite = GetEnabledServiceComponents(siteInfo, serviceName);
            ArrayList compsInUserUpdate = new ArrayList();
            compsInUserUpdate.Add(serviceName);

            // The selection list is built with the same rules as in UpdateUser: the service name
            // first, then each requested component that has a non-null value and is enabled on the
            // site.
            Hashtable hs = GetServicComponentFromUserTemplate(userTemplate);
            IDictionaryEnumerator MyEnumerator = hs.GetEnumerator();
            while (MyEnumerator.MoveNext())
            {
                string enabled = MyEnumerator.Key.ToString();
                if ((MyEnumerator.Value != null) && (compsInSite.Contains(enabled)))
                {
                    compsInUserUpdate.Add(enabled);
                }
            }

            // i advances once for each service that passes the name filter, and j restarts at zero
            // for each such service.
            int i = 0;
            plandefinfo.ServicePlanConfigs = new Minonex.WVH.ServicePlanConfigInfo[siteInfo.Services.Length];
            foreach (Minonex.WVH.VirtualServiceInfo service in siteInfo.Services)
            {
                if (compsInUserUpdate.Contains(service.Name) == false)
                    continue;
                int j = 0;
                Minonex.WVH.ServicePlanConfigInfo servicePlanConfigInfo = new Minonex.WVH.ServicePlanConfigInfo();
                servicePlanConfigInfo.ServicePlanConfig.ServiceID = service.VirtualService.ServiceID;

                // The selection list holds the service name plus the component names, so
                // subtracting one gives the number of components; for {"WebHosting", "a", "b"} the
                // array has 2 slots, and any slot with no matching site component stays null.
                Minonex.WVH.ServiceComponentPlanConfigData[] serviceComponentPlanConfigs = new Minonex.WVH.ServiceComponentPlanConfigData[compsInUserUpdate.Count - 1];
                foreach (Minonex.WVH.VirtualServiceComponentData vscData in service.VirtualServiceComponents)
                {
                    if (compsInUserUpdate.Contains(vscData.Name) == false)
                        continue;
                    Hashtable conf = (Hashtable)hs[vscData.Name];
                    Minonex.WVH.ServiceComponentPlanConfigData serviceComponentPlanConfig = new Minonex.WVH.ServiceComponentPlanConfigData();
                    serviceComponentPlanConfig.ServiceComponentID = vscData.ComponentID;
                    serviceComponentPlanConfig.Name = vscData.ComponentName;
                    serviceComponentPlanConfig.Version = vscData.ComponentVersion;
                    serviceComponentPlanConfig.PlanName = plantemplatename;
                    serviceComponentPlanConfig.ServiceComponentID = vscData.ServiceComponentID;
                    serviceComponentPlanConfig.ServiceID = vscData.ServiceID;
                    serviceComponentPlanConfig.ServiceName = vscData.ServiceName;
                    serviceComponentPlanConfig.ServiceVersion = vscData.ServiceVersion;
                    // The component configuration comes from the request entry with the same name,
                    // as in UpdateUser.
                    serviceComponentPlanConfig.config = (EDictionary)conf;
                    serviceComponentPlanConfigs[j++] = serviceComponentPlanConfig;
                }
                servicePlanConfigInfo.ServiceComponentPlanConfigs = serviceComponentPlanConfigs;
                plandefinfo.ServiceList[i++] = servicePlanConfigInfo;
            }

            // The cast back to UserPlanInfo succeeds because the object was created as a
            // UserPlanInfo; this one-argument call is a different overload from the web method.
            this.AddUserTemplate((Minonex.WVH.UserPlanInfo)plandefinfo);

        }
        /// <summary>
        ///     This method Deletes the User Template from the system.
        /// </summary>
        /// <param name = "userTemplateName"> </param>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        [System.Web.Services.WebMethod(false)]
        public void DeleteUserTemplate(string userTemplateName, string username, string password)
        {

            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;



            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Site
            };

            this.VerifyLogin(roles);

            SearchObject planSearch = new SearchObject();
            // The search asks for the Name field, and the loop below still compares names itself
            // before deleting anything.
            planSearch.AddComparison(new Comparison("Name", userTemplateName));
            Minonex.WVH.UserPlanInfoList upl = this.GetUserTemplateInfoList(planSearch);

            Minonex.WVH.ServiceBundle[] plandatas = upl.plans;
            foreach (Minonex.WVH.ServiceBundle sb in plandatas)
            {
                Minonex.WVH.PlanDefData plandata = sb.Data as Minonex.WVH.PlanDefData;
                // The comparison is exact and case-sensitive, and the break means that only the
                // first template with that name is deleted, even when the search returns several.
                if (plandata.Name == userTemplateName)
                {
                    this.DeleteUserTemplate(plandata.PlanDefID);
                    break;
                }
            }
        }

        /// <summary>
        ///     This method adds Database to the TELVEMEX.
        /// </summary>
        /// <param name="DatabaseName"> </param>
        /// <param name="username">User that would like to invoke this method</param>
        /// <param name="password">Password of the user that would like to invoke this method.</param>

        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        [System.Web.Services.WebMethod(false)]
        public void AddMSSQLDatabase(string DatabaseName, string username, string password)
        {
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;


            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Site
            };

            this.VerifyLogin(roles);

            string siteDomain = "";

            // The text after "@" is used here as the site domain, both for the site lookup and for
            // the database name prefix.
            int posn = username.IndexOf("@");
            if (posn > 0) { siteDomain = username.Substring(posn + 1); }

            Minonex.WVH.SiteInfo siteInfo = new global::Minonex.WVH.SiteInfo();
            siteInfo = this.GetSiteInfo(new Minonex.WVH.OUKey(siteDomain));
            if (siteInfo != null)
            {
                // prepend the site name to the MSSQL database
                DatabaseName = siteDomain.Replace(".", "_") + "_db___" + DatabaseName;

                //find the mssql component for this site
                foreach (Minonex.WVH.VirtualServiceInfo service in siteInfo.Services)
                {
                    foreach (Minonex.WVH.VirtualServiceComponentData component in service.VirtualServiceComponents)
                    {
                        // Only a component whose name is exactly "mssql" receives the call.
                        if (component.Name == "mssql")
                        {
                            object[] param = { DatabaseName };
                            try
                            {
                                // The database is created by invoking the named method on the site
                                // through the component's VirtualServiceComponentKey, with the
                                // prefixed name as its only argument.
                                this.InvokeSvcMethodOnSite(new Minonex.WVH.VirtualServiceComponentKey(component.VirtualServiceComponentID.ID), "AddMSSQLDatabase", param);
                            }
                            catch (System.Exception exp)
                            {
                                // Any failure of the call is rethrown with only the message,
                                // prefixed by the fixed text with no space after it.
                                throw new System.Exception("Cannot create database." + exp.Message);
                            }
                            // The break leaves only the component loop; the outer loop continues,
                            // so an "mssql" component under another service of the site would also
                            // receive the call.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>This method Deletes the database from the DB</summary>
        /// <param name="DatabaseName">Database name to be deleted from DB</param>
        /// <param name="username">User that would like to invoke this method</param>
        /// <param name="password">Password of the user that would like to invoke this method.</param>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        [System.Web.Services.WebMethod(false)]
        public void DeleteMSSQLDatabase(string DatabaseName, string username, string password)
        {
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;


            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Site
            };

            this.VerifyLogin(roles);


            string siteDomain = "";

            int posn = username.IndexOf("@");
            if (posn > 0) { siteDomain = username.Substring(posn + 1); }

            Minonex.WVH.SiteInfo siteInfo = new global::Minonex.WVH.SiteInfo();
            siteInfo = this.GetSiteInfo(new Minonex.WVH.OUKey(siteDomain));
            // No exception is raised when GetSiteInfo returns null; the method then ends without
            // doing anything.
            if (siteInfo != null)
            {
                //find the mssql component for this site
                foreach (Minonex.WVH.VirtualServiceInfo service in siteInfo.Services)
                {
                    foreach (Minonex.WVH.VirtualServiceComponentData component in service.VirtualServiceComponents)
                    {
                        if (component.Name == "mssql")
                        {
                            // The database name is passed as given, without the site prefix that
                            // AddMSSQLDatabase adds.
                            object[] param = { DatabaseName };
                            try
                            {
                                // A missing EnableDBMgmt setting, or one that parses as false,
                                // stops the delete; text that is not a boolean makes Boolean.Parse
                                // throw a FormatException.
                                if (component.config["EnableDBMgmt"] == null || !Boolean.Parse(component.config["EnableDBMgmt"].ToString()))
                                {
                                    throw new Exception("Microsoft SQL Server 2005 Database Management is not enabled for this site.");
                                }
                                this.InvokeSvcMethodOnSite(new Minonex.WVH.VirtualServiceComponentKey(component.VirtualServiceComponentID.ID), "DeleteMSSQLDatabase", param);
                            }
                            catch (System.Exception exp)
                            {
                                // Both the management check and the call itself fail inside the
                                // try, so the caller always sees "Cannot Delete database."
                                // followed directly by the inner message.
                                throw new System.Exception("Cannot Delete database." + exp.Message);
                            }
                            // As in AddMSSQLDatabase, the break ends only the component loop, so
                            // the other services of the site are still searched.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     This method adds Databasetool to the TELVEMEX.
        /// </summary>
        /// <param name="databasetool"> </param>
        /// <param name="username">User that would like to invoke this method</param>
        /// <param name="password">Password of the user that would like to invoke this method.</param>
        [System.Web.Services.WebMethod(false)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        public void AddDatabaseTool(DatabaseToolData databasetool, string username, string password)
        {
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;

            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Admin
            };

            this.VerifyLogin(roles);


            string ToolName;
            string ToolType;
            string Target;
            string HelpTarget;

            ToolName = databasetool.ToolName;
            ToolType = "";

            // The enum is mapped to the tool-type label stored on the record; any other value,
            // such as All, leaves the label empty and is rejected by the check below.
            if (databasetool.ToolType == DatabaseToolType.MSSQL2005)
                ToolType = "Microsoft SQL Server 2005";
            if (databasetool.ToolType == DatabaseToolType.MySQL)
                ToolType = "MySQL";

            Target = databasetool.Target;
            HelpTarget = databasetool.HelpTarget;
            if ((ToolType != "Microsoft SQL Server 2005") && (ToolType != "MySQL"))
            {
                throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\"");
            }


            Minonex.WVH.DatabaseToolsData dbtool = new Minonex.WVH.DatabaseToolsData();
            dbtool.ToolName = ToolName;
            dbtool.ToolType = ToolType;
            dbtool.Target = Target;
            dbtool.Helptarget = HelpTarget;
            // A SystemGenerated value of 0 marks the tool as user-created, and EditDatabaseTool
            // and DeleteDatabaseTool refuse any record whose value is 1.
            dbtool.SystemGenerated = 0;

            // The "add" mode string selects creation in the two-argument EditDatabaseTool, a
            // different overload from the public EditDatabaseTool web method.
            this.EditDatabaseTool(dbtool, "add");

        }

        /// <summary>
        ///     This method Edits Databasetool in the TELVEMEX.
        /// </summary>
        /// <param name="databasetool"> </param>
        /// <param name="username">User that would like to invoke this method</param>
        /// <param name="password">Password of the user that would like to invoke this method.</param>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        [System.Web.Services.WebMethod(false)]
        public void EditDatabaseTool(DatabaseToolData databasetool, string username, string password)
        {
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;

            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Admin
            };

            this.VerifyLogin(roles);


            string ToolName;
            string ToolType;
            string Target;
            string HelpTarget;

            ToolName = databasetool.ToolName;
            ToolType = "";

            if (databasetool.ToolType == DatabaseToolType.MSSQL2005)
                ToolType = "Microsoft SQL Server 2005";
            if (databasetool.ToolType == DatabaseToolType.MySQL)
                ToolType = "MySQL";

            Target = databasetool.Target;
            HelpTarget = databasetool.HelpTarget;

            // first of get the DbTool info
            SearchObject sobj = new SearchObject();
            sobj.AddComparison("ToolName", ToolName);
            // The lookup by ToolName runs before the tool-type check, so an unmapped type is
            // reported only after the search has already been made.
            Minonex.WVH.DatabaseToolsData[] dmdt = this.GetDBToolsListForCLI("", sobj);

            if ((ToolType != "Microsoft SQL Server 2005") && (ToolType != "MySQL"))
            {
                throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\"");
            }

            if ((dmdt != null) && (dmdt.Length > 0))
            {
                // Only the first record returned is considered, and a system-generated tool is
                // never changed.
                if (dmdt[0].SystemGenerated == 1)
                {
                    throw new Exception("Cannot edit system generated tools.");
                }
                // The name written back is the same one used for the search, so this method can
                // change the type and targets of a tool but cannot rename it.
                dmdt[0].ToolName = ToolName;
                dmdt[0].ToolType = ToolType;
                dmdt[0].Target = Target;
                dmdt[0].Helptarget = HelpTarget;
                dmdt[0].SystemGenerated = 0;
                // The record from the search is edited in place and saved in "edit" mode, so its
                // ID stays the same.
                this.EditDatabaseTool(dmdt[0], "edit");

            }
            else
            {
                throw new Exception("Specified tool does not exist.");
            }
        }

        /// <summary>This method Deletes the databasetool from the DB</summary>
        /// <param name="databasetoolname">Databasetool name to be deleted from DB</param>
        /// <param name="username">User that would like to invoke this method</param>
        /// <param name="password">Password of the user that would like to invoke this method.</param>
        [System.Web.Services.WebMethod(false)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        public void DeleteDatabaseTool(string databasetoolname, string username, string password)
        {
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;

            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Admin
            };

            this.VerifyLogin(roles);


            SearchObject sobj = new SearchObject();
            sobj.AddComparison("ToolName", databasetoolname);
            // As in EditDatabaseTool, only the first match is used, and an empty or null result
            // raises "Specified tool does not exist.".
            Minonex.WVH.DatabaseToolsData[] dmdt = this.GetDBToolsListForCLI("", sobj);
            if ((dmdt != null) && (dmdt.Length > 0))
            {
                if (dmdt[0].SystemGenerated == 1)
                {
                    throw new Exception("Cannot delete system generated tools.");
                }
                // The delete is keyed by the record's numeric ID, passed as text.
                this.DeleteDatabaseTool(dmdt[0].ID.ID.ToString());
            }
            else
            {
                throw new Exception("Specified tool does not exist.");
            }
        }

        /// <summary>This method returns list of databasetools from the DB</summary>
        /// <param name="databasetooltype"></param>
        /// <param name="username">User that would like to invoke this method</param>
        /// <param name="password">Password of the user that would like to invoke this method.</param>
        [System.Web.Services.WebMethod(false)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        public DatabaseToolData[] GetDatabaseToolsList(DatabaseToolType databasetooltype, string username, string password)
        {
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;

            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Admin
            };

            this.VerifyLogin(roles);


            string ToolType = "";
            Minonex.WVH.DatabaseToolsData[] dtl;

            if (databasetooltype == DatabaseToolType.MSSQL2005)
                ToolType = "Microsoft SQL Server 2005";
            if (databasetooltype == DatabaseToolType.MySQL)
                ToolType = "MySQL";

            // All maps to an empty label, which means no filter: the list is then requested with a
            // null search object.
            if (databasetooltype == DatabaseToolType.All)
                ToolType = "";

            // This check can fail only for an enum value that none of the three mappings above
            // covers.
            if ((ToolType != "Microsoft SQL Server 2005") && (ToolType != "MySQL") && (ToolType != ""))
            {
                throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\" or blank[return all tools]");
            }

            if (ToolType == "")
            {
                dtl = this.GetDBToolsListForCLI("", null);
            }
            else
            {
                SearchObject sobj = new SearchObject();
                sobj.AddComparison("ToolType", ToolType);
                dtl = this.GetDBToolsListForCLI("", sobj);
            }

            DatabaseToolData databasetool;
            // The result has one element per record returned, so a null list from the lookup would
            // throw a NullReferenceException here.
            DatabaseToolData[] databasetools = new DatabaseToolData[dtl.Length];

            int j = 0;
            foreach (Minonex.WVH.DatabaseToolsData dt in dtl)
            {
                databasetool = new DatabaseToolData();
                databasetool.ID = dt.ID.ID.ToString();
                databasetool.ToolName = dt.ToolName;
                databasetool.Target = dt.Target;
                databasetool.HelpTarget = dt.Helptarget;
                // Labels are mapped back to the enum; a record with any other label keeps the
                // enum's default value.
                if (dt.ToolType == "Microsoft SQL Server 2005")
                    databasetool.ToolType = DatabaseToolType.MSSQL2005;
                if (dt.ToolType == "MySQL")
                    databasetool.ToolType = DatabaseToolType.MySQL;
                databasetools[j++] = databasetool;
            }
            return databasetools;

        }

        /// <summary>
        ///     This method adds Skin to the TELVEMEX.
        /// </summary>
        /// <param name = "skinname"> </param>
        [System.Web.Services.WebMethod(false)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfo")]
        public void AddSkin(string skinname, string cssfilepath, string zipfilepath, string username, string password)
        {
            Minonex.WVH.AuthInfoHeader AuthInfo = new global::Minonex.WVH.AuthInfoHeader();
            Minonex.WVH.SkinsData skdata = new Minonex.WVH.SkinsData();
            int addcount = 0;

            AuthInfo.username = username;
            AuthInfo.password = password;
            this.AuthInfo = AuthInfo;

            // Admin, Reseller and Site logins are all allowed, and the skin is then tied to the
            // caller's own organisational unit.
            Minonex.WVH.LoginRole[] roles = new global::Minonex.WVH.LoginRole[]{
                Minonex.WVH.LoginRole.Admin,
				Minonex.WVH.LoginRole.Reseller,
				Minonex.WVH.LoginRole.Site
            };

            this.VerifyLogin(roles);

            // The LoginInfo returned for the current login supplies the OUID that becomes the
            // skin's owner.
            Minonex.WVH.LoginInfo li = (Minonex.WVH.LoginInfo)(this.InvokeMethod("VerifyLogin", new object[0]));


            skdata.SkinName = skinname;
            skdata.SystemGenerated = 0;
            skdata.OUID = li.OUID;

            Minonex.Lib.WVH.SkinFilesValidator skinFilesValidator = new SkinFilesValidator();

            // The zip file is checked before the skin record is added, so a zip holding files
            // other than jpg, jpeg or gif creates no record.
            if (!skinFilesValidator.ZipContainsOnlyImages(zipfilepath))
                throw new System.Exception("Zip file contains invalid files. Supported files are [jpg, jpeg, gif]");

            addcount = this.EditSkin(skdata, "add");
            // The integer returned by the "add" call is passed as text to CopySkinFiles, so the
            // files are copied only after the record exists.
            this.CopySkinFiles(cssfilepath, zipfilepath, addcount.ToString());
        }





    }
}
