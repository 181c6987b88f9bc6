using Minonex.Lib.DataBase;
using Minonex.ResourceManager;
using Minonex.WVH;

namespace Minonex.CP.Lib
{
	/// <summary>
	/// What the appliance edition's pages share: it runs on one server in one pool, so its pages work on
	/// the engine's default pool and that pool's first server (asked of the engine once per login level).
	/// </summary>
	public class WWPGlobals
	{
		public static int DefaultPoolID
		{
			get
			{
				object id = Globals.LoginLevelData["DefaultPoolID"];
				if (id == null)
				{
					PoolDataList pools = ConnectionManager.CurrentProvEngine().ListPools(new SearchObject());
					PoolData found = null;
					foreach (PoolData pool in pools.items)
						if (found == null || pool.isDefault)
							found = pool;
					if (found == null)
						throw new InternalErrorException("The engine has no server pool.");
					id = found.id;
					Globals.LoginLevelData["DefaultPoolID"] = id;
				}
				return (int)id;
			}
		}

		public static int DefaultServerID
		{
			get
			{
				object id = Globals.LoginLevelData["DefaultServerID"];
				if (id == null)
				{
					ResourceDetailsList servers = ConnectionManager.CurrentProvEngine().ListResourcesInPool(
						new SearchObject(), new PoolData(DefaultPoolID), false, false, false);
					if (servers.items.Length == 0)
						throw new InternalErrorException("No server is registered in the default pool.");
					id = servers.items[0].Resource.id;
					Globals.LoginLevelData["DefaultServerID"] = id;
				}
				return (int)id;
			}
		}
	}

	/// <summary>What the pages of a site user's service components share.</summary>
	public class VSCUGlobals
	{
		/// <summary>
		/// Selects the user's service component (and the site's component it belongs to) for the plug-in's
		/// pages and back end, as the site administrator's user pages do.
		/// </summary>
		public static void SetVirtualServiceComponentUserContext(VirtualServiceComponentUserData vscu)
		{
			Globals.LoginLevelData["SelectedVirtualServiceComponent"] = vscu.VirtualServiceComponentID;
			Globals.LoginLevelData["SelectedVirtualServiceComponentUser"] = vscu.VirtualServiceComponentUserID;
		}
	}
}
