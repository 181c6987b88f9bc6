using System.Collections;
using System.Data;
using Minonex.Lib.UI.Fliplist;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>The licence's add-ons: each one's name and whether it is enabled.</summary>
	public class AddondatabaseList : Minonex.Lib.UI.Fliplist.Fliplist
	{
		protected override void OnInit(System.EventArgs e)
		{
			base.OnInit(e);
			ID = "Addons";
			Title = _("Add-ons");
			AddColumn("name", _("MSGID_1035"), true, false, true);
			AddColumn(new StatusColumn("enabled", _("MSGID_261"), Globals.LoginLevelData["IconPath"].ToString()));
		}
	}

	/// <summary>The rows of AddondatabaseList from a table of add-on name -> enabled.</summary>
	public class AddonDatabaseListData : Minonex.Lib.DataSource
	{
		private Hashtable _addons;

		public AddonDatabaseListData(Hashtable addons)
		{
			_addons = addons;
		}

		protected override DataView GetData()
		{
			DataTable table = new DataTable("Addons");
			table.Columns.Add(new DataColumn("name", typeof(string)));
			table.Columns.Add(new DataColumn("enabled", typeof(bool)));
			foreach (DictionaryEntry addon in _addons)
				table.Rows.Add(new object[] { addon.Key, addon.Value });
			return table.DefaultView;
		}
	}
}
