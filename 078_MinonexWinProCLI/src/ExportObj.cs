/*
 * Runs an object export from the command line: Main requires at least four arguments, passes them
 * to OperationExport's inherited PerformOperation, and returns 0 on success or 1 on failure,
 * logging usage for too few arguments or a UsageException.
 */
using System;
using Minonex.C2B.Admin;
using Minonex.Admin;
using Minonex.XmlAdmin;
using Minonex.C2B;
using Minonex.C2B.Admin.Replica;
using Minonex.Common;
using Minonex.BusinessLogic.Product;
using Minonex.BusinessLogic.Server;

namespace Minonex.WinPro.CLI
{
	public class OperationExport : Operation
	{
		public OperationExport()
		{
		}

		protected override void PerformOperationOnObject()
		{
			LocalLog.Log("Inside OperationExport PerformOperationOnObject");
			ObjectInstance.Export(XMLData);
		}
	}

	class ExportObject
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length < 4)
			{
				LocalLog.Log(Usage.OperationExportUsage());
				return 1;
			}
			
			Operation op  = new OperationExport();
			try
            {
				op.PerformOperation(args);
			}
            catch (UsageException)
            {
				LocalLog.Log(Usage.OperationExportUsage());
				return 1;
			}
            catch
            {
				// Other exceptions end with exit code 1 and no log output.
				return 1;
			}
			return 0;
		}
	}
}
