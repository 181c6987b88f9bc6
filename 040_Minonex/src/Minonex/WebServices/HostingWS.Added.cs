/*
 * Adds two members to HostingWS. One web method passes a power-tools listing request through
 * InvokeMethod and returns its result typed. One helper turns the reseller's quota fields into one
 * node each, in the order of a fixed name-and-value table.
 */
using System.Collections;
using System.Web.Services;
using System.Web.Services.Protocols;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.WebServices
{
	internal partial class HostingWS
	{
		/// <summary>
		/// The AuthInfo header is read only from the incoming request; nothing is written back to
		/// the caller in a header.
		/// </summary>
		[SoapHeader("AuthInfo", Direction = SoapHeaderDirection.In)]
		[WebMethod]
		private PowertoolsData[] GetPowertoolsListForCLI(string powertoolname)
		{
			// The method is reached by its name through InvokeMethod. A null result stays null
			// after the cast, and a result of any other type throws InvalidCastException here.
			return (PowertoolsData[])InvokeMethod("GetPowertoolsListForCLI", powertoolname);
		}

		/// <summary>
		/// The reseller's quota fields as nodes: attribute "quota" holds the quota type's name (as
		/// MapQuotaValues names them), the text the field's value.
		/// </summary>
		private EXMLNode[] GetServiceComponentsXMLNodes(ResellerForUpdate reseller)
		{
			// Column 0 holds the quota name and column 1 the reseller's value for it; the row
			// order becomes the node order.
			string[,] quotas = {
				{ "Bandwidth", reseller.Bandwidth },
				{ "Disk Space", reseller.DiskSpace },
				{ "Number of Users", reseller.NumberOfUsers },
				{ "# of DNS Zones", reseller.NumberOfDNSZones },
				{ "Instances of DNS", reseller.InstancesOfDNS },
				{ "# of SubDomains", reseller.NumberOfSubDomains },
				{ "Number of Installations of w3svc", reseller.NumberOfInstallationsOfW3Svc },
				{ "Number of Installations of msftpsvc", reseller.NumberOfInstallationsOfMSFTPSvc },
				{ "Number of Installations of php", reseller.NumberOfInstallationsOfPHP },
				{ "Number of Installations of frontpage", reseller.NumberOfInstallationsOfFrontPage },
				{ "# of SQL DSNs", reseller.NumberOfSQLDSNs },
				{ "# of MyODBC DSNs", reseller.NumberOfMyODBCDSNs },
				{ "# of Access DSNs", reseller.NumberOfAccessDSNs },
				{ "Number of Installations of odbc", reseller.NumberOfInstallationsOfODBC },
				{ "Number of Installations of filemanager", reseller.NumberOfInstallationsOfFileManager },
				{ "Number of Installations of webalizer", reseller.NumberOfInstallationsOfWebalizer },
				{ "Number of Installations of perl", reseller.NumberOfInstallationsOfPerl },
				{ "Number of Installations of Power Tools", reseller.NumberOfInstallationsOfPowerTools },
				{ "Number of Installations of urchin", reseller.NumberOfInstallationsOfUrchin },
				{ "Number of Installations of mysql", reseller.NumberOfInstallationsOfMySQL },
				{ "# of MySQL Databases", reseller.NumberOfMySQLDatabases },
				{ "Number of Installations of Coldfusion", reseller.NumberOfInstallationsOfColdfusion },
				{ "Total Database size of Microsoft SQL Server 2005 Databases", reseller.TotalDatabasesizeOfMSSQLDatabases },
				{ "# of Microsoft SQL Server 2005 Databases", reseller.NumberOfMSSQLDatabases },
				{ "Number of Installations of Microsoft SQL Server 2005", reseller.NumberOfInstallationsOfMSSQL },
				{ "Number of Installations of mail", reseller.NumberOfInstallationsOfMail }
			};
			// GetLength(0) counts rows (26), not cells; quotas.Length would give 52 and overrun
			// the table.
			EXMLNode[] nodes = new EXMLNode[quotas.GetLength(0)];
			for (int i = 0; i < nodes.Length; i++)
			{
				nodes[i] = new EXMLNode("property");
				// For example, row 1 becomes a "property" node whose quota attribute is "Disk
				// Space" and whose text is reseller.DiskSpace.
				nodes[i].AddAttribute("quota", quotas[i, 0]);
				nodes[i].Text = quotas[i, 1];
			}
			return nodes;
		}
	}
}
