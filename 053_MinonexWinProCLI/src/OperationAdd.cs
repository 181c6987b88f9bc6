using System.Security.Cryptography.X509Certificates;
using Minonex.WinPro;
using Minonex.CLI;
using Minonex.WinPro.Core.Mail;

/// <summary>
/// This is the operation class for handling the Add operation
/// This sub-class will override the values for the abstract methods
/// </summary>
/// 
namespace Minonex.WinPro.CLI
{
    public class OperationAdd : Operation
    {
        public OperationAdd()
        {
        }

        protected override void PerformOperationOnObject()
        {
            LocalLog.Log("Inside AddObj PerformOperationOnObject");
            // The object is provisioned from XMLData; this class only supplies the add step for
            // the base Operation.
            ObjectInstance.Provision(XMLData);
        }
    }
}
