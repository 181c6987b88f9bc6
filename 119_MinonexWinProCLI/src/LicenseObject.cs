/*
 * Sends a license key to the provisioning engine. Only UpdateItems does anything: it logs in with
 * the AD role and then calls GetNewLicense with the request's root node.
 */
using System;
using Minonex.Utils;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.Client;
using Minonex.Log;
using Minonex.Utils.Net;

namespace Minonex.WinPro.CLI{
    public class LicenseObject : IObjectOperations{
    
		public LicenseObject(){
    	}

		public void Provision(EXMLNode root){
		}

		public void Destroy(EXMLNode root){
		}

		public void UpdateItems(EXMLNode root){
			string user = Operation.UserName;
			string pass = Operation.UserPass;
			LoginRole[] RequiredRoles = new LoginRole[] {LoginRole.AD};
			Backend.LogIn(user,pass,RequiredRoles);
			LocalLog.Log("login done");
			GetNewLicense(root);
    	}

		public void GetInfo(EXMLNode root){
    	}

		public void Export(EXMLNode root){
		}

		public void Import(EXMLNode root){
		}
		
		public void GetNewLicense(EXMLNode root)
		{
			string licenseKey = Operation.GetPropertyValue(root,"licensekey");
			// The key is upper-cased before it is sent, so "ab12-cd" goes out as "AB12-CD". The
			// engine's returned text is only logged.
			licenseKey = licenseKey.ToUpper();
            string licInfo = Backend.ProvEngine.SetLicenseInformation(licenseKey);
			LocalLog.Log(licInfo);
		}
	}
}
