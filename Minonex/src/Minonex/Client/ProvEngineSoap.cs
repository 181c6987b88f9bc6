/*
 * Wraps each engine operation as a typed method that hands its arguments, in order, to
 * SoapHttpClientProtocol.Invoke and casts the first element of the returned array to the declared
 * result. Backend keeps one instance per process, so AuthInfoHeaderValue is shared state.
 * Backend.LogIn sets it before calling VerifyLogin, every operation here reads it when its request
 * is built, and Backend.LogOut sets it back to null. The string each method passes to Invoke must
 * be that method's own name, because Invoke finds the calling method's SOAP attributes and
 * parameter list by that name. A SOAP fault from the engine comes back from Invoke as a
 * SoapException, and a transport failure as a WebException.
 */
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH;

namespace Minonex.Client
{
	/// <summary>
	/// Client of the provisioning engine's SOAP web service (the control panel's ProvEngineSoap):
	/// each method sends one engine operation with the credentials header set by Backend.LogIn.
	/// The address comes from the ProvEngineUrl setting of the program's .config file.
	/// </summary>
	[WebServiceBinding(Name = "ProvEngineSoap", Namespace = NS)]
	public class ProvEngineSoap : SoapHttpClientProtocol
	{
		/// <summary>
		/// The binding and every SoapDocumentMethod build on this namespace: it qualifies the
		/// message elements and prefixes each SOAPAction, so it has to equal the namespace of the
		/// engine's service.
		/// </summary>
		public const string NS = "http://minonex.example/MinonexProvengine/";

		/// <summary>
		/// Every method below carries [SoapHeader] naming this field by string, so renaming the
		/// field breaks each method's header binding. The value read is whatever it holds when the
		/// call is made.
		/// </summary>
		public AuthInfoHeader AuthInfoHeaderValue;

		public ProvEngineSoap()
		{
			string url = ConfigurationManager.AppSettings["ProvEngineUrl"];
			// Only a missing ProvEngineUrl key falls back to the local address; an empty value is
			// kept as the Url.
			Url = (url != null) ? url : "http://localhost/ProvEngineSoap.asmx";
		}

		/// <summary>
		/// SoapHeader puts AuthInfoHeaderValue into the request. SoapDocumentMethod makes the
		/// SOAPAction NS plus the operation name and sends document/literal messages.
		/// </summary>
		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "VerifyLogin")]
		public LoginInfo VerifyLogin()
		{
			// Invoke returns the reply's values with the return value at index 0. An empty
			// argument array still has to be passed for an operation without parameters.
			// Backend.LogIn compares the returned role with the roles it requires.
			return (LoginInfo)Invoke("VerifyLogin", new object[] {})[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetLicenseInformation")]
		public string SetLicenseInformation(string licenseFile)
		{
			return (string)Invoke("SetLicenseInformation", new object[] { licenseFile })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSiteInfo")]
		public SiteInfo GetSiteInfo(OUKey site)
		{
			// The cast is to a reference type, so a reply without a site comes back as null here
			// rather than throwing.
			return (SiteInfo)Invoke("GetSiteInfo", new object[] { site })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetSiteData")]
		public void SetSiteData(OUKey site, SiteData data)
		{
			// Void operations discard Invoke's result array. Only an exception tells the caller
			// that the engine refused or could not be reached.
			Invoke("SetSiteData", new object[] { site, data });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AddSite")]
		public void AddSite(SiteInfo siteInfo, UserData adminInfo)
		{
			// Unlike AddReseller, no key comes back, so a caller that needs the new site must find
			// it by its own data.
			Invoke("AddSite", new object[] { siteInfo, adminInfo });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteSite")]
		public void DeleteSite(OUKey site, bool forced)
		{
			// Parameter names become the element names of the message, so renaming or reordering a
			// parameter here changes what the engine receives.
			Invoke("DeleteSite", new object[] { site, forced });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SiteUpdateServices")]
		public void SiteUpdateServices(OUKey site, VirtualServiceInfo[] existingServices)
		{
			Invoke("SiteUpdateServices", new object[] { site, existingServices });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SuspendSiteServicesForCLI")]
		public void SuspendSiteServicesForCLI(OUKey site, int ApplySettingsOn, bool IsSuspended)
		{
			// These element names are spelled ApplySettingsOn and IsSuspended, while
			// SuspendResellerForCLI sends ApplysettingsOn and IsSuspend. Each must keep the
			// spelling its engine operation expects.
			Invoke("SuspendSiteServicesForCLI", new object[] { site, ApplySettingsOn, IsSuspended });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSiteTemplateInfo")]
		public SitePlanInfo GetSiteTemplateInfo(PlanDefKey templateKey)
		{
			return (SitePlanInfo)Invoke("GetSiteTemplateInfo", new object[] { templateKey })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ExportSites")]
		public void ExportSites(ExportImportOptionsSite[] exportimportoptions)
		{
			// The whole options array is one parameter of the message. ImportSites below sends the
			// same type the same way.
			Invoke("ExportSites", new object[] { exportimportoptions });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ImportSites")]
		public void ImportSites(ExportImportOptionsSite[] exportimportoptions)
		{
			Invoke("ImportSites", new object[] { exportimportoptions });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetAdminUserInfo")]
		public UserInfo GetAdminUserInfo(UserKey adminKey)
		{
			return (UserInfo)Invoke("GetAdminUserInfo", new object[] { adminKey })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetAdminUserData")]
		public void SetAdminUserData(UserData data, string oldpassword)
		{
			// The new data and oldpassword travel together in one request.
			Invoke("SetAdminUserData", new object[] { data, oldpassword });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetResellerInfo")]
		public ResellerInfo GetResellerInfo(OUKey resellerKey)
		{
			return (ResellerInfo)Invoke("GetResellerInfo", new object[] { resellerKey })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetResellerData")]
		public void SetResellerData(OUKey resellerKey, ResellerData data)
		{
			Invoke("SetResellerData", new object[] { resellerKey, data });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetResellerInfo")]
		public void SetResellerInfo(OUKey resellerKey, ResellerData data, CreateResellerServiceInfo[] newServices, ResellerServiceKey[] removeServices)
		{
			// One call carries the reseller's data together with both service lists, the ones to
			// add and the ones to remove.
			Invoke("SetResellerInfo", new object[] { resellerKey, data, newServices, removeServices });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AddReseller")]
		public OUKey AddReseller(CreateResellerInfo resellerInfo, UserData userInfo)
		{
			// The returned key is the caller's handle on the new reseller, for calls such as
			// GetResellerInfo or DeleteReseller.
			return (OUKey)Invoke("AddReseller", new object[] { resellerInfo, userInfo })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteReseller")]
		public void DeleteReseller(OUKey resellerKey, bool forced)
		{
			Invoke("DeleteReseller", new object[] { resellerKey, forced });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SuspendResellerForCLI")]
		public void SuspendResellerForCLI(OUKey resellerKey, int ApplysettingsOn, bool IsSuspend)
		{
			Invoke("SuspendResellerForCLI", new object[] { resellerKey, ApplysettingsOn, IsSuspend });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetResellerTemplateInfo")]
		public ResellerPlanInfo GetResellerTemplateInfo(PlanDefKey templateKey)
		{
			return (ResellerPlanInfo)Invoke("GetResellerTemplateInfo", new object[] { templateKey })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetResellerUsageSummary")]
		public EDictionary GetResellerUsageSummary(OUKey oukey)
		{
			// The usage summary arrives as an EDictionary, so its entries are read by key rather
			// than through typed properties.
			return (EDictionary)Invoke("GetResellerUsageSummary", new object[] { oukey })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetResellerCapacity")]
		public ResellerServiceInfo[] GetResellerCapacity(OUKey ou, PoolData srcPool)
		{
			// ResellerServiceInfo is also what ServiceManager.GetVirtualService takes to find a
			// service's front-end plug-in.
			return (ResellerServiceInfo[])Invoke("GetResellerCapacity", new object[] { ou, srcPool })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DelegateCapacity")]
		public void DelegateCapacity(PoolData srcPool, QuotaGroupData quotaGroup, OUKey ou, QuotaData[] quotas)
		{
			// Four values go in the order source pool, quota group, target unit and quotas,
			// matching the parameter list.
			Invoke("DelegateCapacity", new object[] { srcPool, quotaGroup, ou, quotas });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ListPools")]
		public PoolDataList ListPools(SearchObject search)
		{
			return (PoolDataList)Invoke("ListPools", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetServiceInfoList")]
		public ServiceInfo[] GetServiceInfoList()
		{
			return (ServiceInfo[])Invoke("GetServiceInfoList", new object[] {})[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AddUser")]
		public UserKey AddUser(UserInfo userInfo)
		{
			// The engine assigns the key, and this method returns it from index 0.
			return (UserKey)Invoke("AddUser", new object[] { userInfo })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteUser")]
		public void DeleteUser(UserKey userKey, bool forced)
		{
			Invoke("DeleteUser", new object[] { userKey, forced });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetUserData")]
		public void SetUserData(UserData userData, string oldpassword)
		{
			Invoke("SetUserData", new object[] { userData, oldpassword });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetUserInfo")]
		public UserInfo GetUserInfo(UserKey userKey)
		{
			return (UserInfo)Invoke("GetUserInfo", new object[] { userKey })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "UserUpdateServices")]
		public void UserUpdateServices(UserKey user, VirtualServiceUserInfo[] existingServices)
		{
			Invoke("UserUpdateServices", new object[] { user, existingServices });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetUserTemplateInfo")]
		public UserPlanInfo GetUserTemplateInfo(PlanDefKey templateKey)
		{
			return (UserPlanInfo)Invoke("GetUserTemplateInfo", new object[] { templateKey })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AddUserTemplate")]
		public PlanDefKey AddUserTemplate(UserPlanInfo info)
		{
			return (PlanDefKey)Invoke("AddUserTemplate", new object[] { info })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetUserTemplateInfoList")]
		public UserPlanInfoList GetUserTemplateInfoList(SearchObject search)
		{
			// The search object is serialized whole, and the list type it returns is cast as sent
			// back.
			return (UserPlanInfoList)Invoke("GetUserTemplateInfoList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteUserTemplate")]
		public void DeleteUserTemplate(PlanDefKey templateKey)
		{
			Invoke("DeleteUserTemplate", new object[] { templateKey });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetDBToolsListForCLI")]
		public DatabaseToolsData[] GetDBToolsListForCLI(string tooltype, SearchObject search)
		{
			return (DatabaseToolsData[])Invoke("GetDBToolsListForCLI", new object[] { tooltype, search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "EditDatabaseTool")]
		public void EditDatabaseTool(DatabaseToolsData data, string action)
		{
			Invoke("EditDatabaseTool", new object[] { data, action });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteDatabaseTool")]
		public void DeleteDatabaseTool(string id)
		{
			Invoke("DeleteDatabaseTool", new object[] { id });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "InvokeSvcMethodOnSite")]
		public object InvokeSvcMethodOnSite(VirtualServiceComponentKey vsc, string method, object[] args)
		{
			// args is sent as a single element of the message, an array of objects, not spread
			// into separate parameters. The reply's first value is returned as a plain object for
			// the caller to cast.
			return (object)Invoke("InvokeSvcMethodOnSite", new object[] { vsc, method, args })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetPowertoolsListForCLI")]
		public PowertoolsData[] GetPowertoolsListForCLI(string powertoolname)
		{
			return (PowertoolsData[])Invoke("GetPowertoolsListForCLI", new object[] { powertoolname })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetOUConfig")]
		public EDictionary GetOUConfig(string name, string category)
		{
			// The name and category arguments are sent as given, and the reply is cast to
			// EDictionary.
			return (EDictionary)Invoke("GetOUConfig", new object[] { name, category })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetOUConfig")]
		public void SetOUConfig(string name, string category, EDictionary data)
		{
			// SetOUConfig sends an EDictionary under the same name and category pair that
			// GetOUConfig reads.
			Invoke("SetOUConfig", new object[] { name, category, data });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSkinsListForCLI")]
		public SkinsData[] GetSkinsListForCLI(SearchObject search)
		{
			return (SkinsData[])Invoke("GetSkinsListForCLI", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "EditSkin")]
		public int EditSkin(SkinsData data, string action)
		{
			// The result is unboxed to int, so a reply without a value throws here instead of
			// yielding 0.
			return (int)Invoke("EditSkin", new object[] { data, action })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteSkin")]
		public void DeleteSkin(string id)
		{
			Invoke("DeleteSkin", new object[] { id });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "CopySkinFiles")]
		public int CopySkinFiles(string cssfile, string zipfile, string id)
		{
			// As with EditSkin, the int is unboxed from index 0. The strings go in the order
			// cssfile, zipfile, id.
			return (int)Invoke("CopySkinFiles", new object[] { cssfile, zipfile, id })[0];
		}
	}
}
