/*
 * Wraps the SSL certificate work for a web site: listing, requesting, installing, assigning,
 * removing and uninstalling certificates, plus reading and setting the require-SSL flag. Most
 * methods build a new SSL.SSLManager for the given site name and index. GetSSLEnableSiteCertInfo,
 * the require-SSL pair and AssignOpenSSLDefaultCertificate use the manager created in Init, which
 * is either a local instance or a TCP remoting proxy. Certificate data arrives as hashtables that
 * MapFromHashTableToSSLCertificate turns into W3SVCSSLCertificate objects, which are then returned
 * as EDictionary values. Init must run before any method that uses these fields, because they stay
 * null until it does.
 */
using MinonexBackendLib;
using Minonex.Lib.Backend;
using SSL;

namespace Minonex.Services.w3svc.Backend
{
	#region SSLManager

	public class SSLBackend
	{
		public SSLBackend()
		{
		}

		/// <summary>
		/// Returns its argument unchanged, so wrapped message text passes through as is.
		/// </summary>
		public static string _(string str)
		{
			return str;
		}

		#region SSL Operation

		/// <summary>
		/// Set only by Init: the metabase root of the web service and the IP written into the
		/// secure bindings made by SSLAssignCertificateToSite.
		/// </summary>
		string m_w3svcPath, m_siteip;
		MinonexBackendLib.MinonexServiceBackend m_minonexServiceBackend;
		SSL.SSLManager m_SSLManager_RemoteObject;

		public void Init(string strServer, string strSiteip)
		{
			// The metabase path always names localhost; strServer only picks the host for the
			// remoting URLs below.
			m_w3svcPath = "IIS://localhost/" + W3SVCConstants.SERVICENAME;

			m_siteip = strSiteip;

			// In appliance mode both objects are created in-process; otherwise they are TCP
			// proxies on port 19638 of strServer.
			if (Minonex.WVH.Constants.APPLIANCE_MODE)
			{
				m_minonexServiceBackend = new MinonexBackendLib.MinonexServiceBackend();
				m_SSLManager_RemoteObject = new SSL.SSLManager();
			}
			else 
			{
				// The proxy is requested for the ServiceBackendInterface type and then cast to the
				// concrete MinonexServiceBackend class.
				m_minonexServiceBackend = (MinonexBackendLib.MinonexServiceBackend) System.Activator.GetObject(typeof(MinonexBackendLib.ServiceBackendInterface), "tcp://" + strServer + ":19638/MinonexServiceBackend");
				m_SSLManager_RemoteObject = (SSL.SSLManager) System.Activator.GetObject(typeof(SSL.SSLManager), "tcp://" + strServer + ":19638/SSLManager");
			}
		}

		/// <summary>
		/// To enumerate certificates from remote object
		/// </summary>
		/// <returns>The list of Certificate got from remote class</returns>
		public Minonex.Lib.WVH.EDictionary SSLEnumerateCertificateForSite(string strOrgName, int intSiteIndex)
		{	//only sitename and siteindex will be passed
			ActionLog.Info("MSGID_WVH_302342A", strOrgName);
			SSL.SSLManager objSSLManager = new SSL.SSLManager(strOrgName, intSiteIndex);

			// Each value in the returned table is itself a certificate property hashtable, and its
			// key is reused unchanged as the key in the result.
			System.Collections.Hashtable h_ht = objSSLManager.EnumerateCertForOrganization();
			System.Collections.ArrayList cert_arList = new System.Collections.ArrayList();
			Minonex.Lib.WVH.EDictionary result = new Minonex.Lib.WVH.EDictionary();

			foreach (string key in h_ht.Keys)
			{
				System.Collections.Hashtable cert_ht = (System.Collections.Hashtable) h_ht[key];
				Minonex.Services.w3svc.W3SVCSSLCertificate objCertificate = this.MapFromHashTableToSSLCertificate(cert_ht);
				cert_arList.Add(objCertificate);
				result.Add(key, objCertificate);
			}
			return result;
		}

		/// <summary>
		/// Function to get certificate details from key generate via give hashtable.
		/// </summary>
		/// <param name="strOrgName">Name of organization</param>
		/// <param name="intSiteIndex">Index of web site</param>
		/// <returns>Requetss string generated. To be supplied to certifying authority</returns>
		public string SSLGenerateRequest(Minonex.Lib.WVH.EDictionary ReqProps, string strOrgName, int intSiteIndex)
		{
			ActionLog.Info("MSGID_WVH_2A80A442", strOrgName);
			System.Collections.Hashtable certProps = new System.Collections.Hashtable();

			SSL.SSLManager objSSLManager = new SSL.SSLManager(strOrgName, intSiteIndex);

			Minonex.Services.w3svc.W3SVCSSLCertificate objSSLCertificate = (Minonex.Services.w3svc.W3SVCSSLCertificate) Minonex.Lib.WVH.EDictionary.EDictionary2Class(ReqProps, new Minonex.Services.w3svc.W3SVCSSLCertificate());

			// These key names mirror those read by MapFromHashTableToSSLCertificate: Company goes
			// to "Organization", Organization to "OrgUnit" and City to "Location", so both methods
			// must change together.
			certProps.Add("Country", objSSLCertificate.CountryCode);
			certProps.Add("State", objSSLCertificate.State);
			certProps.Add("Location", objSSLCertificate.City);
			certProps.Add("Email", objSSLCertificate.Email);
			certProps.Add("Organization", objSSLCertificate.Company);
			certProps.Add("OrgUnit", objSSLCertificate.Organization);
			certProps.Add("CommonName", objSSLCertificate.CommonName);

			return objSSLManager.GenRequest(certProps);
		}	

		/// <summary>
		/// This functions returns the certificate applied to the site.
		/// </summary>
		/// <param name="strOrgName">Name of organization</param>
		/// <param name="intSiteIndex">Index of web site</param>
		/// <returns>Certificate info details for the site</returns>
		public Minonex.Lib.WVH.EDictionary SSLGetSiteCertInfo(string strOrgName, int intSiteIndex)
		{
			ActionLog.Info("MSGID_WVH_247F7E65", strOrgName);
			SSL.SSLManager objSSLManager = new SSL.SSLManager(strOrgName, intSiteIndex);

			System.Collections.Hashtable h_ht = objSSLManager.GetSiteCertInfo();
			return Minonex.Lib.WVH.EDictionary.Class2EDictionary(this.MapFromHashTableToSSLCertificate(h_ht));
		}

		public void SSLAssignCertificateToSite(byte[] KeyId, int intSiteIndex, string strSiteName)
		{
			ActionLog.Info("MSGID_WVH_2C1AE3A4", strSiteName);
			SSL.SSLManager objSSLManager = new SSL.SSLManager(strSiteName, intSiteIndex);

			// The certificate is attached before the bindings are written, so a failure here
			// leaves the metabase untouched.
			objSSLManager.AssignCertToSite(KeyId);

			// Port 443 with an empty host header, for example "<siteip>:443:".
			string secureBindingStr = m_siteip + ":443:";
			string vsitepath = m_w3svcPath + "/" + intSiteIndex.ToString();

			System.Collections.ArrayList arList = new System.Collections.ArrayList();
			arList.Add(secureBindingStr);

			// The single binding is written as the site's SecureBindings list.
			m_minonexServiceBackend.ArrayList2Bindings("w3svc", intSiteIndex, arList, "SecureBindings");
			// Sets the flag on the site node itself, while SSLRemoveCertificateFromSite resets it
			// on the site's /ROOT node.
			m_minonexServiceBackend.SetProperty(vsitepath, "AccessSSLFlags", 8);
		}
		
		/// <summary>
		/// This function Maps hash table from certificate object.
		/// </summary>
		/// <param name="CertProps">Hashtable to storing certificate value details</param>
		/// <returns>Objects of W3SVCSSLCertificate </returns>
		public Minonex.Services.w3svc.W3SVCSSLCertificate MapFromHashTableToSSLCertificate(System.Collections.Hashtable CertProps)
		{
			Minonex.Services.w3svc.W3SVCSSLCertificate objCertificate = new Minonex.Services.w3svc.W3SVCSSLCertificate();

			// Casting a missing key yields null, so absent text fields simply stay null.
			objCertificate.City = (string) CertProps["Location"];
			objCertificate.CommonName = (string) CertProps["CommonName"];
			objCertificate.Company = (string) CertProps["Organization"];
			objCertificate.CountryCode = (string) CertProps["Country"];
			objCertificate.Email = (string) CertProps["Email"];
			objCertificate.Organization = (string) CertProps["OrgUnit"];
			objCertificate.State = (string) CertProps["State"];
			objCertificate.Issuer = (string) CertProps["Issuer"];

			// Each array must hold at least six values in the order year, month, day, hour,
			// minute, second; a missing key gives null and fails at the indexing below, and
			// out-of-range parts make the DateTime constructor throw.
			int[] intTimeNotBefore = (int[]) CertProps["TimeNotBefore"];
			int[] intTimeNotAfter = (int[]) CertProps["TimeNotAfter"];

			System.DateTime dtValidFrom = new System.DateTime(intTimeNotBefore[0], intTimeNotBefore[1], intTimeNotBefore[2], intTimeNotBefore[3], intTimeNotBefore[4], intTimeNotBefore[5]);
			System.DateTime dtValidTill = new System.DateTime(intTimeNotAfter[0], intTimeNotAfter[1], intTimeNotAfter[2], intTimeNotAfter[3], intTimeNotAfter[4], intTimeNotAfter[5]);

			// ToLongDateString keeps only the date, formatted in the current culture, so the time
			// of day is lost.
			objCertificate.ValidFrom = dtValidFrom.ToLongDateString();
			objCertificate.ValidTill = dtValidTill.ToLongDateString();

			// The raw key id is kept so callers can pass it back to SSLAssignCertificateToSite or
			// SSLUninstallCertificate.
			objCertificate.KeyId = (byte[]) CertProps["KeyId"];

			return objCertificate;
		}
		
		/// <summary>
		/// To install certificate from given certificat text file.
		/// </summary>
		/// <param name="CertificteText">Text of certificate to be installed</param>
		/// <param name="strOrgName">Organization name</param>
		/// <param name="intSiteIndex">Index of web site</param>
		public void SSLInstallCertForSite(string CertificteText, string strOrgName, int intSiteIndex, string strPath)
		{
			ActionLog.Info("MSGID_WVH_1481DD87", strOrgName);
			SSL.SSLManager objSSLManager = new SSL.SSLManager(strOrgName, intSiteIndex);

			// strPath is a directory; for example "D:\certs" becomes "D:\certs\SSLCert.cer".
			strPath  +="\\SSLCert.cer";
			objSSLManager.InstallCertForOrganization(CertificteText, strPath);
		}
		
		/// <summary>
		/// This function removes a certificate from site.
		/// </summary>
		/// <param name="strOrgName">Name of Organization</param>
		/// <param name="intSiteIndex">Index of web site</param>
		public void SSLRemoveCertificateFromSite(string strOrgName, int intSiteIndex)
		{
			ActionLog.Info("MSGID_WVH_CC13789", strOrgName);
			SSL.SSLManager objSSLManager = new SSL.SSLManager(strOrgName, intSiteIndex);

			objSSLManager.RemoveCertFromSite();
			string vsitepath = m_w3svcPath + "/" + intSiteIndex.ToString();
			// Clears the bindings on the site node and then resets the SSL access flags on its
			// /ROOT node.
			m_minonexServiceBackend.SetProperty(vsitepath, "SecureBindings", "");
			m_minonexServiceBackend.SetProperty(vsitepath + "/ROOT", "AccessSSLFlags", 0);
		}

		public Minonex.Lib.WVH.EDictionary GetSSLEnableSiteCertInfo(object siteName, object siteIndex)
		{
			ActionLog.Info("MSGID_WVH_36A3FFD9", siteName.ToString());
			string strOrgName = siteName.ToString();
			// Convert.ToInt32 accepts boxed numbers or numeric strings; a null siteName fails at
			// ToString above.
			int intSiteIndex = System.Convert.ToInt32(siteIndex);

			// The shared manager holds the selected site, so SetSiteInfo must come before
			// GetSiteCertInfo.
			m_SSLManager_RemoteObject.SetSiteInfo(strOrgName, intSiteIndex);
			System.Collections.Hashtable h_ht = m_SSLManager_RemoteObject.GetSiteCertInfo();

			return Minonex.Lib.WVH.EDictionary.Class2EDictionary(this.MapFromHashTableToSSLCertificate(h_ht));
		}
		
		/// <summary>
		/// Only the bindings are cleared; the certificate and the SSL flags are left as they are.
		/// </summary>
		public void SSLUninstallDefaultCertificate(int intSiteindex)
		{
			string vsitepath = m_w3svcPath + "/" + intSiteindex.ToString();
			m_minonexServiceBackend.SetProperty(vsitepath, "SecureBindings", "");
		}

		public void SSLUninstallCertificate(byte[] KeyId, string strOrgName, int intSiteIndex, string strPath)
		{
			ActionLog.Info("MSGID_WVH_3191BC59", strOrgName);
			SSL.SSLManager objSSLManager = new SSL.SSLManager(strOrgName, intSiteIndex);

			strPath += "\\SSLCert.cer";
			objSSLManager.UnInstallCertForOrganization(KeyId, strPath);
		}

		public bool GetRequiresSSLFlag(string strSitename, int intIndex)
		{
			// RequireSSL reads the site chosen by SetSiteInfo, so this call must come first.
			m_SSLManager_RemoteObject.SetSiteInfo(strSitename, intIndex);
			return  m_SSLManager_RemoteObject.RequireSSL;
		}

		public void AssignOpenSSLDefaultCertificate(int intIndex, string strHomedir, System.Collections.Hashtable orgconfig, string strSiteip)
		{
			m_SSLManager_RemoteObject.AssignOpenSSLDefaultCertificate(intIndex, strHomedir, orgconfig);
			string securebstr ="";

			string sitepath = m_w3svcPath + "/" + intIndex;
			// Uses the strSiteip argument rather than the IP stored by Init.
			securebstr = strSiteip + ":443:";
			m_minonexServiceBackend.SetProperty(sitepath, "SecureBindings", securebstr);
		}

		public void SetRequiresSSLFlag(bool newFlag, string strSitename, int intIndex)
		{
			m_SSLManager_RemoteObject.SetSiteInfo(strSitename, intIndex);
			// Setting the property writes the flag for the site selected by the preceding
			// SetSiteInfo.
			m_SSLManager_RemoteObject.RequireSSL = newFlag;
		}
		#endregion
	}
	#endregion
}
