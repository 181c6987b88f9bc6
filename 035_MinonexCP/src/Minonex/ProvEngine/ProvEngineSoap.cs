namespace Minonex.ProvEngine {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    using Minonex.Lib.DataBase;
    using Minonex.WVH;
    using Minonex.Lib.WVH;
    using Minonex.ResourceManager;

    /// <summary>
    /// The namespace URI qualifies every SOAP message and the generated WSDL, so clients built
    /// against this service stop matching if it is changed, even though no request is sent to that
    /// address.
    /// </summary>
    [System.Web.Services.WebService(Namespace="http://minonex.example/MinonexProvengine/")]
    internal class ProvEngineSoap : Minonex.ProvEngine.PEConnectionProxyWrapper  {
               
        /// <summary>
        /// Every web method below repeats this pattern. The SoapHeader attribute binds the incoming
        /// header to the member named "AuthInfo" on the base class, so that member name must match
        /// exactly. WebMethodAttribute(false) turns off ASP.NET session state, so nothing carries
        /// over between calls and credentials must come with every request.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ValidateLicense() {
            // The string passed to InvokeMethod names the engine operation and is matched at run
            // time, not by the compiler. Renaming this method leaves the call working, but
            // changing the string breaks it. An empty object array stands for an operation with no
            // arguments.
            this.InvokeMethod("ValidateLicense", new object[0]);
        }

        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ValidateLicenseForCLI() {
            // This is a separate engine operation from ValidateLicense, not an alias, so the two
            // strings must stay distinct.
            this.InvokeMethod("ValidateLicenseForCLI", new object[0]);
        }

        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public DatabaseToolsData[] GetDBToolsListForCLI(string tooltype, SearchObject search) {
            // The engine result arrives as object and is cast to the declared array type. A null
            // result casts to null, but a result of a different type throws InvalidCastException
            // here rather than in the engine.
            return ((Minonex.WVH.DatabaseToolsData[])(this.InvokeMethod("GetDBToolsListForCLI", new object[] {
               tooltype, search} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public PowertoolsData[] GetPowertoolsListForCLI(string powertoolname) {
            // The cast type is written fully qualified while the return type uses the imported
            // name. Both must refer to the same Minonex.WVH type or the method will not compile.
            return ((Minonex.WVH.PowertoolsData[])(this.InvokeMethod("GetPowertoolsListForCLI", new object[] {
                powertoolname} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void EditDatabaseTool(DatabaseToolsData data, string action) {
            // Arguments are sent by position. Data comes first and the action string second, and
            // swapping them is not caught by the compiler because both end up as object.
            this.InvokeMethod("EditDatabaseTool", new object[] {
                       data,
                       action} );
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void DeleteDatabaseTool(string id) {
            // The tool is identified by a string id, not a typed key, so its format is only
            // checked by the engine.
            this.InvokeMethod("DeleteDatabaseTool", new object[] {
                       id} );
        }

        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public string SetLicenseInformation(string licenseFile) {
            // This method returns only the message from the engine's License object, not the
            // object itself.
            License response = ((Minonex.WVH.License)(this.InvokeMethod("SetLicenseInformation", new object[] {licenseFile})));
            // If the engine returns null, this dereference throws NullReferenceException. Callers
            // get a SOAP fault rather than an empty message.
            return response.ResponseMessage;
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public Minonex.WVH.LicenseData GetLicenseInformation() {
            // An empty argument array is passed because the license lookup takes no input beyond
            // the authenticated header.
            return ((Minonex.WVH.LicenseData)(this.InvokeMethod("GetLicenseInformation", new object[0] )));
        }
     
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public SearchDataList GetSearchDataList(SearchObject search) {
            // This result is a list type rather than an array, unlike the CLI list calls above.
            return ((SearchDataList)(this.InvokeMethod("GetSearchDataList", new object[] {
                       search} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public string GetCSVReport(ReportType type) {
            // The report comes back as one string of CSV text. The enum value is boxed into the
            // argument array unchanged.
            return ((string)(this.InvokeMethod("GetCSVReport", new object[] {
                       type} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SetSystemServerPluginData(Minonex.WVH.SystemServerPluginData plugin) {
            // The plugin data is sent as a whole object. No return value shows whether it was
            // created or updated.
            this.InvokeMethod("SetSystemServerPluginData", new object[] {
                       plugin} );
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public SystemServerPluginData[] GetSystemServerPluginList(SystemServerKey server) {
            // This forwards the server key only; plugins are looked up per server.
            return ((SystemServerPluginData[])(this.InvokeMethod("GetSystemServerPluginList", new object[] {
                       server} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void DeleteSystemServer(SystemServerKey server) {
            // Deleting, rebooting, suspending and resuming a server all take the same key type.
            // Only the operation string tells them apart, so copy-paste mistakes in the string are
            // not caught at compile time.
            this.InvokeMethod("DeleteSystemServer", new object[] {
                       server} );
        }
   
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void RebootSystemServer(SystemServerKey server) {
            // A reboot is requested through the same forwarding path. No result comes back, so
            // failures surface only as an exception from InvokeMethod.
            this.InvokeMethod("RebootSystemServer", new object[] {
                       server} );
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SuspendSystemServer(SystemServerKey server) {
            // This call suspends the server. Compare ResumeSystemServer below, which differs only
            // in the operation name.
            this.InvokeMethod("SuspendSystemServer", new object[] {
                       server} );
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ResumeSystemServer(SystemServerKey server) {
            // This call resumes the server. Its operation string must stay paired with
            // SuspendSystemServer's.
            this.InvokeMethod("ResumeSystemServer", new object[] {
                       server} );
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SetSystemServerData(SystemServerData server) {
            // The full server data object is sent; its key is expected to be inside the object,
            // since no separate key parameter exists.
            this.InvokeMethod("SetSystemServerData", new object[] {
                       server} );
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public SystemServerData GetSystemServer(SystemServerKey server) {
            // A null result casts to null, so callers must handle a missing server themselves.
            return ((SystemServerData)(this.InvokeMethod("GetSystemServer", new object[] {
                       server} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public SystemServerList GetSystemServerList(SearchObject search) {
            // Paging and filtering are carried in the search object and interpreted by the engine.
            return ((SystemServerList)(this.InvokeMethod("GetSystemServerList", new object[] {
                       search} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ActionLogList GetActionLogList(SearchObject search) {
            // This reads the action log using the same search object convention as the other list
            // calls.
            return ((ActionLogList)(this.InvokeMethod("GetActionLogList", new object[] {
                       search} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SetEmailTemplateData(int templateID, string fromAddress, string subject, string data) {
            // Four arguments are sent in this fixed order: template id, sender address, subject
            // and body. The int template id is boxed when placed in the array.
            this.InvokeMethod("SetEmailTemplateData", new object[] {
                       templateID,
                       fromAddress,
                       subject,
                       data} );
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public EmailTemplateList GetEmailTemplates(SearchObject search) {
            // This returns the email template list filtered by the search object.
            return ((EmailTemplateList)(this.InvokeMethod("GetEmailTemplates", new object[] {
                       search} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public Minonex.Lib.WVH.EDictionary GetOUBandwidthData(OUKey o, BandwidthAggregationType t, DateTime fromDate, DateTime toDate) {
            // The dates are boxed DateTime values passed as they are. No time-zone conversion
            // happens here, so both ends must agree on DateTimeKind. The aggregation type comes
            // before the date range.
            return ((Minonex.Lib.WVH.EDictionary)(this.InvokeMethod("GetOUBandwidthData", new object[] {
                       o,
                       t,
                       fromDate,
                       toDate} )));
        }
       
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void CollectUsage() {
            // This method takes no arguments. It triggers usage collection in the engine and
            // returns nothing.
            this.InvokeMethod("CollectUsage", new object[0]);
        }

        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public HistoricalStatisticList GetServerHistoricalStatisticInfo(SystemServerKey serverID, StatisticInstanceKey stat, DateTime from, DateTime to, StatisticInterval interval) {
            // The argument order is server, statistic, range start, range end, interval. Swapping
            // from and to compiles, because all are boxed as object.
            return ((HistoricalStatisticList)(this.InvokeMethod("GetServerHistoricalStatisticInfo", new object[] {
                       serverID,
                       stat,
                       from,
                       to,
                       interval} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public long GetServerStatisticDiff(SystemServerKey serverID, StatisticInstanceKey stat, DateTime from, DateTime to) {
            // The unboxing cast to long requires the engine to return a boxed Int64 exactly. A
            // boxed int or a null result throws at this cast: InvalidCastException for the int,
            // NullReferenceException for null.
            return ((long)(this.InvokeMethod("GetServerStatisticDiff", new object[] {
                       serverID,
                       stat,
                       from,
                       to} )));
        }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public HistoricalStatisticList GetOUHistoricalStatisticInfo(OUKey ou, StatisticInstanceKey stat, DateTime from, DateTime to, StatisticInterval interval) {
            // This mirrors GetServerHistoricalStatisticInfo but is keyed by OU instead of server,
            // with the same argument order.
            return ((HistoricalStatisticList)(this.InvokeMethod("GetOUHistoricalStatisticInfo", new object[] {
                       ou,
                       stat,
                       from,
                       to,
                       interval} )));
         }
        
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public long GetOUStatisticDiff(OUKey ou, StatisticInstanceKey stat, DateTime from, DateTime to) {
            // The same unboxing rule applies as for GetServerStatisticDiff: only a boxed long,
            // never null, passes this cast.
            return ((long)(this.InvokeMethod("GetOUStatisticDiff", new object[] {
                       ou,
                       stat,
                       from,
                       to} )));
        }

        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void CollectStatistic(string data) {
            // The statistic arrives as a raw string, and its format is interpreted only by the
            // engine.
            this.InvokeMethod("CollectStatistic", new object[] {
                       data} );
        }

        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public MonitorLogDataList GetCurrentServerStatus(SearchObject search) {
            // This returns the current status snapshot, while GetServerStatusLogs returns history.
            // Both use the same list type.
            return ((MonitorLogDataList)(this.InvokeMethod("GetCurrentServerStatus", new object[] {search})));
        }

        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public MonitorLogDataList GetServerStatusLogs(SearchObject search) {
            // This returns status history filtered by the search object.
            return ((MonitorLogDataList)(this.InvokeMethod("GetServerStatusLogs", new object[] { search })));
        }

        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void UpdateServersStatus() {
            // This method has no arguments and no result. It asks the engine to refresh server
            // status.
            this.InvokeMethod("UpdateServersStatus", new object[0]);
        }

        /// <summary>
        /// <para>ImportUsersFromBackup is used to import the users from the backup file.</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ImportUsersFromBackup(ExportImportOptionsUser[] exportimportoptions) {
            // The whole options array is wrapped as one argument. Without the explicit object
            // array it would not be a single parameter.
            this.InvokeMethod("ImportUsersFromBackup", new object[] { exportimportoptions});
        }

        /// <summary>
        /// <para>ExportUsers are used to export the users.</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ExportUsers(ExportImportOptionsUser[] exportimportoptions) {
            // This method uses the same options type as the import. Direction is decided only by
            // the operation name.
            this.InvokeMethod("ExportUsers", new object[] { exportimportoptions});
        }

        /// <summary>
        /// <para>ImportSites is used to import the site from export file.</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ImportSites(ExportImportOptionsSite[] exportimportoptions) {
            // This wraps the site options array as a single argument, like the user import.
            this.InvokeMethod("ImportSites", new object[] { exportimportoptions});
        }

        /// <summary>
        /// <para>ExportSites is used to export the site.</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ExportSites(ExportImportOptionsSite[] exportimportoptions) {
            // This export uses the same options type as ImportSites. Only the operation string
            // differs.
            this.InvokeMethod("ExportSites", new object[] { exportimportoptions});
        }

        /// <summary>
        /// <para>This method returns the export files list</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ExportList GetExportList(SearchObject search) {
            // This lists export files filtered by the search object.
            return ((ExportList)(this.InvokeMethod("GetExportList", new object[] { search})));
        }

        /// <summary>
        /// <para>UnReserve IPAddressess</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void UnReserveIPAddresses(string[] ips, string description) {
            // The array of address strings and the description are sent as two arguments, in that
            // order.
            this.InvokeMethod("UnReserveIPAddresses", new object[] {
                       ips, description} );
        }

        /// <summary>
        /// <para>Reserve IPAddresses.</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ReserveIPAddresses(string[] ips, string description) {
            // This mirrors UnReserveIPAddresses with the same argument shape.
            this.InvokeMethod("ReserveIPAddresses", new object[] {
                       ips, description} );
        }

        /// <summary>
        /// <para>Get ScopeInfo For the given IPAddress</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ScopeInfo GetScopeInfoForIPAddress(string ip) {
            // The address is passed as a string, so any parsing or validation happens in the
            // engine.
            return ((ScopeInfo)(this.InvokeMethod("GetScopeInfoForIPAddress", new object[] {ip})));
        }

        /// <summary>
        /// <para>GetScopeSummary is used to get the scope information.</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ScopeSummary GetScopeSummary() {
            // This method takes no arguments and returns the overall scope summary.
            return ((ScopeSummary)(this.InvokeMethod("GetScopeSummary", new object[0])));
        }

        /// <summary>
        /// <para>This function is used to update the Scope.</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void UpdateScope(ScopeInfo sd) {
            // The whole scope object is sent for update. Its identity is expected to be inside the
            // object.
            this.InvokeMethod("UpdateScope", new object[] {sd});
        }

        /// <summary>
        /// <para>This function is used to get the list of scopes.</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ScopeInfo[] GetScopeInfoArray(ScopeKey sKey) {
            // This returns an array, not a list type, for the given scope key.
            return ((ScopeInfo[])(this.InvokeMethod("GetScopeInfoArray", new object[] {sKey})));
        }

        /// <summary>
        /// <para>This method returns a IPAddressDataCollection</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public IPAddressDataCollection GetIPAddressDataCollection(SearchObject search, ScopeKey sKey) {
            // The search object comes first and the scope key second.
            return ((IPAddressDataCollection)(this.InvokeMethod("GetIPAddressDataCollection", new object[] {search, sKey})));
        }

        /// <summary>
        /// <para>this method is used to delete the list of IP Addresses</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void DeleteIPs(string[] ip) {
            // The parameter is named ip but holds several addresses, and the array is sent as one
            // argument.
            this.InvokeMethod("DeleteIPs", new object[] { ip});
        }

        /// <summary>
        /// <para>this method is used to release the given IP Address</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ReleaseIP(string ip) {
            // This releases one address given as a string.
            this.InvokeMethod("ReleaseIP", new object[] { ip});
        }

        /// <summary>
        /// <para>this method is used to allocate an IP address</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public IPAddressData AllocateIP(string subnetMask, string subnetIP, string description) {
            // The argument order is mask, subnet address, description. All three are strings, so a
            // wrong order is not caught by the compiler.
            return ((IPAddressData)(this.InvokeMethod("AllocateIP", new object[] { subnetMask, subnetIP, description})));
        }

        /// <summary>
        /// <para>this method is used to allocate the given IP Address</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void AllocateManualIP(string subnetMask, string manualIP, string description) {
            // Here a specific address is requested instead of one chosen by the engine. The
            // argument order is mask, address, description.
            this.InvokeMethod("AllocateManualIP", new object[] { subnetMask, manualIP, description});
        }

        /// <summary>
        /// <para>this method is used to add the range of IP Addresses to IPAddresses table.</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void AddIPs(ScopeKey sKey, string startIP, string endIP) {
            // The range is given by start and end address strings after the scope key, and both
            // bounds are checked only by the engine.
            this.InvokeMethod("AddIPs", new object[] { sKey, startIP, endIP});
        }

        /// <summary>
        /// <para>this method is used to delete the scope.</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void DeleteScope(ScopeKey sKey) {
            // This deletes the scope identified by the key.
            this.InvokeMethod("DeleteScope", new object[] { sKey});
        }

        /// <summary>
        /// <para>this method is used to add a new scope</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void AddScope(ScopeInfo sd, bool addIPs, bool completeRange) {
            // The two flags are boxed bools sent after the scope. addIPs comes before
            // completeRange, so swapping them compiles silently.
            this.InvokeMethod("AddScope", new object[] {sd, addIPs, completeRange});
        }

        /// <summary>
        /// This method returns the list of scopes.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ScopeInfoList GetScopeInfoList(SearchObject search, bool available) {
            // The available flag is sent after the search object.
            return ((ScopeInfoList)(this.InvokeMethod("GetScopeInfoList", new object[] {search, available})));
        }

        /// <summary>
        /// This method returns the resource info that it would take to supply the resource capacity through the server. 
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ResourceData GetRealResource(CapacityData capacity) {
            // This returns the resource the engine computes for the given capacity. Nothing is
            // allocated by this call itself.
            return ((ResourceData)(this.InvokeMethod("GetRealResource", new object[] { capacity})));
        }

        /// <summary>
        /// This method removes a QuotaGroup or list of Quotas (With no quotagroup) from a pool.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void RevokeCapacity(PoolData srcPool, RoleData role, QuotaGroupData quotaGroup, QuotaData[] quotas) {
            // The argument order is source pool, role, quota group, quotas. Per the summary,
            // either a quota group or bare quotas are removed.
            this.InvokeMethod("RevokeCapacity", new object[] { srcPool, role, quotaGroup, quotas});
        }

        /// <summary>
        /// This method undelegates the given capacity.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void UndelegateCapacity(CapacityData capacity, QuotaData[] quotas) {
            // The quotas array is passed alongside the capacity as a second argument.
            this.InvokeMethod("UndelegateCapacity", new object[] { capacity, quotas});
        }

        /// <summary>
        /// This method delegates capacity from a pool to an OU.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public CapacityData DelegateCapacity(PoolData srcPool, QuotaGroupData quotaGroup, OUKey ou, QuotaData[] quotas) {
            // The argument order is source pool, quota group, target OU, quotas. The new capacity
            // is returned.
            return ((CapacityData)(this.InvokeMethod("DelegateCapacity", new object[] { srcPool, quotaGroup, ou, quotas})));
        }

        /// <summary>
        /// This method transfers capacity to another pool.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public CapacityData TransferCapacity(CapacityData capacity, PoolData targetPool, QuotaData[] quotas) {
            // The capacity comes first, then the target pool and the quotas. The capacity returned
            // by the engine is handed back.
            return ((CapacityData)(this.InvokeMethod("TransferCapacity", new object[] { capacity, targetPool, quotas})));
        }

        /// <summary>
        /// This method returns the allocations of the given capacity.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public CapacityDataList GetCapacityAllocations(CapacityData capacity) {
            // This returns the allocations of a single capacity as a list.
            return ((CapacityDataList)(this.InvokeMethod("GetCapacityAllocations", new object[] { capacity})));
        }

        /// <summary>
        /// This method returns the capacities used in the pool.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public CapacityDataList ListUsedCapacitiesInPool(SearchObject search, PoolData pool) {
            // This returns capacities used in the pool. ListAddedCapacitiesInPool below has the
            // same shape, and only the operation string differs.
            return ((CapacityDataList)(this.InvokeMethod("ListUsedCapacitiesInPool", new object[] { search, pool})));
        }
        /// <summary>
        /// This method returns the capacities added to the pool.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public CapacityDataList ListAddedCapacitiesInPool(SearchObject search, PoolData pool) {
            // This returns capacities added to the pool. The search object comes before the pool.
            return ((CapacityDataList)(this.InvokeMethod("ListAddedCapacitiesInPool", new object[] { search, pool})));
        }

        /// <summary>
        /// This method returns all the capacities associated with the given role through the resource manager.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public CapacityDataList ListRoleCapacities(SearchObject search, RoleData role) {
            // This lists capacities by role, with the search object first.
            return ((CapacityDataList)(this.InvokeMethod("ListRoleCapacities", new object[] { search, role})));
        }

        /// <summary>
        /// This method returns the capacities.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public CapacityDataList ListCapacities(SearchObject search) {
            // This method takes only the search object and applies no scoping by pool or role.
            return ((CapacityDataList)(this.InvokeMethod("ListCapacities", new object[] { search})));
        }

        /// <summary>
        /// This method returns CapacityDetails for the requested Capacity.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public CapacityDetails GetCapacity(CapacityData capacity, bool getQuotas) {
            // The getQuotas flag is sent as a boxed bool and decides whether quota details are
            // filled in.
            return ((CapacityDetails)(this.InvokeMethod("GetCapacity", new object[] { capacity, getQuotas})));
        }

        /// <summary>
        /// This method returns the resources that have quota groups that fit inside the QuotaGroupData
        /// and that belong to the provided pool.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResourceDataList ListDelegatableResources(SearchObject so, QuotaGroupData qg, PoolData pool) {
            // The argument order is search, quota group, pool.
            return ((ResourceDataList)(this.InvokeMethod("ListDelegatableResources", new object[] { so, qg, pool})));
        }

        /// <summary>
        ///  This method lists the allocatable resources for the given service.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResourceDetails[] ListAllocatableResources(SearchObject so, PoolData pool, VirtualServiceInfo vsi) {
            // This returns a bare array rather than a list type, although a search object is
            // passed.
            return ((ResourceDetails[])(this.InvokeMethod("ListAllocatableResources", new object[] { so, pool, vsi})));
        }

        /// <summary>
        /// This function undelegates a particular Resource.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void UndelegateResource(ResourceData rd) {
            // This undelegates the given resource and returns nothing.
            this.InvokeMethod("UndelegateResource", new object[] { rd});
        }

        /// <summary>
        /// This method is used to delegate a resource to another pool associated to an OU.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResourceData DelegateResource(ResourceData resource, OUKey ou) {
            // This returns the delegated resource for the target OU.
            return ((ResourceData)(this.InvokeMethod("DelegateResource", new object[] { resource, ou})));
        }

        /// <summary>
        /// This method is used to update resource service components and quotas.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResourceData UpdateResource(ResourceData resource, QuotaData[] quotas) {
            // The quotas are sent separately from the resource data, and the updated resource is
            // returned.
            return ((ResourceData)(this.InvokeMethod("UpdateResource", new object[] { resource, quotas})));
        }

        /// <summary>
        /// This method returns the capacity allocations of the given resource.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public CapacityDataList GetResourceAllocations(SearchObject search, ResourceData resource) {
            // The search object comes before the resource, unlike GetCapacityAllocations, which
            // takes no search object.
            return ((CapacityDataList)(this.InvokeMethod("GetResourceAllocations", new object[] { search, resource})));
        }

        /// <summary>
        /// This function unregisters a ServerData instance and removes the Server.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void UnregisterServer(ResourceData resource) {
            // Per the summary, this both unregisters and removes the server.
            this.InvokeMethod("UnregisterServer", new object[] { resource});
        }

        /// <summary>
        /// This function returns the ResourceData if the resource is registered successfully.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ResourceData RegisterServer(ResourceData resourceData, ServiceComponentKey[] serviceComponents, EDictionary[] configs, QuotaData[] quotas) {
            // The four parallel arrays are sent in this order: resource, service components,
            // configs, quotas. Any pairing between components and configs is by position and is
            // checked only by the engine.
            return ((ResourceData)(this.InvokeMethod("RegisterServer", new object[] { resourceData, serviceComponents, configs, quotas})));
       }

        /// <summary>
        /// List all the resource details for a given pool.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResourceDetailsList ListResourcesInPool(SearchObject search, PoolData pool, bool returnServices, bool returnServiceComponents, bool returnQuotas) {
            // The three trailing flags are boxed bools in the order services, service components,
            // quotas. Swapping them compiles silently.
            return ((ResourceDetailsList)(this.InvokeMethod("ListResourcesInPool", new object[] { search, pool, returnServices, returnServiceComponents, returnQuotas})));
        }

        /// <summary>
        /// This method will return a list of the resources available to the Organialzation. The resources returned will depend on the
        /// pools of the particular OU. The virtual resources assigned to the OU will be returned. The Ou's underlying physical resources
        /// will also be returned.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ResourceDetailsList ListOUResources(SearchObject search, OUKey ou, bool returnServices, bool returnServiceComponents, bool returnQuotas) {
            // This uses the same flag order as ListResourcesInPool, keyed by OU instead of pool.
            return ((ResourceDetailsList)(this.InvokeMethod("ListOUResources", new object[] { search, ou, returnServices, returnServiceComponents, returnQuotas})));
        }

        /// <summary>
        /// List all the resource details.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResourceDetailsList ListResources(SearchObject search, bool returnServices, bool returnServiceComponents, bool returnQuotas) {
            // This uses the same flag order, with no pool or OU scoping.
            return ((ResourceDetailsList)(this.InvokeMethod("ListResources", new object[] { search, returnServices, returnServiceComponents, returnQuotas})));
        }

        /// <summary>
        /// This function returns the ResourceData for a resource, given its ID.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ResourceDetails GetResource(ResourceData resource, bool getQuotas) {
            // The getQuotas flag controls whether quota details are returned.
            return ((ResourceDetails)(this.InvokeMethod("GetResource", new object[] { resource, getQuotas})));
        }

        /// <summary>
        /// This method is used to delete the Pool.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void DeletePool(PoolData pool) {
            // The pool object identifies the pool to delete.
            this.InvokeMethod("DeletePool", new object[] { pool});
        }

        /// <summary>
        /// This method is used to update the Pool.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public PoolData UpdatePool(PoolData pool) {
            // This returns the pool as stored after the update.
            return ((PoolData)(this.InvokeMethod("UpdatePool", new object[] { pool})));
        }

        /// <summary>
        /// This is function is used to add the pool.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public PoolData AddPool(PoolData pool) {
            // This returns the pool as created, which may carry values the engine assigned.
            return ((PoolData)(this.InvokeMethod("AddPool", new object[] { pool})));
        }

        /// <summary>
        /// This is function is used to get the pool capacity Info.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResellerServiceInfo[] GetPoolCapacity(PoolData pool) {
            // The pool capacity comes back as reseller service entries, not capacity objects.
            return ((ResellerServiceInfo[])(this.InvokeMethod("GetPoolCapacity", new object[] { pool})));
        }

        /// <summary>
        /// This is function is used to list pools.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public PoolDataList ListPools(SearchObject search) {
            // This lists pools filtered by the search object.
            return ((PoolDataList)(this.InvokeMethod("ListPools", new object[] { search})));
        }

        /// <summary>
        /// This is function is used to get the pool.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public PoolData GetPool(PoolData pool) {
            // A pool object is passed as the lookup key and a PoolData comes back.
            return ((PoolData)(this.InvokeMethod("GetPool", new object[] { pool})));
        }

        /// <summary>
        /// This method is used to get the Reseller's Resource Usage.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public EDictionary GetResellerUsageSummary(OUKey oukey) {
            // Usage is returned as a dictionary rather than a typed object.
            return ((EDictionary)(this.InvokeMethod("GetResellerUsageSummary", new object[] { oukey})));
        }

        /// <summary>
        /// This function returns the Capacity for the Site in form of a reseller service
        /// Call this method once for each Service in the Pool.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public CapacityDetails[] GetSiteCapacity(OUKey ou, PoolData srcPool) {
            // The OU comes first, then the source pool.
            return ((CapacityDetails[])(this.InvokeMethod("GetSiteCapacity", new object[] { ou, srcPool})));
        }

        /// <summary>
        /// This function returns the Capacity for the Reseller in form of a reseller service
        /// Call this method once for each Service in the Pool.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResellerServiceInfo[] GetResellerCapacity(OUKey ou, PoolData srcPool) {
            // This has the same argument order as GetSiteCapacity but returns reseller service
            // entries.
            return ((ResellerServiceInfo[])(this.InvokeMethod("GetResellerCapacity", new object[] { ou, srcPool})));
        }

        /// <summary>
        /// This method returns the quota types.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public QuotaTypeData[] ListQuotaTypes(SearchObject search) {
            // This returns an array of quota types.
            return ((QuotaTypeData[])(this.InvokeMethod("ListQuotaTypes", new object[] { search})));
        }

        /// <summary>
        /// This method invokes a Service Method on the VirtualServiceComponentUser.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public object InvokeSvcMethodOnVirtualServiceComponentUser(VirtualServiceComponentUserKey vscuKey, string method, object[] args) {
            // The args array is placed as a single element of the argument list, so the engine
            // receives it as one parameter rather than spread out. The result is returned untyped.
            return ((object)(this.InvokeMethod("InvokeSvcMethodOnVirtualServiceComponentUser", new object[] { vscuKey, method, args})));
        }

        /// <summary>
        /// This method invokes a Service Method on a VirtualService.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public object InvokeSvcMethodOnVirtualService(VirtualServiceKey vsKey, string method, object[] args) {
            // The same argument layout is used here: key, method name, args array as one element.
            return ((object)(this.InvokeMethod("InvokeSvcMethodOnVirtualService", new object[] { vsKey, method, args})));
        }

        /// <summary>
        /// This method invokes a Service Method on a ServiceComponent.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public object InvokeSvcMethodOnServiceComponent(ServiceComponentKey scKey, string method, object[] args) {
            // The same argument layout is used here, keyed by service component.
            return ((object)(this.InvokeMethod("InvokeSvcMethodOnServiceComponent", new object[] { scKey, method, args})));
        }

        /// <summary>
        /// This method invokes a Service Method on a Service.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public object InvokeSvcMethodOnService(ServiceKey sKey, string method, object[] args) {
            // The same argument layout is used here, keyed by service.
            return ((object)(this.InvokeMethod("InvokeSvcMethodOnService", new object[] { sKey, method, args})));
        }

        /// <summary>
        /// This method invokes a Service Method on a Site.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public object InvokeSvcMethodOnSite(VirtualServiceComponentKey vsc, string method, object[] args) {
            // A site is addressed by a virtual service component key here, not an OU key.
            return ((object)(this.InvokeMethod("InvokeSvcMethodOnSite", new object[] { vsc, method, args})));
        }

        /// <summary>
        /// This method invokes a Service Method on a Server.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public object InvokeSvcMethodOnServer(ResourceData resource, ServiceComponentKey scKey, string method, object[] args) {
            // The resource and the component key both come before the method name and args.
            return ((object)(this.InvokeMethod("InvokeSvcMethodOnServer", new object[] { resource, scKey, method, args})));
        }
        
        /// <summary>
        /// This method resumes a Virtual Service.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ResumeVirtualService(VirtualServiceKey vskey) {
            // This resumes the virtual service and returns nothing.
            this.InvokeMethod("ResumeVirtualService", new object[] { vskey});
        }

        /// <summary>
        /// This method suspends a Virtual Service.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SuspendVirtualService(VirtualServiceKey vskey) {
            // This suspends the virtual service and returns nothing.
            this.InvokeMethod("SuspendVirtualService", new object[] { vskey});
        }

        /// <summary>
        /// This method moves the virtual service to anothe resource.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void MoveVirtualService(VirtualServiceKey vskey, int resourceId) {
            // The target resource is a boxed int id, not a ResourceData like the other resource
            // calls.
            this.InvokeMethod("MoveVirtualService", new object[] { vskey, resourceId});
        }

        /// <summary>
        /// This method modifies a Virtual Service Component instance.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SetVirtualServiceComponent(VirtualServiceComponentKey vscKey, EDictionary config) {
            // The configuration dictionary is sent together with the key.
            this.InvokeMethod("SetVirtualServiceComponent", new object[] { vscKey, config});
        }

        /// <summary>
        /// This method returns a Virtual Service Component.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public VirtualServiceComponentData GetVirtualServiceComponent(VirtualServiceComponentKey vscKey) {
            // This returns the component data, or null if the engine returns null.
            return ((VirtualServiceComponentData)(this.InvokeMethod("GetVirtualServiceComponent", new object[] { vscKey})));
        }

        /// <summary>
        /// This method resumes a Virtual Service Component.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void ResumeVirtualServiceComponent(VirtualServiceComponentKey vscompkey) {
            // This resumes the component and returns nothing.
            this.InvokeMethod("ResumeVirtualServiceComponent", new object[] { vscompkey});
        }

        /// <summary>
        /// This method suspends a Virtual Service Component.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SuspendVirtualServiceComponent(VirtualServiceComponentKey vscompkey) {
            // This suspends the component and returns nothing.
            this.InvokeMethod("SuspendVirtualServiceComponent", new object[] { vscompkey});
        }

        /// <summary>
        /// This method sets the configuration information for the ServiceComponentInstance.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SetServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey, EDictionary config) {
            // The argument order is resource, component key, config. AddServiceComponentInstance
            // below has the same shape, so only the operation string separates set from add.
            this.InvokeMethod("SetServiceComponentInstance", new object[] { resource, scKey, config});
        }

        /// <summary>
        /// This method will return the simple data from a ServiceComponentInstance.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ServiceComponentInstanceData GetServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey) {
            // The instance is identified by the resource and component key pair.
            return ((ServiceComponentInstanceData)(this.InvokeMethod("GetServiceComponentInstance", new object[] { resource, scKey})));
        }

        /// <summary>
        /// This method restarts a ServiceComponentInstance.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void RestartServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey) {
            // Restart, stop and start share one signature and differ only by operation name.
            this.InvokeMethod("RestartServiceComponentInstance", new object[] { resource, scKey});
        }

        /// <summary>
        /// This method stops a ServiceComponentInstance.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void StopServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey) {
            // This stops the instance, using the same signature as restart and start.
            this.InvokeMethod("StopServiceComponentInstance", new object[] { resource, scKey});
        }

        /// <summary>
        /// This method starts a ServiceComponentInstance.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void StartServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey) {
            // This starts the instance, using the same signature as restart and stop.
            this.InvokeMethod("StartServiceComponentInstance", new object[] { resource, scKey});
        }

        /// <summary>
        /// This method lists ServiceComponentInstances for the given ResourceData.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ServiceComponentInstanceData[] GetServiceComponentInstanceList(ResourceData resource) {
            // This returns every instance on the resource as an array.
            return ((ServiceComponentInstanceData[])(this.InvokeMethod("GetServiceComponentInstanceList", new object[] { resource})));
        }

        /// <summary>
        /// This method adds a ServiceComponentInstance.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void AddServiceComponentInstance(ResourceData resource, ServiceComponentKey scKey, EDictionary config) {
            // This has the same argument order as SetServiceComponentInstance.
            this.InvokeMethod("AddServiceComponentInstance", new object[] { resource, scKey, config});
        }

        /// <summary>
        /// This method returns the ServiceComponent simple data and configuration information for the ServiceComponent.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ServiceComponentData GetServiceComponentConfig(ServiceComponentKey serviceComponent) {
            // This returns the component data together with its configuration.
            return ((ServiceComponentData)(this.InvokeMethod("GetServiceComponentConfig", new object[] { serviceComponent})));
        }

        /// <summary>
        /// This method modifies the Service Component Configuration data.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SetServiceComponentConfig(ServiceComponentKey serviceComponent, EDictionary config) {
            // The config dictionary is applied to the given component.
            this.InvokeMethod("SetServiceComponentConfig", new object[] { serviceComponent, config});
        }

        /// <summary>
        /// This method returns information related to services.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ServiceInfo[] GetServiceInfoList() {
            // This method has no arguments and returns info for all services.
            return ((ServiceInfo[])(this.InvokeMethod("GetServiceInfoList", new object[0])));
        }

        /// <summary>
        /// This method sets the reseller service configuration.
        /// </summary>

        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetResellerServiceConfig(ServiceKey service, EDictionary config) {
            // This is separate from SetServiceConfig below. The reseller-level and service-level
            // settings are different engine operations.
            this.InvokeMethod("SetResellerServiceConfig", new object[] { service, config});
        }

        /// <summary>
        /// This method gets the reseller service configuration.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public EDictionary GetResellerServiceConfig(ServiceKey service) {
            // This returns the reseller-level configuration as a dictionary.
            return ((EDictionary)(this.InvokeMethod("GetResellerServiceConfig", new object[] { service})));
        }

        /// <summary>
        /// <para>This method the set the configuration of all of the Service Components in the service.</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetServiceConfig(ServiceKey service, EDictionary config) {
            // Per the summary, this applies the config to all components of the service.
            this.InvokeMethod("SetServiceConfig", new object[] { service, config});
        }

        /// <summary>
        /// This function suspends a particular Service.
        /// <para>This method suspends This Service and all the services and service components dependent on it.</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SuspendService(ServiceKey service) {
            // Per the summary, dependent services and components are suspended too.
            this.InvokeMethod("SuspendService", new object[] { service});
        }

        /// <summary>
        /// This function resumes a particular Service.
        /// <para>This method Resumes This Service and all the Dependent Services in it.</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void ResumeService(ServiceKey service) {
            // This resumes the service and its dependents.
            this.InvokeMethod("ResumeService", new object[] { service});
        }

        /// <summary>
        /// <para>This method returns a ServiceInfo object gathered from the VirtualService database.</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ServiceInfo GetServiceInfo(ServiceKey service) {
            // This returns the service info for the given key.
            return ((ServiceInfo)(this.InvokeMethod("GetServiceInfo", new object[] { service})));
        }

        /// <summary>
        /// This method gets the user template information.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public UserPlanInfo GetUserTemplateInfo(PlanDefKey templateKey) {
            // Templates are addressed by plan definition key.
            return ((UserPlanInfo)(this.InvokeMethod("GetUserTemplateInfo", new object[] { templateKey})));
        }

        /// <summary>
        /// This method sets User Template Information. No Service should be modified
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetUserTemplateInfo(UserPlanInfo info) {
            // Per the summary, only template data changes and no service is modified.
            this.InvokeMethod("SetUserTemplateInfo", new object[] { info});
        }

        /// <summary>
        /// This method deletes the user template.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void DeleteUserTemplate(PlanDefKey templateKey) {
            // This deletes the template identified by the key.
            this.InvokeMethod("DeleteUserTemplate", new object[] { templateKey});
        }

        /// <summary>
        /// This method add new user template information.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public PlanDefKey AddUserTemplate(UserPlanInfo info) {
            // This returns the key the engine assigns to the new template.
            return ((PlanDefKey)(this.InvokeMethod("AddUserTemplate", new object[] { info})));
        }

        /// <summary>
        /// This method gets the list of user templates.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public UserPlanInfoList GetUserTemplateInfoList(SearchObject search) {
            // This lists user templates filtered by the search object.
            return ((UserPlanInfoList)(this.InvokeMethod("GetUserTemplateInfoList", new object[] { search})));
        }

        /// <summary>
        /// This method gets a list of users.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public UserInfoList GetUserInfoList(SearchObject search, bool fullDetail) {
            // The fullDetail flag is sent after the search object.
            return ((UserInfoList)(this.InvokeMethod("GetUserInfoList", new object[] { search, fullDetail})));
        }

        /// <summary>
        /// This function resumes a particular User and also the User's services.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void ResumeUser(UserKey userKey) {
            // This resumes the user along with the user's services.
            this.InvokeMethod("ResumeUser", new object[] { userKey});
        }

        /// <summary>
        /// This function suspends a particular User and also the User's services.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SuspendUser(UserKey userKey) {
            // This suspends the user along with the user's services.
            this.InvokeMethod("SuspendUser", new object[] { userKey});
        }

        /// <summary>
        /// This method changes a User's Password.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ChangeUserPassword(UserKey userKey, string oldPassword, string newPassword) {
            // The old password comes before the new one. Both are strings, so swapping them
            // compiles.
            this.InvokeMethod("ChangeUserPassword", new object[] { userKey, oldPassword, newPassword});
        }

        /// <summary>
        /// This method removes Services from a User.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void UserRemoveServices(UserKey user, VirtualServiceUserKey[] deadServices) {
            // This removes the listed services from the user.
            this.InvokeMethod("UserRemoveServices", new object[] { user, deadServices});
        }

        /// <summary>
        /// This method modifies a User's existing services..
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void UserUpdateServices(UserKey user, VirtualServiceUserInfo[] existingServices) {
            // This updates the user's existing services.
            this.InvokeMethod("UserUpdateServices", new object[] { user, existingServices});
        }

        /// <summary>
        /// This method adds Services to a User.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void UserAddServices(UserKey user, VirtualServiceUserInfo[] newServices) {
            // This adds the listed services to the user.
            this.InvokeMethod("UserAddServices", new object[] { user, newServices});
        }

        /// <summary>
        /// This method sets some of the User data.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetUserData(UserData userData, string oldpassword) {
            // The old password is sent alongside the data.
            this.InvokeMethod("SetUserData", new object[] { userData, oldpassword});
        }

        /// <summary>
        /// This method gets the detailed information about a user.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public UserInfo GetUserInfo(UserKey userKey) {
            // This returns the detailed user info for the key.
            return ((UserInfo)(this.InvokeMethod("GetUserInfo", new object[] { userKey})));
        }

        /// <summary>
        /// This method deletes the user.
        /// <para>forced Impact: True - Delete the user even if a site is present</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void DeleteUser(UserKey userKey, bool forced) {
            // Per the summary, forced set to true deletes the user even when a site exists.
            this.InvokeMethod("DeleteUser", new object[] { userKey, forced});
        }

        /// <summary>
        /// This method imports the users from the users file.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void ImportUsers(string[] users, OUKey oukey) {
            // Users arrive as raw strings, and their format is parsed only by the engine.
            this.InvokeMethod("ImportUsers", new object[] { users, oukey});
        }

        /// <summary>
        /// This method adds a new user to the WVH domain. This is also used to create resellers.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public UserKey AddUser(UserInfo userInfo) {
            // Per the summary, this also creates resellers, and the new user's key is returned.
            return ((UserKey)(this.InvokeMethod("AddUser", new object[] { userInfo})));
        }

        /// <summary>
        /// This method gets the site template information for a particular site
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public SitePlanInfo GetSiteTemplateInfo(PlanDefKey templateKey) {
            // This returns the site template for the key.
            return ((SitePlanInfo)(this.InvokeMethod("GetSiteTemplateInfo", new object[] { templateKey})));
        }

        /// <summary>
        /// This method sets Site Template Information
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetSiteTemplateInfo(SitePlanInfo info) {
            // This stores the site template info.
            this.InvokeMethod("SetSiteTemplateInfo", new object[] { info});
        }

        /// <summary>
        /// This method deletes a site template information.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void DeleteSiteTemplate(PlanDefKey templateKey) {
            // This deletes the site template identified by the key.
            this.InvokeMethod("DeleteSiteTemplate", new object[] { templateKey});
        }

        /// <summary>
        /// This method adds a new site template information.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public PlanDefKey AddSiteTemplate(SitePlanInfo info) {
            // This returns the key of the new site template.
            return ((PlanDefKey)(this.InvokeMethod("AddSiteTemplate", new object[] { info})));
        }

        /// <summary>
        /// This method retrieves all the site template informaion.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public SitePlanInfoList GetSiteTemplateInfoList(SearchObject search) {
            // This lists site templates filtered by the search object.
            return ((SitePlanInfoList)(this.InvokeMethod("GetSiteTemplateInfoList", new object[] { search})));
        }

        /// <summary>
        /// This method refreshes the Site Information
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void RefreshSiteInfo(OUKey site) {
            // This refreshes the site info and returns nothing.
            this.InvokeMethod("RefreshSiteInfo", new object[] { site});
        }
        
        /// <summary>
        /// This method removes the dead services from the Site.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SiteRemoveServices(OUKey site, VirtualServiceKey[] deadServices, bool forced) {
            // The forced flag comes last, after the services array.
            this.InvokeMethod("SiteRemoveServices", new object[] { site, deadServices, forced});
        }

        /// <summary>
        /// This method updates the Site Services.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SiteUpdateServices(OUKey site, VirtualServiceInfo[] existingServices) {
            // This updates the site's existing services.
            this.InvokeMethod("SiteUpdateServices", new object[] { site, existingServices});
        }

        /// <summary>
        /// This method adds services to the Site.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SiteAddServices(OUKey site, VirtualServiceInfo[] newServices) {
            // This adds the listed services to the site.
            this.InvokeMethod("SiteAddServices", new object[] { site, newServices});
        }

        /// <summary>
        /// This method sets the site data for a particular site.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetSiteData(OUKey site, SiteData data) {
            // The site key is passed separately from the data.
            this.InvokeMethod("SetSiteData", new object[] { site, data});
        }

        /// <summary>
        /// This method gets the site information.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public SiteInfo GetSiteInfo(OUKey site) {
            // This returns the site info for the key.
            return ((SiteInfo)(this.InvokeMethod("GetSiteInfo", new object[] { site})));
        }

        /// <summary>
        /// This method resumes the site services for a particular site.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void ResumeSiteServices(OUKey site) {
            // This resumes the site's services.
            this.InvokeMethod("ResumeSiteServices", new object[] { site});
        }

        /// <summary>
        /// This method suspends the site services for a particular site.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SuspendSiteServices(OUKey site) {
            // This suspends the site's services.
            this.InvokeMethod("SuspendSiteServices", new object[] { site});
        }

        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SuspendSiteServicesForCLI(OUKey site, int ApplySettingsOn, bool IsSuspended) {
            // The int and bool are boxed in this order after the site key. The int's meaning is
            // defined only by the engine.
            this.InvokeMethod("SuspendSiteServicesForCLI", new object[] { site, ApplySettingsOn , IsSuspended});
        }

        /// <summary>
        /// This method deletes the site from the user.
        /// <para>forced Impact: True - delete the site even if the services are present.</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void DeleteSite(OUKey site, bool forced) {
            // Per the summary, forced set to true deletes the site even when services exist.
            this.InvokeMethod("DeleteSite", new object[] { site, forced});
        }

        /// <summary>
        /// This method is used to add a new site to the user.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void AddSite(SiteInfo siteInfo, UserData adminInfo) {
            // The site info comes first, then the admin user data.
            this.InvokeMethod("AddSite", new object[] { siteInfo, adminInfo});
        }

        /// <summary>
        /// This method will return the list of the Sites.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public SiteInfoList GetSiteInfoList(SearchObject search, bool fullDetail) {
            // The fullDetail flag is sent after the search object.
            return ((SiteInfoList)(this.InvokeMethod("GetSiteInfoList", new object[] { search, fullDetail})));
        }

        /// <summary>
        /// This method gets the global site data list
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public SiteDataList GetGlobalSiteDataList(SearchObject search) {
            // This is a separate operation from GetSiteDataList below, although both take only a
            // search object.
            return ((SiteDataList)(this.InvokeMethod("GetGlobalSiteDataList", new object[] { search})));
        }

        /// <summary>
        /// This method gets the site data list
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public SiteDataList GetSiteDataList(SearchObject search) {
            // This lists site data filtered by the search object.
            return ((SiteDataList)(this.InvokeMethod("GetSiteDataList", new object[] { search})));
        }

        /// <summary>
        /// This method gets the reseller template information for a particular reseller
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResellerPlanInfo GetResellerTemplateInfo(PlanDefKey templateKey) {
            // This returns the reseller template for the key.
            return ((ResellerPlanInfo)(this.InvokeMethod("GetResellerTemplateInfo", new object[] { templateKey})));
        }

        /// <summary>
        /// This method sets reseller Template Information
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetResellerTemplateInfo(ResellerPlanInfo info) {
            // This stores the reseller template info.
            this.InvokeMethod("SetResellerTemplateInfo", new object[] { info});
        }

        /// <summary>
        /// This method deletes a reseller template information.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void DeleteResellerTemplate(PlanDefKey templateKey) {
            // This deletes the reseller template identified by the key.
            this.InvokeMethod("DeleteResellerTemplate", new object[] { templateKey});
        }

        /// <summary>
        /// This method adds a new reseller template information.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public PlanDefKey AddResellerTemplate(ResellerPlanInfo info) {
            // This returns the key of the new reseller template.
            return ((PlanDefKey)(this.InvokeMethod("AddResellerTemplate", new object[] { info})));
        }

        /// <summary>
        /// This method retrieves all the reseller template informaion.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResellerPlanInfoList GetResellerTemplateInfoList(SearchObject search) {
            // This lists reseller templates filtered by the search object.
            return ((ResellerPlanInfoList)(this.InvokeMethod("GetResellerTemplateInfoList", new object[] { search})));
        }

        /// <summary>
        /// This method gets a Reseller Information
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public ResellerInfo GetResellerInfo(OUKey resellerKey) {
            // This returns the reseller info for the key.
            return ((ResellerInfo)(this.InvokeMethod("GetResellerInfo", new object[] { resellerKey})));
        }

        /// <summary>
        /// This method resumes all the reseller services. It also resumes the sites and the users
        /// associated with the reseller. The operations are performed only for the virtual resources.
        /// The physical resources are not impacted.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void ResumeReseller(OUKey resellerKey) {
            // Per the summary, only virtual resources are resumed.
            this.InvokeMethod("ResumeReseller", new object[] { resellerKey});
        }

        /// <summary>
        /// This method suspends all the reseller services. It also suspends the sites and the user
        /// associated with the reseller. The operations are performed only for the virtual resources.
        /// The physical resources are not impacted.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SuspendReseller(OUKey resellerKey) {
            // Per the summary, only virtual resources are suspended.
            this.InvokeMethod("SuspendReseller", new object[] { resellerKey});
        }

        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SuspendResellerForCLI(OUKey resellerKey, int ApplysettingsOn, bool IsSuspend) {
            // The argument order is key, int, bool, mirroring SuspendSiteServicesForCLI.
            this.InvokeMethod("SuspendResellerForCLI", new object[] { resellerKey, ApplysettingsOn, IsSuspend});
        }

        /// <summary>
        /// This method deletes a reseller services.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void ResellerDeleteServices(OUKey resellerKey, ResellerServiceKey[] deleteServices) {
            // This deletes the listed reseller services.
            this.InvokeMethod("ResellerDeleteServices", new object[] { resellerKey, deleteServices});
        }

        /// <summary>
        /// This method adds reseller services.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void ResellerAddServices(OUKey resellerKey, CreateResellerServiceInfo[] newServices) {
            // This adds the listed reseller services.
            this.InvokeMethod("ResellerAddServices", new object[] { resellerKey, newServices});
        }

        /// <summary>
        /// This method sets the reseller data.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetResellerData(OUKey resellerKey, ResellerData data) {
            // This sets the reseller data and returns nothing.
            this.InvokeMethod("SetResellerData", new object[] { resellerKey, data});
        }

        /// <summary>
        /// This method sets the reseller information.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void SetResellerInfo(OUKey resellerKey, ResellerData data, CreateResellerServiceInfo[] newServices, ResellerServiceKey[] removeServices) {
            // The argument order is key, data, services to add, services to remove. The two arrays
            // have different types, so a swap does not compile.
            this.InvokeMethod("SetResellerInfo", new object[] { resellerKey, data, newServices, removeServices});
        }

        /// <summary>
        /// This method deletes the reseller.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void DeleteReseller(OUKey resellerKey, bool forced) {
            // The forced flag is a boxed bool sent after the key.
            this.InvokeMethod("DeleteReseller", new object[] { resellerKey, forced});
        }

        /// <summary>
        /// This method adds a new reseller.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public OUKey AddReseller(CreateResellerInfo resellerInfo, UserData userInfo) {
            // This returns the new reseller's OU key.
            return ((OUKey)(this.InvokeMethod("AddReseller", new object[] { resellerInfo, userInfo})));
        }

        /// <summary>
        /// This method gets the list of Resellers..
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResellerInfoList GetResellerInfoList(SearchObject search) {
            // This is distinct from GetResellerDataList below, which returns a lighter data list.
            return ((ResellerInfoList)(this.InvokeMethod("GetResellerInfoList", new object[] { search})));
        }

        /// <summary>
        /// This method gets the list of Resellers.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public ResellerDataList GetResellerDataList(SearchObject search) {
            // This lists reseller data filtered by the search object.
            return ((ResellerDataList)(this.InvokeMethod("GetResellerDataList", new object[] { search})));
        }

        /// <summary>
        /// This method sets the user based configuration.
        /// <para>name: Name of the User/Reseller/Site. It could also be "root"</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetOUConfig(string name, string category, EDictionary data) {
            // The name comes first, then the category and the data. The two strings are easy to
            // swap without a compile error.
            this.InvokeMethod("SetOUConfig", new object[] { name, category, data});
        }

        /// <summary>
        /// This method gets the user based configuration.
        /// <para>name: Name of the User/Reseller/Site. It could also be "root"</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public EDictionary GetOUConfig(string name, string category) {
            // The argument order is name, then category.
            return ((EDictionary)(this.InvokeMethod("GetOUConfig", new object[] { name, category})));
        }

        /// <summary>
        /// This method sets the global configuration.
        /// <para>name: Name of the User/Reseller/Site. It could also be "root"</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetGlobalConfig(string name, string category, EDictionary data) {
            // This has the same argument order as SetOUConfig but is a different engine operation.
            this.InvokeMethod("SetGlobalConfig", new object[] { name, category, data});
        }

        /// <summary>
        /// This method gets the global configuration.
        /// <para>name: Name of the User/Reseller/Site. It could also be "root"</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public EDictionary GetGlobalConfig(string name, string category) {
            // The argument order is name, then category.
            return ((EDictionary)(this.InvokeMethod("GetGlobalConfig", new object[] { name, category})));
        }

        /// <summary>
        /// This method deletes the branding file of the given type.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void DeleteBrandingBlob(string filetype) {
            // The file type is a plain string, checked only by the engine.
            this.InvokeMethod("DeleteBrandingBlob", new object[] { filetype});
        }

        /// <summary>
        /// This method reads the metadata for the branding in the com.minonex.branding stream.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public EDictionary DownloadBrandingConfig(string filetype) {
            // This is a separate operation from ReadBrandingConfig, although both have the same
            // signature.
            return ((EDictionary)(this.InvokeMethod("DownloadBrandingConfig", new object[] { filetype})));
        }

        /// <summary>
        /// This method reads the metadata for the branding in the com.minonex.branding stream.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public EDictionary ReadBrandingConfig(string filetype) {
            // This returns the branding metadata as a dictionary.
            return ((EDictionary)(this.InvokeMethod("ReadBrandingConfig", new object[] { filetype})));
        }

        /// <summary>
        /// This method reads the branding files from the com.minonex.branding stream.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public byte[] ReadBrandingBlob(string filetype) {
            // Raw bytes are returned. A null result casts to null.
            return ((byte[])(this.InvokeMethod("ReadBrandingBlob", new object[] { filetype})));
        }

        /// <summary>
        /// This method downloads the branding files from the com.minonex.branding stream.
        /// -filetype : global_browserpage,global_printerpage,manage_browserpage,manage_printerpage,ip_logo,ip_favicon
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public byte[] DownloadBrandingBlob(string filetype) {
            // This is a separate operation from ReadBrandingBlob, although both have the same
            // signature.
            return ((byte[])(this.InvokeMethod("DownloadBrandingBlob", new object[] { filetype})));
        }

        /// <summary>
        /// This method uploads the files that are necessary for branding.
        /// -filetype : global_browserpage,global_printerpage,manage_browserpage,manage_printerpage,ip_logo,ip_favicon 
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void UploadBrandingBlob(string filename, int enable, string filetype, byte[] contents) {
            // The argument order is file name, enable flag as a boxed int, file type, contents.
            this.InvokeMethod("UploadBrandingBlob", new object[] { filename, enable, filetype, contents});
        }

        /// <summary>
        /// This method deletes the admin user.
        ///<para> adminKey: The key that identifies the admin user to remove.</para>
        /// </summary>
        
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void DeleteAdminUser(UserKey adminKey) {
            // This deletes the admin user identified by the key.
            this.InvokeMethod("DeleteAdminUser", new object[] { adminKey});
        }

        /// <summary>
        /// This method Adds a new administrator (Asst Admin)  user.
        /// <para>info: Information about the new admin user</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void AddAdminUser(UserInfo info) {
            // This adds an admin user and returns nothing.
            this.InvokeMethod("AddAdminUser", new object[] { info});
        }

        /// <summary>
        /// This method sets the admin user data.  New info overwrites old info
        /// in the UserData object.
        /// <para>data: user data</para>
        /// <para>oldpassword: only used when the password is being changed to verify this user.</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public void SetAdminUserData(UserData data, string oldpassword) {
            // The old password is sent even when it is not used.
            this.InvokeMethod("SetAdminUserData", new object[] { data, oldpassword});
        }

        /// <summary>
        /// This method sets the password change hint data.  New info overwrites old info
        /// in the UserData object.
        /// <para>data: user data</para>
        /// </summary>
        [SoapHeader("AuthInfo")]
        
        [System.Web.Services.WebMethodAttribute(false)]
        public void ChangePasswordHintData(UserData data) {
            // Only the data object is sent.
            this.InvokeMethod("ChangePasswordHintData", new object[] { data});
        }

        /// <summary>
        /// The method gets the Specific OU's data. This includes developers, resellers and sites.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public OUData GetOUData(OUKey key) {
            // This returns OU data for the key.
            return ((OUData)(this.InvokeMethod("GetOUData", new object[] { key})));
        }

        /// <summary>
        /// This method returns the administrator user's information.
        /// <para>adminKey: The key that identifies the admin user whose info to retrieve.</para>
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public UserInfo GetAdminUserInfo(UserKey adminKey) {
            // This returns the admin user's info for the key.
            return ((UserInfo)(this.InvokeMethod("GetAdminUserInfo", new object[] { adminKey})));
        }

        /// <summary>
        /// This method returns the administration user list.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(false)]
        [SoapHeader("AuthInfo")]
        public UserInfoList GetAdminUserList(SearchObject search, bool fullDetails) {
            // The fullDetails flag is sent after the search object.
            return ((UserInfoList)(this.InvokeMethod("GetAdminUserList", new object[] { search, fullDetails})));
        }

        /// <summary>
        /// This method is used to retrive the Login Information whether the person is logging as admin
        /// or reseller.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public LoginInfo VerifyLogin() {
            // This method takes no arguments. The identity comes only from the AuthInfo header.
            return ((LoginInfo)(this.InvokeMethod("VerifyLogin", new object[0])));
        }
    
		/// <summary>
		/// This returns skins filtered by the search object.
		/// </summary>
		[SoapHeader("AuthInfo")]
		[System.Web.Services.WebMethodAttribute(false)]
        public SkinsData[] GetSkinsListForCLI(SearchObject search) {
            // This list comes back as a bare array, like the other CLI list calls.
            return ((Minonex.WVH.SkinsData[])(this.InvokeMethod("GetSkinsListForCLI", new object[] {
                       search})));
        }
        
        /// <summary>
        /// Unlike EditDatabaseTool, this returns an int result.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public int EditSkin(SkinsData data, string action) {
            // The unboxing cast to int requires a boxed Int32 exactly. A null or differently typed
            // result throws here.
            return ((int)(this.InvokeMethod("EditSkin", new object[] {
                       data,
                       action})));
        }
        
        
        /// <summary>
        /// The skin is identified by a string id.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public void DeleteSkin(string id) {
            this.InvokeMethod("DeleteSkin", new object[] {
                       id});
        }
        
       
        /// <summary>
        /// The argument order is css file, zip file, id. All three are strings, so a swap compiles.
        /// </summary>
        [SoapHeader("AuthInfo")]
        [System.Web.Services.WebMethodAttribute(false)]
        public int CopySkinFiles(string cssfile, string zipfile, string id) {
            
            // The same unboxing rule applies as for EditSkin: only a boxed int, never null, passes
            // this cast.
            return ((int)(this.InvokeMethod("CopySkinFiles", new object[] {
                       cssfile,
                       zipfile,
                       id})));
        }
    }
}
