using System.Data;

using Minonex.CP.Lib;
using Minonex.Harmony.Security;
using Minonex.Lib.DataBase;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.Skins 
{
	/// <summary>
	/// This class gets the list of skins.
	///       The information will be fetched by calling the provengine method with proper arguments
	/// </summary>
	internal class SkinListData : Minonex.Lib.DataSource
	{
		/// <summary>
		/// Passes null to the skin list call and returns the table's default view unfiltered, so
		/// sorting and paging are left to the list.
		/// </summary>
		protected override DataView GetData ()
		{
			IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
			DataTable dt = conn.GetSkinsListConfig( null );
			return dt.DefaultView;
		}
	}
}
