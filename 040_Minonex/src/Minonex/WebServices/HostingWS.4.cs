using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using Minonex.WVH;
using Minonex.Lib.DataBase;
using Minonex.ResourceManager;
using Minonex.Lib.WVH;


namespace Minonex.WebServices
{
	internal partial class HostingWS : PEConnectionProxyWrapper
	{
		/// <summary>
		/// Builds a UserInfo from one comma-separated record. The fields are, in order: user name,
		/// password, plan name, first, middle and last name, isAdmin, email, phone, description,
		/// enabled, street, city, state, country, company, department, office, alternate email,
		/// secret question, secret answer, and password retrieval attempts. A plain Split is used,
		/// so no field can itself contain a comma.
		/// </summary>
		private UserInfo constructUserInfo( string user, OUKey oukey )
		{
			// Fields are only split here, not trimmed. Each one is trimmed where it is read, so "
			// jdoe " is stored as "jdoe".
			String[] uData = user.Split( ',' );
			// User name, password and plan name are required. A blank or whitespace-only value in
			// any of the first three fields rejects the record before any remote call is made.
			if (uData.Length < 3 ||
				uData[0].Trim().Length == 0 ||
				uData[1].Trim().Length == 0 ||
				uData[2].Trim().Length == 0) {
				throw new InvalidCSVRecordFormatException();
			}

			UserData uInfo = new UserData();
			uInfo.UserName		= uData[0].Trim();
			uInfo.Password		= uData[1].Trim();
			String planName = uData[2].Trim();

			// Optional fields fall back to "" when absent or blank. Phone and Description below
			// fall back to null instead, so callers must treat those two differently.
			uInfo.FirstName = ( uData.Length >= 4 ? 
				( uData[3].Trim() == "" ? "" : uData[3].Trim() ) : "" );

			uInfo.MiddleName = ( uData.Length >= 5 ? 
				( uData[4].Trim() == "" ? "" : uData[4].Trim() ) : "" );
			uInfo.LastName		= ( uData.Length >= 6 ? 
				( uData[5].Trim() == "" ? "" : uData[5].Trim() ) : "" );
			// For example, "John", "Q", "Doe" gives "John Q Doe", and an empty middle name gives
			// "John Doe". The join does not drop empty parts, so an empty first name gives " Doe".
			if (uInfo.MiddleName.Trim().Length > 0) {
				String[] name = {uInfo.FirstName, uInfo.MiddleName.Trim(), uInfo.LastName};
				uInfo.FullName = String.Join(" ", name);
			} else {
				String[] name ={uInfo.FirstName, uInfo.LastName};
				uInfo.FullName = String.Join(" ", name);
			}

			// isAdmin is true only for "1", "true" or "yes", ignoring case. Any other value, a
			// blank field or a missing field gives false.
			bool v = false;

			// Check if isAdmin flag is present
			if (uData.Length >= 7)
				v = uData[6].Trim() == "" ? false : ( 
					uData[6].Trim() == "1" ? true : (
					uData[6].Trim().ToLower() == "true" ? true : (
					uData[6].Trim().ToLower() == "yes" ? true : false) ) );
			uInfo.IsAdmin = v;

			uInfo.Email			= ( uData.Length >= 8 ? 
				( uData[7].Trim() == "" ? "" : uData[7].Trim() ) : "" );

			uInfo.Phone			= ( uData.Length >= 9 ? 
				( uData[8].Trim() == "" ? null : uData[8].Trim() ) : null );

			uInfo.Description	= ( uData.Length >= 10 ? 
				( uData[9].Trim() == "" ? null : uData[9].Trim() ) : null );

			// Enabled defaults to true only when the field is absent. A present but blank field
			// gives false, and so does any value other than "1", "true" or "yes".
			v = true;
			if (uData.Length >= 11)
				v = uData[10].Trim() == "" ? false : ( 
					uData[10].Trim() == "1" ? true : (
					uData[10].Trim().ToLower() == "true" ? true : (
					uData[10].Trim().ToLower() == "yes" ? true : false) ) );
			uInfo.Enabled		= v;

			// Fields 11 to 21 are read without any length check, unlike the optional fields above.
			// A record with fewer than 22 fields therefore throws IndexOutOfRangeException here,
			// not InvalidCSVRecordFormatException.
			uInfo.Street		= uData[11].Trim();
			uInfo.City			= uData[12].Trim();
			uInfo.State			= uData[13].Trim();
			uInfo.Country		= uData[14].Trim();
			uInfo.Company		= uData[15].Trim();
			uInfo.Department	= uData[16].Trim();
			uInfo.Office		= uData[17].Trim();
			uInfo.AlternateEMail = uData[18].Trim();
			uInfo.SecretQuestion = uData[19].Trim();
			uInfo.SecretAnswer  = uData[20].Trim();
			// Convert.ToInt32 throws FormatException on a non-numeric value and OverflowException
			// on a value outside the Int32 range. Leading and trailing spaces are accepted.
			uInfo.PasswordRetrievalAttempts = Convert.ToInt32(uData[21]);

			// The serialized form is taken after every field above has been set and before the
			// plan lookup. UserDetails therefore reflects the record alone, not the plan.
			string userDetails = MinonexFormatter.Serialize(uInfo);
			uInfo.UserDetails = userDetails ;
			// 
			// get user template
			// 
			UserInfo userInfo = null;
			UserPlanInfo UserTemplate = null;
			SiteInfo SiteInfo = null;


			// planName is never "" here, because the required-field check above rejects a blank
			// plan. The else branch, which creates a user with no services, cannot be reached
			// through this method.
			if (planName != "")
			{
				userInfo = new UserInfo();
				try 
				{
				    UserTemplate = GetUserTemplateInfo(new PlanDefKey(planName, "User"));
					
					// A plan that exists but is disabled is refused before any site lookup takes
					// place.
					if (!UserTemplate.Plan.Enabled)
					{
						throw new PlanDisabledException(UserTemplate.Plan.Name);
					}
				}
				catch (Exception e)
				{
					throw e;
				}

				// 
				// get site info
				// 
				SiteInfo = GetSiteInfo (new OUKey (oukey));

				// 
				// fill list of services based on site info, based on userTemplate
				// 
				userInfo.Services =
						new VirtualServiceUserInfo[UserTemplate.ServiceList.Length];

				userInfo.User = uInfo;
				VirtualServiceUserData virtualServiceUserData = null;
				VirtualServiceComponentUserData virtualServiceComponentUserData = null;

				// userInfo.Services[i] is only filled when template service i matches an enabled
				// site service by ServiceID. A template service with no match leaves a null entry
				// in the array, and the array keeps its full template length.
				for (int i = 0; i < UserTemplate.ServiceList.Length; i++)
				{
					// locate service plan config from userTemplate

					// search service on SiteInfo
					for (int j = 0; j < SiteInfo.Services.Length; j++)
					{
						// check service in siteinfo is enabled
						if (SiteInfo.Services[j].VirtualService.Status == true)
						{
							// match Service
							if (  UserTemplate.ServiceList[i].ServiceID.ID ==
									SiteInfo.Services[j].ServiceID.ID  )
							{
								virtualServiceUserData = new VirtualServiceUserData();

								virtualServiceUserData.VirtualServiceID =
										SiteInfo.Services[j].VirtualService.VirtualServiceID;

								// This assumes ServicePlanConfigs is in the same order as
								// ServiceList, because both are indexed by i.
								virtualServiceUserData.config =
											UserTemplate.ServicePlanConfigs[i].ServicePlanConfig.config;

								virtualServiceUserData.ServiceName =
											SiteInfo.Services[j].VirtualService.ServiceName;

								virtualServiceUserData.ServiceVersion =
											SiteInfo.Services[j].VirtualService.ServiceVersion;

								// locate service componentns
								VirtualServiceComponentUserData[] virtualServiceComponentUserList =
									new VirtualServiceComponentUserData
										[UserTemplate.ServiceList[i].ComponentList.Length];
						
								// Template components with no match on the site leave null entries
								// in virtualServiceComponentUserList. The list is sized to the
								// template's component count, not the site's.
								for (int k = 0;k < UserTemplate.ServiceList[i].ComponentList.Length; k++)
								{
									// locate vsc from site info
									for (int l = 0; 
										l < SiteInfo.Services[j].ComponentList.Length;
										l++)
									{
										// The match is made on ComponentList[l], but the data is
										// read from VirtualServiceComponents[l]. The two site
										// arrays must be parallel and of at least the same length.
										if ( SiteInfo.Services[j].ComponentList[l].ComponentID.ID == 
											  UserTemplate.ServiceList[i].ComponentList[k].ComponentID.ID )
										{
											virtualServiceComponentUserData =
												new VirtualServiceComponentUserData();

											virtualServiceComponentUserData.config =
												UserTemplate.ServiceList[i].ComponentList[k].config;

											virtualServiceComponentUserData.VirtualServiceID =
												SiteInfo.Services[j].VirtualServiceComponents[l].
												VirtualServiceID;

											virtualServiceComponentUserData.ServiceID =
												SiteInfo.Services[j].VirtualServiceComponents[l].
												ServiceID;

											virtualServiceComponentUserData.DisplayName =
												SiteInfo.Services[j].VirtualServiceComponents[l].
												DisplayName;

											virtualServiceComponentUserData.ServiceComponentID =
												SiteInfo.Services[j].VirtualServiceComponents[l].
												ServiceComponentID;

											virtualServiceComponentUserData.VirtualServiceComponentID =
												SiteInfo.Services[j].VirtualServiceComponents[l].
												VirtualServiceComponentID;

											virtualServiceComponentUserData.Name =
												SiteInfo.Services[j].VirtualServiceComponents[l].
												Name;

											virtualServiceComponentUserData.Version =
												SiteInfo.Services[j].VirtualServiceComponents[l].
												Version;

											virtualServiceComponentUserData.VirtualServiceComponentID =
												SiteInfo.Services[j].VirtualServiceComponents[l].
												VirtualServiceComponentID;

											// If several site components share the same
											// ComponentID, the last one found overwrites slot k.
											virtualServiceComponentUserList[k] = 
												virtualServiceComponentUserData;
										}
									}
								}

								VirtualServiceUserInfo virtualServiceUserInfo =	new VirtualServiceUserInfo(
										virtualServiceUserData, virtualServiceComponentUserList );

								userInfo.Services[i] = virtualServiceUserInfo;
							}
						}
						else
						{
							throw new ServiceDisabledException (SiteInfo.Services[j].Name);
						}
					}
				}
			}
			else
			{
				userInfo = new UserInfo(uInfo, new VirtualServiceUserInfo[0]);
			}

			return userInfo;
		}


		/// <summary>
		/// Creates a new user on the PE.  
		/// </summary>
		/// <param name="userInfo">UserInfo for the user being created</param>
		/// <remarks>
		///		none
		/// </remarks>
		/// <returns>Returns the UserKey if successful</returns>
		/// <exception cref="DBRecordExistException">
		///		occurs when user already exists
		/// </exception>
		/// <exception cref="OUNotFoundException">
		///		occurs when OU specified in userInfo does not exist
		/// </exception>		
		/// <exception cref="DBNoRecordFoundException">
		///		occurs when service or service component does not exist
		/// </exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		private UserKey AddUser(UserInfo userInfo)
		{
			// Each wrapper passes its arguments positionally under the method name given. Both the
			// name and the argument order must match the provisioning engine's signature.
			object[]	ps = new object[]{userInfo};
			return (UserKey)this.InvokeMethod("AddUser", ps);
		}

		/// <summary>
		/// Removes a user on the PE.  
		/// </summary>
		/// <param name="userKey">UserKey for the user being created</param>
		/// <param name="forced">Whether to proceed removal in case of JIT provisioning issues.</param>
		/// <remarks>
		///		all UserKey parameters can be retrieved by invoking GetUserInfo
		/// </remarks>
		/// <exception cref="DBNoRecordFoundException">
		///		occurs when user does not exist
		/// </exception>
		/// <exception cref="DBNoRecordFoundException">
		///		occurs if UserKey specified does not match name recorded in database
		/// </exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		private void DeleteUser(UserKey userKey, bool forced)
		{
			// When forced is true, removal continues in case of JIT provisioning issues.
			object[]	ps = new object[]{userKey, forced};
			this.InvokeMethod("DeleteUser", ps);
		}

		/// <summary>
		/// Changes a user's information like phone, address etc
		/// </summary>
		/// <param name="userData">
		///		should retrieve from calling GetUserInfo, make modification, and then call this method
		///		should not attempt to change quotas from this method, but use QuotaManager methods
		/// </param>
		/// <param name="oldpassword">the user's previous password</param>
		/// <remarks>
		///		none
		/// </remarks>
		/// <exception cref="DBNoRecordFoundException">
		///		occurs when user, or any service specified by UserInfo does not exist
		/// </exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		private void SetUserData(UserData userData, string oldpassword)
		{
			// The old password travels with the data. Quotas are not changed through this call.
			object[]	ps = new object[]{userData, oldpassword};
			this.InvokeMethod("SetUserData", ps);
		}

		/// <summary>
		/// Retrieves a user's information
		/// </summary>
		/// <param name="userKey">key of user to retrieve</param>
		/// <returns>user information</returns>
		/// <remarks>
		///		none
		/// </remarks>
		/// <exception cref="DBNoRecordFoundException">
		///		occurs userKey does not exist
		/// </exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		private UserInfo GetUserInfo(UserKey userKey)
		{
			object[]	ps = new object[]{userKey};
			return (UserInfo)this.InvokeMethod("GetUserInfo", ps);
		}

		/// <summary>
		/// changes info for a  user's services. Cannot be used to change
		/// quota information. Admin user cannot be touched with this. 
		/// Origin API only, no WS/EWS for this.
		/// </summary>
		/// <param name="user">UserKey</param>
		/// <param name="existingServices">list of services</param>
		/// <exception cref="DBNoRecordFoundException">occurs if service or servicecomponent does not exist</exception>
		/// <exception cref="UserDisabledException">occurs if user is disabled</exception>
		[SoapHeader("AuthInfo"),
		WebMethod(false)]
		private void UserUpdateServices(UserKey user, VirtualServiceUserInfo[] existingServices)  
		{
			// Quota values are not changed here, and the admin user cannot be updated through this
			// call.
			object[]	ps = new object[]{user, existingServices};
			this.InvokeMethod("UserUpdateServices", ps);
		}

		/// <summary>
		/// Writes "sold,limit,usage" into the reseller field whose display name matches quotaname.
		/// For example, "Bandwidth" with "10", "20" and "5" sets Bandwidth to "10,20,5". The names
		/// must match exactly, including case and spacing, and an unknown name changes nothing.
		/// </summary>
		private void MapQuotaValues( ref ResellerForUpdate resl, string quotaname, string sold, string limit, string usage )
		{
			switch(quotaname)
			{
				case "Bandwidth":
					resl.Bandwidth = sold + "," + limit + "," + usage;
					break;
				case "Disk Space":
					resl.DiskSpace = sold + "," + limit + "," + usage;
					break;
				case "Number of Users":
					resl.NumberOfUsers = sold + "," + limit + "," + usage;
					break;
				case "# of DNS Zones":
					resl.NumberOfDNSZones = sold + "," + limit + "," + usage;
					break;
				case "Instances of DNS":
					resl.InstancesOfDNS = sold + "," + limit + "," + usage;
					break;
				case "# of SubDomains":
					resl.NumberOfSubDomains = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of w3svc":
					resl.NumberOfInstallationsOfW3Svc = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of msftpsvc":
					resl.NumberOfInstallationsOfMSFTPSvc = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of php":
					resl.NumberOfInstallationsOfPHP = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of frontpage":
					resl.NumberOfInstallationsOfFrontPage = sold + "," + limit + "," + usage;
					break;
				case "# of SQL DSNs":
					resl.NumberOfSQLDSNs = sold + "," + limit + "," + usage;
					break;
				case "# of MyODBC DSNs":
					resl.NumberOfMyODBCDSNs = sold + "," + limit + "," + usage;
					break;
				case "# of Access DSNs":
					resl.NumberOfAccessDSNs = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of odbc":
					resl.NumberOfInstallationsOfODBC = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of filemanager":
					resl.NumberOfInstallationsOfFileManager = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of webalizer":
					resl.NumberOfInstallationsOfWebalizer = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of perl":
					resl.NumberOfInstallationsOfPerl = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of Power Tools":
					resl.NumberOfInstallationsOfPowerTools = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of urchin":
					resl.NumberOfInstallationsOfUrchin = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of mysql":
					resl.NumberOfInstallationsOfMySQL = sold + "," + limit + "," + usage;
					break;
				case "# of MySQL Databases":
					resl.NumberOfMySQLDatabases = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of Coldfusion":
					resl.NumberOfInstallationsOfColdfusion = sold + "," + limit + "," + usage;
					break;
				case "Total Database size of Microsoft SQL Server 2005 Databases":
					resl.TotalDatabasesizeOfMSSQLDatabases = sold + "," + limit + "," + usage;
					break;
				case "# of Microsoft SQL Server 2005 Databases":
					resl.NumberOfMSSQLDatabases = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of Microsoft SQL Server 2005":
					resl.NumberOfInstallationsOfMSSQL = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of mail":
					resl.NumberOfInstallationsOfMail = sold + "," + limit + "," + usage;
					break;
			}
		}

		/// <summary>
		/// Gets the resource usage summary for a reseller and its subresellers
		/// </summary>
		/// <param name="oukey">the OUKey of the reseller</param>
		/// <returns>EDictionary containing the reseller usage summary</returns>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal EDictionary GetResellerUsageSummary(OUKey oukey) 
		{
			object[]	ps = new object[]{oukey};
			return (EDictionary)this.InvokeMethod("GetResellerUsageSummary", ps);
		}

		/// <summary>
		/// Returns the id of the first pool whose name matches exactly, or -1 when none does. A
		/// search over all pools is used because a null search is passed to ListPools.
		/// </summary>
		protected internal int GetPoolId(string PoolName)
		{
			// Lists every pool on each call, so the cost grows with the number of pools.
			PoolData[] dataPool = ListPools(null).items;
			int id = -1;
			foreach (PoolData pd in dataPool)
			{
				if (pd.name == PoolName)
				{
					// Casts the id to int. A pool id outside the Int32 range would not survive
					// this cast unchanged.
					id = (int)pd.id;
					break;
				}	
			}	

			return id;	
		}		

		/// <summary>
		/// Returns the reseller info
		/// </summary>
		/// <param name="resellerKey">Reseller Key</param>
		/// <returns>Reseller Information</returns>
		/// <exception cref="OUNotFoundException">
		/// OU not found
		/// </exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal ResellerInfo GetResellerInfo(OUKey resellerKey)
		{
			object[]	ps = new object[]{resellerKey};
			return (ResellerInfo)this.InvokeMethod("GetResellerInfo", ps);
		}		
		
		/// <summary>
		/// Lists resources on the basis of the users search preferance.
		/// 
		/// This is used by the RESELLER services page and the reseller resources management
		/// section under RESOURCE MANAGER in the ADMIN panel
		/// 
		/// </summary>
		/// <param name="search">to perform search</param>
		/// <param name="returnServices">bool</param>
		/// <param name="returnServiceComponents">bool</param>
		/// <param name="returnQuotas">bool</param>
		/// <returns>List of resources based on search, bundled in a resource list</returns>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal ResourceDetailsList ListResources(
			SearchObject search,
			bool returnServices,
			bool returnServiceComponents,
			bool returnQuotas	)
		{
			object[]	ps = new object[]
					{search, returnServices, returnServiceComponents, returnQuotas};
			return (ResourceDetailsList)this.InvokeMethod("ListResources", ps);
		}

		/// <summary>
		/// Lists all services on the PE
		/// </summary>
		/// <returns>an array containing all services</returns>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal ServiceInfo[] GetServiceInfoList()
		{
			// Takes no arguments, so an empty array is passed rather than null.
			object[]	ps = new object[]{};
			return (ServiceInfo[])this.InvokeMethod("GetServiceInfoList", ps);
		}
		
		/// <summary>
		/// Get the information about a specific reseller template
		/// </summary>
		/// <param name="templateKey">The reseller template key</param>
		/// <returns>Return the reseller template information</returns>
		/// <exception cref="DBNoRecordFoundException">
		/// Template or the specified component or service does not exist
		/// </exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal ResellerPlanInfo GetResellerTemplateInfo(PlanDefKey templateKey)
		{
			object[]	ps = new object[]{templateKey};
			return (ResellerPlanInfo)this.InvokeMethod("GetResellerTemplateInfo", ps);
		}
		
		/// <summary>
		/// Lists all physical pools on PE
		/// </summary>
		/// <param name="search">Search Object</param> 
		/// <returns>list of Pools found</returns>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal PoolDataList ListPools(SearchObject search)
		{
			object[]	ps = new object[]{search};
			return (PoolDataList)this.InvokeMethod("ListPools", ps);
		}

		/// <summary>
		/// get reseller capacity; returns list of Reseller Service Info
		/// </summary>
		/// <param name="ou">OU Key</param>
		/// <param name="srcPool">Source Pool</param> 
		/// <returns>List of reseller services</returns>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal ResellerServiceInfo[] GetResellerCapacity(
						OUKey ou, 
						PoolData srcPool)
		{
			object[]	ps = new object[]{ou,srcPool};
			return (ResellerServiceInfo[])this.InvokeMethod("GetResellerCapacity", ps);
		}

		/// <summary>
		/// list information about a specific service
		/// </summary>
		/// <param name="service">ServiceKey</param>
		/// <returns>Service Information</returns>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal ServiceInfo GetServiceInfo (ServiceKey service)
		{
			object[]	ps = new object[]{service};
			return (ServiceInfo)this.InvokeMethod("GetServiceInfo", ps);
		}
		
		/// <summary>
		/// Removes a reseller from the PE
		/// </summary>
		/// <param name="resellerKey">Reseller key to be deleted</param>
		/// <param name="forced">Whether to proceed removal in case of JIT provisioning issues.</param>
		/// <exception cref="DBNoRecordFoundException">
		/// If resellerKey is not found
		/// </exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal void DeleteReseller (OUKey resellerKey, bool forced)
		{
			object[]	ps = new object[]{resellerKey, forced};
			this.InvokeMethod("DeleteReseller", ps);
		}
		
		/// <summary>
		/// adds a new reseller
		/// </summary>
		/// <param name="resellerInfo">CreateResellerInfo</param>
		/// <param name="userInfo">User information</param>
		/// <returns>OUKey containing the ID of the newly created ou</returns>
		/// <exception cref="DBRecordExistException">Username already exists as reseller</exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal OUKey AddReseller( 
				CreateResellerInfo	resellerInfo, UserData userInfo)
		{
			object[]	ps = new object[]{resellerInfo, userInfo};
			return (OUKey)this.InvokeMethod("AddReseller", ps);
		}
		
		/// <summary>
		/// Resumes a suspended reseller
		/// </summary>
		/// <param name="resellerKey">Reseller Key to be Resumed</param>
		/// <exception cref="DBNoRecordFoundException">Reseller not found</exception>
		/// <exception cref="OUDisabledException">OU Disabled</exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal void ResumeReseller (OUKey resellerKey)
		{
			object[]	ps = new object[]{resellerKey};
			this.InvokeMethod("ResumeReseller", ps);
		}
		
		/// <summary>
		/// Suspends a resumed reseller
		/// </summary>
		/// <param name="resellerKey">Reseller Key to be suspended</param>
		/// <exception cref="DBNoRecordFoundException">Reseller not found</exception>		
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal void SuspendReseller (OUKey resellerKey)
		{
			object[]	ps = new object[]{resellerKey};
			this.InvokeMethod("SuspendReseller", ps);
		}
		
		/// <summary>
		/// Set the Data for a particular reseller.
		/// </summary>
		/// <param name="resellerKey">The reseller to modify</param>
		/// <param name="data">The reseller data including quota information</param>
		/// <exception cref="OUNotFoundException">OU not found</exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal void SetResellerData (OUKey resellerKey,	ResellerData data)
		{
			object[]	ps = new object[]{resellerKey,data};
			this.InvokeMethod("SetResellerData", ps);
		}

		/// <summary>
		/// Deletes the list of services contained in existing services
		/// from the particular reseller
		/// </summary>
		/// <param name="resellerKey">The reseller that should be updated</param>
		/// <param name="deleteServices">Services to delete</param>
		/// <exception cref="DBNoRecordFoundException">Reseller or service not found</exception>
		/// <exception cref="FailDeletePlanException">Service is assigned to subreseller</exception>
		[WebMethod(false), SoapHeader("AuthInfo")]
		protected internal void ResellerDeleteServices(
				OUKey resellerKey,
				ResellerServiceKey[] deleteServices)
		{
			object[]	ps = new object[]{resellerKey,deleteServices};
			this.InvokeMethod("ResellerDeleteServices", ps);
		}

		/// <summary>
		/// Adds the list of services contained in newExistingServices to
		/// this particular reseller's service list. Quota must not be
		///	defined in subplan, but must be defined in the VirtualServices.
		/// </summary>
		/// <param name="resellerKey">The reseller that should be updated</param>
		/// <param name="newServices">The services to be added</param>
		/// <exception cref="DBNoRecordFoundException">Reseller or service not found</exception>
		/// <exception cref="OUDisabledException">Reseller is disabled</exception>
		/// <exception cref="DBRecordExistException">Service already exists</exception>
		/// <exception cref="ResertionAlreadyExistsException">Reservation on service already exists</exception>
		[SoapHeader("AuthInfo"),
		WebMethod(false)]
		protected internal void ResellerAddServices(
			OUKey resellerKey,
			CreateResellerServiceInfo[] newServices)
		{
			object[]	ps = new object[]{resellerKey,newServices};
			this.InvokeMethod("ResellerAddServices", ps);
		}

		/// <summary>
		/// Delegates capacity from source pool to
		/// specific versions, enabling reservation with
		/// prepaid
		/// </summary>
		/// <param name="srcPool">Source Pool</param>
		/// <param name="quotaGroup">QuotaGroup</param>
		/// <param name="ou">OU Key</param>
		/// <param name="quotas">Array of Quotas to Delegate</param>
		/// <returns>CapacityData containing the delegated capacity</returns>
		/// <exception cref="DBNoRecordFoundException">Pool not found</exception>
		/// <exception cref="InvalidQuotaGroupException">Invalid quota group</exception>
		/// <exception cref="OUNotFoundException">OU not found</exception>
		/// <exception cref="PoolNotFoundException">Pool not found</exception>
		/// <exception cref="InsufficientCapacityException">Insufficient capacity</exception>
		[SoapHeader("AuthInfo"),
		WebMethod(false)]
		protected internal CapacityData DelegateCapacity(
				PoolData srcPool, 
				QuotaGroupData quotaGroup, 
				OUKey ou, 
				QuotaData[] quotas)
		{
			// Fails with InsufficientCapacityException when the source pool cannot cover the
			// requested quotas.
			object[]	ps = new object[]{srcPool,quotaGroup,ou,quotas};
			return (CapacityData)this.InvokeMethod("DelegateCapacity", ps);
		}

		/// <summary>
		/// Revokes the delegated capacity. If the role is null quotas 
		/// will be revoked. If the capacity is reserved, it will 
		/// fail due to insufficient capacity
		/// </summary>
		/// <param name="srcPool">Source Pool</param>
		/// <param name="role">Role to Revoke. Should be null to Revoke Quotas</param>
		/// <param name="quotaGroup">QuotaGroup</param>
		/// <param name="quotas">Quotas to Revoke</param>
		/// <exception cref="DBNoRecordFoundException">Pool not found</exception>
		/// <exception cref="InvalidQuotaGroupException">Invalid Quota Group</exception>
		/// <exception cref="PoolNotFoundException">Pool not found</exception>
		/// <exception cref="InsufficientCapacityException">Insufficient capacity</exception>
		[SoapHeader("AuthInfo"),
		WebMethod(false)]
		protected internal void RevokeCapacity(
				PoolData srcPool, 
				RoleData role, 
				QuotaGroupData quotaGroup, 
				QuotaData[] quotas)
		{
			// A null role revokes quotas. Capacity that is already reserved makes the revoke fail
			// with InsufficientCapacityException.
			object[]	ps = new object[]{srcPool,role,quotaGroup,quotas};
			this.InvokeMethod("RevokeCapacity", ps);
		}
		
		/// <summary>
		/// Get a resource assigned (or delegated to) to the given OU
		/// </summary>
		/// <param name="resource">  ResourceData that contains the key of the resource to fetch </param>
		/// <param name="getQuotas"> bool</param>
		/// <returns>  ResourceDetails containing the resource or null if none found </returns> 
		[SoapHeader("AuthInfo"),
		WebMethod(false)]
		protected internal ResourceDetails GetResource(
				ResourceData resource,
				bool getQuotas)
		{
			object[]	ps = new object[]{resource,getQuotas};
			return (ResourceDetails)this.InvokeMethod("GetResource", ps);
		}
		
		/// <summary>
		/// Undelegate a prepaid resource from a customer, thus bringing its state to 
		/// 'unassigned' if it wasn't reserved and in use.
		/// </summary>
		/// <param name="rd">  ResourceData</param>
		/// <exception cref="InvalidResourceStateException">  Invalid resource state</exception>
		/// <exception cref="Exception">  Generic exception</exception>
		[SoapHeader("AuthInfo"),
		WebMethod(false)]
		protected internal void UndelegateResource(
				ResourceData rd)
		{
			// Returns the resource to 'unassigned' only if it was not reserved and in use.
			// Otherwise InvalidResourceStateException may be raised.
			object[]	ps = new object[]{rd};
			this.InvokeMethod("UndelegateResource", ps);
		}
		
		/// <summary>
		/// Delegate a resource to a given OU.  The resource must be a prepaid 
		/// resource.  If the resource is in an unknown state and not reserved
		/// it is automatically brought online.
		/// </summary>
		/// <param name="resource">  ResourceData that contains the key of the resource
		/// to fetch.  The resource must have an empty OU and belongToPool set to
		/// true.</param>
		/// <param name="ou">  OU to which the resource is being delegated </param>
		/// <returns>  ResourceData containing the resource that was delegated
		///  (to get full details call 'GetResource' service).  If the resource
		///  is already assigned to an OU it returns null </returns>
		[SoapHeader("AuthInfo"),
		WebMethod(false)]
		protected internal ResourceData DelegateResource(
				ResourceData resource, OUKey ou)
		{
			// Returns null when the resource is already assigned to an OU, so callers must check
			// the result.
			object[]	ps = new object[]{resource,ou};
			return (ResourceData)this.InvokeMethod("DelegateResource", ps);
		}
	}
}
