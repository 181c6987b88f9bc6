/*
 * Entry point that runs an import operation on its arguments, returning 0 on success and 1 with
 * usage text for too few arguments or usage errors.
 */
using System;
using Minonex.WinPro.CLI;
namespace Minonex.WinPro.CLI
{
	class ImportObject
	{
		[STAThread] static int Main(string[] args)
		{
			if (args.Length < 4)
			{
				LocalLog.Log(Usage.OperationImportUsage());
				return 1;
			}
			
			OperationImport ObjImport = new OperationImport();
			try 
			{
				ObjImport.PerformOperation(args);
				return 0;
			}
			catch (UsageException)
			{
				LocalLog.Log(Usage.OperationImportUsage());
				return 1;
			}
			catch (Exception)
			{
				// Any other failure also returns 1, but prints no usage text.
				return 1;
			}
		}
	}
}
