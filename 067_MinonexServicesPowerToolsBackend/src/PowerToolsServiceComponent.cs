using Minonex;
// using Minonex.Interfaces; (nothing of it is used here)
// using Minonex.Interfaces.Hosting; (nothing of it is used here)
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH.ServicePlugin;

using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
// using Minonex.Lib.DataBase.Settings; (nothing of it is used here)

// using Minonex.Services.PowerTools.Interface; (nothing of it is used here)
using Minonex.Services.PowerTools;

namespace Minonex.Services.PowerTools.Backend
{
	public class PowerToolsServiceComponent : ServiceComponent
	{
		/// <summary>
		/// Stays null until the Import attribute supplies it; calling GetDBConnection before that
		/// throws NullReferenceException.
		/// </summary>
		[Import( "GetDBConnection", PluginType.ConfigManager, "ConfigManager")]
		private ConfigGetDBConnection GetDBConnection = null;

		public PowerToolsServiceComponent( ServiceComponentData data, IService service) : base( data ) {}

		[ActionLog("MSGID_WVH_1189E7F8"), SvcMethod(UpdateMode.NoOp)]
		public PowerToolData[] GetPowerToolDataList()
		{
			DBManager db = GetDBConnection();

			// Restricts the view query to the organisational unit with key 1.
			DBManager.SearchString searchString = new DBManager.SearchString(new OUKey(1).WhereClause);

			DBManager.TableSpec ts = new DBManager.TableSpec(PowerToolData.VIEW_NAME);
			DataSelect ds = new DataSelect(ts, searchString, typeof(PowerToolData));
			// ds.result is read only after this batch runs; reading it earlier would not see the
			// query output.
			db.ExecuteBatch(ds);

			// The 'as' cast yields null rather than throwing if the result is not a PowerToolData
			// array, so callers may receive null.
			return ds.result as PowerToolData[];
		}

	}

}
