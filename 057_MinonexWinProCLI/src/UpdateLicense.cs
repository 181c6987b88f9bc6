using System;

namespace Minonex.WinPro.CLI
{

	/// <summary>
	/// Command-line Operation to update license
	/// </summary>
	public class OperationUpdateLicense: Operation
	{
		public OperationUpdateLicense()
		{
		}
		
		/// <summary>
		/// This performs the actual real work.
		/// </summary>
		protected override void PerformOperationOnObject()
		{
			LocalLog.Log("Inside UpdateLicense PerformOperationOnObject");
			ObjectInstance.UpdateItems(XMLData);
		}
	}

	internal class LicenseUpdate
	{
		[STAThread]
		private static  int Main(string[] args)
		{
			// Verify the arguments passed in.
			// First check requirement for number of arguments.
			if(args.Length < 4 || args[1] != "updatelicense")
			{
				Console.WriteLine(Usage.OperationLicenseUpdate());
				return 1;
			}
			// all went fine, so create the object.
			OperationUpdateLicense operationUpdateLicense = new OperationUpdateLicense();
			// Exit code is 0 for any failure except a usage error, so callers must read the XML
			// output for errors; only usage problems return 1.
			try
			{
				// Perform the operation.
				operationUpdateLicense.PerformOperation(args);
				return 0;
			}
			catch(UsageException)
			{
				// A UsageException thrown inside the operation goes to the local log, while the
				// earlier argument check prints usage to the console.
				LocalLog.Log(Usage.OperationLicenseUpdate());
				return 1;
			}
			catch
			{
				/* Ignore all exceptions. queryobjects add all the exceptions 
				 * to the XML output. We do not want to exceptions to go to the 
				 * stderr output to the Unified transaction framework
				 */
                return 0;
			}
		}
	}
}
