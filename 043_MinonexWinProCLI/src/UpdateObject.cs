using System;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Security;
using System.Security.Principal;
using Minonex;
using Minonex.XmlView;
using Minonex.WinPro.PowerPack;
using Minonex.WinPro.WebHosting.Object;
using Minonex.WinPro.WebHosting.ISAPI;
using Minonex.Diagnostics;

namespace Minonex.WinPro.CLI
{
class UpdateObject
{
//<summary>
//The main entry point for UpdateObject
// To run the object you pass in the arguments
// 1. Object name
// 2. Instance XPath
// 3. Unique Keys for this operation
// 4. XML to use for "copying/replacing" and other tasks associated with 
//    this operation.
//</summary>
[STAThread]
static int Main(string[] args) 
{
	// Four arguments are required; extra arguments are not rejected here.
	if(args.Length < 4)
	{
		LocalLog.Log(Usage.OperationUpdateUsage());
		return 1;
	}	

	OperationUpdate operationUp = new OperationUpdate();
	try
	{
		operationUp.PerformOperation(args);
		return 0;
	}
	catch (UsageException)
	{
		LocalLog.Log(Usage.OperationUpdateUsage());
		return 1;
	}
	catch
	{
		return 1;
	}
}
}
}
