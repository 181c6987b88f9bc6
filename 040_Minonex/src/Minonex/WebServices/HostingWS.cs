/*
 * Exposes SOAP web methods that let a Super or Reseller login export, import, add, update, delete
 * and read hosting sites, and let a Super login add, delete and update resellers. Each method
 * first builds the AuthInfo header from its own username and password arguments and then calls
 * VerifyLogin, so the header has to be set before that check runs. Site add and update turn flat
 * request objects into "generalinfo" and "admin" EXMLNode trees of named property elements. They
 * wrap these trees in SiteData and UserData and push them through a SiteObject whose WebHosting
 * 2.0.0 service config is read, changed and saved. Reseller update changes capacity in the "Base
 * Pool" of the WebHosting service through a ResellerObject, and first seeds a quota when that pool
 * is empty.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Security.Principal;
using System.Collections;
using Minonex.ResourceManager ;
using Minonex.Lib.WVH;
using Minonex.Lib.Backend;
using Minonex.WVH ;


namespace Minonex.WebServices 

{
	[WebService(Namespace="http://minonex.com/MinonexProvengine/")]
	internal partial class HostingWS : PEConnectionProxyWrapper
	{
		//EXPORT SITE ******************************************************************************************************************************
		[SoapHeader("AuthInfo")]
		[WebMethod]
		public void ExportSite(SiteExportImport[] exportimportoptions, string username, string password)
		{
			// AuthInfo is overwritten from the method arguments rather than taken from a SOAP
			// header sent by the caller, so VerifyLogin checks exactly these credentials.
			AuthInfo = new Minonex.WVH.AuthInfoHeader();
			AuthInfo.username = username;
			AuthInfo.password = password;
			
			// VerifyLogin receives the roles allowed to go on, here Super and Reseller; if it
			// throws, nothing below runs.
			VerifyLogin(LoginRole.Super,LoginRole.Reseller);
				
			ExportImportOptionsSite[] dataexport;
			
			// The true flag marks the conversion as being for export; ImportSite calls the same
			// helper with false.
			dataexport=_PrepareOrgEIData(exportimportoptions,true);
			
				
			// The whole converted options array is handed to ExportSites in one call, only after
			// the login check has passed.
			ExportSites(dataexport);
 			
		}

		//IMPORT SITE ******************************************************************************************************************************
		[SoapHeader("AuthInfo")]
		[WebMethod]
		public void ImportSite(SiteExportImport[] exportimportoptions, string username, string password)
		{
			AuthInfo = new Minonex.WVH.AuthInfoHeader();
			AuthInfo.username = username;
			AuthInfo.password = password;
			
			VerifyLogin(LoginRole.Super,LoginRole.Reseller);
				
			ExportImportOptionsSite[] dataexport;
			
			// Same conversion as ExportSite, but with false, so the helper prepares the options
			// for import.
			dataexport=_PrepareOrgEIData(exportimportoptions,false);
			
				
			ImportSites(dataexport);
 			
		}

		//DELETE SITE ******************************************************************************************************************************
		[ WebMethod ]
		[SoapHeader("AuthInfo")]
		public void DeleteSite(string siteshortname,string username, string password)
		{
			AuthInfo = new Minonex.WVH.AuthInfoHeader();
			AuthInfo.username = username;
			AuthInfo.password = password;

			VerifyLogin(LoginRole.Super,LoginRole.Reseller);
			
			// The short name is wrapped in an OUKey, and the call resolves to the (OUKey, bool)
			// overload rather than to this three-string web method.
			DeleteSite(new OUKey(siteshortname),true);
		}

		//Add Site *************************************************************************************************************************************	
		[ WebMethod ]
		[SoapHeader("AuthInfo")]
		public void AddSite(Site site,string username, string password)
		{
			AuthInfo = new Minonex.WVH.AuthInfoHeader();
			AuthInfo.username = username;
			AuthInfo.password = password;
			
			VerifyLogin(LoginRole.Super,LoginRole.Reseller);
			
			// Each property is a "property" element whose name attribute is the field name and
			// whose text is the value. A new node is created for each property because the
			// variable is reused after every node is appended to its parent.
			EXMLNode generalinfo, property, admin;

			generalinfo = new EXMLNode("generalinfo");
			property = new EXMLNode("property");

			property.AddAttribute("name","DisplayName");
			property.Text = site.DisplayName;
			generalinfo.AddElement(property);
			property = new EXMLNode("property");
			property.AddAttribute("name","Name");
			property.Text = site.Name;
			generalinfo.AddElement(property);
			property = new EXMLNode("property");
			property.AddAttribute("name","ShortName");
			property.Text = site.ShortName;
			generalinfo.AddElement(property);
			property = new EXMLNode("property");
			property.AddAttribute("name","TemplateName");
			property.Text = site.TemplateName;
			generalinfo.AddElement(property);
			property = new EXMLNode("property");
			property.AddAttribute("name","ContactEmail");
			property.Text = site.ContactEmail;
			generalinfo.AddElement(property);

			// The admin credentials go into a separate "admin" node, which becomes the site
			// administrator's UserData.
			admin = new EXMLNode("admin");
			property = new EXMLNode("property");
			property.AddAttribute("name","DisplayName");
			property.Text = site.AdminDisplayName;
			admin.AddElement(property);
			property = new EXMLNode("property");
			property.AddAttribute("name","UserName");
			property.Text = site.AdminUserName;
			admin.AddElement(property);
			property = new EXMLNode("property");
			property.AddAttribute("name","Password");
			property.Text = site.AdminPassword;
			admin.AddElement(property);
			property = new EXMLNode("property");
			property.AddAttribute("name","Email");
			property.Text = site.AdminEmail;
			admin.AddElement(property);
			
			SiteData siteproperties = new SiteData(generalinfo);
	
			// These flags are set on the parsed SiteData before it is handed to SiteObject.
			siteproperties.AdministrativeAccess = true;
			siteproperties.EnableServices = true;
			
			UserData siteadmin = new UserData(admin);
			siteadmin.Enabled = true;
			
			string TemplateName = site.TemplateName;

			// The SiteObject is built from the template name and both data objects; nothing is
			// stored until Save at the end, after the WebHosting config has been adjusted.
			SiteObject webhostingsiteobj = new SiteObject(TemplateName, siteproperties, siteadmin, this);
			// IpBased becomes the string "ipbased" or "namebased", and the chain below maps that
			// string back to bipbased.
			string ip="";
			if (site.IpBased)
				ip = "ipbased";
			else
				ip="namebased";
			string ipselection="";
			// selected stays true unless automatic IP choice is asked for. Example: IpBased true
			// with IpSelection "Auto" gives IsIpbased true, IPSelection false and ip "Auto";
			// IpBased false gives IsIpbased false, IPSelection true and ip "".
			bool selected = true;

			bool bipbased;
			if (ip.ToLower() == "namebased")
			{
				bipbased = false;
			}
			else if (ip.ToLower() == "ipbased")
			{
				bipbased = true;
				
					ipselection = site.IpSelection;
					if (ipselection != null && ipselection.ToLower() == "auto")
					{
						selected = false;
					}
					else
					{
						// An IP-based site with no IpSelection fails with MissingPropertyException
						// before anything is saved.
						if (ipselection == null)
						{
							throw new MissingPropertyException();
						}
						ipselection = ipselection.ToString();
					}
			}
			else
			{
				throw new MissingPropertyException();
			}		
			
				
			string servicename = "WebHosting";  
			string serviceversion = "2.0.0";
				
			// The WebHosting 2.0.0 config comes from the site object. Hashtable.Add throws
			// ArgumentException if the table already holds any of these three keys.
			Hashtable tbl = webhostingsiteobj.GetServiceConfig(servicename, serviceversion);
			tbl.Add("IPSelection", selected);
			tbl.Add("IsIpbased", bipbased);
			tbl.Add("ip", ipselection);
			// The changed table is written back before Save, so the site is stored with the three
			// IP entries.
			webhostingsiteobj.SetServiceConfig(servicename, serviceversion, tbl);
			
			webhostingsiteobj.Save();
		}


		//SITE UPDATE
		[WebMethod]
		[SoapHeader("AuthInfo")]
		public void UpdateSite(SiteForUpdate site, string username, string password)
		{	
			AuthInfo = new Minonex.WVH.AuthInfoHeader();
			AuthInfo.username = username;
			AuthInfo.password = password;
			
			VerifyLogin(LoginRole.Super,LoginRole.Reseller);

			// Every error is rethrown with only its message: MissingPropertyException keeps its
			// type, and any other exception becomes a plain Exception.
			try 
			{
				string shortname = site.ShortName;	

				// The trees mirror AddSite, but they carry ContactName and ContactPhone and leave
				// out Name and TemplateName.
				EXMLNode generalinfo, property, admin;

				generalinfo = new EXMLNode("generalinfo");
				property = new EXMLNode("property");

				property.AddAttribute("name","DisplayName");
				property.Text = site.DisplayName;
				generalinfo.AddElement(property);
				property = new EXMLNode("property");
				property.AddAttribute("name","ContactName");
				property.Text = site.ContactName;
				generalinfo.AddElement(property);
				//// Removing Name From Update
				property = new EXMLNode("property");
				property.AddAttribute("name","ShortName");
				property.Text = site.ShortName;
				generalinfo.AddElement(property);
				property = new EXMLNode("property");
				property.AddAttribute("name","ContactPhone");
				property.Text = site.ContactPhone;
				generalinfo.AddElement(property);
				property = new EXMLNode("property");
				property.AddAttribute("name","ContactEmail");
				property.Text = site.ContactEmail;
				generalinfo.AddElement(property);

				admin = new EXMLNode("admin");
				property = new EXMLNode("property");
				property.AddAttribute("name","DisplayName");
				property.Text = site.AdminDisplayName;
				admin.AddElement(property);
				property = new EXMLNode("property");
				property.AddAttribute("name","UserName");
				property.Text = site.AdminUserName;
				admin.AddElement(property);
				property = new EXMLNode("property");
				property.AddAttribute("name","Password");
				property.Text = site.AdminPassword;
				admin.AddElement(property);
				property = new EXMLNode("property");
				property.AddAttribute("name","Email");
				property.Text = site.AdminEmail;
				admin.AddElement(property);

				SiteData siteproperties = new SiteData(generalinfo);
				UserData siteadmin = new UserData(admin);

				string password1 = site.AdminPassword;
				string username1 = site.AdminUserName;
				string displayname = site.AdminDisplayName;
				string email= site.AdminEmail;
		
				//check user name is of the format xxxxxxxx@domainname.com
				if(!username1.EndsWith("@" + shortname))
				{
					throw new Exception("Incorrect user name");
				}

				// The stored admin record is loaded, and its encrypted password is decrypted with
				// the user password key so the plain value can be compared with the one sent.
				UserInfo fulluserinfo =GetAdminUserInfo(new UserKey(username1));

				string origpassword = Util.SimpleDecrypt(fulluserinfo.User.EPassword, Util.USERPWD_KEY);

				// The admin record is written back only when the e-mail, full name or password
				// differs from the stored one.
				if(fulluserinfo.User.Email != email || fulluserinfo.User.FullName != displayname || origpassword != password1)
				{
					fulluserinfo.User.Email= email;
					fulluserinfo.User.FullName= displayname;
					// The display name is split on single spaces. "Ann Lee" gives first name Ann
					// and last name Lee; "Ann B Lee" fills first, middle and last; one word clears
					// middle and last. With two words the old middle name stays as it was, and
					// words after the third are dropped.
					string[] displaynames = displayname.Split(' ');
					fulluserinfo.User.FirstName = displaynames[0];
					
					if(displaynames.Length > 1)
					{
						if(displaynames.Length > 2)
						{
							fulluserinfo.User.MiddleName = displaynames[1];
							fulluserinfo.User.LastName = displaynames[2];
						}
						else
						{
							fulluserinfo.User.LastName = displaynames[1];
						}
					}
					else
					{
						fulluserinfo.User.MiddleName = "";
						fulluserinfo.User.LastName = "";
					}
								
					// Password is assigned only when it changed.
					if(origpassword != password1)
					{
						fulluserinfo.User.Password = password1;
					}
							
					//as returned userdata has a userdetails object. Since this userdetails will be encoded again before adding porperties
					//to server it will be encoded twice, so make fields of user details field of userdata directly and then encode it
					if((fulluserinfo.User.UserDetails!=null)&&(fulluserinfo.User.UserDetails!=""))
					{
						UserData admindetails = MinonexFormatter.Deserialize(fulluserinfo.User.UserDetails) as UserData;
						fulluserinfo.User.Street = admindetails.Street;
						fulluserinfo.User.City = admindetails.City;
						fulluserinfo.User.State = admindetails.State;
						fulluserinfo.User.Country = admindetails.Country;
						fulluserinfo.User.Company = admindetails.Company;
						fulluserinfo.User.Department = admindetails.Department;
						fulluserinfo.User.Office = admindetails.Office;
						fulluserinfo.User.Phone = admindetails.Phone;
						fulluserinfo.User.Description = admindetails.Description;
						fulluserinfo.User.POBox = admindetails.POBox;
						fulluserinfo.User.Zip = admindetails.Zip;
						fulluserinfo.User.AlternateEMail = admindetails.AlternateEMail;
						fulluserinfo.User.SecretQuestion = admindetails.SecretQuestion;
						fulluserinfo.User.SecretAnswer = admindetails.SecretAnswer;
						fulluserinfo.User.PasswordRetrievalAttempts = admindetails.PasswordRetrievalAttempts;
						// The user is serialized after the copy, so UserDetails is rebuilt from
						// the current fields rather than nesting the old details string.
						string data = MinonexFormatter.Serialize(fulluserinfo.User);
						fulluserinfo.User.UserDetails = data;
					}
						
					SetAdminUserData(fulluserinfo.User,null);
				}

				
				// This SiteObject is created by short name before the contact fields change. It is
				// replaced by a fresh one further down before the new service config is set.
				SiteObject webhostingsiteobj = new SiteObject(shortname, this);

				SiteInfo siteinfo=new SiteInfo();
				// The stored site is read, and only contact e-mail, phone and name are replaced
				// with the values parsed back from the generalinfo tree. Other stored fields, such
				// as DisplayName, are written back as they were.
				siteinfo=GetSiteInfo(new OUKey(shortname));

				SiteData gg=new SiteData();
				gg=GetxmlSiteData(generalinfo);

				siteinfo.Site.ContactEmail=gg.ContactEmail;
				siteinfo.Site.ContactPhone=gg.ContactPhone;
 				siteinfo.Site.ContactName=gg.ContactName;

				SetSiteData(new OUKey(shortname),siteinfo.Site);

				string servicename = "WebHosting";  
				string serviceversion = "2.0.0";
				
				Hashtable tbl = webhostingsiteobj.GetServiceConfig(servicename, serviceversion);
				// The caller's webhosting settings are turned into the table that becomes the
				// whole WebHosting service config.
				Hashtable retConfigTable = GetWebHostingHT(site.webhosting);

				webhostingsiteobj = null;
				// The service config is set on a newly constructed SiteObject for the same short
				// name and saved before any component is touched.
				webhostingsiteobj = new SiteObject(shortname, this);

				webhostingsiteobj.SetServiceConfig(servicename, serviceversion, retConfigTable);
				webhostingsiteobj.Save();
				// The first pass handles only enabled components. One that checkifsvcPresent finds
				// in the siteinfo read earlier is updated only if its stored config is non-empty;
				// one not found is added with the table built from the request. Each change is
				// saved at once.
				foreach(SvcComps svc in site.webhosting.ServiceComponents)
				{
					string serviceComponentName = svc.Name;
					string serviceComponentVersion = svc.Version;
					Hashtable retSvcHtable = svc.Gethashtable();
					// The bool is mapped to "1" or "0" and compared as a string, and only those
					// two values can occur.
					string Enabled = "";
					if (svc.Enabled)
						Enabled="1";
					else
						Enabled="0";
					if(Enabled == "1")
					{
						bool result = checkifsvcPresent(siteinfo, serviceComponentName);
						if(result == true)
						{
							// get old config and update it
							Hashtable tbl1 = webhostingsiteobj.GetServiceComponentConfig(servicename, serviceversion, serviceComponentName, serviceComponentVersion);
							if(tbl1.Count > 0)
							{
								Hashtable getfinalTable = GetFinalTable(retSvcHtable, tbl1);
								webhostingsiteobj.SetServiceComponentConfig(servicename, serviceversion, serviceComponentName, serviceComponentVersion, tbl1);
								webhostingsiteobj.Save();
							}
						}
						else
						{
							// normal add services when service component is not present among existing service components
							webhostingsiteobj.AddServiceComponent(servicename, serviceversion, serviceComponentName , serviceComponentVersion, retSvcHtable);
							webhostingsiteobj.Save();			
						}
					}
				}
			//Remove old service components
				foreach(SvcComps svc in site.webhosting.ServiceComponents)
				{
					string serviceComponentName = svc.Name;
					string serviceComponentVersion = svc.Version;
					Hashtable retSvcHtable = svc.Gethashtable();
					string Enabled = "";
					if (svc.Enabled)
						Enabled="1";
					else
						Enabled="0";
					if(Enabled == "0")
					{
						webhostingsiteobj.RemoveServiceComponent(servicename, serviceversion, serviceComponentName, serviceComponentVersion);
						webhostingsiteobj.Save();												
					}					
				}
			}
				
			catch (MissingPropertyException e) 
			{
					// Only the message is carried over; the original stack trace is not kept in
					// the new exception.
					throw new MissingPropertyException(e.Message);
			}
			catch (Exception e) 
			{
					throw new Exception(e.Message);
			}
		}
		/////////////////////////////////////////////////////////////////////////
		// Get Site Information 
		/////////////////////////////////////////////////////////////////////////////
		[SoapHeader("AuthInfo")]
		[WebMethod]
		public SiteInformation GetSiteInfo(string siteshortname, string username, string password)
		{
			AuthInfo = new Minonex.WVH.AuthInfoHeader();
			AuthInfo.username = username;
			AuthInfo.password = password;
			
			VerifyLogin(LoginRole.Super,LoginRole.Reseller);	
		
			SiteInformation ss= new SiteInformation();
	
			string shortName =siteshortname;
			SiteInfo siteinfo=new SiteInfo();
			// The site is looked up by short name. Its SiteData fills the flat fields of the
			// result, and Name is exposed as DomainName.
			siteinfo=GetSiteInfo(new OUKey(shortName));
			
			SiteData siteData=siteinfo.Site;

			Hashtable hs = new Hashtable();

			ss.DisplayName=siteData.DisplayName;
			ss.DomainName=siteData.Name;
			ss.ShortName=siteData.ShortName;
			ss.ContactName=siteData.ContactName;
			ss.ContactEmail=siteData.ContactEmail;
			ss.ContactPhone=siteData.ContactPhone;
			ss.AdminUserName=siteData.AdminUserName;

			WebHostingInfo finalconfig;
			int count;
			string serviceComponentName;
			
			
			
			// One WebHostingInfo is built for each virtual service, but ss.webhosting is
			// overwritten on each pass, so the result holds the last service in siteinfo.Services.
			// With no services, webhosting keeps its default value.
			foreach(Minonex.WVH.VirtualServiceInfo vservice in siteinfo.Services)
			{
				finalconfig = new WebHostingInfo();
				finalconfig.Name=vservice.VirtualService.ServiceName ;
				finalconfig.Version=vservice.VirtualService.ServiceVersion ;
				finalconfig.SetConfig(vservice.VirtualService.config);
				
				for(count=0; count<vservice.VirtualServiceComponents.Length; count++)
				{
					serviceComponentName=vservice.VirtualServiceComponents[count].Name ;
					// Each known component name fills its matching typed field with name, version
					// and config. Names not listed here are ignored, and a repeated name
					// overwrites the earlier one.
					switch(serviceComponentName)
					{
						case "msdns" :
							msdnsinfo msdns = new msdnsinfo();
							msdns.Name=vservice.VirtualServiceComponents[count].Name ;
							msdns.Version=vservice.VirtualServiceComponents[count].Version ;
							msdns.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._msdnsinfo=msdns;
							break;
						case "msftpsvc" :
							msftpsvcinfo msftpsvc = new msftpsvcinfo();
							msftpsvc.Name=vservice.VirtualServiceComponents[count].Name ;
							msftpsvc.Version=vservice.VirtualServiceComponents[count].Version ;
							msftpsvc.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._msftpsvcinfo=msftpsvc;
							break;
						case "w3svc" :
							w3svcinfo w3svc = new w3svcinfo();
							w3svc.Name=vservice.VirtualServiceComponents[count].Name ;
							w3svc.Version=vservice.VirtualServiceComponents[count].Version ;
							w3svc.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._w3svcinfo=w3svc;
							break;
						case "frontpage" :
							frontpageinfo frontpage = new frontpageinfo();
							frontpage.Name=vservice.VirtualServiceComponents[count].Name ;
							frontpage.Version=vservice.VirtualServiceComponents[count].Version ;
							frontpage.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._frontpageinfo=frontpage;
							break;
						case "coldfusion" :
							coldfusioninfo coldfusion = new coldfusioninfo();
							coldfusion.Name=vservice.VirtualServiceComponents[count].Name ;
							coldfusion.Version=vservice.VirtualServiceComponents[count].Version ;
							coldfusion.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._coldfusioninfo=coldfusion;
							break;
						case "mysql" :
							mysqlinfo mysql = new mysqlinfo();
							mysql.Name=vservice.VirtualServiceComponents[count].Name ;
							mysql.Version=vservice.VirtualServiceComponents[count].Version ;
							mysql.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._mysqlinfo=mysql;
							break;
						case "mssql" :
							mssqlinfo mssql = new mssqlinfo();
							mssql.Name=vservice.VirtualServiceComponents[count].Name ;
							mssql.Version=vservice.VirtualServiceComponents[count].Version ;
							mssql.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._mssqlinfo=mssql;
							break;
						case "perl" :
							perlinfo perl = new perlinfo();
							perl.Name=vservice.VirtualServiceComponents[count].Name ;
							perl.Version=vservice.VirtualServiceComponents[count].Version ;
							perl.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._perlinfo=perl;
							break;
						case "php" :
							phpinfo php = new phpinfo();
							php.Name=vservice.VirtualServiceComponents[count].Name ;
							php.Version=vservice.VirtualServiceComponents[count].Version ;
							php.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._phpinfo=php;
							break;
						case "urchin" :
							urchininfo urchin = new urchininfo();
							urchin.Name=vservice.VirtualServiceComponents[count].Name ;
							urchin.Version=vservice.VirtualServiceComponents[count].Version ;
							urchin.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._urchininfo=urchin;
							break;
						case "webalizer" :
							webalizerinfo webalizer = new webalizerinfo();
							webalizer.Name=vservice.VirtualServiceComponents[count].Name ;
							webalizer.Version=vservice.VirtualServiceComponents[count].Version ;
							webalizer.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._webalizerinfo=webalizer;
							break;
						case "mail" :
							mailinfo mail = new mailinfo();
							mail.Name=vservice.VirtualServiceComponents[count].Name ;
							mail.Version=vservice.VirtualServiceComponents[count].Version ;
							mail.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._mailinfo=mail;
							break;
						case "filemanager" :
							filemanagerinfo filemanager = new filemanagerinfo();
							filemanager.Name=vservice.VirtualServiceComponents[count].Name ;
							filemanager.Version=vservice.VirtualServiceComponents[count].Version ;
							filemanager.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._filemanagerinfo=filemanager;
							break;
						case "odbc" :
							odbcinfo odbc = new odbcinfo();
							odbc.Name=vservice.VirtualServiceComponents[count].Name ;
							odbc.Version=vservice.VirtualServiceComponents[count].Version ;
							odbc.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._odbcinfo=odbc;
							break;
						case "powertools" :
							powertoolsinfo powertools = new powertoolsinfo();
							powertools.Name=vservice.VirtualServiceComponents[count].Name ;
							powertools.Version=vservice.VirtualServiceComponents[count].Version ;
							powertools.SetConfig(vservice.VirtualServiceComponents[count].config);
							finalconfig._powertoolsinfo=powertools;
							break;
					}
				}
				ss.webhosting=finalconfig;
			}
			return ss;
			
		}

		//Add Reseller **************************************************************************************************************************		
		[ WebMethod ]
		[SoapHeader("AuthInfo")]
		public void AddReseller(Reseller reseller,string username, string password)
		{
			AuthInfo = new Minonex.WVH.AuthInfoHeader();
			AuthInfo.username = username;
			AuthInfo.password = password;

			// Only a Super login may add, delete or update resellers.
			VerifyLogin(LoginRole.Super);

			ResellerData reselleradd;
			UserData resselleradmin;
			reselleradd = new ResellerData();
			reselleradd.DisplayName = reseller.DisplayName;				
			reselleradd.Name = reseller.Name;					
			reselleradd.ShortName = reseller.ShortName;				
			reselleradd.ContactPhone = reseller.ContactPhone;				
			reselleradd.ContactEmail = reseller.ContactEmail;				
			resselleradmin = new UserData();
			resselleradmin.FullName = reseller.FullName;
			resselleradmin.UserName = reseller.UserName;
			resselleradmin.Password = reseller.Password;
			resselleradmin.Email = reseller.Email;
			// The reseller's admin user is created enabled.
			resselleradmin.Enabled = true;
			string TemplateName = reseller.TemplateName;

			// The ResellerObject takes the template name, the reseller data and the admin user.
			// AdministrativeAccess and EnableServices are set on reselleradd after the object is
			// built and before Save.
			ResellerObject webhostingresellerobj = new ResellerObject(TemplateName, reselleradd, resselleradmin,this);
			
			reselleradd.AdministrativeAccess = true;
			reselleradd.EnableServices = true;
			webhostingresellerobj.Save();
		}

		
		//DELETE RESELLER********************************************************************************************************************************
		[ WebMethod ]
		[SoapHeader("AuthInfo")]
		public void DeleteReseller(string resellershortname,string username, string password)
		{
			AuthInfo = new Minonex.WVH.AuthInfoHeader();
			AuthInfo.username = username;
			AuthInfo.password = password;

			VerifyLogin(LoginRole.Super);
			
			// As in DeleteSite, the short name becomes an OUKey and the call goes to the (OUKey,
			// bool) overload.
			DeleteReseller(new OUKey(resellershortname),true);
		}

		//Reseller Update ****************************************************************************************************************************
		[WebMethod]
		[SoapHeader("AuthInfo")]
		public void UpdateReseller(ResellerForUpdate reseller, string username, string password)
		{
			AuthInfo = new Minonex.WVH.AuthInfoHeader();
			AuthInfo.username = username;
			AuthInfo.password = password;

			VerifyLogin(LoginRole.Super);
			
			try
			{
				string resellername = reseller.ShortName;
				ResellerInfo resellerinformation = new ResellerInfo();
				ResellerData reselleradd = new ResellerData();
				try
				{
					// A failed lookup is rethrown with a message asking to check the short name,
					// followed by the original message.
					resellerinformation=GetResellerInfo(new OUKey(resellername));
				}
				catch (Exception e) 
				{
					throw new Exception(string.Format("Could not obtain reseller info. Please verify the shortname.{0}", e.Message));
				}

				ResellerServiceInfo[] vservice= GetResellerCapacity(new OUKey(resellername),null);
				
				// Only contact e-mail, phone, name and display name are replaced; the other stored
				// reseller fields are written back unchanged.
				resellerinformation.Reseller.ContactEmail = reseller.ContactEmail;
				resellerinformation.Reseller.ContactPhone = reseller.ContactPhone;
				resellerinformation.Reseller.ContactName = reseller.ContactName;
				resellerinformation.Reseller.DisplayName = reseller.DisplayName;
				SetResellerData(new OUKey(resellername), resellerinformation.Reseller);

				ResellerObject roo = new ResellerObject(resellername, this);
				
				Hashtable getTable = new Hashtable();
				Hashtable final = new Hashtable();
				
				// Capacity is read from the "Base Pool" of WebHosting 2.0.0, and an empty table
				// means the reseller has no quota there yet.
				getTable = roo.GetCapacity("WebHosting","2.0.0","Base Pool");

				QuotaData[] quotarr = new QuotaData[1];

			
				ArrayList setArrayList = new ArrayList();
				bool bandwidthset = false;
				bool potDiff = false;
				EXMLNode[] vstable = GetServiceComponentsXMLNodes(reseller);
				// reseller.Add is compared as a string: "1" adds capacity, "0" revokes it, and any
				// other value, such as "2", sets it.
				string ad = reseller.Add.ToString();
					
				// When the pool is empty, a single quota is delegated for the first quota type of
				// the first quota group, with limit 1 when Add is "2" and 1.2 otherwise. The
				// object and its capacity are then reloaded, and potDiff records that this seed
				// was made.
				if(getTable.Count == 0)
				{
					potDiff = true;
					QuotaGroupDetails q = roo.sinfolist[0].QuotaGroups[0];
					QuotaTypeData qt = q.quotaTypes[0];    
					QuotaData data1 = new QuotaData();
					data1.quotaTypeId = qt.id;
					data1.quotaGroupId = q.quotaGroup.id;
					if (ad=="2")
						data1.limit = 1;
					else
						data1.limit = 1.2;
					data1.isFinite = true;
					setArrayList.Add(data1);
					quotarr = (QuotaData[])setArrayList.ToArray(typeof(QuotaData));
					PoolData p = new PoolData(1);
					QuotaGroupData q1 = new QuotaGroupData();
					q1.id = quotarr[0].quotaGroupId;
					DelegateCapacity(p, q1,  roo.resellerdata.OUID, quotarr);
			
					roo = new ResellerObject(resellername, this);
					getTable = roo.GetCapacity("WebHosting","2.0.0","Base Pool");
				}

				if(ad=="2")
				{
					// In set mode only nodes whose text is non-empty and has no comma are used,
					// each parsed as a double; the others are skipped. Text that is not a number
					// throws, and the error surfaces as a plain Exception.
					foreach(EXMLNode vsinner in vstable )
					{
						string quotaname = vsinner.GetAttribute("quota");
						if(vsinner.Text.IndexOf(',') < 0 && vsinner.Text != null && vsinner.Text != "")
						{	
						
							if(quotaname == "Bandwidth" && potDiff)
							{
								bandwidthset = true;
								final[quotaname] = Convert.ToDouble(vsinner.Text);
							}
							else
							{
								final[quotaname] = Convert.ToDouble(vsinner.Text);
							}
								
						}
					}
				}
				else
				{
					// In the other modes every node must have text, or MissingPropertyException is
					// thrown.
					foreach(EXMLNode vsinner in vstable )
					{
						string quotaname = vsinner.GetAttribute("quota");
							if(vsinner.Text.Equals(""))
							{
								throw new MissingPropertyException();
							}
						// After a fresh seed, a Bandwidth value other than -1 is lowered by 1.2.
						// For example, 10 is sent as 8.8, while -1 is passed as it is.
						if(quotaname == "Bandwidth" && potDiff)
						{
							bandwidthset = true;
							if(vsinner.Text != "-1")
							{
								final[quotaname] = Convert.ToDouble(vsinner.Text) - 1.2;		//Subtrated a MB. Add it						
							}
							else
							{
								final[quotaname] = Convert.ToDouble(vsinner.Text);
							}
						}
						else
						{
							final[quotaname] = Convert.ToDouble(vsinner.Text);
						}
								
					}
				}
				// If the pool was just seeded and no Bandwidth was sent, Bandwidth is still
				// included: 0 in set mode, -1.2 otherwise.
				if(!bandwidthset && potDiff)
				{
					if(ad=="2")
						final["Bandwidth"] = 0;
					else
						final["Bandwidth"] = -1.2;
				}
				if(ad=="1")
				{
					roo.AddCapacity("WebHosting","2.0.0",final,"Base Pool");
				}
				else if(ad=="0")
				{
						roo.RevokeCapacity("WebHosting","2.0.0",final,"Base Pool"); 
				}
				else
				{
				roo.SetCapacity("WebHosting","2.0.0",final,"Base Pool");
				}
				// The control panel flag is turned on, and a single Save follows the capacity
				// call.
				roo.EnableControlPanel = true;
				roo.Save();
			}
			catch(MissingPropertyException)
			{
				// MissingPropertyException is rethrown without its message; any other error
				// becomes a plain Exception carrying the original message.
				throw new MissingPropertyException();
			}
			catch (Exception e) 
			{
				throw new Exception(e.Message);
			}
		}
	}
}
