/*
 * Runs the add command. It checks for at least four arguments, passes them to OperationAdd, and
 * returns 0 on success or 1 on failure, showing usage text for argument errors.
 */
using System;

namespace Minonex.WinPro.CLI
{
    class AddObject
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine(Usage.OperationAddUsage());
                return 1;
            }

            OperationAdd operation = new OperationAdd();
            try
            {
                operation.PerformOperation(args);
                return 0;
            }
            catch (UsageException)
            {
                Console.WriteLine(Usage.OperationAddUsage());
                return 1;
            }
            catch
            {
                // Any other exception also returns 1, but prints nothing.
                return 1;
            }
        }
    }
}
