/*
 * Turns an array of reverse zone names into a one-column "IP" DataView, the field that
 * DNSRevZoneList keys its columns on.
 */
using System.Data;
using Minonex.Lib;
using I18N=Minonex.Lib.UI.I18N;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// Summary description for DNSRevZoneListData.
	/// </summary>
	public class DNSRevZoneListData:DataSource
	{
		string[] resultSet;
		public DNSRevZoneListData(string[] resultSet)
		{
		this.resultSet=resultSet;
		}


		protected override DataView GetData()
		{
			DataTable table = new DataTable ("Fliplist Data Table");
			// A null array is replaced by an empty one, which gives a table with no rows.
			if (resultSet == null)
				resultSet = new string[0];
			DataRow row;
			table.Columns.Add(new DataColumn ("IP", typeof(string)));

			foreach (string val in resultSet)
			{
				row = table.NewRow();
				row["IP"] = val;
				table.Rows.Add (row);
			}
			return table.DefaultView;
		}

	}
}
