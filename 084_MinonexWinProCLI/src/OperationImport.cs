using Minonex.WinPro.CLI;

namespace Minonex.WinPro.CLI
{
	/// <summary>
	/// Provides default base implementation for operation:Import
	/// Manual changes to this file will be lost when it is regenerated.
	/// </summary>
	public class OperationImport : Operation
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public OperationImport()
		{
		}

		/// <summary>
		/// Called by the base class by the PerformOperation() helper function.
		/// </summary>
		override protected void PerformOperationOnObject()
		{
			LocalLog.Log("Inside OperationImport PerformOperationOnObject");
			// Imports into the object the base class holds, using the XML data it supplies. Runs
			// only when invoked through PerformOperation.
			base.ObjectInstance.Import(base.XMLData);
		}
	}
} //namespace Minonex.WinPro.CLI
