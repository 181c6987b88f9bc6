/*
 * Specializes Operation for the set-config command, overriding its per-object step to log and then
 * provision.
 */
using Minonex;
using System.Xml.XPath;


namespace Minonex.WinPro.CLI
{
	/// <summary>
	/// Summary description for OperationSetConfig.
	/// </summary>
	public class OperationSetConfig : Operation 
	{		
		#region Constructor
		public OperationSetConfig()
		{}
		#endregion

		#region protected Methods
		protected override void PerformOperationOnObject()		
		{
            LocalLog.Log("Inside SetConfig PerformOperationOnObject");                                               

			// ObjectInstance and XMLData come from the Operation base, since this class declares
			// neither.
			ObjectInstance.Provision(XMLData);
	    }
		#endregion
	}
} 
