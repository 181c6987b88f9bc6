/*
 * Logs entry, then hands the instance's XML data to its Provision call as the per-object step of
 * an Operation run.
 */
namespace Minonex.WinPro.CLI
{
    public class OperationSuspendObj : Operation
    {
        public OperationSuspendObj()
        {
        }

        protected override void PerformOperationOnObject()
        {
            LocalLog.Log("Inside suspendobj PerformOperationOnObject");
            ObjectInstance.Provision(XMLData);
        }
    }
}
