/*
 * Performs an update by logging entry, then handing the XML data to the object instance's
 * UpdateItems method.
 */
using System.Runtime;
using System.Security;
using Minonex;
using Minonex.XmlView;
using Minonex.WinPro.PowerPack;
using Minonex.WinPro.WebHosting.Object;
using Minonex.WinPro.WebHosting.ISAPI;
using Minonex.Diagnostics;

namespace Minonex.WinPro.CLI
{
	public class OperationUpdate : Operation
	{
		public OperationUpdate()
		{
		}

		protected override void PerformOperationOnObject()
		{
			LocalLog.Log("Inside UpdateObj PerformOperationOnObject");
			// ObjectInstance is dereferenced without a null check, so it must already be set when
			// this runs.
			base.ObjectInstance.UpdateItems(XMLData);

		}
	}
}
