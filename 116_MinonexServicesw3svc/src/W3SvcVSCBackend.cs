/*
 * Client-side proxy for a site's web-hosting component: each public method forwards to the base
 * class's Invoke with an operation name and its arguments as an object array, then casts the
 * returned object to the expected type. Record-shaped data travels as EDictionary values, and the
 * SSL methods convert between EDictionary and W3SVCSSLCertificate with
 * EDictionary.Class2EDictionary and EDictionary2Class. No state is kept apart from the public
 * Config field, which this class never assigns.
 */
using System.Collections;

using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.w3svc
{
  public class W3SvcVSCBackend : VirtualServiceComponentBackendWrapper
  {
    /// <summary>
    /// Left for callers to set; W3svcOrgAdminPage treats a null value as a disabled service.
    /// </summary>
    public W3SvcVSCConfig Config;
    
    public W3SvcVSCBackend()
      : base() {
    }
    
    public string GetSiteName()
    {
      // The cast succeeds for a string or null result; any other returned type raises
      // InvalidCastException.
      string retval = (string)Invoke("GetSiteName");
      return (retval);
    }
    
    public EDictionary ListSubDomains()
    {
      EDictionary retval = (EDictionary)Invoke("ListSubDomains");
      return (retval);
    }
    
    public void CreateSubDomain(EDictionary data)
    {
      Invoke("CreateSubDomain", new object [] { data });
    }
    
    public void EditSubDomain(EDictionary data)
    {
      Invoke("EditSubDomain", new object [] { data });
    }
    
    public EDictionary GetSubDomainInfo(string metaid)
    {
      EDictionary retval = (EDictionary)Invoke("GetSubDomainInfo", new object [] { metaid });
      return (retval);
    }
    
    public void DeleteSubDomain(string metaid)
    {
      Invoke("DeleteSubDomain", new object [] { metaid });
    }
    
    public void AddHostHeader(EDictionary data)
    {
      Invoke("AddHostHeader", new object [] { data });
    }
    
    /// <summary>
    /// Sends the old record before the new one, in that order, as two separate arguments.
    /// </summary>
    public void EditHostHeader(EDictionary olddata, EDictionary newdata)
    {
      Invoke("EditHostHeader", new object [] { olddata, newdata });
    }
    
    public void RemoveHostHeader(EDictionary data)
    {
      Invoke("RemoveHostHeader", new object [] { data });
    }
    
    public EDictionary ListHostHeader()
    {
      EDictionary retval = (EDictionary)Invoke("ListHostHeader");
      return (retval);
    }
    
    public void AddMimeType(EDictionary data)
    {
      Invoke("AddMimeType", new object [] { data });
    }
    
    public void RemoveMimeType(EDictionary data)
    {
      Invoke("RemoveMimeType", new object [] { data });
    }
    
    public EDictionary ListMimeType()
    {
      EDictionary retval = (EDictionary)Invoke("ListMimeType");
      return (retval);
    }
    
    /// <summary>
    /// Forwards to the remote operation named GetViewLogUrl, not GetLogFileURL.
    /// </summary>
    public string GetLogFileURL()
    {
      string retval = (string)Invoke("GetViewLogUrl");
      return (retval);
    }
    
    /// <summary>
    /// Forwards to the operation named CreateVirtualDirectory, keeping the argument order: parent
    /// path, name, home directory, content-directory flag.
    /// </summary>
    public void CreateVirtutalDirectory(string parentpath, string name, string homedir, bool createcontentdir)
    {
      Invoke("CreateVirtualDirectory", new object [] { parentpath, name, homedir, createcontentdir });
    }
    
    public void SetVirtualDirectoryPath(string name, string homedir, bool createcontentdir)
    {
      Invoke("SetVirtualDirectoryPath", new object [] { name, homedir, createcontentdir });
    }
    
    public string GetVirtualDirectoryPath(string parentPath, string name)
    {
      string retval = (string)Invoke("GetVirtualDirectoryPath", new object [] { parentPath, name });
      return (retval);
    }
    
    public void RemoveVirtualDirectory(string parentpath, string name)
    {
      Invoke("RemoveVirtualDirectory", new object [] { parentpath, name });
    }
    
    public EDictionary ListVirtualDirectory(string currdir)
    {
      EDictionary retval = (EDictionary)Invoke("ListVirtualDirectory", new object [] { currdir });
      return (retval);
    }
    
    public void SetCustomError(string ErrorCode, string MessageType, string Path)
    {
      Invoke("SetCustomError", new object [] { ErrorCode, MessageType, Path });
    }
    
    public EDictionary GetCustomError(string errorcode)
    {
      EDictionary retval = (EDictionary)Invoke("GetCustomError", new object [] { errorcode });
      return (retval);
    }
    
    public EDictionary ListCustomErrors()
    {
      EDictionary retval = (EDictionary)Invoke("ListCustomErrors");
      return (retval);
    }
    
    public void UploadCustomErrorFile(byte[] data, string filename)
    {
      Invoke("UploadCustomErrorFile", new object [] { data, filename });
    }
    
    public void SetLogSchedule(int intSiteIndex, int intLogFilePeriod, int intFileSize)
    {
      Invoke("SetLogSchedule", new object [] { intSiteIndex, intLogFilePeriod, intFileSize });
    }
    
    /// <summary>
    /// Unboxing to int needs the invoked call to return a boxed int; a null or a boxed long throws
    /// instead.
    /// </summary>
    public int GetLogSchedule(int intSiteIndex)
    {
      int retval = (int)Invoke("GetLogSchedule", new object [] { intSiteIndex });
      return (retval);
    }
    
    public int GetLogFileSize(int intSiteIndex)
    {
      int retVal = (int)Invoke("GetLogFileSize", new object[] {intSiteIndex});
      return (retVal);
    }

    public string SSLGenerateRequest(W3SVCSSLCertificate newData)
    {
      // The certificate object is flattened into an EDictionary before it is passed to Invoke.
      string retval = (string)Invoke("SSLGenerateRequest", new object [] {Minonex.Lib.WVH.EDictionary.Class2EDictionary(newData)});
      return (retval);
    }

    public ArrayList SSLEnumerateCertificateForSite()
    {
      // Copies the dictionary's values, ignoring keys, into a new ArrayList in the order Keys
      // enumerates them; a null result throws NullReferenceException when Keys is read, and an
      // empty dictionary gives an empty list.
      ArrayList certificates = new ArrayList();
      EDictionary CertRecords = (EDictionary)Invoke("SSLEnumerateCertificateForSite");
      foreach(string key in CertRecords.Keys)
      {
        certificates.Add(CertRecords[key]);
      }
      return certificates;
    }

    public EDictionary SSLEnumerateCertificatesForSite()
    {
        ArrayList certificates = new ArrayList();
        // Calls the same remote operation as SSLEnumerateCertificateForSite but returns the keyed
        // dictionary unchanged.
        EDictionary CertRecords = (EDictionary)Invoke("SSLEnumerateCertificateForSite");
        return CertRecords;
    }

    public void SSLInstallCertForSite(string CertificteText)
    {
        Invoke("SSLInstallCertForSite", new object[] {CertificteText});
    }

    public void SSLAssignCertificateToSite(byte[] KeyId)
    {
      Invoke("SSLAssignCertificateToSite", new object[]{KeyId});
    }

    public void SSLRemoveCertificateFromSite()
    {
      Invoke("SSLRemoveCertificateFromSite");
    }

    public void SSLUninstallCertificate(byte[] KeyId)
    {
      Invoke("SSLUninstallCertificate", new object[]{KeyId});
    }
    
	public W3SVCSSLCertificate SSLGetSiteCertInfo()
    {
      // The returned dictionary is mapped onto a fresh W3SVCSSLCertificate instance, which is then
      // returned.
      W3SVCSSLCertificate Ssl_Certificate = (W3SVCSSLCertificate)Minonex.Lib.WVH.EDictionary.EDictionary2Class((EDictionary)Invoke("SSLGetSiteCertInfo"), new W3SVCSSLCertificate());
      return Ssl_Certificate;
    }

	public bool GetRequiresSSLFlag()
	{
		// Unboxing to bool throws if the call returns null or a non-bool value.
		return (bool)Invoke("GetRequiresSSLFlag");
	}

	public void SetRequiresSSLFlag(bool newFlag)
	{
		Invoke("SetRequiresSSLFlag", new object[]{newFlag});
	}


	public string[] ListASPNetVersions()
	{
      // Passes null as the argument array; the result must be a string array or null for the cast
      // to succeed.
      string[] arrVersions = (string[])Invoke("ListASPNetVersions", null);
      return (arrVersions);	
	}
  }
}
