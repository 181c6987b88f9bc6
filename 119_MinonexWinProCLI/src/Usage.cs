/*
 * Builds the usage text printed for each command-line program, naming the program and the object
 * types, input and credential switches it accepts.
 */
using Minonex.Lib.WVH;

namespace Minonex.WinPro.CLI 
{
	public class Usage 
	{
		public static string OperationAddUsage()

		{
			// The XML request comes either from a file given with -f or as a string given with -s,
			// and -q is optional wherever it is listed.
			string usage = "-t <org | reseller | user | usertemplate | mssqldb | dbtool | skin> -f <full path of xml file> | -s <xml as string> -u <username> -p <password> [-q]";
			return string.Format("Usage: addobj.exe {0}", usage);
		}
		public static string OperationDeleteUsage()
		{
			// Delete accepts the same object types as add.
			string usage = "-t <org | reseller | user | usertemplate | mssqldb | dbtool | skin> -f <full path of xml file> | -s <xml as string> -u <username> -p <password> [-q]";
			return string.Format("Usage: Deleteobj.exe {0}", usage);
		}
		public static string OperationGetinfoUsage()
		{
			// Getinfo lists a narrower set of types than add and delete, and it includes
			// powertool.
			string usage = "-t <org | reseller | dbtool | powertool> -f <full path of xml file> | -s <xml as string> -u <username> -p <password> [-q]";
			return string.Format("Usage: GetInfoObj.exe {0}", usage);
		}
		public static string OperationUpdateUsage()
		{
			string usage = "-t <org | reseller | user | usertemplate | dbtool | skin> -f <full path of xml file> | -s <xml as string> -u <username> -p <password> [-q]";
			return string.Format("Usage: UpdateObj.exe {0}", usage);
		}
		public static string OperationExportUsage()
		{
			// Export and import accept only the org type.
			string usage = "-t <org> -f <full path of xml file> | -s <xml as string> -u <username> -p <password> [-q]";
			return string.Format("Usage: ExportObj.exe {0}", usage);
		}
		public static string OperationImportUsage()
		{
			string usage = "-t <org> -f <full path of xml file> | -s <xml as string> -u <username> -p <password> [-q]";
			return string.Format("Usage: ImportObj.exe {0}", usage);
		}
		public static string OperationLicenseUpdate()
		{
			// The license update text names a single type, updatelicense.
			string usage = "-t <updatelicense> -f <full path of xml file> | -s <xml as string> -u <username> -p <password> [-q]";
			return string.Format("Usage: updateLicense.exe {0}", usage);
		}
		public static string OperationSetConfigUsage()
		{
			// The setconfig and suspend texts offer no -q switch.
			string usage = "-t <setconfig> -f <full path of xml file> | -s <xml as string> -u <username> -p <password>";
			return string.Format("Usage: SetConfig.exe {0}", usage);
		}
		public static string OperationSuspendObjUsage()
		{
			string usage = "-t <suspendorg | suspendreseller> -f <full path of xml file> | -s <xml as string> -u <username> -p <password>";
			return string.Format("Usage: SuspendObj.exe {0}", usage);
		}
	}
}
