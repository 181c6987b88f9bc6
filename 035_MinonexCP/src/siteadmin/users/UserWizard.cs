/*
 * Drives the add-user and modify-user wizard for one site. The constructors pick the mode and the
 * first page. In edit mode, DoSetDefaults seeds the wizard data from the stored user through
 * WriteUserInfo, and the UserInfo property turns the collected data back into a UserInfo through
 * ReadUserInfo. Data travels in the "generalData" and "servicesSettings" dictionaries, keyed by
 * field name and by service ID. The stored user, site, user services and enabled plans are each
 * fetched from the provisioning engine once and then served from the wizard cache under fixed
 * keys.
 */
using System;
using System.Collections;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.Wizard;
using Minonex.Lib.DataBase;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.CP.common.widgets.plans;
using Minonex.CP.common;

namespace Minonex.CP.siteadmin.users
{
	public class UserWizard : ServiceSelectionWizard
	{
		string _siteName;
        /// <summary>
        /// -1 marks a new user. Any id passed to the modify constructor makes UserInfo, IsSelf and
        /// DoSetDefaults work from the stored user.
        /// </summary>
        int _userID=-1;
		public UserWizard(string siteName,WizardMode mode)
      : base(mode)
		{
			Title = _("MSGID_242");

			// New users start on the details page; other modes open straight at service selection.
			if (Mode == WizardMode.Insert)
				FirstPageType = typeof (UserInfoPage);
			else
				FirstPageType = typeof (UserSelectServicesPage);

			this._siteName = siteName;
			
			ServiceConfigWizardPage = typeof(ServiceConfigWizardPage);
			SummaryWizardPage = typeof(SummaryWizardPage);
		}

		public UserWizard(string siteName)
			: this (siteName, WizardMode.Insert)
		{
		}
		/// <summary>
		/// Used for modifying the User
		/// </summary>
		public UserWizard(string siteName, int userID)
			: this (siteName, WizardMode.Update)
		{
			// Set after the chained constructor has already chosen update mode and the first page.
			_userID = userID;
		}
		protected override Type ServiceType
		{
			get
			{
				return typeof(VirtualServiceInfo);
			}
		}

		/// <summary>
		/// Builds a fresh UserInfo for a new user, or reuses the cached stored one when editing,
		/// then overwrites its fields from the wizard data. When editing, this changes the cached
		/// object itself.
		/// </summary>
		public UserInfo UserInfo
		{
			get
			{
                UserInfo userinfo;
                if (this._userID == -1)
                {
                    // for insert
                    userinfo= new UserInfo(); 
                }
                else
                {
                    // for update
                    userinfo = OrginalUserInfo;
                }
                ReadUserInfo(userinfo);
                return userinfo;

             }
        }

        public void ReadUserInfo(UserInfo info)
        {
            UserData userdata = info.User;
            IDictionary generaldata = (Data["generalData"] as IDictionary);

            userdata.FirstName =(String) generaldata["firstname"];
            userdata.MiddleName = (String)generaldata["middlename"];
            userdata.LastName = (String)generaldata["lastname"];
                               
            // FullName is rebuilt only when some name part is non-empty, and a blank middle name
            // is left out. Example: "Ann", "  ", "Lee" gives "Ann Lee". A null first name with
            // last name "Lee" gives " Lee", because String.Join treats null as empty.
            if ((userdata.FirstName != null && userdata.FirstName != "") || 
                (userdata.MiddleName != null && userdata.MiddleName != "") || 
                (userdata.LastName != null && userdata.LastName != "")) {
                if(userdata.MiddleName != null && userdata.MiddleName.Trim().Length > 0){
                    String[] name = {
					                    userdata.FirstName, 
                                        userdata.MiddleName.Trim(),
					                    userdata.LastName
				                    };
				    userdata.FullName = String.Join(" ", name);
				}
				else {
					String[] name = {
					                    userdata.FirstName,
					                    userdata.LastName
				                    };
				    userdata.FullName = String.Join(" ", name);
				}
			}

			userdata.Description = (String)generaldata["desc"];
			userdata.Email = (String)generaldata["email"];
			userdata.Phone = (String)generaldata["phone"];
			// Only a new user takes the user name and password from the form and is enabled. When
			// editing, the address, organisation and recovery fields are read instead, and the
			// user name is kept.
			if (Mode == WizardMode.Insert) {
				userdata.UserName = (String)generaldata["username"];
				userdata.Password = (String)generaldata["password"];
				userdata.Enabled = true;
			}
			else {
				userdata.Street = (String)generaldata["street"];
				userdata.POBox = (String)generaldata["pobox"];
				userdata.City = (String)generaldata["city"];
				userdata.State = (String)generaldata["state"];
				userdata.Zip = (String)generaldata["zip"];
				userdata.Country = (String)generaldata["country"];
				userdata.Company = (String)generaldata["company"];
				userdata.Department = (String)generaldata["department"];
				userdata.Office = (String)generaldata["office"];
				userdata.AlternateEMail = (String)generaldata["alternateemail"];
				userdata.SecretQuestion = (String)generaldata["secretquestion"];
				userdata.SecretAnswer = (String)generaldata["secretanswer"];
			}

			// The admin flag is not read when the edited user is the master user, so that user's
			// stored value stays.
			if (!IsSelf) 
					userdata.IsAdmin=(bool)generaldata["siteadmin"];

			// On an appliance, a serialized copy of the user data is kept in UserDetails, and
			// WriteUserInfo reads it back to restore fields.
			if (Globals.IsAppliance) {
				String details = MinonexFormatter.Serialize(userdata);
				userdata.UserDetails=details;
			}

			// Step 2 -  Services Data
			IDictionary ssd = (Data["servicesSettings"] as IDictionary);
			// One entry per selected service, in SelectedServices order, each taken from
			// servicesSettings[serviceID]["config"]; every selected service needs such an entry.
			info.Services = new VirtualServiceUserInfo[SelectedServices.Length];

			int currentcount = 0;
			foreach (VirtualServiceInfo svc in SelectedServices) {
				IDictionary settingsData = ssd[svc.VirtualService.ServiceID.ID] as IDictionary;
				info.Services[currentcount++]= settingsData["config"] as VirtualServiceUserInfo;
			}
		}

        /// <summary>
        /// Reverse of ReadUserInfo: writes the user's fields into a new generalData dictionary, and
        /// the user's services into servicesSettings and servicesData. defaultValues must already
        /// hold a servicesSettings dictionary.
        /// </summary>
        public void WriteUserInfo(IDictionary defaultValues, UserInfo userinfo)
        {
            // General data hashtable.
            IDictionary generalData = new System.Collections.Specialized.ListDictionary();
            defaultValues["generalData"] = generalData;
            UserData ud = userinfo.User;

            // Overwrite the values of UD by the values stored in   Userdetails , this is because sideBar doesnot provide all the data
            if (Globals.IsAppliance && ud.UserDetails != null)
            {
                UserData ud1 = MinonexFormatter.Deserialize(ud.UserDetails) as UserData;
                ud.MiddleName = ud1.MiddleName;
                ud.Street = ud1.Street;
                ud.City = ud1.City;
                ud.State = ud1.State;
                ud.Country = ud1.Country;
                ud.Company = ud1.Company;
                ud.Department = ud1.Department;
                ud.Office = ud1.Office;
                ud.Email = ud1.Email;
                ud.Phone = ud1.Phone;
                ud.Description = ud1.Description;
                ud.FullName = ud1.FullName;
                ud.POBox = ud1.POBox;
                ud.Zip = ud1.Zip;
                ud.AlternateEMail = ud1.AlternateEMail;
                ud.SecretQuestion = ud1.SecretQuestion;
                ud.SecretAnswer = ud1.SecretAnswer;
            }
                  
            
            // UserName
            generalData["username"] = ud.UserName;
            generalData["password"] = ud.Password;
            // The confirmation field gets the same password so the two match on entry.
            generalData["pwconfirm"] = ud.Password;

            // email field
            generalData["email"] = ud.Email;

            // First name
            generalData["firstname"] = ud.FirstName;

            // Middle name
            generalData["middlename"] = ud.MiddleName;

            // Last name
            generalData["lastname"] = ud.LastName;

            //Description
            generalData["desc"] = ud.Description;

            //Phone
            generalData["phone"] = ud.Phone;

            //Activate
            generalData["enabled"] = ud.Enabled;
            
            //SiteAdmin
            generalData["siteadmin"] = ud.IsAdmin;
            
            //Street
            generalData["street"] = ud.Street;
            
            //PO Box
            generalData["pobox"] = ud.POBox;
            
            //City
            generalData["city"] = ud.City;
            
            //State
            generalData["state"] = ud.State;

            //Zip
            generalData["zip"] = ud.Zip;

            //Country
            generalData["country"] = ud.Country;

            //Company
            generalData["company"] = ud.Company;

            //Department
            generalData["department"] = ud.Department;

            //Office
            generalData["office"] = ud.Office;

            //Secondary Email
            generalData["alternateemail"] = ud.AlternateEMail;

            //Secret Question
            generalData["secretquestion"] = ud.SecretQuestion;

            //Secret Answer
            generalData["secretanswer"] = ud.SecretAnswer;


            // Services Data Hashtable
            IDictionary servicesData = new System.Collections.Specialized.ListDictionary();
            // Replaces any earlier service selection; it is rebuilt from the user's services
            // below.
            defaultValues["servicesData"] = servicesData;


            // Read from current Services Settings hashtable
            IDictionary servicesSettings = (IDictionary)defaultValues["servicesSettings"];

            // Settings page n each service
            foreach (VirtualServiceUserInfo vi in userinfo.Services)
            {
                IDictionary servicedata = new System.Collections.Specialized.ListDictionary();

                // Each service stores its config under its ID and is marked selected under
                // "serviceID" plus the ID; for example, ID 7 gives "serviceID7".
                servicedata["config"] = vi;
                servicesSettings[vi.ServiceID.ID] = servicedata;

                // Serivces selection page
                string serviceid = string.Format("serviceID{0}", vi.ServiceID.ID);
                servicesData[serviceid] = true;
            }

        }


		

		/// <summary>
		/// Runs the base defaults and resets the plan and general data. For an existing user, it
		/// then replaces generalData and servicesData with the stored values.
		/// </summary>
		protected override void DoSetDefaults(IDictionary defaultValues)
		{
			base.DoSetDefaults(defaultValues);
			
			// Initialize

			defaultValues["currentPlan"] = "";
			defaultValues["generalData"] = new Hashtable();

			// Edit Mode.
			if (_userID>=0) {
				WriteUserInfo(defaultValues, OrginalUserInfo);
			}

			// The check for HasServices is done to incorporate
			// the creation of user on the basis of the template
            if (!Minonex.CP.Lib.Globals.HasServices)
			{
				// Serivces selection page
				IDictionary selectedServicesData = new System.Collections.Specialized.ListDictionary();
                // When HasServices is false, every service offered by Services is preselected,
                // replacing any selection written above.
                foreach (ComponentBundle cb in Services)
                {
					string serviceid = string.Format("serviceID{0}", cb.ServiceID.ID);
					selectedServicesData[serviceid] = true;
				}
				defaultValues["servicesData"] = selectedServicesData;
			}
			
		}

		/// <summary>
		/// Finds the enabled plan whose Name equals generalData["planname"]; returns null when no
		/// plan name is set or none matches.
		/// </summary>
		public UserPlanInfo CurrentPlanInfo
		{
			get 
			{
				IDictionary generalData = (Data["generalData"] as IDictionary);
				string planName = generalData["planname"] as string;					
				if (planName==null) {
					return null;
				}
				foreach (ServiceBundle svc in EnabledPlans){
					PlanDefData userplan = (PlanDefData)svc.Data;
					if (userplan.Name==planName) {
						return (UserPlanInfo)svc;
					}
				}
				return null;
			}
		}

		public string SiteName
		{
			get
			{
				return _siteName;
			}
		}
		/// <summary>
		/// False for a new user. Otherwise compares the stored user name with
		/// Globals.MasterUsername, ignoring case.
		/// </summary>
		public bool IsSelf
		{
			get
			{
				if (_userID==-1) {
					return false;
				}
				if (OrginalUserInfo==null) {
					return false;
				}
				return String.Compare(OrginalUserInfo.User.UserName, Globals.MasterUsername, true)==0;
			}
		}

		/// <summary>
		/// Loaded from the provisioning engine on first use, then served from the wizard cache.
		/// Throws InternalErrorException when there is no engine connection or the user is not
		/// found.
		/// </summary>
		protected UserInfo OrginalUserInfo
		{
			get
			{
				object userInfoCached = GetFromCache("userInfoCacheKey");
				if(userInfoCached != null)
				{
					return (UserInfo)userInfoCached;
				}
				
				IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
				
				if(provEngine == null)
				{
					throw new InternalErrorException(_("MSGID_194"));
				}

                UserInfo info =
					provEngine.GetUserInfo(new UserKey(_userID));
				if (info==null) {
					throw new InternalErrorException(_("MSGID_1178"));
				}
				AddToCache("userInfoCacheKey", info);
				return info;
			}
		}

		/// <summary>
		/// Same caching pattern as OrginalUserInfo, looked up by SiteName.
		/// </summary>
		public SiteInfo SiteInfo
		{
			get
			{
				object siteInfoCached = GetFromCache("siteInfoCacheKey");
				if(siteInfoCached != null)
				{
					return (SiteInfo)siteInfoCached;
				}
				
				IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
				
				if(provEngine == null)
				{
					throw new InternalErrorException(_("MSGID_194"));
				}

                SiteInfo info =
					provEngine.GetSiteInfo(new OUKey(SiteName));
				if (info==null) {
					throw new InternalErrorException(_("MSGID_266"));
				}
				AddToCache("siteInfoCacheKey", info);
				return info;
			}
		}

		/// <summary>
		/// Cached services of the stored user. It goes through OrginalUserInfo, so it needs an
		/// existing user id.
		/// </summary>
		VirtualServiceUserInfo [] UserServices
		{
			get
			{
				object userInfoCached = GetFromCache("userSvcsCacheKey");
				if(userInfoCached != null)
				{
					return (VirtualServiceUserInfo []) userInfoCached;
				}
				VirtualServiceUserInfo[] info = OrginalUserInfo.Services;
				AddToCache("userSvcsCacheKey", info);
				return info;
			}
		}

        /// <summary>
        /// The services that can be selected for the user
        /// </summary>
        public override ComponentBundle[] Services
        {
            get
            {

                // Update mode offers the site's user-provisionable services that the user lacks
                // and whose CurrentStatus is true. Example: site services 1, 2 and 3, the user has
                // 2, and service 3 is inactive, so the result is [1]. Insert mode offers all
                // active provisionable services.
                if (Mode == WizardMode.Update)
                {
                    VirtualServiceUserInfo[] userinfolist = UserServices;
                    VirtualServiceInfo[] VSListIter = PluginManager.Instance.GetUserProvisionableServices(SiteInfo.Services);

                    ArrayList VSArrayListResult = new ArrayList();
                    ArrayList VSIDsInUser = new ArrayList();
                    foreach (VirtualServiceUserInfo u in userinfolist)
                    {
                        // Keeping a list of V-Service IDS present in the current user
                        VSIDsInUser.Add(u.ServiceID.ID);
                    }
                    foreach (VirtualServiceInfo V in VSListIter)
                    {
                        if (VSIDsInUser.Contains(V.ServiceID.ID))
                        {
                            // User has this service - dont show it !
                            // O.W it is added anyway in the siteadmin selectservice 
                        }
                        else
                        {
                            if (V.VirtualService.CurrentStatus)
                            {
                                VSArrayListResult.Add(V);

                            }
                        }
                    } // end of foreach
                    // Returns an empty array, not null, when nothing is offered, so callers can
                    // test Length.
                    if (VSArrayListResult.Count == 0)
                        return new VirtualServiceInfo[0];
                    else
                    {
                        return (VirtualServiceInfo[])(VSArrayListResult.ToArray(typeof(VirtualServiceInfo)));
                    }
                }
                else
                {
                    {
                        ArrayList arr = new ArrayList();
                        {
                            VirtualServiceInfo[] tmp = PluginManager.Instance.GetUserProvisionableServices(SiteInfo.Services);
                            foreach (VirtualServiceInfo V in tmp)
                            {
                                if (V.VirtualService.CurrentStatus)
                                {
                                    arr.Add(V);
                                }
                            }
                        }
                        if (arr.Count == 0)
                            return new VirtualServiceInfo[0];
                        else
                        {
                            return (VirtualServiceInfo[])(arr.ToArray(typeof(VirtualServiceInfo)));
                        }
                    }

                }
            } // end of services
        }



        /// <summary>
        /// Returns the list of enabled user plans
        /// </summary>
		public UserPlanInfo[] EnabledPlans
		{
			// Enabled plans, found by searching for Enabled equal to 1 and then cached. Throws
			// InternalErrorException when there is no engine connection or no list comes back.
			get
			{
				object plansCached = GetFromCache("plansCacheKey");
				if(plansCached != null)
				{
					return (UserPlanInfo[])plansCached;
				}
				
				IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
				
				if(provEngine == null)
				{
					throw new InternalErrorException(_("MSGID_194"));
				}

				SearchObject search = new SearchObject();
				search.AddComparison(new Comparison("Enabled",1));

				UserPlanInfoList userplanInfoList = 
					provEngine.GetUserTemplateInfoList(search);
				if (userplanInfoList == null) {
					throw new InternalErrorException( _("MSGID_131"));
				}
				AddToCache("plansCacheKey", userplanInfoList.plans);

				return userplanInfoList.plans;
			}
		}


	}
}
