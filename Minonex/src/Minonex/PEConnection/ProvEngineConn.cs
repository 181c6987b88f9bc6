/*
 * Acts as a SOAP client of the provisioning engine, and it keeps two pieces of state: the
 * credential header in AuthInfoHeaderValue and the last LoginInfo the engine answered.
 * SetLoginInfo fills the header, and every engine call marked with SoapHeader sends that header
 * along, so a program logs in once and then calls. Logout clears the header again. Each engine
 * call puts its arguments into an array in parameter order and passes it to Invoke under the
 * method's own name. It then casts the first element of the answer to its return type.
 * InvokeMethod picks one of these calls by name at run time through reflection, and any call that
 * answers a LoginInfo there refreshes Login.
 */
using System;
using System.Data;
using System.Reflection;
using System.Web.Services;
using System.Web.Services.Protocols;
using Minonex.Client;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.PEConnection
{
	/// <summary>
	/// A program's own session with the provisioning engine (the control panel, the network
	/// configuration tools, the web services): the engine's web service with the login the
	/// program sets, and the engine calls those programs make besides the command-line ones.
	/// </summary>
	[WebServiceBinding(Name = "ProvEngineSoap", Namespace = NS)]
	public class ProvEngineConn : ProvEngineSoap, IProvEngineConn, IProvEngineConnProxy
	{
		/// <summary>
		/// SetLoginInfo with verify sets this, and so does InvokeMethod when a call returns a
		/// LoginInfo. SetLoginInfo and Logout clear it, and a direct typed call never touches it.
		/// </summary>
		private LoginInfo login;

		/// <summary>
		/// Sends the credentials (and the child organisation unit to act as, none for null) with
		/// every later call; with verify set the engine checks them at once and a bad login throws.
		/// </summary>
		public void SetLoginInfo(string username, string password, string childName, bool verify)
		{
			// A new header object is built on each login, so a header a caller got earlier from
			// Credentials keeps the old values.
			AuthInfoHeader header = new AuthInfoHeader();
			header.username = username;
			header.password = password;
			// A null child name is sent as an empty string, so the header always carries a string
			// here.
			header.childName = childName == null ? "" : childName;
			// Once this is assigned, every later call marked with SoapHeader sends these
			// credentials, whether or not they are verified below.
			AuthInfoHeaderValue = header;
			// This is cleared before the check. If VerifyLogin throws, Login stays null rather
			// than showing the previous login, while the new credentials stay set in the header.
			login = null;
			if (verify)
				login = VerifyLogin();
		}

		/// <summary>
		/// Changes only the password, in place, on the header object already set. No check runs and
		/// Login keeps its value.
		/// </summary>
		public void SetLoginPass(string password)
		{
			// With no header set (before SetLoginInfo or after Logout) the password is dropped and
			// nothing changes.
			if (AuthInfoHeaderValue != null)
				AuthInfoHeaderValue.password = password;
		}

		/// <summary>What the engine's last login check answered (null before one).</summary>
		public LoginInfo Login { get { return login; } }

		/// <summary>The credentials sent with the calls.</summary>
		public AuthInfoHeader Credentials { get { return AuthInfoHeaderValue; } }

		/// <summary>Drops the credentials; later calls go without them.</summary>
		public void Logout()
		{
			// After this, SetLoginPass does nothing until SetLoginInfo sets a header again.
			AuthInfoHeaderValue = null;
			login = null;
		}

		/// <summary>
		/// Runs the engine operation of that name with the arguments (a public engine call of this
		/// connection with as many parameters); an unknown name throws.
		/// </summary>
		public object InvokeMethod(string method, params object[] args)
		{
			// InvokeMethod("X", null) passes null as the array itself, so it means no arguments at
			// all. To pass one null argument, a caller must write new object[] { null }.
			if (args == null)
				args = new object[0];
			// GetMethods also returns inherited public methods and gives no fixed order. The first
			// method that fits wins. With a null config, for example, both
			// SetVirtualServiceComponent overloads fit, and which one runs is not fixed.
			foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				// The name compare is exact and case sensitive, so "getpool" finds nothing.
				if (m.Name == method && Fits(m.GetParameters(), args))
				{
					object result;
					// Reflection wraps whatever the method throws in a TargetInvocationException.
					// Unwrapping it lets the caller catch the same exception, such as a
					// SoapException from the engine, that a direct call would raise.
					try { result = m.Invoke(this, args); }
					catch (TargetInvocationException e) { throw e.InnerException; }
					// Any call whose result is a LoginInfo updates Login, but only when it is
					// reached through InvokeMethod.
					if (result is LoginInfo)
						login = (LoginInfo)result;
					return result;
				}
			}
			// Thrown both when no method has the name and when methods have it but none fits the
			// count and types of the arguments.
			throw new MissingMethodException("ProvEngine", method);
		}

		/// <summary>
		/// No argument is converted. SetEmailTemplateData("1", from, subject, data) fails because
		/// the int parameter templateID gets a string, and GetScopeInfoList(search) with one
		/// argument does not fit the two-parameter method. Both cases end in
		/// MissingMethodException.
		/// </summary>
		private static bool Fits(ParameterInfo[] parameters, object[] args)
		{
			// The count must match exactly: the method has no optional or params parameters to
			// absorb the difference.
			if (parameters.Length != args.Length)
				return false;
			for (int i = 0; i < args.Length; i++)
			{
				// A null argument fits any parameter type. A boxed value fits only its own type,
				// its base types or its interfaces, so a boxed int does not fit a long parameter.
				if (args[i] != null && !parameters[i].ParameterType.IsInstanceOfType(args[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// SoapHeader names the member AuthInfoHeaderValue, so the protocol sends its value at call
		/// time as a SOAP header with the request. The action is NS followed by the call's name.
		/// </summary>
		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSiteDataList")]
		public SiteDataList GetSiteDataList(SearchObject search)
		{
			// Invoke takes this C# method's own name to find its SOAP attributes and matches the
			// array to the parameters by position. Element 0 of the answer is the return value,
			// cast here.
			return (SiteDataList)Invoke("GetSiteDataList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSiteInfoList")]
		public SiteInfoList GetSiteInfoList(SearchObject search, bool withServices)
		{
			return (SiteInfoList)Invoke("GetSiteInfoList", new object[] { search, withServices })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetResellerInfoList")]
		public ResellerInfoList GetResellerInfoList(SearchObject search)
		{
			return (ResellerInfoList)Invoke("GetResellerInfoList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetResellerDataList")]
		public ResellerDataList GetResellerDataList(SearchObject search)
		{
			return (ResellerDataList)Invoke("GetResellerDataList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetLicenseInformation")]
		public License GetLicenseInformation()
		{
			// A call with no parameters gets an empty array, not null.
			return (License)Invoke("GetLicenseInformation", new object[0])[0];
		}

		/// <summary>The engine's record of a site's service component (the engine call GetVirtualServiceComponent).</summary>
		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetVirtualServiceComponent", RequestElementName = "GetVirtualServiceComponent", ResponseElementName = "GetVirtualServiceComponentResponse")]
		public VirtualServiceComponentData GetVirtualServiceComponentData(VirtualServiceComponentKey key)
		{
			// The string is this method's own name, GetVirtualServiceComponentData, while the
			// action and request element carry the engine's name, GetVirtualServiceComponent.
			// Renaming the C# method means changing this string too.
			return (VirtualServiceComponentData)Invoke("GetVirtualServiceComponentData", new object[] { key })[0];
		}

		/// <summary>
		/// C# cannot have two public methods whose parameters are the same and whose return types
		/// differ. The interface's GetVirtualServiceComponent, which returns the data, is therefore
		/// implemented explicitly and is reached only through an IProvEngine reference.
		/// </summary>
		VirtualServiceComponentData IProvEngine.GetVirtualServiceComponent(VirtualServiceComponentKey key)
		{
			return GetVirtualServiceComponentData(key);
		}

		/// <summary>A site's service component with its configuration, as the network tools read it.</summary>
		public VirtualServiceComponentInfo GetVirtualServiceComponent(VirtualServiceComponentKey key)
		{
			// Only the key and the engine's data are set here, with one engine call. The public
			// method of this name returns this wrapper instead of the raw data.
			VirtualServiceComponentInfo info = new VirtualServiceComponentInfo();
			info.VirtualServiceComponentID = key;
			info.config = GetVirtualServiceComponentData(key);
			return info;
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetVirtualServiceComponent")]
		public void SetVirtualServiceComponent(VirtualServiceComponentKey key, EDictionary config)
		{
			// The config travels through EDictionary.WriteXml: one item element per entry, each
			// with its key and the value type's assembly-qualified name. The answer of Invoke is
			// dropped.
			Invoke("SetVirtualServiceComponent", new object[] { key, config });
		}

		/// <summary>Stores the component's configuration as changed on the data GetVirtualServiceComponent gave.</summary>
		public void SetVirtualServiceComponent(VirtualServiceComponentKey key, ConfigData config)
		{
			// Only config.config goes to the engine. Other members of the ConfigData object do not
			// travel.
			SetVirtualServiceComponent(key, config.config);
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetServiceComponentConfig")]
		public ServiceComponentData GetServiceComponentConfig(ServiceComponentKey serviceComponent)
		{
			// The reply is cast to ServiceComponentData, so an answer of another type throws
			// InvalidCastException here.
			return (ServiceComponentData)Invoke("GetServiceComponentConfig", new object[] { serviceComponent })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetServiceComponentConfig")]
		public void SetServiceComponentConfig(ServiceComponentKey serviceComponent, EDictionary config)
		{
			// As with SetVirtualServiceComponent, the EDictionary writes itself as item elements,
			// and nothing from the answer is used.
			Invoke("SetServiceComponentConfig", new object[] { serviceComponent, config });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "InvokeSvcMethodOnVirtualService")]
		public object InvokeSvcMethodOnVirtualService(VirtualServiceKey vsKey, string method, object[] args)
		{
			// The answer is returned without a cast. The caller casts it to what the service
			// method yields.
			return Invoke("InvokeSvcMethodOnVirtualService", new object[] { vsKey, method, args })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "InvokeSvcMethodOnVirtualServiceComponentUser")]
		public object InvokeSvcMethodOnVirtualServiceComponentUser(VirtualServiceComponentUserKey vscuKey, string method, object[] args)
		{
			return Invoke("InvokeSvcMethodOnVirtualServiceComponentUser", new object[] { vscuKey, method, args })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "InvokeSvcMethodOnServiceComponent")]
		public object InvokeSvcMethodOnServiceComponent(ServiceComponentKey scKey, string method, object[] args)
		{
			return Invoke("InvokeSvcMethodOnServiceComponent", new object[] { scKey, method, args })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "InvokeSvcMethodOnService")]
		public object InvokeSvcMethodOnService(ServiceKey sKey, string method, object[] args)
		{
			return Invoke("InvokeSvcMethodOnService", new object[] { sKey, method, args })[0];
		}

		/// <summary>The configuration values of a section of an organisation unit (name: one value, null for all).</summary>
		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetConfigDataFromKey")]
		public EDictionary GetConfigDataFromKey(OUKey key, string section, string name)
		{
			// The answer is rebuilt by EDictionary.ReadXml. Each item's type attribute names the
			// type its value is turned back into, and an item with no type attribute gives a null
			// value.
			return (EDictionary)Invoke("GetConfigDataFromKey", new object[] { key, section, name })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetUserInfoList")]
		public UserInfoList GetUserInfoList(SearchObject search, bool fullDetail)
		{
			return (UserInfoList)Invoke("GetUserInfoList", new object[] { search, fullDetail })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetServiceInfo")]
		public ServiceInfo GetServiceInfo(ServiceKey service)
		{
			return (ServiceInfo)Invoke("GetServiceInfo", new object[] { service })[0];
		}

		/// <summary>Calls a service method of a component on the named server.</summary>
		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "InvokeSvcMethodOnServer")]
		public object InvokeSvcMethodOnServer(string server, ServiceComponentKey scKey, string method, object[] args)
		{
			// The server name goes first, in the position of the method's first parameter.
			return Invoke("InvokeSvcMethodOnServer", new object[] { server, scKey, method, args })[0];
		}

		/// <summary>An organisation unit's bandwidth use between the dates, summed per aggregation step.</summary>
		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetOUBandwidthData")]
		public EDictionary GetOUBandwidthData(OUKey o, BandwidthAggregationType t, DateTime fromDate, DateTime toDate)
		{
			// The four arguments go in parameter order: unit, aggregation type, then the start and
			// end of the range.
			return (EDictionary)Invoke("GetOUBandwidthData", new object[] { o, t, fromDate, toDate })[0];
		}

		/// <summary>The database tools of a type ("" for all) that the search matches, one row each.</summary>
		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetDBToolsList")]
		public DataTable GetDBToolsList(string tooltype, SearchObject search)
		{
			// The answer is cast as a whole to DataTable.
			return (DataTable)Invoke("GetDBToolsList", new object[] { tooltype, search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AddPool")]
		public Minonex.ResourceManager.PoolData AddPool(Minonex.ResourceManager.PoolData pool)
		{
			// The pool returned is the engine's answer, read from the response, and not the object
			// that was passed in.
			return (Minonex.ResourceManager.PoolData)Invoke("AddPool", new object[] { pool })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetPool")]
		public Minonex.ResourceManager.PoolData GetPool(Minonex.ResourceManager.PoolData pool)
		{
			return (Minonex.ResourceManager.PoolData)Invoke("GetPool", new object[] { pool })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "RegisterServer")]
		public Minonex.ResourceManager.ResourceData RegisterServer(Minonex.ResourceManager.ResourceData resourceData, ServiceComponentKey[] serviceComponents, Minonex.Lib.WVH.EDictionary[] configs, Minonex.ResourceManager.QuotaData[] quotas)
		{
			// Each EDictionary in configs is written through its own WriteXml. The three arrays
			// each travel as one argument.
			return (Minonex.ResourceManager.ResourceData)Invoke("RegisterServer", new object[] { resourceData, serviceComponents, configs, quotas })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSiteTemplateInfoList")]
		public SitePlanInfoList GetSiteTemplateInfoList(SearchObject search)
		{
			return (SitePlanInfoList)Invoke("GetSiteTemplateInfoList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncAddSite")]
		public string AsyncAddSite(SiteInfo siteInfo, UserData adminInfo)
		{
			// Two objects go in, the site and its admin user, and the engine's answer comes back
			// as a string.
			return (string)Invoke("AsyncAddSite", new object[] { siteInfo, adminInfo })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSystemServer")]
		public SystemServerData GetSystemServer(SystemServerKey server)
		{
			// Pairs with SetSystemServerData: a server record read here can be changed and sent
			// back there.
			return (SystemServerData)Invoke("GetSystemServer", new object[] { server })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetSystemServerData")]
		public void SetSystemServerData(SystemServerData server)
		{
			Invoke("SetSystemServerData", new object[] { server });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "RebootSystemServer")]
		public void RebootSystemServer(SystemServerKey server)
		{
			// Like the other void calls, only the request matters: the answer array is not read.
			Invoke("RebootSystemServer", new object[] { server });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SuspendSystemServer")]
		public void SuspendSystemServer(SystemServerKey server)
		{
			Invoke("SuspendSystemServer", new object[] { server });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ResumeSystemServer")]
		public void ResumeSystemServer(SystemServerKey server)
		{
			Invoke("ResumeSystemServer", new object[] { server });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetScopeInfoList")]
		public ScopeInfoList GetScopeInfoList(SearchObject search, bool available)
		{
			// The bool is boxed into the array and travels as the second argument.
			return (ScopeInfoList)Invoke("GetScopeInfoList", new object[] { search, available })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetScopeInfoArray")]
		public ScopeInfo[] GetScopeInfoArray(ScopeKey sKey)
		{
			// The cast needs the answer to be a ScopeInfo array; an array of another element type
			// throws.
			return (ScopeInfo[])Invoke("GetScopeInfoArray", new object[] { sKey })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "UpdateScope")]
		public void UpdateScope(ScopeInfo sd)
		{
			Invoke("UpdateScope", new object[] { sd });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncAddScope")]
		public string AsyncAddScope(ScopeInfo sd, bool addIPs, bool completeRange)
		{
			// The two flags follow the scope in the order of the method's parameters.
			return (string)Invoke("AsyncAddScope", new object[] { sd, addIPs, completeRange })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncDeleteScope")]
		public string AsyncDeleteScope(ScopeKey sKey)
		{
			return (string)Invoke("AsyncDeleteScope", new object[] { sKey })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteIPs")]
		public void DeleteIPs(string[] ip)
		{
			// new object[] { ip } holds the whole string array as one element, so the list travels
			// as the single argument.
			Invoke("DeleteIPs", new object[] { ip });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ReserveIPAddresses")]
		public void ReserveIPAddresses(string[] ips, string description)
		{
			// The same description goes with every address in the array.
			Invoke("ReserveIPAddresses", new object[] { ips, description });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "UnReserveIPAddresses")]
		public void UnReserveIPAddresses(string[] ips, string description)
		{
			Invoke("UnReserveIPAddresses", new object[] { ips, description });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetOUData")]
		public OUData GetOUData(OUKey key)
		{
			return (OUData)Invoke("GetOUData", new object[] { key })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DownloadBrandingConfig")]
		public Minonex.Lib.WVH.EDictionary DownloadBrandingConfig(string filetype)
		{
			return (Minonex.Lib.WVH.EDictionary)Invoke("DownloadBrandingConfig", new object[] { filetype })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DownloadBrandingBlob")]
		public byte[] DownloadBrandingBlob(string filetype)
		{
			// A byte array is a single value here, cast as a whole from the answer.
			return (byte[])Invoke("DownloadBrandingBlob", new object[] { filetype })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteAdminUser")]
		public void DeleteAdminUser(UserKey adminKey)
		{
			Invoke("DeleteAdminUser", new object[] { adminKey });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "UndelegateResource")]
		public void UndelegateResource(Minonex.ResourceManager.ResourceData rd)
		{
			Invoke("UndelegateResource", new object[] { rd });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetResource")]
		public Minonex.ResourceManager.ResourceDetails GetResource(Minonex.ResourceManager.ResourceData resource, bool getQuotas)
		{
			// getQuotas travels as the second argument, after the resource.
			return (Minonex.ResourceManager.ResourceDetails)Invoke("GetResource", new object[] { resource, getQuotas })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SuspendUser")]
		public void SuspendUser(UserKey userKey)
		{
			Invoke("SuspendUser", new object[] { userKey });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SuspendReseller")]
		public void SuspendReseller(OUKey resellerKey)
		{
			Invoke("SuspendReseller", new object[] { resellerKey });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ResumeUser")]
		public void ResumeUser(UserKey userKey)
		{
			Invoke("ResumeUser", new object[] { userKey });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ResumeReseller")]
		public void ResumeReseller(OUKey resellerKey)
		{
			Invoke("ResumeReseller", new object[] { resellerKey });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetUserTemplateInfo")]
		public void SetUserTemplateInfo(UserPlanInfo info)
		{
			Invoke("SetUserTemplateInfo", new object[] { info });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetSiteTemplateInfo")]
		public void SetSiteTemplateInfo(SitePlanInfo info)
		{
			Invoke("SetSiteTemplateInfo", new object[] { info });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetResellerTemplateInfo")]
		public void SetResellerTemplateInfo(ResellerPlanInfo info)
		{
			Invoke("SetResellerTemplateInfo", new object[] { info });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ResellerDeleteServices")]
		public void ResellerDeleteServices(OUKey resellerKey, ResellerServiceKey[] deleteServices)
		{
			Invoke("ResellerDeleteServices", new object[] { resellerKey, deleteServices });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ResellerAddServices")]
		public void ResellerAddServices(OUKey resellerKey, CreateResellerServiceInfo[] newServices)
		{
			Invoke("ResellerAddServices", new object[] { resellerKey, newServices });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "UnregisterServer")]
		public void UnregisterServer(Minonex.ResourceManager.ResourceData resource)
		{
			Invoke("UnregisterServer", new object[] { resource });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ListResourcesInPool")]
		public Minonex.ResourceManager.ResourceDetailsList ListResourcesInPool(SearchObject search, Minonex.ResourceManager.PoolData pool, bool returnServices, bool returnServiceComponents, bool returnQuotas)
		{
			// Five arguments go by position, so the three flags must stay in this order.
			return (Minonex.ResourceManager.ResourceDetailsList)Invoke("ListResourcesInPool", new object[] { search, pool, returnServices, returnServiceComponents, returnQuotas })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DelegateResource")]
		public Minonex.ResourceManager.ResourceData DelegateResource(Minonex.ResourceManager.ResourceData resource, OUKey ou)
		{
			return (Minonex.ResourceManager.ResourceData)Invoke("DelegateResource", new object[] { resource, ou })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ListResources")]
		public Minonex.ResourceManager.ResourceDetailsList ListResources(SearchObject search, bool returnServices, bool returnServiceComponents, bool returnQuotas)
		{
			return (Minonex.ResourceManager.ResourceDetailsList)Invoke("ListResources", new object[] { search, returnServices, returnServiceComponents, returnQuotas })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ListOUResources")]
		public Minonex.ResourceManager.ResourceDetailsList ListOUResources(SearchObject search, OUKey ou, bool returnServices, bool returnServiceComponents, bool returnQuotas)
		{
			return (Minonex.ResourceManager.ResourceDetailsList)Invoke("ListOUResources", new object[] { search, ou, returnServices, returnServiceComponents, returnQuotas })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ChangeUserPassword")]
		public void ChangeUserPassword(UserKey userKey, string oldPassword, string newPassword)
		{
			// Both passwords travel in the request body, next to the header's own credentials.
			Invoke("ChangeUserPassword", new object[] { userKey, oldPassword, newPassword });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ChangePasswordHintData")]
		public void ChangePasswordHintData(UserData data)
		{
			Invoke("ChangePasswordHintData", new object[] { data });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetPoolCapacity")]
		public ResellerServiceInfo[] GetPoolCapacity(Minonex.ResourceManager.PoolData pool)
		{
			return (ResellerServiceInfo[])Invoke("GetPoolCapacity", new object[] { pool })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetAdminUserList")]
		public UserInfoList GetAdminUserList(SearchObject search, bool fullDetails)
		{
			return (UserInfoList)Invoke("GetAdminUserList", new object[] { search, fullDetails })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AddAdminUser")]
		public void AddAdminUser(UserInfo info)
		{
			Invoke("AddAdminUser", new object[] { info });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteSiteTemplate")]
		public void DeleteSiteTemplate(PlanDefKey templateKey)
		{
			Invoke("DeleteSiteTemplate", new object[] { templateKey });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteResellerTemplate")]
		public void DeleteResellerTemplate(PlanDefKey templateKey)
		{
			Invoke("DeleteResellerTemplate", new object[] { templateKey });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "CheckCompletion")]
		public bool CheckCompletion(string correlationId)
		{
			// (bool) unboxes, so the answer must be a boxed bool; null throws here.
			return (bool)Invoke("CheckCompletion", new object[] { correlationId })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSystemServerList")]
		public SystemServerList GetSystemServerList(SearchObject search)
		{
			return (SystemServerList)Invoke("GetSystemServerList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetCapacity")]
		public CapacityDetails GetCapacity(Minonex.ResourceManager.CapacityData capacity, bool getQuotas)
		{
			return (CapacityDetails)Invoke("GetCapacity", new object[] { capacity, getQuotas })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "UpdateResource")]
		public Minonex.ResourceManager.ResourceData UpdateResource(Minonex.ResourceManager.ResourceData resource, Minonex.ResourceManager.QuotaData[] quotas)
		{
			return (Minonex.ResourceManager.ResourceData)Invoke("UpdateResource", new object[] { resource, quotas })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetOUStatisticDiff")]
		public long GetOUStatisticDiff(OUKey ou, StatisticInstanceKey stat, DateTime from, DateTime to)
		{
			// (long) unboxes, so the answer must be a boxed long exactly; a boxed int would throw
			// InvalidCastException.
			return (long)Invoke("GetOUStatisticDiff", new object[] { ou, stat, from, to })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetGlobalSiteDataList")]
		public SiteDataList GetGlobalSiteDataList(SearchObject search)
		{
			return (SiteDataList)Invoke("GetGlobalSiteDataList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSkinsList")]
		public DataTable GetSkinsList(SearchObject search)
		{
			return (DataTable)Invoke("GetSkinsList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSkinsListConfig")]
		public DataTable GetSkinsListConfig(SearchObject search)
		{
			return (DataTable)Invoke("GetSkinsListConfig", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ValidateSkinName")]
		public bool ValidateSkinName(SkinsData skin)
		{
			return (bool)Invoke("ValidateSkinName", new object[] { skin })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetUsersParentsDefaultSkin")]
		public int GetUsersParentsDefaultSkin()
		{
			// (int) unboxes: the answer must be a boxed int.
			return (int)Invoke("GetUsersParentsDefaultSkin", new object[0])[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetEmailTemplates")]
		public EmailTemplateList GetEmailTemplates(SearchObject search)
		{
			return (EmailTemplateList)Invoke("GetEmailTemplates", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "SetEmailTemplateData")]
		public void SetEmailTemplateData(int templateID, string fromAddress, string subject, string data)
		{
			// templateID is an int. Through InvokeMethod it must be passed as an int too, because
			// no conversion is done.
			Invoke("SetEmailTemplateData", new object[] { templateID, fromAddress, subject, data });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetExportList")]
		public ExportList GetExportList(SearchObject search)
		{
			return (ExportList)Invoke("GetExportList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "UploadBrandingBlob")]
		public void UploadBrandingBlob(string filename, int enable, string filetype, byte[] contents)
		{
			// The int flag and the byte array travel in parameter order, after the name and the
			// type.
			Invoke("UploadBrandingBlob", new object[] { filename, enable, filetype, contents });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "DeleteBrandingBlob")]
		public void DeleteBrandingBlob(string filetype)
		{
			Invoke("DeleteBrandingBlob", new object[] { filetype });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ReadBrandingConfig")]
		public Minonex.Lib.WVH.EDictionary ReadBrandingConfig(string filetype)
		{
			return (Minonex.Lib.WVH.EDictionary)Invoke("ReadBrandingConfig", new object[] { filetype })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ReadBrandingBlob")]
		public byte[] ReadBrandingBlob(string filetype)
		{
			return (byte[])Invoke("ReadBrandingBlob", new object[] { filetype })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "StopServiceComponentInstance")]
		public void StopServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey)
		{
			Invoke("StopServiceComponentInstance", new object[] { resource, scKey });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "StartServiceComponentInstance")]
		public void StartServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, ServiceComponentKey scKey)
		{
			Invoke("StartServiceComponentInstance", new object[] { resource, scKey });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetServiceComponentInstanceList")]
		public ServiceComponentInstanceData[] GetServiceComponentInstanceList(Minonex.ResourceManager.ResourceData resource)
		{
			return (ServiceComponentInstanceData[])Invoke("GetServiceComponentInstanceList", new object[] { resource })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncCollectUsage")]
		public string AsyncCollectUsage()
		{
			// No arguments, so an empty array is passed.
			return (string)Invoke("AsyncCollectUsage", new object[0])[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncUserRemoveServices")]
		public string AsyncUserRemoveServices(UserKey user, VirtualServiceUserKey[] services)
		{
			return (string)Invoke("AsyncUserRemoveServices", new object[] { user, services })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncUserAddServices")]
		public string AsyncUserAddServices(UserKey user, VirtualServiceUserInfo[] services)
		{
			return (string)Invoke("AsyncUserAddServices", new object[] { user, services })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncSiteUpdateServices")]
		public string AsyncSiteUpdateServices(OUKey site, VirtualServiceInfo[] services)
		{
			return (string)Invoke("AsyncSiteUpdateServices", new object[] { site, services })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncSetLicenseInformation")]
		public string AsyncSetLicenseInformation(string licenseFile)
		{
			return (string)Invoke("AsyncSetLicenseInformation", new object[] { licenseFile })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncImportUsersFromBackup")]
		public string AsyncImportUsersFromBackup(ExportImportOptionsUser[] exportimportoptions)
		{
			return (string)Invoke("AsyncImportUsersFromBackup", new object[] { exportimportoptions })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncExportUsers")]
		public string AsyncExportUsers(ExportImportOptionsUser[] exportimportoptions)
		{
			return (string)Invoke("AsyncExportUsers", new object[] { exportimportoptions })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncImportSites")]
		public string AsyncImportSites(ExportImportOptionsSite[] exportimportoptions)
		{
			return (string)Invoke("AsyncImportSites", new object[] { exportimportoptions })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncExportSites")]
		public string AsyncExportSites(ExportImportOptionsSite[] exportimportoptions)
		{
			return (string)Invoke("AsyncExportSites", new object[] { exportimportoptions })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncGetCSVReport")]
		public string AsyncGetCSVReport(ReportType type)
		{
			// The enum value is boxed into the array like any other argument.
			return (string)Invoke("AsyncGetCSVReport", new object[] { type })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetCSVReport")]
		public string GetCSVReport(ReportType type)
		{
			return (string)Invoke("GetCSVReport", new object[] { type })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncDeleteReseller")]
		public string AsyncDeleteReseller(OUKey reseller, bool forced)
		{
			// The forced flag travels as the second argument, after the reseller's key.
			return (string)Invoke("AsyncDeleteReseller", new object[] { reseller, forced })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AsyncAddUser")]
		public string AsyncAddUser(UserInfo info)
		{
			return (string)Invoke("AsyncAddUser", new object[] { info })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetEncodingTypeForSendmail")]
		public string GetEncodingTypeForSendmail()
		{
			// SendMail takes this answer as its encodingType. A null or empty answer leaves the
			// mail's default encoding, and any other name goes to Encoding.GetEncoding, which
			// throws on a name it does not know.
			return (string)Invoke("GetEncodingTypeForSendmail", new object[0])[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetSearchDataList")]
		public SearchDataList GetSearchDataList(SearchObject search)
		{
			return (SearchDataList)Invoke("GetSearchDataList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetScopeSummary")]
		public ScopeSummary GetScopeSummary()
		{
			// A parameterless call; its answer is cast to ScopeSummary.
			return (ScopeSummary)Invoke("GetScopeSummary", new object[0])[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "RevokeCapacity")]
		public void RevokeCapacity(Minonex.ResourceManager.PoolData srcPool, Minonex.ResourceManager.RoleData role, Minonex.ResourceManager.QuotaGroupData quotaGroup, Minonex.ResourceManager.QuotaData[] quotas)
		{
			// The four arguments, starting with the source pool and ending with the quotas, go by
			// position, and the answer is dropped.
			Invoke("RevokeCapacity", new object[] { srcPool, role, quotaGroup, quotas });
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ListDelegatableResources")]
		public Minonex.ResourceManager.ResourceDataList ListDelegatableResources(SearchObject so, Minonex.ResourceManager.QuotaGroupData qg, Minonex.ResourceManager.PoolData pool)
		{
			return (Minonex.ResourceManager.ResourceDataList)Invoke("ListDelegatableResources", new object[] { so, qg, pool })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "ListQuotaTypes")]
		public Minonex.ResourceManager.QuotaTypeData[] ListQuotaTypes(SearchObject search)
		{
			return (Minonex.ResourceManager.QuotaTypeData[])Invoke("ListQuotaTypes", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetResellerTemplateInfoList")]
		public ResellerPlanInfoList GetResellerTemplateInfoList(SearchObject search)
		{
			return (ResellerPlanInfoList)Invoke("GetResellerTemplateInfoList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AddSiteTemplate")]
		public PlanDefKey AddSiteTemplate(SitePlanInfo info)
		{
			// The key the engine gives the new template comes back as the answer.
			return (PlanDefKey)Invoke("AddSiteTemplate", new object[] { info })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "AddResellerTemplate")]
		public PlanDefKey AddResellerTemplate(ResellerPlanInfo info)
		{
			return (PlanDefKey)Invoke("AddResellerTemplate", new object[] { info })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetActionLogList")]
		public ActionLogList GetActionLogList(SearchObject search)
		{
			return (ActionLogList)Invoke("GetActionLogList", new object[] { search })[0];
		}

		[SoapHeader("AuthInfoHeaderValue")]
		[SoapDocumentMethod(NS + "GetIPAddressDataCollection")]
		public IPAddressDataCollection GetIPAddressDataCollection(SearchObject search, ScopeKey sKey)
		{
			// The search comes first and the scope key second, matching the parameter order.
			return (IPAddressDataCollection)Invoke("GetIPAddressDataCollection", new object[] { search, sKey })[0];
		}
	}
}
