/*
 * Command-line entry point that deletes an object: it checks the argument count, hands all
 * arguments to OperationDelete, and turns the outcome into an exit code, 0 on success and 1 on
 * usage errors or any exception.
 */
using System;
using Minonex.WinPro.CLI;

namespace Minonex.WinPro.CLI
{
	class DeleteObject
	{

        [STAThread]
        static int Main(string[] args)
        {

            // With fewer than four arguments, it prints usage and returns 1 before any operation
            // is created.
            if (args.Length < 4)
            {
                LocalLog.Log(Usage.OperationDeleteUsage());
                return 1;
            }

            OperationDelete operDelete = new OperationDelete();

            try
            {

                operDelete.PerformOperation(args);
            }
            catch (UsageException)
            {
                LocalLog.Log(Usage.OperationDeleteUsage());
                return 1;
            }
            catch
            {
                // Other exceptions are not logged here; only the exit code reports them.
                return 1;
            }
            return 0;
        }
}

	public class OperationDelete : Operation
	{
		public OperationDelete() :
			base()
		{
		}

		#region Operation implementation
		protected override void PerformOperationOnObject()
		{
            LocalLog.Log(@"Inside DelObj PerformOperationOnObject");
            // The deletion itself is done by ObjectInstance.Destroy, which is given XMLData.
            ObjectInstance.Destroy(XMLData);
		}
		#endregion
	}
}
