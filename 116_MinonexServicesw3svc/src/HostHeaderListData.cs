/*
 * Turns the backend's host header dictionary into a DataView for HostHeaderList, one row per named
 * entry holding its name, port and the HostHeaderInfo object itself.
 */
using System.Collections;
using System.Data;
using Minonex;
using Minonex.CoreLib;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using admin;
namespace Minonex.Services.w3svc 
{
	internal class HostHeaderListData : DataSource
	{	
		private W3SvcVSCBackend _backend = null;

		public HostHeaderListData (W3SvcVSCBackend backend)
		{
			_backend = backend;
		}

		protected override DataView GetData ()
		{
			EDictionary ed = _backend.ListHostHeader ();
			// A null result is treated as an empty dictionary, so the list shows no rows instead
			// of failing.
			if (ed == null)
			{
				ed = new EDictionary ();
			}
			Hashtable ht = (Hashtable) ed;
			DataTable dt = new DataTable ("Fliplist Data Table");
			dt.Columns.Add (new DataColumn ("name", typeof (string)));
			dt.Columns.Add (new DataColumn ("port", typeof (string)));
			dt.Columns.Add (new DataColumn ("hhinfo", typeof (HostHeaderInfo)));
			foreach (HostHeaderInfo hhinfo in ht.Values)
			{
				if (hhinfo.Name == "") continue;
				DataRow row = dt.NewRow ();
				row["name"] = hhinfo.Name;
				row["port"] = hhinfo.Port;
				row["hhinfo"] = hhinfo;
				dt.Rows.Add (row);
			}
			return (dt.DefaultView);
		}
	}
}
