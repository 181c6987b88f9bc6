using System;
using System.Collections ;

using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin ;
using Minonex.Lib.WVH ;

namespace Minonex.Services.w3svc {
	/// <summary>
	///	This class communicates with the service backend component.
	///	in case it needs some data from there.
	/// </summary>
public class W3SvcSCIBackend : ServiceComponentInstanceBackendWrapper {
	
		/// <summary> Contains all the Service plan component level
		///	parameters.
		/// </summary>
	  public W3SvcSCIConfig Config ;

		/// <summary> Constructor for the class. It doesn't do anything.
		/// </summary>
  public W3SvcSCIBackend() {
  }

		/// <summary> This method lists all the standard components.
		/// <returns> EDictionary containing : "NAME" -> "Version".	
		///	Please read more about EDictionary's representation at
		///	Error.cs definitinon. <returns>
		///	The format of the information is 
		///	EDictionary {C1=>"Name of component 1", C2=>"Name of
		///	component 2", VERSION.C1=>"Version of component 1",
		///	VERSION.C2 => "Version of component2"}	
		///	If an exception occurs, then it would be
		///	EDictionary with a EXCEPTION field.
		///	The EXCEPTION field has (NAME,DESCRIPTION) as the list
		///	of keys, with the corresponding user readable exception
		///	string.
		/// </summary>
  public EDictionary ListStandardComponents () {
		return (EDictionary)Invoke ("ListStandardComponents",
		new object [] {});
  }

  /// <summary>
  /// Takes no arguments. The EDictionary comes straight from the backend unchanged.
  /// </summary>
  public EDictionary GetApplicationPoolList ()
  {
	return (EDictionary) Invoke ("GetApplicationPoolList",
	new object[] {});
  }

  public EDictionary GetApplicationPoolProperties (string poolname)
  {
	return (EDictionary) Invoke ("GetApplicationPoolProperties",
	new object[] {poolname});
  }
  
	/// <summary>
	/// The pool name goes first and the property Hashtable second, matching the backend's parameter
	/// order.
	/// </summary>
	public EDictionary SetApplicationPoolProperties (string poolname,
						Hashtable props)
	{
		return (EDictionary) Invoke ("SetApplicationPoolProperties",
		new object[] {poolname, props});
	}

		/// <summary> This method uploads a zip file containing the
		///	standard component information to the backend. It would
		///	put the file to a specific location. And get back a
		///	symbolic id that can be used to refer to the file.
		///	This path is valid until the instanceBackend is destroyed
		///	or a cleanup is issued.
		/// <param name="filename"> Name of the file to be uploaded.
		/// This can include a path or just the file name.</param>
		/// <param name="data"> Contains the data representation of 
		///	the zip file to be uploaded.</param>
		/// <returns> The file name of the uploaded file.
		/// </returns>
    
  public string uploadStandardComponent (byte[] data, string filename) {
		object[] argList ;
		argList = new object[] {data, filename};
		// The backend result is cast to string. Callers use the returned name, not the name they
		// passed, to refer to the upload.
		return (string) Invoke ("uploadStandardComponent", argList);
	}


  /// <summary> This method removes an already uploaded file from the
	///	backend. 
	/// <param name="filename"> Name of the file to be removed from
	///	the given path. This cannot include a path. Should be just
	///	the name without any path information.</param>
	/// <returns> Upon failure, an exception is thrown. Otherwise
	///	true is returned.
	/// </returns>
	/// <exception cref="Minonex.WVH.GenericException">Enim's exception
	///	handling mechanism. There are several reasons as to why
	///	this is returned. Please check the message sent to
	///	find the reason as to why this could be sent.
	/// </exception>
  public bool removeStandardComponent (string filename) {
		object[] argList ;
		argList = new object[] {filename};
		// The result is unboxed to bool, so a null or non-bool result throws instead of reading as
		// false.
		return (bool) Invoke ("removeStandardComponent", argList);
	}

 
  /// <summary> This method generate an ssl request for a given organization 
	/// for a given website. 
	/// <returns> string containing certificate request.
	/// </returns>
	/// <exception cref="Minonex.WVH.GenericException">Enim's exception
	///	handling mechanism. There are several reasons as to why
	///	this is returned. Please check the message sent to
	///	find the reason as to why this could be sent.
	public string SSLGenerateRequest (W3SVCSSLCertificate newData, string strOrgName, int intSiteIndex) {
		// The certificate object is flattened to an EDictionary before sending. Only the fields
		// Class2EDictionary maps reach the backend.
		EDictionary args = EDictionary.Class2EDictionary(newData); 
	
		return (string) Invoke ("SSLGenerateRequest", new object[] {args, strOrgName, intSiteIndex});
	}

	/// <summary>
	/// Returns only the values of the backend dictionary. List order follows the dictionary's key
	/// enumeration, so a position says nothing about which key it came from.
	/// </summary>
	public System.Collections.ArrayList SSLEnumerateCertificateForSite(){
		System.Collections.ArrayList AllCerts = new System.Collections.ArrayList();   
		EDictionary AllCertsDictionary = (Minonex.Lib.WVH.EDictionary) Invoke ("SSLEnumerateCertificateForSite");
		
		foreach (string key in AllCertsDictionary.Keys)
		AllCerts.Add(AllCertsDictionary[key]);

		return AllCerts;
	}

	/// <summary>
	/// Makes the same backend call as SSLEnumerateCertificateForSite but keeps the keys, so callers
	/// can look certificates up by key rather than by position.
	/// </summary>
	public EDictionary SSLEnumerateCertificatesForSite(){
		EDictionary AllCertsDictionary = (Minonex.Lib.WVH.EDictionary) Invoke ("SSLEnumerateCertificateForSite");
		
		return AllCertsDictionary;
	}

	///
	/// method to install the certificate on the webserver
	///
	public void SSLInstallCertForSite (string CertificateText, string strOrgName, int intSiteIndex) {
		Invoke ("SSLInstallCertForSite", new object[] {CertificateText, strOrgName, intSiteIndex});
	}

	///
	/// method to assign the certificate to the web-server
	///
	public void SSLAssignCertificateToSite (byte[] KeyId, int intSiteIndex, string strOrgName) {
            // The argument order is KeyId, site index, org name. SSLUninstallCertificate uses
            // KeyId, org name, site index, so the two must not be copied across.
            Invoke("SSLAssignCertificateToSite", new object[] { KeyId, intSiteIndex, strOrgName });
	}

	///
	/// method to remove certificate from the web-server for given org
	///
	public void SSLRemoveCertificateFromSite (string strOrgName, int intSiteIndex) {
            // The org name goes first and the site index second.
            Invoke("SSLRemoveCertificateFromSite", new object[] { strOrgName, intSiteIndex });
	}

	///
	/// method to permanently remove certificate from the webserver in addition to removing from site
	///
	public void SSLUninstallCertificate (byte[] KeyId, string strOrgName, int intSiteIndex) {
		Invoke("SSLUninstallCertificate", new object[] {KeyId, strOrgName, intSiteIndex});
	}

	///
	/// method to get the isnstalled certificate info for a given org
	///
	public W3SVCSSLCertificate SSLGetSiteCertInfo (string strOrgName, int intSiteIndex) {
		// The backend dictionary is mapped onto a fresh W3SVCSSLCertificate instance.
		W3SVCSSLCertificate r = (W3SVCSSLCertificate)Minonex.Lib.WVH.EDictionary.EDictionary2Class(
		   (EDictionary) Invoke ("SSLGetSiteCertInfo", new object[] {strOrgName, intSiteIndex}), new W3SVCSSLCertificate());
		return r;
	}

	//
	// method to check if configuration requires ssl
	//
	public bool GetRequiresSSLFlag () {
		// Unboxed to bool, so a null result throws rather than reading as false.
		return (bool) Invoke ("GetRequiresSSLFlag");
	}

	///
	/// method to set the configuration flag that specifies wether or not ssl is required
	///
	public void SetRequiresSSLFlag (bool newFlag) {
		Invoke ("SetRequiresSSLFlag", new object[] {newFlag});
	}
}
}
