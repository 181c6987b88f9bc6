/*
 * Manages reseller accounts through the backend provisioning engine. Every public operation first
 * logs in as Administrator with the shared command-line credentials, then passes the request node
 * to a helper. createReseller saves a new reseller with its admin user, deleteReseller removes one
 * by short name, and getInfoReseller prints its details, capacity and usage. UpdateResellerItems
 * changes the admin user, the contact fields and the WebHosting capacity. Export and Import only
 * log in. Request values are read through Operation.GetPropertyValue, and failures surface as
 * console messages or as exceptions thrown to the caller.
 */
using System;
using System.Collections;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.Backend;
using Minonex.Client;
using Minonex.WVH;
using Minonex.ResourceManager;
using System.Security.Cryptography;

namespace Minonex.WinPro.CLI
{
	/// <summary>
	///		Summary description for ResObject.
	/// </summary>
	public class ResObject : IObjectOperations
	{
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ResObject()
		{
		}
		#endregion
		
		#region Provision
		public void Provision(EXMLNode root)
		{
			LocalLog.Log("Inside Provision");

			string username = Operation.UserName;			
			string userpass = Operation.UserPass;

			LoginRole[] roles = new LoginRole[] {LoginRole.Administrator};
			// Logging in comes first so that the backend calls made by createReseller run under
			// this session.
			Backend.LogIn(username, userpass, roles);
			
			LocalLog.Log("login done");
			createReseller(root);
			LocalLog.Log("reseller created");

		}
		#endregion
		
		#region Destroy
		public void Destroy(EXMLNode root)
		{
			string username = Operation.UserName;			
			string userpass = Operation.UserPass;
			
			LoginRole[] roles = new LoginRole[] {LoginRole.Administrator};
			Backend.LogIn(username, userpass, roles);

			LocalLog.Log("login done");

			deleteReseller(root);

			LocalLog.Log("reseller deleted");
		}
		#endregion
		
		#region UpdateItems
		public void UpdateItems(EXMLNode root)
		{
			string username = Operation.UserName;			
			string userpass = Operation.UserPass;

			LoginRole[] roles = new LoginRole[] {LoginRole.Administrator};
			Backend.LogIn(username, userpass, roles);

			LocalLog.Log("Update started");

			// UpdateResellerItems performs its own login as well, so the session is opened twice
			// on this path.
			UpdateResellerItems(root);

			LocalLog.Log("Update done");			
		}
		#endregion 

		#region GetInfo
		public void GetInfo(EXMLNode root)
		{
			string username = Operation.UserName;			
			string userpass = Operation.UserPass;
			LoginRole[] roles = new LoginRole[] {LoginRole.Administrator};
			Backend.LogIn(username, userpass, roles);
			LocalLog.Log("login done");
			getInfoReseller(root);
		}
		#endregion

		#region Export
		public void Export(EXMLNode root)
		{
			string username = Operation.UserName;			
			string userpass = Operation.UserPass;
			
			LoginRole[] roles = new LoginRole[] {LoginRole.Administrator};
			Backend.LogIn(username, userpass, roles);
			
			// Export stops after login; no reseller data is written out.
			LocalLog.Log("login done");
		}
		#endregion

		#region Import
		public void Import(EXMLNode root)
		{
			string username = Operation.UserName;			
			string userpass = Operation.UserPass;
			
			LoginRole[] roles = new LoginRole[] {LoginRole.Administrator};
			Backend.LogIn(username, userpass, roles);
			
			// Import likewise stops after login and reads nothing from the request.
			LocalLog.Log("login done");
		}
		#endregion
        
		#region createReseller
		public void createReseller(EXMLNode root)
		{
			EXMLNode resxmlinfo = root.GetElement("generalinfo");
			EXMLNode adminuser = root.GetElement("admin");
			// The reseller fields come from the generalinfo node and the admin account from the
			// admin node; the admin is enabled before the reseller object is built.
			ResellerData newreseller = new ResellerData(resxmlinfo);
			UserData newresuser = new UserData(adminuser);
			newresuser.Enabled = true;
			
			string templatename = Operation.GetPropertyValue(resxmlinfo,"TemplateName");
			ResellerObject newresellerobj = new ResellerObject(templatename, newreseller, newresuser);

			// Administrative access and services are switched on in the reseller data just before
			// the save.
			newreseller.AdministrativeAccess = true;
			newreseller.EnableServices = true;

			/* Save admin in DB */
			newresellerobj.Save();
		}
		#endregion

		#region deleteReseller
		public void deleteReseller(EXMLNode root)
		{
			string resShortName = Operation.GetPropertyValue(root, "ShortName");
			// The reseller is looked up by the ShortName property of the request root itself, not
			// of a generalinfo child.
			Backend.ProvEngine.DeleteReseller(new OUKey(resShortName), true);
		}
		#endregion

		#region getInfoReseller
		public void getInfoReseller(EXMLNode root)
		{
			string resShortName = Operation.GetPropertyValue(root, "ShortName");
			ResellerInfo resInfo = new ResellerInfo();
			try
			{
				// A failed lookup is only logged; the method then continues with the empty
				// ResellerInfo built above.
				resInfo = Backend.ProvEngine.GetResellerInfo(new OUKey(resShortName));
			}
			catch(Exception e2)
			{
				LocalLog.Log(string.Format("Could not obtain reseller info. Please verify the shortname.{0}", e2.Message));
			}
			// The usage summary fetched here is printed last, as totals per kind.
			EDictionary createddict = Backend.ProvEngine.GetResellerUsageSummary(new OUKey(resShortName));
			ResellerServiceInfo[] resServiceList = Backend.ProvEngine.GetResellerCapacity(new OUKey(resShortName), null);
			ResellerData r = resInfo.Reseller;
			// General details are gathered under fixed lower-case keys and printed by
			// Operation.writeOutPut.
			Hashtable sysInfo = new Hashtable();
			sysInfo.Add("displayname", r.DisplayName);
			sysInfo.Add("domain", r.Name);
			sysInfo.Add("shortname", r.ShortName);
			sysInfo.Add("contactname", r.ContactName);
			sysInfo.Add("email", r.ContactEmail);
			sysInfo.Add("phone", r.ContactPhone);
			Console.WriteLine("*********general Reseller Info**********");
			Operation.writeOutPut(sysInfo);
			Console.WriteLine("*********   Service Info   **********");
			foreach ( ResellerServiceInfo svcinfo in resServiceList )
			{
				Hashtable properties = new Hashtable();
				properties = (Hashtable)svcinfo.Data.config;
				Console.WriteLine(svcinfo.Name);
				Operation.writeOutPut(properties) ;
				Console.WriteLine("");
				// For display, an infinite quota shows its limit as "Unlimited" and a null
				// sub-allocation shows as "0", giving lines such as "Q->  sold 0, limit Unlimited,
				// usage 5". Only the fetched objects change; nothing is saved back.
				for(int i = 0; i <svcinfo.Quotas.Length; i++)
				{
					if(svcinfo.Quotas[i].isFinite.ToString() == "False")
					{
						svcinfo.Quotas[i].limit = "Unlimited";
					}
					if(svcinfo.Quotas[i].subAllocated == null)
					{
						svcinfo.Quotas[i].subAllocated = "0";
					}
					Console.WriteLine(svcinfo.Quotas[i].quotaTypeData.name + "->  sold " + svcinfo.Quotas[i].subAllocated + ", limit " +  svcinfo.Quotas[i].limit + ", usage " + svcinfo.Quotas[i].usage );
				}
				Console.WriteLine("");
				Console.WriteLine("*********   Component Info   *********");
				// Each component of the service is numbered from zero, and its quotas are printed
				// with the same substitutions.
				for(int j = 0; j <svcinfo.ServiceComponents.Length; j++)
				{
					Hashtable component = new Hashtable();
					component = (Hashtable)svcinfo.ServiceComponents[j].config;
					Console.WriteLine("[" + j +"] Component " + svcinfo.ServiceComponents[j].UID );
					for(int i = 0; i <svcinfo.ServiceComponents[j].Quotas.Length; i++)
					{
						if(svcinfo.ServiceComponents[j].Quotas[i].isFinite.ToString() == "False")
						{
							svcinfo.ServiceComponents[j].Quotas[i].limit = "Unlimited";
						}
						if(svcinfo.ServiceComponents[j].Quotas[i].subAllocated == null)
						{
							svcinfo.ServiceComponents[j].Quotas[i].subAllocated = "0";
						}
						Console.WriteLine(svcinfo.ServiceComponents[j].Quotas[i].quotaTypeData.name + "->  sold " + svcinfo.ServiceComponents[j].Quotas[i].subAllocated + ", limit " +  svcinfo.ServiceComponents[j].Quotas[i].limit + ", usage "+ svcinfo.ServiceComponents[j].Quotas[i].usage) ;
					}
					Console.WriteLine("");
				}
			}
			{
				Hashtable hashProp = new Hashtable();
				// The summary is treated as a Hashtable so that entries can be removed before the
				// totals are listed.
				hashProp=(Hashtable)createddict;
				// Remove Resellers from Hashtable. It is dispalyd already.
				hashProp.Remove(hashProp["resellers"]);
				// Removing the "resellers" key keeps that entry out of the totals printed below,
				// each shown as "Total key created : [value]".
				hashProp.Remove("resellers");
				foreach(System.Collections.DictionaryEntry item in hashProp )
				{
					Console.WriteLine("Total " + item.Key + " created : [" + item.Value + "]");
				}
			}
		}
		#endregion

		#region UpdateResellerItems
		/// <summary>
		/// Applies an update request. The optional admin node changes the reseller admin user,
		/// generalinfo supplies contact fields, and the service node sets WebHosting capacity in
		/// the Base Pool. The service node's add attribute chooses add ("1"), revoke ("0") or set
		/// ("2"). A MissingPropertyException is rethrown as a new one, and any other failure is
		/// rethrown as a plain Exception without the original message.
		/// </summary>
		public void UpdateResellerItems(EXMLNode root)
		{
            try
            {
                EXMLNode resxmlinfo = root.GetElement("generalinfo");

                /* Moved service quota to "Service" node from property node of info node.
                 This is done to support quotas for multiple services. */
                EXMLNode service = root.GetElement("service");
                EXMLNode adminuser = root.GetElement("admin");


                // This is use check mandatory paramer is available or not
                try
                {
                    // The comparison only touches both nodes: calling ToString on a missing node
                    // throws, and the catch turns that into a MissingPropertyException.
                    if (resxmlinfo.ToString() != "" && service.ToString() != "")
                    {
                    }
                }
                catch
                {
                    LocalLog.Log(string.Format("tag generalinfo or service is abscent"));
                    throw new MissingPropertyException();
                }


                string resShortName = Operation.GetPropertyValue(resxmlinfo, "ShortName");
                ResellerInfo resInfo = new ResellerInfo();
                ResellerData newReseller = new ResellerData();
                // Get login Info & Login
                string username = Operation.UserName;
                string userpass = Operation.UserPass;

                LoginRole[] roles = new LoginRole[] { LoginRole.Administrator };
                Backend.LogIn(username, userpass, roles);

                // Update the admin password.
                try
                {
                    // The admin node is optional; when it is absent or empty, the admin user is
                    // left as it is.
                    if (adminuser != null && adminuser.ToString() != "")
                    {
                        UpdateAdminUserInfo(adminuser, resShortName);
                        LocalLog.Log("Successfully updated reseller admin info.");
                    }
                }
                catch (Exception e)
                {
                    // An admin update failure is rethrown with its message prefixed, and the outer
                    // catch then replaces it with a plain Exception.
                    throw new Exception("Could not update reseller admin info. " + e.Message);
                }
                // Get the info
                try
                {
                    // A failed lookup is only logged, and the update continues with the empty
                    // ResellerInfo built above.
                    resInfo = Backend.ProvEngine.GetResellerInfo(new OUKey(resShortName));
                }
                catch (Exception e2)
                {
                    LocalLog.Log(string.Format("Could not obtain reseller info. Please verify the shortname.{0}", e2.Message));
                }
                ResellerServiceInfo[] resServiceList = Backend.ProvEngine.GetResellerCapacity(new OUKey(resShortName), null);

                // Set reseller properties
                newReseller = GetxmlResellerData(resxmlinfo);
                // Only properties present in the request overwrite the stored contact fields; any
                // left null keep their current values.
                if (newReseller.ContactEmail != null)
                {
                    resInfo.Reseller.ContactEmail = newReseller.ContactEmail;
                }
                if (newReseller.ContactPhone != null)
                {
                    resInfo.Reseller.ContactPhone = newReseller.ContactPhone;
                }
                if (newReseller.ContactName != null)
                {
                    resInfo.Reseller.ContactName = newReseller.ContactName;
                }
                if (newReseller.DisplayName != null)
                {
                    resInfo.Reseller.DisplayName = newReseller.DisplayName;
                }
                Backend.ProvEngine.SetResellerData(new OUKey(resShortName), resInfo.Reseller);


                // set service capacity
                // Bandwidth calculations for BugFix #245855: Webpro CLI utility: allows reseller to have bandwidth of another service
                ResellerObject ro = new ResellerObject(resShortName);
                Hashtable servQuotas = new Hashtable();
                Hashtable capacityData = new Hashtable();
                // Capacity is read for the WebHosting service, version 2.0.0, in the Base Pool;
                // the set, add and revoke calls below use the same three values.
                servQuotas = ro.GetCapacity("WebHosting", "2.0.0", "Base Pool");

                Minonex.ResourceManager.QuotaData[] capacityQ = new Minonex.ResourceManager.QuotaData[1];
                ArrayList arrQuotaData = new ArrayList();
                bool setCustBandwidth = false;
                bool flag21x = false;

                // This is use to get information for defult value and quota type id.
                if (servQuotas.Count == 0)
                {
                    // When the reseller holds no capacity yet, a first quota is delegated. It uses
                    // the first quota type of the first quota group of the first service, with
                    // limit 1 in set mode ("2") and 1.2 otherwise. The reseller object is then
                    // rebuilt and its capacity read again; flag21x records that this seeding
                    // happened.
                    flag21x = true;
                    QuotaTypeData qtypedata;
                    QuotaGroupDetails bwGroup;

                    bwGroup = ro.sinfolist[0].QuotaGroups[0];
                    qtypedata = bwGroup.quotaTypes[0];
                    QuotaData qd = new QuotaData();
                    qd.quotaTypeId = qtypedata.id;
                    qd.quotaGroupId = bwGroup.quotaGroup.id;
                    if (service.GetAttribute("add") == "2")
                    {
                        qd.limit = 1;
                    }
                    else
                    {
                        qd.limit = 1.2;
                    }
                    qd.isFinite = true;
                    arrQuotaData.Add(qd);



                    // set defult value
                    capacityQ = (Minonex.ResourceManager.QuotaData[])arrQuotaData.ToArray(typeof(Minonex.ResourceManager.QuotaData));
                    PoolData pd = new PoolData(1);
                    QuotaGroupData storageGroupdata = new QuotaGroupData();
                    storageGroupdata.id = capacityQ[0].quotaGroupId;
                    Backend.ProvEngine.DelegateCapacity(pd, storageGroupdata, ((OUData)ro.resellerdata).OUID, capacityQ);

                    // Reload setting
                    ro = new ResellerObject(resShortName);
                    servQuotas = ro.GetCapacity("WebHosting", "2.0.0", "Base Pool");
                }// end if
                // This is user to set service capcity as per the service node.
                EXMLNode[] childProperties = service.GetElements("property");


                string proporeration = service.GetAttribute("add");
                string quotaname;
                foreach (EXMLNode child in childProperties)
                {
                    quotaname = child.GetAttribute("quota");
                    if (child.Text.Equals(""))
                    {
                        LocalLog.Log(string.Format("Could not obtain value for {0}.", quotaname));
                        throw new MissingPropertyException();
                    }
                    // After seeding, a Bandwidth value is reduced by the 1.2 already delegated,
                    // except for "-1" or set mode. In add mode, text "10" stores 8.8, so the
                    // seeded 1.2 and the added 8.8 sum to 10.
                    if ((quotaname == "Bandwidth") && (flag21x != false))
                    {
                        setCustBandwidth = true;
                        if (child.Text != "-1" & proporeration != "2")
                        {
                            capacityData[quotaname] = Convert.ToDouble(child.Text) - 1.2;
                        }
                        else
                        {
                            capacityData[quotaname] = Convert.ToDouble(child.Text);
                        }
                    }
                    else
                    {
                        capacityData[quotaname] = Convert.ToDouble(child.Text);
                    }
                }//foreach


                // This is applicable first time when reseller account u r not created full automatically
                if ((!setCustBandwidth))
                {
                    // When seeding happened but the request named no Bandwidth quota, Bandwidth is
                    // still sent: 0 in set mode and -1.2 otherwise, so an add cancels the 1.2
                    // seeded above.
                    if (flag21x)
                    {
                        if (proporeration == "2")
                        {
                            capacityData["Bandwidth"] = (int)0;
                        }
                        else
                        {
                            capacityData["Bandwidth"] = (double)-1.2;
                        }
                    }
                }

                // Set the capacity
                switch (service.GetAttribute("add"))
                {
                    // Any add value other than "0", "1" or "2" changes no capacity, but the
                    // reseller is still saved with the control panel enabled.
                    case "1":
                        ro.AddCapacity("WebHosting", "2.0.0", capacityData, "Base Pool");
                        break;
                    case "0":
                        ro.RevokeCapacity("WebHosting", "2.0.0", capacityData, "Base Pool");
                        break;
                    case "2":
                        ro.SetCapacity("WebHosting", "2.0.0", capacityData, "Base Pool");
                        break;
                }
                ro.EnableControlPanel = true;
                ro.Save();
            }
            catch (MissingPropertyException)
            {
                throw new MissingPropertyException();
            }
            catch (Exception)
            {
                throw new Exception();
            }
		}
        #endregion

        #region Password Validation
        /// <summary>
        /// Rejects passwords that contain spaces or any character from the list below; a null
        /// password makes IndexOf throw.
        /// </summary>
        static void ValidateAdminPassword(string passwd)
		{
			if(passwd.IndexOf(" ") != -1)
			{
				throw new Exception("Password cannot contain spaces.");
			}

			string badChars = " `~!#^&*()|<>{}[];\"'";
			char[] checkCharArr = badChars.ToCharArray();
			if(passwd.IndexOfAny(checkCharArr) > -1)
			{
				throw new Exception("Password contains invalid characters.");
			}
		}

		/// <summary>
		/// Updates the reseller's admin user from the admin node. The user name must end with "@"
		/// and the short name, so "admin@res1" passes for reseller "res1". A missing email or
		/// display name falls back to the stored value, and the stored password is decrypted for
		/// comparison. Nothing is written unless the email, full name or password differs, and then
		/// the password is validated even when only another field changed.
		/// </summary>
		static void UpdateAdminUserInfo(EXMLNode admin, string resellerShortName)
		{
			UserData adminuser = new UserData(admin);
			string adminuserpasswd				= Operation.GetPropertyValue(admin, "Password");
			string adminusername				= Operation.GetPropertyValue(admin, "UserName");
			string adminuserfullname			= Operation.GetPropertyValue(admin, "DisplayName");
			string adminuseremail				= Operation.GetPropertyValue(admin, "Email");

			if(!adminusername.EndsWith("@" + resellerShortName)) //This will catch split case as well
			{
				throw new Exception("Incorrect user name");
			}

			UserInfo uinfo			= Backend.ProvEngine.GetAdminUserInfo(new UserKey(adminusername));
			string usercurrpwd		= Util.SimpleDecrypt(uinfo.User.EPassword, Util.USERPWD_KEY);

			if(adminuseremail == null)
			{
				adminuseremail = uinfo.User.Email;
			}
			if(adminuserfullname == null)
			{
				adminuserfullname = uinfo.User.FullName;
			}

			if((uinfo.User.Email != adminuseremail) || (uinfo.User.FullName != adminuserfullname) || (usercurrpwd != adminuserpasswd))
			{
				try
				{
					ValidateAdminPassword(adminuserpasswd);
				}
				catch(Exception ex)
				{
					throw new Exception(ex.Message);
				}
				uinfo.User.Email			= adminuseremail;
				uinfo.User.FullName			= adminuserfullname;

				// The display name is split on single spaces. "A B" sets first and last name, and
				// "A B C" also sets the middle name. Words past the third are dropped, and a
				// single word clears the middle and last name. With two words, the middle name
				// keeps its old value.
				string[] fullNameArr			= adminuserfullname.Split(' ');
				uinfo.User.FirstName			= fullNameArr[0];
				if(fullNameArr.Length > 1)
				{
					if(fullNameArr.Length > 2)
					{
						uinfo.User.MiddleName	= fullNameArr[1];
						uinfo.User.LastName		= fullNameArr[2];
					}
					else
					{
						uinfo.User.LastName		= fullNameArr[1];
					}
				}
				else
				{
					uinfo.User.MiddleName		= "";
					uinfo.User.LastName			= "";						
				}

				// The password is assigned only when it differs from the decrypted current one.
				if(usercurrpwd != adminuserpasswd)
				{
					uinfo.User.Password			= adminuserpasswd;
				}
				if(uinfo.User.UserDetails != null)
				{
					// Address and contact fields are copied from the stored details onto the user,
					// which is then serialized back into UserDetails so both stay in step.
					UserData userData			= MinonexFormatter.Deserialize(uinfo.User.UserDetails) as UserData;
					uinfo.User.Street			= userData.Street;
					uinfo.User.City				= userData.City;
					uinfo.User.State			= userData.State;
					uinfo.User.Country			= userData.Country;
					uinfo.User.Company 			= userData.Company;
					uinfo.User.Department		= userData.Department;
					uinfo.User.Office			= userData.Office;
					uinfo.User.Phone			= userData.Phone;
					uinfo.User.Description		= userData.Description;
					uinfo.User.POBox			= userData.POBox;
					uinfo.User.Zip				= userData.Zip;
					string serilaizedUserData	= MinonexFormatter.Serialize(uinfo.User);
					uinfo.User.UserDetails		= serilaizedUserData;
				}
				
				Backend.ProvEngine.SetAdminUserData(uinfo.User, null);
			}
		}
		#endregion

		#region GetxmlResellerData
		public ResellerData GetxmlResellerData(EXMLNode resxmlinfo)
		{
			ResellerData resdata = new ResellerData();
			// Any exception while reading is swallowed: fields read before it keep their values,
			// and the rest stay at their defaults.
			try
			{
				resdata.DisplayName = Operation.GetPropertyValue(resxmlinfo, "DisplayName");
				resdata.ContactName = Operation.GetPropertyValue(resxmlinfo, "ContactName");
				resdata.ContactEmail = Operation.GetPropertyValue(resxmlinfo, "ContactEmail");
				resdata.ContactPhone = Operation.GetPropertyValue(resxmlinfo, "ContactPhone");
			}
			catch(Exception)
			{

			}
			return resdata;
		}
		#endregion

		#region getnodehashtable
		/// <summary>
		/// Maps each property child's name attribute to its text; Hashtable.Add throws
		/// ArgumentException on a repeated name.
		/// </summary>
		public Hashtable getnodehashtable(Minonex.Lib.WVH.EXMLNode root)
		{
			Hashtable resproerty = new Hashtable();
			EXMLNode[] childProperties = root.GetElements("property");
			foreach(EXMLNode child in childProperties)
			{
				resproerty.Add(child.GetAttribute("name"), child.Text);
			}
			return resproerty;
		}
		#endregion
	}
}
