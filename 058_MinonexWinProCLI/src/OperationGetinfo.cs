using System;
using Minonex.WinPro.CLI;

namespace Minonex.WinPro.CLI {
	/// <summary>
	/// ClassName: OperationGetinfo  
	/// This class performs the actual retrieving of information of the object.
	/// </summary>
	public class OperationGetinfo:Operation
	{
		public OperationGetinfo()
		{
		}

		protected override void PerformOperationOnObject()
		{
			LocalLog.Log("Inside GetinfoObj PerformOperationOnObject");
			ObjectInstance.GetInfo(XMLData);
		}
	}

	/// <summary>
	/// ClassName: GetInfoObject  
	/// This class contains the entry point into the OperationGetinfo.cs module.
	/// </summary>
	class GetInfoObject
	{
		[STAThread]
		static int Main(string[] args)
		{
			int ret;

			// Fewer than four arguments shows usage and exits with 1 before any operation is
			// built.
			if( args.Length < 4 ) {
				LocalLog.Log( Usage.OperationGetinfoUsage() );
				ret = 1;				
			}
			else {
				OperationGetinfo getinfoOp = new OperationGetinfo();

				try {
					getinfoOp.PerformOperation(args);
					ret = 0;
				}
				catch( UsageException) {
					LocalLog.Log( Usage.OperationGetinfoUsage() );
					ret = 1;
				}
				catch {
					// Any other failure also returns 1, but unlike a usage error it logs nothing
					// here.
					ret = 1;
				}
			}
			return ret;
		}
	}
}
