/*
 * Console entry point for suspending an object: it rejects fewer than four arguments with usage
 * text, runs OperationSuspendObj on them, and exits 0 on success or 1 on failure.
 */
using System;
namespace Minonex.WinPro.CLI
{
    class SuspendObject
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                System.Console.WriteLine(Usage.OperationSuspendObjUsage());
                return 1;
            }

            OperationSuspendObj operation = new OperationSuspendObj();
            try
            {
                operation.PerformOperation(args);
            }
            catch (UsageException)
            {
                System.Console.WriteLine(Usage.OperationSuspendObjUsage());
                return 1;
            }
            catch
            {
                return 1;
            }

            return 0;
        }
    }
}
