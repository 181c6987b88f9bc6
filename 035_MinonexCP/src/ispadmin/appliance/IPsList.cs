/*
 * Builds the namebased IP list from the registry value NamebasedIP. That value is a
 * comma-separated list of ip:count entries, and each entry becomes a row with the columns ip and
 * usagecount.
 */
using System;
using System.Data;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Microsoft.Win32;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>
	/// Data source listing the namebased IPs with their usage counts.
	/// </summary>
	public class IPsList : DBDataSource
	{
		protected override DataView GetData(SearchObject search)
		{
			RegistryKey webpplianceKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minonex\Webppliance\", true);
			string ips = (string) webpplianceKey.GetValue("NamebasedIP");
			webpplianceKey.Close();
			
			DataTable dataTable = new DataTable("Fliplist Data Table");

			// IP
			dataTable.Columns.Add(new DataColumn("ip", typeof(string)));

			// Usage Count
			dataTable.Columns.Add(new DataColumn("usagecount", typeof(Int32)));

			// For example ipA:3,ipB:0 yields two rows, (ipA, 3) and (ipB, 0), and itemCount
			// becomes 2.
			String[] namebasedip = ips.Split(',');
			foreach (string nip in namebasedip)
			{
				string[] ip = nip.Split(':');

				DataRow dataRow = dataTable.NewRow();

				dataRow["ip"] = ip[0];
				dataRow["usagecount"] = ip[1];
				dataTable.Rows.Add(dataRow);
			}

			// check item count for pagination
			itemCount = namebasedip.Length;

			return (dataTable.DefaultView);
		}
	}
}
