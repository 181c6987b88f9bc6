/*
 * Exposes SOAP web methods for administering skins, powertools, the license, the encoding type and
 * the quota usage threshold, plus thin wrappers that pass a method name and arguments to the
 * inherited InvokeMethod. Each public method first builds an AuthInfoHeader from its username and
 * password parameters, stores it in AuthInfo, and then calls VerifyLogin with the roles it
 * accepts. Skin edits and deletes look the skin up by name within the caller's OUID, which comes
 * from the LoginInfo returned by InvokeMethod("VerifyLogin"). The settings methods read the
 * "Settings"/"None" OU config dictionary, change one key and write the whole dictionary back. The
 * private helpers build Hashtables, SiteData and export/import option objects from site, XML and
 * user-template data.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Web.Services;
using System.Web.Services.Protocols;

using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib;
using QuaviRa;

namespace Minonex.WebServices
{
    internal partial class HostingWS: PEConnectionProxyWrapper
    {
        #region Skins Section

        /// <summary>
        /// Renames the skin found by oldskinname in the caller's OUID and copies new CSS and image
        /// files for it. The zip is validated before anything is changed, so a zip with files other
        /// than images leaves the skin untouched.
        /// </summary>
        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        [WebMethod]
        public void EditSkin(string oldskinname, string newskinname, string cssfilepath, string zipfilepath, string username, string password)
        {
            // The username and password parameters replace whatever AuthInfo held before, so
            // credentials sent in a SOAP header are not what gets checked here.
            AuthInfoHeader AuthInfo= new AuthInfoHeader();
            int skinid = 0;
            AuthInfo.username= username;
            AuthInfo.password= password;

            this.AuthInfo= AuthInfo;

            // VerifyLogin throws unless the login role is ServerAdmin, SiteAdmin or UserAdmin. Its
            // LoginInfo is not returned, so the next line fetches it again to get the OUID.
            this.VerifyLogin(new LoginRole[] { LoginRole.ServerAdmin, LoginRole.SiteAdmin, LoginRole.UserAdmin });
            LoginInfo myloginObj = (LoginInfo)InvokeMethod("VerifyLogin");

            SearchObject mySearch = new SearchObject();
            // Filtering on both SkinName and OUID limits the lookup to skins of the caller's own
            // organisation unit.
            mySearch.AddComparison("SkinName", oldskinname);
            mySearch.AddComparison("OUID", myloginObj.OUID);
            SkinsData[] myResults = this.GetSkinsListForCLI(mySearch);
            SkinFilesValidator myValidator;
            // If several skins match, only the first result is renamed and receives the files.
            if(myResults != null && myResults.Length > 0)
            {
                myValidator = new SkinFilesValidator();
                if (!myValidator.ZipContainsOnlyImages(zipfilepath)) throw new Exception("Zip file contains invalid files. Supported files are [jpg, jpeg, gif]");
                // Only the name changes on the fetched record; its other fields go back to
                // EditSkin unchanged with the "edit" action.
                myResults[0].SkinName = newskinname;
                // The ID is read before the edit call so the file copy can use it as a string, for
                // example 42 becomes "42".
                skinid = myResults[0].ID.ID;
                this.EditSkin(myResults[0], "edit");
                this.CopySkinFiles(cssfilepath, zipfilepath, skinid.ToString());
            }
            else
            {
                // Both a null result and an empty array mean no skin with that name exists in the
                // caller's OUID.
                throw new Exception("Specified skinname does not exist.");
            }
        }

        /// <summary>
        /// Deletes the named skin from the caller's OUID, refusing skins marked as system
        /// generated. It accepts the same three roles as EditSkin.
        /// </summary>
        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        [WebMethod]
        public void DeleteSkin(string skinname, string username, string password)
        {
            AuthInfoHeader AuthInfo= new AuthInfoHeader();
            AuthInfo.username= username;
            AuthInfo.password= password;

            this.AuthInfo= AuthInfo;

            this.VerifyLogin(new LoginRole[] { LoginRole.ServerAdmin, LoginRole.SiteAdmin, LoginRole.UserAdmin });
            LoginInfo myloginObj = (LoginInfo)this.InvokeMethod("VerifyLogin");
            // dataObj only carries the OUID into the search below; it is not passed to the delete.
            SkinsData dataObj = new SkinsData();

            dataObj.SkinName = skinname;
            dataObj.OUID = myloginObj.OUID;
            
            SearchObject mySearch = new SearchObject();
            mySearch.AddComparison("SkinName", skinname);
            mySearch.AddComparison("OUID", dataObj.OUID);

            SkinsData[] myResults = this.GetSkinsListForCLI(mySearch);
            
            if(myResults != null && myResults.Length > 0)
            {
                // A SystemGenerated value of 1 blocks the delete; any other value lets it go
                // ahead.
                if (myResults[0].SystemGenerated == 1) {
                    throw new Exception("Cannot delete system generated skin.");
                }

                // The delete is done by the skin's numeric ID turned into a string, not by its
                // name.
                this.DeleteSkin(myResults[0].ID.ID.ToString());
            }
            else
            {
                throw new Exception("Specified skin does not exist.");
            }
        }
        #endregion //Skins Section

        #region Powertools
        /// <summary>
        /// Lists powertools matching PowertoolName as ID, Name and Version records. Only
        /// ServerAdmin and SiteAdmin may call it; UserAdmin is refused here.
        /// </summary>
        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        [WebMethod]
        public PowertoolsInformation[] GetPTList(string PowertoolName, string username, string password)
        {
            AuthInfoHeader AuthInfo= new AuthInfoHeader();
            AuthInfo.username= username;
            AuthInfo.password= password;

            this.AuthInfo= AuthInfo;

            this.VerifyLogin(new LoginRole[] {LoginRole.ServerAdmin, LoginRole.SiteAdmin});
            PowertoolsData[] results = this.GetPowertoolsListForCLI(PowertoolName);
            PowertoolsInformation item;
            // The output array has the same length as the back-end result, and count fills it in
            // the same order.
            PowertoolsInformation[] ptInformation = new PowertoolsInformation[results.Length];

            int count = 0;
            foreach (PowertoolsData data in results)
            {
                item = new PowertoolsInformation();
                // The ID is sent as the string form of the TypeID's numeric value.
                item.ID = data.TypeID.ID.ToString();
                item.Name = data.Name;
                item.Version = data.Version;

                ptInformation[count++] = item;
            }
            return ptInformation;
        }
        #endregion //Powertools

        #region License
        /// <summary>
        /// Sends the license key to SetLicenseInformation and returns that call's response message.
        /// Only ServerAdmin may call it.
        /// </summary>
        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        [WebMethod]
        public string UpdateLicense(string licensekey, string username, string password)
        {
            AuthInfoHeader AuthInfo= new AuthInfoHeader();
            AuthInfo.username= username;
            AuthInfo.password= password;
            this.AuthInfo= AuthInfo;
            this.VerifyLogin(new LoginRole[] {LoginRole.ServerAdmin});
            string ret = this.SetLicenseInformation(licensekey);

            return (ret);
        }
        #endregion //License

        #region Encoding Settings
        /// <summary>
        /// Saves EncodingType as the "encodingType" key in the "Settings"/"None" OU config after
        /// checking that .NET knows that encoding name. Only ServerAdmin may call it.
        /// </summary>
        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        [WebMethod]
        public void SetEncodingType(string EncodingType, string username, string password)
        {
            AuthInfoHeader AuthInfo= new AuthInfoHeader();
            AuthInfo.username= username;
            AuthInfo.password= password;
            this.AuthInfo= AuthInfo;

            this.VerifyLogin(new LoginRole[] { LoginRole.ServerAdmin });
            try {
                // GetEncoding is called only to check the name: an unknown name throws before the
                // config is read, so nothing is written. Its result is discarded.
                System.Text.Encoding.GetEncoding(EncodingType);

                EDictionary myDict = this.GetOUConfig("Settings", "None");
                // The indexer sets the key whether or not it is already present, then the whole
                // dictionary is written back.
                myDict["encodingType"] = EncodingType;
                this.SetOUConfig("Settings", "None", myDict);
            }
            catch (Exception exp) {
                // Every failure, including the encoding-name check, comes back as a plain
                // Exception whose message is this prefix followed by the original message.
                throw new Exception("Could not set the encoding type. " + exp.Message);
            }
        }
        #endregion
      
        #region QuotaUsageThreshold
        /// <summary>
        /// Stores QuotaUsageThreshold in the "Settings"/"None" OU config. Only ServerAdmin may call
        /// it, and the value must be in the range 1 to 100.
        /// </summary>
        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        [WebMethod]
        public void SetQuotaUsageThreshold(int QuotaUsageThreshold, string username, string password)
        {
            AuthInfoHeader AuthInfo= new AuthInfoHeader();
            AuthInfo.username= username;
            AuthInfo.password= password;
            this.AuthInfo= AuthInfo;

            this.VerifyLogin(new LoginRole[] { LoginRole.ServerAdmin });
            try {
                // Both ends are allowed: 1 and 100 pass, while 0 or 101 throw before the config is
                // read.
                if (QuotaUsageThreshold < 1 || QuotaUsageThreshold > 100) {
                    throw new Exception("Value should be between 1 to 100.");
                }                       

                // Either branch leaves the key holding the new value; the dictionary is then saved
                // as a whole.
                EDictionary myDict = this.GetOUConfig("Settings", "None");
                if (myDict.ContainsKey("QuotaUsageThreshold"))
                    myDict["QuotaUsageThreshold"] = QuotaUsageThreshold;
                else
                    myDict.Add("QuotaUsageThreshold",QuotaUsageThreshold);
                this.SetOUConfig("Settings", "None", myDict);
            }
            catch (Exception exp) {
                // The range error is also caught here, so a value of 0 reports "Could not set the
                // quota usage threshold. Value should be between 1 to 100."
                throw new Exception("Could not set the quota usage threshold. " + exp.Message);
            }
        }
        #endregion //QuotaUsageThreshold

        #region Getting GetsiteExport

        /// <summary>
        /// Returns the text of the first "property" child whose "name" attribute equals
        /// propertyname, using an exact, case-sensitive match. Returns null when no child matches.
        /// </summary>
        private static string GetPropertyValue(EXMLNode node, string propertyname)
        {
            EXMLNode[] propertyNodes = node.GetElements("property");

            foreach (EXMLNode propertyNode in propertyNodes)
            {
                if (propertyNode.GetAttribute("name").Equals(propertyname))
                {
                    return propertyNode.Text;
                }
            }
            return null;
        }

        /// <summary>
        /// Merges XML values into config: for each key found in both tables whose values differ,
        /// config takes the XML value. Keys only in xml are ignored. Config is changed in place and
        /// returned. For example, xml {A:1, B:2} and config {A:0, C:5} give config {A:1, C:5}.
        /// </summary>
        private Hashtable GetFinalTable(Hashtable xml, Hashtable config)
        {
            IDictionaryEnumerator configenumerator = config.GetEnumerator();
            IDictionaryEnumerator xmlenumerator = xml.GetEnumerator();

            while (xmlenumerator.MoveNext())
            {
                // Only config is written to while xml is being enumerated, so the enumeration
                // stays valid.
                if (config.ContainsKey(xmlenumerator.Key))
                {
                    if (!config[xmlenumerator.Key].Equals(xmlenumerator.Value))
                    {
                        config[xmlenumerator.Key] = xml[xmlenumerator.Key];
                    }
                }
            }
            return config;
        }

        /// <summary>
        /// Returns true as soon as any component of any service on the site has exactly the name
        /// CompName, and false when none does.
        /// </summary>
        private bool checkifsvcPresent(SiteInfo si, string CompName)
        {
            foreach (VirtualServiceInfo vs in si.Services)
            {
                for (int i = 0; i < vs.VirtualServiceComponents.Length; i++)
                {
                    if (vs.VirtualServiceComponents[i].ComponentName == CompName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the web hosting options into a Hashtable keyed by the property names. A null
        /// argument gives an empty table instead of throwing.
        /// </summary>
        private Hashtable GetWebHostingHT(WebHosting webhosting)
        {
            Hashtable ht = new Hashtable();
            if (webhosting == null)
                return ht;

            ht.Add("IsIpbased", webhosting.IsIpbased);
            ht.Add("IPSelection", webhosting.IPSelection);
            ht.Add("ip", webhosting.ip);
            ht.Add("BandwidthQuota", webhosting.BandwidthQuota);
            ht.Add("BillingCycleStartDay", webhosting.BillingCycleStartDay);
            ht.Add("BandwidthActionSendMail", webhosting.BandwidthActionSendMail);
            ht.Add("BandwidthCapped", webhosting.BandwidthCapped);
            ht.Add("DiskQuota", webhosting.DiskQuota);
            ht.Add("MaxUsers", webhosting.MaxUsers);

            return ht;
        }

        /// <summary>
        /// Builds a SiteData from the site's XML property nodes. The "DisplayName" property fills
        /// Name, and a missing property leaves its field null.
        /// </summary>
        private SiteData GetxmlSiteData(EXMLNode sitexmlinfo)
        {
            SiteData ud = new SiteData();

            ud.ContactEmail = GetPropertyValue(sitexmlinfo, "ContactEmail");
            ud.ContactPhone = GetPropertyValue(sitexmlinfo, "ContactPhone");
            ud.ContactName = GetPropertyValue(sitexmlinfo, "ContactName");
            ud.Name = GetPropertyValue(sitexmlinfo, "DisplayName");

            return ud;
        }

        #endregion

        #region Exposing PE Methods

        /// <summary>
        /// Like the other wrappers in this region, it passes its name and arguments unchanged to
        /// InvokeMethod and casts the result where it has one.
        /// </summary>
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        [WebMethod]
        private void SetAdminUserData(UserData data, string oldpassword)
        {
            InvokeMethod("SetAdminUserData", data, oldpassword);
        }

        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        [WebMethod]
        private UserInfo GetAdminUserInfo(UserKey adminKey)
        {
            return (UserInfo)InvokeMethod("GetAdminUserInfo", adminKey);
        }

   

        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private void DeleteSite(OUKey site, bool forced)
        {
            InvokeMethod("DeleteSite", site, forced);
        }

        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        [WebMethod]
        private void ImportSites(ExportImportOptionsSite[] exportimportoptions)
        {
            // The options array is wrapped in an explicit object[] so it reaches InvokeMethod as
            // one argument and is not spread out as the params list.
            InvokeMethod("ImportSites", new object[] { exportimportoptions });
        }


        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private void ExportSites(ExportImportOptionsSite[] exportimportoptions)
        {
            // Wrapped in an object[] for the same reason as ImportSites, so the array arrives as a
            // single argument.
            InvokeMethod("ExportSites", new object[] { exportimportoptions });
        }

        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        [WebMethod]
        private SiteInfo GetSiteInfo(OUKey site)
        {
            return (SiteInfo)InvokeMethod("GetSiteInfo", site);
        }

        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private object InvokeSvcMethodOnSite(VirtualServiceComponentKey vsc, string method,
  object[] args)
        {
            return InvokeMethod("InvokeSvcMethodOnSite", vsc, method, args);
        }
        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private void VerifyLogin(params LoginRole[] validloginroles)
        {
            // LoginInfo comes from the back end using the credentials currently in AuthInfo, which
            // the callers set just before.
            LoginInfo linfo = (LoginInfo)InvokeMethod("VerifyLogin");

            // Returns at the first role that matches. An empty role list always ends in the
            // exception below.
            foreach (LoginRole role in validloginroles)
                if (linfo.role == role)
                    return;

            throw new System.Exception("User is not allowed to perform this operation");
        }

        /// <summary>
        /// Builds one ExportImportOptionsSite per request, in the same order, all targeting the
        /// WebHosting service version "2.0.0" on pool 1 at 127.0.0.1.
        /// </summary>
        private ExportImportOptionsSite[] _PrepareOrgEIData(SiteExportImport[] exportimportoptions, bool IsExport)
        {
            // svcOpts and svcoptobj are created once, before the loop, and reused on every pass.
            SiteServiceOptions[] svcOpts = new SiteServiceOptions[1];

            SiteServiceOptions svcoptobj = new SiteServiceOptions();
            svcoptobj.ServiceName = "WebHosting";

            svcoptobj.ServiceVersion = "2.0.0";

            ExportImportOptionsSite[] myexportObjs = new ExportImportOptionsSite[exportimportoptions.Length];

            Hashtable userservicesht = new Hashtable();
            int count = 0;
            string sitename;
            string exportimportpath;

            foreach (SiteExportImport obj in exportimportoptions)
            {
                svcoptobj.ConfigOnly = obj.ConfigOnly;
                svcoptobj.PoolID = 1;
                svcoptobj.Server = "127.0.0.1";
                sitename = obj.SiteShortName;
                // Export requests always get an empty path; only imports use the path given in the
                // request.
                exportimportpath = "";

                if (!IsExport)
                {
                    exportimportpath = obj.ExportImportPath;
                }
                svcOpts[0] = svcoptobj;

                // The site short name becomes the site name for the options object, with the
                // fourth constructor argument fixed to false.
                ExportImportOptionsSite exportimportObj = new ExportImportOptionsSite(sitename, exportimportpath, svcOpts, false);
                exportimportObj.WithAllUsers = obj.WithAllUsers;
                //Code is not invalbeto enough to understand the ConfigOnly property. Hence setting this value as true.
                exportimportObj.WithAllServices = true;
                // count follows the foreach position, so element n of the result comes from
                // request n.
                myexportObjs[count] = exportimportObj;
                count++;
            }

            return myexportObjs;
        }
        /// <summary>
        /// From here on, each wrapper forwards its arguments unchanged to the back-end method of
        /// the same name through InvokeMethod.
        /// </summary>
        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        protected internal SitePlanInfo GetSiteTemplateInfo(PlanDefKey templateKey)
        {
            return (SitePlanInfo)InvokeMethod("GetSiteTemplateInfo", templateKey);
        }

        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        [WebMethod]
        protected internal void ResumeVirtualService(VirtualServiceKey vskey)
        {
            InvokeMethod("ResumeVirtualService", vskey);
        }

        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        [WebMethod]
        protected internal void SuspendVirtualService(VirtualServiceKey vskey)
        {
            InvokeMethod("SuspendVirtualService", vskey);
        }


        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        protected internal void SetSiteData(OUKey site, SiteData data)
        {
            InvokeMethod("SetSiteData", site, data);
        }


        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        [WebMethod]
        protected internal void SiteAddServices(OUKey site, VirtualServiceInfo[] newServices)
        {
            InvokeMethod("SiteAddServices", site, newServices);
        }


        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        [WebMethod]
        protected internal void SiteRemoveServices(OUKey site, VirtualServiceKey[] deadServices, 
            bool forced)
        {
            InvokeMethod("SiteRemoveServices", site, deadServices,forced);
        }


        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        protected internal void SiteUpdateServices(OUKey site, VirtualServiceInfo[] existingServices)
        {
            InvokeMethod("SiteUpdateServices", site, existingServices);
        }


        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        [WebMethod]
        protected internal void AddSite(SiteInfo siteInfo, UserData adminInfo)
        {
            InvokeMethod("AddSite", siteInfo, adminInfo);
        }
        
        [WebMethod]
        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        private void EditDatabaseTool(DatabaseToolsData data, string action)
        {
            InvokeMethod("EditDatabaseTool", data, action);
        }

        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        [WebMethod]
        private DatabaseToolsData[] GetDBToolsListForCLI(string tooltype, SearchObject search)
        {
            return (DatabaseToolsData[])InvokeMethod("GetDBToolsListForCLI", tooltype, search);
        }

        [WebMethod]
        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        private void DeleteDatabaseTool(string id)
        {
            InvokeMethod("DeleteDatabaseTool", id);
        }

        #endregion

        #region Methods for skins
        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        [WebMethod]
        private int EditSkin(SkinsData data, string action)
        {
            // The back-end result is cast to int, so a result of any other type throws
            // InvalidCastException here.
            return (int)InvokeMethod("EditSkin", data, action);
        }

        [WebMethod]
        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        private int CopySkinFiles(string cssfilepath, string zipfilepath, string skinid)
        {
            // skinid is passed as a string; EditSkin above calls this with the numeric ID already
            // turned into text.
            return (int)InvokeMethod("CopySkinFiles", cssfilepath, zipfilepath, skinid);
        }

        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        [WebMethod]
        private SkinsData[] GetSkinsListForCLI(SearchObject search)
        {
            // EditSkin and DeleteSkin above check for a null result as well as an empty one.
            return (SkinsData[])InvokeMethod("GetSkinsListForCLI", search);
        }

        [SoapHeader("AuthInfo", Direction= SoapHeaderDirection.In)]
        [WebMethod]
        private void DeleteSkin(string id)
        {
            InvokeMethod("DeleteSkin", id);
        }
        #endregion //Methods for skins

        #region Methods for Licensing
        
        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private string SetLicenseInformation(string licenseFile)
        {
            // Only ResponseMessage is taken from the returned License object; its other fields are
            // dropped.
            Minonex.WVH.License result = (Minonex.WVH.License)InvokeMethod("SetLicenseInformation", licenseFile);
            return result.ResponseMessage;
        }
        #endregion //Methods for Licensing

        #region Methods for OUConfig
        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private void SetOUConfig(string name, string category, EDictionary data)
        {
            // The whole dictionary is sent, so callers read it with GetOUConfig, change keys and
            // send all of it back.
            InvokeMethod("SetOUConfig", name, category, data);
        }

        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private EDictionary GetOUConfig(string name, string category)
        {
            return (EDictionary)InvokeMethod("GetOUConfig", name, category);
        }
        #endregion //Methods for OUConfig

        #region Methods for SubAdmin

        /// <summary>
        /// Builds a table keyed by component name (w3svc, msftpsvc, frontpage, mail), adding an
        /// entry only for components the template sets. Each entry is a nested table of that
        /// component's flags, and w3svc always gets an empty one.
        /// </summary>
        private Hashtable GetServicComponentFromUserTemplate(UserTemplate ut)
        {
            Hashtable ht = new Hashtable();
            Hashtable compht = null;

            // compht is replaced for each component, so each nested table belongs to exactly one
            // key.
            if (ut.w3svc != null)
            {
                compht = new Hashtable();
                ht.Add("w3svc", compht);
            }

            if (ut.msftpsvc != null) 
            {
                compht = new Hashtable();
                compht.Add("IISPermRead", ut.msftpsvc.IISPermRead);
                compht.Add("IISPermWrite", ut.msftpsvc.IISPermWrite);
                compht.Add("UserLog", ut.msftpsvc.UserLog);
                compht.Add("ContentUploader", ut.msftpsvc.ContentUploader);
                ht.Add("msftpsvc", compht);
            }

            if (ut.frontpage != null)
            {
                compht = new Hashtable();
                compht.Add("ContentUploader", ut.frontpage.ContentUploader);
                ht.Add("frontpage", compht);
            }

            if (ut.mail != null)
            {
                compht = new Hashtable();
                compht.Add("UserEnableWebAccess", ut.mail.UserEnableWebAccess);
                compht.Add("UserEnableForwards", ut.mail.UserEnableForwards);
                compht.Add("UserEnableAutoresponders", ut.mail.UserEnableAutoresponders);
                ht.Add("mail", compht);
            }
            return ht;
        }

        /// <summary>
        /// Returns the names of all components of the services whose Name equals servicename. If
        /// several services share that name their lists are joined, and no match gives an empty
        /// list.
        /// </summary>
        private ArrayList GetEnabledServiceComponents(SiteInfo siteInfo, string servicename)
        {
            ArrayList comps = new ArrayList();

            foreach (VirtualServiceInfo  vsi in siteInfo.Services)
            { 
                //We are getting the component list for a single service. 
                if (vsi.Name == servicename) 
                { 
                    foreach(VirtualServiceComponentData vscData in vsi.VirtualServiceComponents) 
                    { 
                        comps.Add(vscData.ComponentName);
                    } 
                } 
            }

            return comps;
        }

        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private PlanDefKey AddUserTemplate(UserPlanInfo info)
        {
            // The back-end result is cast to PlanDefKey, which callers use as the key of the new
            // template.
            return (PlanDefKey)InvokeMethod("AddUserTemplate", info);
        }

        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private UserPlanInfoList GetUserTemplateInfoList(SearchObject search)
        {
            return (UserPlanInfoList)InvokeMethod("GetUserTemplateInfoList", search);
        }

        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private void DeleteUserTemplate(PlanDefKey templateKey)
        { 
           InvokeMethod("DeleteUserTemplate", templateKey); 
        }

        [WebMethod]
        [SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
        private UserPlanInfo GetUserTemplateInfo(PlanDefKey templateKey)
        { 
           return (UserPlanInfo)InvokeMethod("GetUserTemplateInfo", templateKey); 
        }

        #endregion // End of the code for the Sub Admin

        /// <summary>
        /// Builds the same component-name table as GetServicComponentFromUserTemplate, but from a
        /// UserForUpdate. Only components set on the user are added, and w3svc gets an empty nested
        /// table.
        /// </summary>
        private Hashtable GetServicComponentFromUser(UserForUpdate ut)
        {
            Hashtable ht = new Hashtable();
            Hashtable compht = null;

            if (ut.w3svc != null)
            {
                compht = new Hashtable();
                ht.Add("w3svc", compht);
            }

            if (ut.msftpsvc != null)
            {
                compht = new Hashtable();
                compht.Add("IISPermRead", ut.msftpsvc.IISPermRead);
                compht.Add("IISPermWrite", ut.msftpsvc.IISPermWrite);
                compht.Add("UserLog", ut.msftpsvc.UserLog);
                compht.Add("ContentUploader", ut.msftpsvc.ContentUploader);
                ht.Add("msftpsvc", compht);
            }

            if (ut.frontpage != null)
            {
                compht = new Hashtable();
                compht.Add("ContentUploader", ut.frontpage.ContentUploader);
                ht.Add("frontpage", compht);
            }

            if (ut.mail != null)
            {
                compht = new Hashtable();
                compht.Add("UserEnableWebAccess", ut.mail.UserEnableWebAccess);
                compht.Add("UserEnableForwards", ut.mail.UserEnableForwards);
                compht.Add("UserEnableAutoresponders", ut.mail.UserEnableAutoresponders);
                ht.Add("mail", compht);
            }
            return ht;
        }
        
    }
}
