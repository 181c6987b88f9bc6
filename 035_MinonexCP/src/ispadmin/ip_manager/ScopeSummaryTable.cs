/*
 * Read-only summary of one IP scope, looked up by the id given to the constructor. OnInit builds
 * labelled rows for the scope details and the usage figures. LoadForm fetches the scope through
 * the provisioning engine and turns its stored addresses and counts into display values keyed by
 * the row names. It hands these to SetFormProperties and also stores the scope name in
 * Globals.LoginLevelData.
 */
namespace Minonex.CP.ispadmin.ip_manager
{
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Minonex.Lib;
	using Minonex.Lib.Configuration;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.Logs;
	using Minonex.WVH;
	using Minonex.CP;
	using Minonex.CP.Lib;
	using Connection = Minonex.CP.ConnectionManager;
	
	public class ScopeSummaryTable : FormTable
	{

		private int scopeid;
		protected override void OnInit(EventArgs e)
		{		
			Title = _("MSGID_269");
			TextBoxRow FA;
			// Row names here must match the keys that LoadForm puts in the dictionary.
			Rows.Add(FA = new TextBoxRow("name", _("MSGID_1035")));
			Rows.Add(FA = new TextBoxRow("description", _("MSGID_535")));
			Rows.Add(FA = new TextBoxRow("subnet", _("MSGID_785")));
			Rows.Add(FA = new TextBoxRow("iprange", _("MSGID_490")));

			Rows.Add(new SubtitleRow(_("MSGID_109")));
			Rows.Add(FA = new TextBoxRow("capacity", _("MSGID_680")));
			Rows.Add(FA = new TextBoxRow("available", _("MSGID_127")));
			Rows.Add(FA = new TextBoxRow("inuse", _("MSGID_825")));
			Rows.Add(FA = new TextBoxRow("reserved", _("MSGID_445")));
		}
		public ScopeSummaryTable(int scopeid): base()
		{			
			this.scopeid = scopeid;
		}
		
		public void LoadForm()
		{
			SortedList dictionary = new SortedList();
						
			//display the scopes info
			ScopeInfo[] si = null;
			ScopeInfoList siList;
			SearchObject so = new SearchObject();
			// Searches for the scope whose id equals scopeid.
			so.AddComparison("id",scopeid.ToString());
			try
			{
				IProvEngineConn provengine = Minonex.CP.ConnectionManager.CurrentProvEngine();
				siList = provengine.GetScopeInfoList(so,false);
				si = siList.list;				
			}
			catch(Exception ex)
			{
				// Any lookup failure is rethrown as GetScopeInfoListFailedException, wrapping the
				// original exception.
				throw new GetScopeInfoListFailedException(ex);
			}			

			// Only the first match is used, and an empty result makes the indexing throw.
			ScopeInfo sin = si[0];
			dictionary.Add("name", sin.scope.Name);
			dictionary.Add("description", sin.scope.Description);
			Globals.LoginLevelData["ScopeName"]=sin.scope.Name;
			// The stored numbers are turned into dotted addresses by the IPAddress(long)
			// constructor.
			System.Net.IPAddress StartIP =new System.Net.IPAddress(sin.scope.StartIP);
			System.Net.IPAddress EndIP =new System.Net.IPAddress(sin.scope.EndIP);
			System.Net.IPAddress SubnetMask =new System.Net.IPAddress(sin.scope.SubnetMask);
			dictionary.Add("subnet", SubnetMask.ToString());
			dictionary.Add("iprange",StartIP.ToString()+" - "+ EndIP.ToString());
			// Capacity is the inclusive count of addresses from start to end, computed on the
			// values returned by IPConvert.DBToRealOrder; for example, ends that convert to 10 and
			// 20 give 11.
			dictionary.Add("capacity",1+(IPConvert.DBToRealOrder(sin.scope.EndIP)-IPConvert.DBToRealOrder(sin.scope.StartIP)));
			// Free addresses are the total minus those in use and those reserved; for example, 254
			// - 100 - 4 = 150.
			dictionary.Add("available", sin.scope.TotalIPAddresses-sin.scope.IPAddressesUsed-sin.scope.ReservedIPAddresses);
			dictionary.Add("inuse",sin.scope.IPAddressesUsed);
			dictionary.Add("reserved", sin.scope.ReservedIPAddresses);
			SetFormProperties(dictionary);
		}
	}
}
