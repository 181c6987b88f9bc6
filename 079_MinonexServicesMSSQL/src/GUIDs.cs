/*
 * Constant GUID strings that MSSQLVSCConfig hands to its QuotaAttribute and InstanceQuotaAttribute
 * declarations.
 */
namespace Minonex.Services.MSSQL
{
	public struct GUIDs
	{
		public const string NumDatabases	= "6C790BAB-3FD4-4028-83FD-B6F24EAFF854";
		public const string TotalDBSize		= "09A6BB31-810A-4E5E-A7CC-53BAC8141F55";
		public const string Instance		= "F27A9671-3012-4F6B-92A2-F1B3665B0FAC";
	}
}
