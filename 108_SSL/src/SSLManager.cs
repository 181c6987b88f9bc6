/*
 * Wraps certificate and SSL setup for one organization and web site, passing most work to a new
 * CertificateManager.CertManager made in each call. The organization name and site id are set by
 * the constructor or SetSiteInfo. Organization-level methods throw when the name is null, and
 * site-level methods throw when the id is 0. Reseller methods need neither. It can also build a
 * self-signed default certificate by running openssl, and it reads or sets a site root's
 * SSL-required flag through the IIS directory provider. Deriving from MarshalByRefObject lets
 * callers in another application domain reach it through a proxy.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.DirectoryServices;

namespace SSL
{	
	public class SSLManager: MarshalByRefObject {
		private const int SHA1 = 0x8004;
		
		private const int CRYPT_MACHINE_KEYSET = 0x00000020;
	 	private const int CERT_SYSTEM_STORE_LOCAL_MACHINE = 0x00020000;
		
		private const int CRYPT_EXPORTABLE = 0x00000001;     // CRYPT_EXPORTABLE 
		private const int KEY_LENGTH = 1024;       // key length is 1024 bits = 128 bytes
		const int AT_KEYEXCHANGE  = 1;
		const int PROV_RSA_FULL  = 1;

		private const string UsageServerAuthentication = "1.3.6.1.5.5.7.3.1";

		private string Organization;
		private int Id;

        /// <summary>
        /// Returns its argument unchanged, so every exception below carries the raw message id as
        /// its text.
        /// </summary>
        public static string _(string str){
            return str;
        }
	    /// <summary>
	    /// Every Import and Export method calls this, so none of them returns normally.
	    /// </summary>
	    private void notimplemented() {
		    throw new Exception(_("MSGID_WVH_2504AC40"));
	    }
		
		public SSLManager( string OrganizationName, int SiteID) 
		{
			// A site id of 0 is refused because the other members read 0 as "no site bound".
			if(OrganizationName == null || SiteID == 0) {
				throw new Exception(_("MSGID_WVH_288D73E6"));
			}
			this.Organization = OrganizationName;
			this.Id = SiteID;
		}
		
		// This is for a reseller managing certs at the reseller level
		public SSLManager() {
			// With a null name and a zero id, the organization and site methods throw until
			// SetSiteInfo binds this instance.
			this.Organization = null;
			this.Id = 0;
		}
		
		public void SetSiteInfo(string OrganizationName, int SiteID) {
			if(OrganizationName == null || SiteID == 0) {
				throw new Exception(_("MSGID_WVH_288D73E6"));
			}
			this.Organization = OrganizationName;
			this.Id = SiteID;
		}

		/// <summary>
		/// Builds the subject as quoted, semicolon-separated fields in the fixed order C, S, L, E,
		/// O, OU, CN. A missing key adds nothing, so only Country "US" gives
		/// C="US";S="";L="";E="";O="";OU="";CN="".
		/// </summary>
		public string GenRequest(Hashtable RequestProperties) {
			CertificateManager.CertManager darth = new CertificateManager.CertManager();
			string rdn = "";
			string request;
			
			rdn += "C=\"" + 	RequestProperties["Country"] + 
			       "\";S=\"" +	RequestProperties["State"] +
			       "\";L=\"" + 	RequestProperties["Location"] + 
			       "\";E=\"" + 	RequestProperties["Email"] + 
			       "\";O=\"" + 	RequestProperties["Organization"] + 
			       "\";OU=\"" + RequestProperties["OrgUnit"] + 
			       "\";CN=\"" + RequestProperties["CommonName"] + "\"";
			
			request = "-----BEGIN CERTIFICATE REQUEST-----\n";
			request += darth.GenerateRequest(rdn);
			// The end marker goes straight after GenerateRequest's output, and no newline is added
			// here.
			request += "-----END CERTIFICATE REQUEST-----";

            return request;
		}

		/// <summary>
		/// The certificate is accepted first, then written to CertFilePath, which is created or
		/// overwritten. Only then is that file path registered under the stored organization.
		/// </summary>
		public void InstallCertForOrganization(string CertContents, string CertFilePath) {
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			cm.AcceptCertificate(CertContents);

			StreamWriter sw = System.IO.File.CreateText(CertFilePath);
	    	sw.Write(CertContents);
	    	sw.Flush();
	    	sw.Close();

			cm.OrgRegisterCert(this.Organization, CertFilePath);

		}
		
		public void InstallCertForReseller(string CertContents) {
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			cm.AcceptCertificate(CertContents);
		}
        
        public void AssignDefaultCertificate(int siteID)
        {
            CertificateManager.CertManager cm = new CertificateManager.CertManager();
            cm.AssignDefaultCertificate(siteID);
        }
        
        /// <summary>
        /// Each external step waits for the last to exit because each reads files the one before it
        /// wrote: site.cnf, then the PEM files, then file.pfx.
        /// </summary>
        public void AssignOpenSSLDefaultCertificate(int siteID, string path, Hashtable OrgConfig)
        {
            // A double quote is refused because the path is wrapped in quotes inside the argument
            // strings below. A quote in it would end the argument early.
            if (path != null && path.IndexOf('"') >= 0)
            {
                throw new ArgumentException("Path contains invalid characters.", "path");
            }
            StreamWriter sw = File.CreateText(path + "\\site.cnf");
            sw.WriteLine("[req]");
            sw.WriteLine("default_bits           = 1024");
            sw.WriteLine("distinguished_name     = req_distinguished_name");
            sw.WriteLine("prompt                 = no");
            sw.WriteLine("output_password        = PASSWORD_PLACEHOLDER");
            sw.WriteLine("");
            sw.WriteLine("[ req_distinguished_name ]");
	    	// Each value is written with a format string, so a missing OrgConfig key leaves that
	    	// field empty.
	    	sw.WriteLine("C                      = {0}", OrgConfig["C"]);
		    sw.WriteLine("ST                     = {0}", OrgConfig["ST"]);
		    sw.WriteLine("L                      = {0}", OrgConfig["L"]);
		    sw.WriteLine("O                      = {0}", OrgConfig["O"]);
		    sw.WriteLine("OU                     = {0}", OrgConfig["OU"]);
		    sw.WriteLine("CN                     = {0}", OrgConfig["CN"]);
		    sw.WriteLine("emailAddress           = {0}", OrgConfig["emailAddress"]);
            sw.Close();
            
            string args;
            Process proc;
            // Generate certificate and private key
            args = "req -new -x509 -out \"" + path + "\\cacert.pem\" -keyout \"" + path + 
            		"\\cacertpvtkey.pem\" -days 1095 -config \"" + path + "\\site.cnf\"";
            // With prompt set to no, openssl takes the subject from site.cnf. It writes a
            // self-signed certificate to cacert.pem and its key to cacertpvtkey.pem, valid for
            // 1095 days.
            proc = Process.Start("openssl", args);
            proc.WaitForExit();

            // Pack certificate in a pfx file
            args = "pkcs12 -export -in \"" + path + "\\cacert.pem\" -inkey \"" + path + "\\cacertpvtkey.pem\" -out \"" + path + 
            		"\\file.pfx\" -name \"Minonex Default Site Certificate_" + siteID + "_" + "\" -password pass:PASSWORD_PLACEHOLDER -passin pass:PASSWORD_PLACEHOLDER";
            // This packs the certificate and key into file.pfx. The friendly name ends with the
            // site id and an underscore, so site 5 gives a name ending "_5_".
            proc = Process.Start("openssl", args);
            proc.WaitForExit();
            
            // Import Certificate
			args = "\"" + path + "\\file.pfx\" PASSWORD_PLACEHOLDER";
            // The importer is started by name with the pfx path and its password as arguments, so
            // it must be found from the working directory or the search path.
            proc = Process.Start("DefaultCertificateImporter.exe", args);
            proc.WaitForExit();
            
            // assign certificate to site
            CertificateManager.CertManager cm = new CertificateManager.CertManager();            
            // The site is assigned only after the importer has exited.
            cm.AssignDefaultCertificate(siteID);
        }

		public Hashtable EnumerateCertForOrganization() {
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			if(this.Organization == null) {
				throw new Exception(_("MSGID_WVH_18CAF69D"));
			}
			return cm.EnumCerts(this.Organization);
		}

		public Hashtable EnumerateCertForReseller() {
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			return cm.EnumCerts();
		}
		
		public Hashtable GetSiteCertInfo(int SiteId) {
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			return cm.GetSiteCertInfo(SiteId);
		}

		/// <summary>
		/// Uses the stored site id, while the overload above takes any id.
		/// </summary>
		public Hashtable GetSiteCertInfo() {
			if(this.Id == 0) {			
				throw new Exception(_("MSGID_WVH_1A6966E2"));
			}
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			return cm.GetSiteCertInfo(this.Id);
		}

		public void AssignCertToSite(byte[] KeyId) {
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			if(this.Id == 0) {			
				throw new Exception(_("MSGID_WVH_1A6966E2"));
			}
			cm.AssignCertToSite(this.Id, KeyId);
		}
		
		public void RemoveCertFromSite() {
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			if(this.Id == 0) {			
				throw new Exception(_("MSGID_WVH_1A6966E2"));
			}
			cm.RemoveCertFromSite(this.Id);
		}
		
		public void UnRegisterCertFromOrganization(byte[] KeyId) {
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			if(this.Organization == null) {
				throw new Exception(_("MSGID_WVH_18CAF69D"));
			}
			cm.OrgUnRegisterCert(this.Organization, KeyId);	
		}
        
		public void DeleteDefaultCertificate(string siteName)
		{
			CertificateManager.CertManager cm = new CertificateManager.CertManager();            
			cm.DeleteDefaultCertificate(siteName);			
        }

		/// <summary>
		/// The certificate is removed from the store first and the file second. A failed delete is
		/// ignored, so a missing or locked file does not fail the call.
		/// </summary>
		public void UnInstallCertForOrganization(byte[] KeyId, string certPath) {
			if(this.Organization == null) {
				throw new Exception(_("MSGID_WVH_18CAF69D"));
			}
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			cm.UnInstallCert(this.Organization, KeyId);
			// clean up the file
			try{
				FileInfo finfo = new FileInfo(certPath);
				finfo.Delete();
			}catch{
			}
		}

		public void UnInstallCertForReseller(byte[] KeyId) {
			CertificateManager.CertManager cm = new CertificateManager.CertManager();
			cm.UnInstallCert(KeyId);
		}
		
		public void ImportCertForOrganization(string Organization, string CertContents) {
			notimplemented();		
		}
		
		public void ImportCertForReseller(string CertContents) {
			notimplemented();
		}
		
		public string ExportCertForOrganization(string Organization, byte[] KeyId) {
			notimplemented();
			return "";
		}
		
		public string ExportCertForReseller(byte[] KeyId) {
			notimplemented();
			return "";
		}
		
		/// <summary>
		/// This reads the first AccessSSLFlags value of the site's ROOT node. It gives true only
		/// when that value equals 8 exactly, so 8 combined with other bits, such as 264, reads as
		/// false.
		/// </summary>
		public bool RequireSSL {
			get {		
				int flags=0;
				const int MD_ACCESS_SSL = 8;
				
				if(this.Id == 0) {
					throw new Exception(_("MSGID_WVH_1A6966E2"));
				}
				DirectoryEntry de = new DirectoryEntry("IIS://localhost/W3SVC/" + this.Id + "/ROOT");
				flags = (int) de.Properties["AccessSSLFlags"][0];
				if(flags == MD_ACCESS_SSL)
					return true;
				else
					return false;							
			}
			
			// This writes exactly 8 or 0 and replaces any other bits. CommitChanges is needed for
			// the Put to be stored. The id is checked after the flag is chosen, so it throws
			// either way when no site is bound.
			set {
				int flags=0;
				const int MD_ACCESS_SSL = 8;
				
				if(value)
					flags = MD_ACCESS_SSL;
				
				if(this.Id == 0) {
					throw new Exception(_("MSGID_WVH_1A6966E2"));
				}
				DirectoryEntry de = new DirectoryEntry("IIS://localhost/W3SVC/" + this.Id + "/ROOT");
				de.Invoke("Put", new object[] {"AccessSSLFlags", flags});
				de.CommitChanges();
			}
		}
	}
}
