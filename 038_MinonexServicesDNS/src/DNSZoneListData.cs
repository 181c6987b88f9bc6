/*
 * Supplies the zone fliplist: GetData fetches the zones for the backend config's ParentDomain and
 * puts each one into a "Zone" column, the key that DNSZoneList uses.
 */
using System;
using System.Data;
using Minonex.Lib;
using I18N=Minonex.Lib.UI.I18N;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// Summary description for DNSZoneListData.
	/// </summary>
	internal class DNSZoneListData:DataSource
	{
		DNSVSCBackend _backend;

		public DNSZoneListData (DNSVSCBackend backend)
		{
			_backend = backend;
		}

		protected override DataView GetData()
		{
			string[] retournedZones;
			retournedZones = _backend.GetZones(GetOrganizationName());
					
			// A null reply becomes an empty table rather than an error.
			if (retournedZones == null)
				retournedZones = new string [0];
			DataTable table = new DataTable ("Fliplist Data Table");
			table.Columns.Add(new DataColumn ("Zone", typeof(string)));
			foreach (string val in retournedZones)
			{
				DataRow row = table.NewRow();
				row["Zone"] = val;
				table.Rows.Add (row);
			}
			return table.DefaultView;
		}

		private string GetOrganizationName()
		{
			string domainname = null;
			
			try { 
				domainname = _backend.Config.ParentDomain;
			} catch (Exception) {
				domainname = null;
			}

			// A failing config read and a null or empty ParentDomain both end in the same
			// localized exception, so no zone query runs without a domain.
			if(domainname != null && domainname != "") 
				return domainname;
			else 
				throw new Exception(_("MSGID_DNS_27A9BE8F"));
		}		
	}
}
