using System;
using System.Collections;

namespace Minonex.ResourceManager
{
	/// <summary>The resource manager's tables are in the engine database's dbo schema ("dbo.Pool" is the table Pool).</summary>
	public class RMDBConstants
	{
		public const string RM_TABLE_PREFIX = "dbo.";
	}

	/// <summary>A pool of servers: by its id, or read from a row of Pool_View (PoolId, PoolName).</summary>
	public class Pool
	{
		private PoolData data;

		public Pool(int poolId)
		{
			data = new PoolData(poolId);
		}

		public Pool(Hashtable row)
		{
			data = new PoolData(Convert.ToInt32(row["PoolId"]));
			data.name = (string)row["PoolName"];
		}

		public PoolData Data { get { return data; } }
	}

	/// <summary>The role of an organisation unit that pools are handed to.</summary>
	public class Role
	{
		private RoleData data;

		public Role(int roleId)
		{
			data = new RoleData(roleId);
		}

		public int Id { get { return data.id; } }
	}
}
