/*
 * Console entry point for set-config: checks the argument count, runs OperationSetConfig on all
 * arguments and returns 0 on success or 1 on any failure.
 */
using System;
using Minonex.WinPro.CLI;

namespace Minonex.WinPro.CLI
{
	/// <summary>
	/// Summary description for SetConfigObject.
	/// </summary>
	class SetConfigObject
	{
		[ STAThread ]
		static int Main (string[] args)
		{
			if (args.Length < 4)
			{
				Console.WriteLine (Usage.OperationSetConfigUsage ());								
				return (1);
			}

			OperationSetConfig opSetConfig = new OperationSetConfig (); 

			try
			{
				opSetConfig.PerformOperation (args);
				return 0;
			}
			
			catch (UsageException)
			{
				Console.WriteLine (Usage.OperationSetConfigUsage ());				
				return 1;
			}

			catch
			{
				// Other exceptions also exit with 1, but print no usage text.
				return 1;
			}
		}
	}
}
