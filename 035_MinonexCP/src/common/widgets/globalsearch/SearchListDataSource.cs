/*
 * Fetches global search results from the provisioning engine and reshapes them into a DataView for
 * the search list. When SearchValue is set, it adds a single composite match on name, description
 * and short name. Each row gets overview and edit URLs built from its type. Server results are
 * dropped when hosting servers are unsupported. itemCount starts at the engine's total and drops
 * by one for each skipped row.
 */
using System;
using System.Data;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.Web;
using Minonex.Lib.WVH;
using Minonex.CP.Lib.Fliplist;

namespace Minonex.CP.common.widgets.globalsearch
{
	public class SearchListDataSource : DBDataSource
	{
		private string m_SearchValue;
		public string SearchValue
		{
			get{ return m_SearchValue; }
			set{ m_SearchValue = value; }
		}
		
		protected override DataView GetData(SearchObject search)
		{
			IProvEngineConn peConn = ConnectionManager.CurrentProvEngine();
			DataTable dt = new DataTable("Fliplist Data Table");
			dt.Columns.Add(new DataColumn("uid", typeof (int)));
			dt.Columns.Add(new DataColumn("name", typeof (string)));
			dt.Columns.Add(new DataColumn("shortname", typeof (string)));
			dt.Columns.Add(new DataColumn("urlname", typeof (string)));
			dt.Columns.Add(new DataColumn("editurlname", typeof (string)));
			dt.Columns.Add(new DataColumn("type", typeof (string)));
			dt.Columns.Add(new DataColumn("description", typeof (string)));

			// A null SearchValue adds no text match. An empty string becomes "%%", which adds the
			// match without narrowing by text.
			if (SearchValue != null)
			{
				// Literal percent signs are escaped and the value is wrapped for a contains-style
				// match. For example, "50%" becomes "%50\%%".
				string sSearchValue = "%" + SearchValue.Replace("%", "\\%") + "%";
				Comparison search1 = new Comparison("Name", CompareType.KeyMatch, sSearchValue);
				Comparison search2 = new Comparison("Description", CompareType.KeyMatch, sSearchValue);
				Comparison search3 = new Comparison("ShortName", CompareType.KeyMatch, sSearchValue);
				// The three field comparisons go into one composite comparison added to the
				// caller's search object.
				search.AddComparison(new CompositeComparison(new[] {search1, search2, search3}));
			}

			SearchDataList sdl = peConn.GetSearchDataList(search);
			SearchData[] sdarray = sdl.SearchResults;
			// The total covers all matches, but only server rows in this returned batch are
			// subtracted below.
			itemCount = sdl.TotalCount;
			for (int i = 0; i < sdarray.Length; i++)
			{
				SearchData s = sdarray[i];
				if (Globals._SupportsHostingServers() == false && s.Type.ToLower() == "server")
				{
					itemCount--;
					continue;
				}

				DataRow dr = dt.NewRow();
				dr["uid"] = s.ID;
				dr["type"] = s.Type;
				dr["name"] = s.Name;
				dr["shortname"] = s.ShortName;
				// Types other than these three get no urlname or editurlname value.
				switch (s.Type.ToLower())
				{
					case "server":
						// Server links use the numeric ID, while site and reseller links use the
						// URL-encoded short name.
						dr["urlname"] = Globals.ApplicationPath + "/ispadmin/rm/server/resource_overview.aspx?ResourceID=" + s.ID;
						dr["editurlname"] = Globals.ApplicationPath + "/ispadmin/rm/server/resource_edit.aspx?ResourceID=" + s.ID;
						break;
					case "site":
						dr["urlname"] = Globals.ApplicationPath + "/ispadmin/sites/overview.aspx?siteName=" + HtmlUtil.UrlEncode(s.ShortName);
						dr["editurlname"] = Globals.ApplicationPath + "/ispadmin/sites/edit_org.aspx?siteName=" + HtmlUtil.UrlEncode(s.ShortName);
						// Site results are shown with the type "Organization" rather than "Site".
						dr["type"] = "Organization";
						break;
					case "reseller":
						dr["urlname"] = Globals.ApplicationPath + "/ispadmin/reseller/overview.aspx?resellerName=" + HtmlUtil.UrlEncode(s.ShortName);
						dr["editurlname"] = Globals.ApplicationPath + "/ispadmin/reseller/edit.aspx?resellerName=" + HtmlUtil.UrlEncode(s.ShortName);
						break;
				}
				dr["description"] = s.Description;
				dt.Rows.Add(dr);
			}

			return dt.DefaultView;
		}

		public override string GetSingleItemViewURL()
		{
			// Returns the first row's overview URL, which is used when the list resolves to a
			// single item.
			if (DataView != null && DataView.Table != null && DataView.Table.Rows[0] != null)
			{
				return (string)DataView.Table.Rows[0]["urlname"];
			}
			return null;
		}
	}
}
