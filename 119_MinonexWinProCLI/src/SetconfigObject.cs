/*
 * Changes global settings in the Settings/None organizational-unit configuration. Provision logs
 * in with the shared credentials and continues only if the session's role is Administrator.
 * SetGlobalConfigProperties then reads the configuration, changes one value and writes the whole
 * dictionary back. The other interface operations do nothing.
 */
using System;
using Minonex.Client;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.ResourceManager;
using System.Text;

namespace Minonex.WinPro.CLI  
{
	/// <summary>
	/// Summary description for SetconfigObject.
	/// </summary>
	public class SetconfigObject : IObjectOperations
	{
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public SetconfigObject()
		{
		}
		#endregion

		#region Provision
		public void Provision(EXMLNode root)
		{
			LocalLog.Log("Inside Set Config");
			try
			{
				string username = Operation.UserName;			
				string userpass = Operation.UserPass;
				LoginRole[] roles = new LoginRole[] {LoginRole.Administrator};
				Backend.LogIn(username, userpass, roles);				

				// Any other role ends the session and returns with a logged message; exceptions
				// from the login are logged too, so nothing is thrown to the caller.
				if(Minonex.Client.Backend.login.role == LoginRole.Administrator)
				{					
					LocalLog.Log("login done");
					SetGlobalConfigProperties(root);
					LocalLog.Log("Config setting done");
				}
				else
				{
					Backend.LogOut();
					LocalLog.Log("Config settings can be changed only using Service Provider Credentials");
					return;
				}
			}
			catch(Exception e)
			{
				LocalLog.Log(e.Message);
			}
		}
		#endregion
		
		#region Destroy
		public void Destroy(EXMLNode root)
		{
		}
		#endregion
		
		#region UpdateItems
		public void UpdateItems(EXMLNode root)
		{
		}
		#endregion 

		#region GetInfo
		public void GetInfo(EXMLNode root)
		{			
		}
		#endregion

		#region Export
		public void Export(EXMLNode root)
		{
		}
		#endregion

		#region Import
		public void Import(EXMLNode root)
		{
		}
		#endregion

		#region SetGlobalConfigProperties
		private void SetGlobalConfigProperties(EXMLNode root)
		{			
			string encodingType				= "";
			string quotaUsageThreshold		= "";
			try
			{
				EDictionary ouConfig = Backend.ProvEngine.GetOUConfig("Settings", "None");

				encodingType					= Operation.GetPropertyValue(root, "EncodingType");
				if(encodingType != null)
				{
					// The returned encoding is discarded; the call only validates the name,
					// throwing for an unknown one so that nothing is saved.
					Encoding.GetEncoding(encodingType);
					ouConfig["encodingType"] = encodingType;
				}
				else
				{
					// The threshold is read only when EncodingType is absent, so one request
					// changes at most one of the two settings.
					quotaUsageThreshold				= Operation.GetPropertyValue(root, "QuotaUsageThreshold");
					if(quotaUsageThreshold != null)
					{
						// "85" stores 85, while "0" or "150" is rejected and non-numeric text
						// makes Convert.ToInt16 throw; both cases end in the catch below.
						int thresholdVal				= Convert.ToInt16(quotaUsageThreshold);
						if((thresholdVal>0) && (thresholdVal<=100))
						{
							if(!ouConfig.ContainsKey("QuotaUsageThreshold"))
								ouConfig.Add("QuotaUsageThreshold", thresholdVal);
							else
								ouConfig["QuotaUsageThreshold"] = thresholdVal;
						}
						else
						{
							throw new Exception("Quota usage threshold value should be between 1 to 100");
						}
					}
				}				

				// The dictionary is written back even when neither property was given.
				Minonex.Client.Backend.ProvEngine.SetOUConfig("Settings", "None", ouConfig);
			}
			catch(Exception e)
			{
				Console.WriteLine("Could not set the config properties. {0}", e.Message);
			}
		}
		#endregion
	}
}
