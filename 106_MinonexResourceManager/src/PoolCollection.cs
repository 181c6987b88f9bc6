using System;
using System.Collections;
using Minonex.Lib;
// using Minonex.Lib.IO; (nothing of it is used here)
using Minonex.Lib.DataBase;

namespace Minonex.ResourceManager
{
	public class PoolCollection : DBObjectCollection
	{
		/// <summary>
		/// Returns collection of pools.
		/// </summary>
		public Pool [] Pools
		{
			get
			{
				// Returns null rather than an empty array while the collection is not initialised.
				return IsInit?(Pool [])(eleArray.ToArray(typeof(Pool))):null;
			}
		}

		/// <summary>
		/// Returns array of pool data.
		/// </summary>
		public PoolData [] PoolDatas
		{
			get
			{
				if( IsInit )
				{
					int count = eleArray.Count;
					PoolData [] arr = new PoolData[ count ];
					int index = 0;

					foreach( Pool pool in eleArray )
						arr [ index++ ] = pool.Data;
					return arr;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Returns an instance of <code>PoolDataList</code>.
		/// </summary>
		public PoolDataList PoolDataList
		{
			get
			{
				PoolDataList list = new PoolDataList();

				// Items can be null when the collection is not initialised.
				list.items = PoolDatas;
				list.totalCount = Count;
				return list;
			}
		}

		/// <summary>
		/// Constructor, Gives back an empty pool collection.
		/// </summary>
		public PoolCollection()
		{
			// Reads go through the view and edits go to the table.
			selectTableName = "Pool_View";
			editTableName = "Pool";
			// Throws at construction if the Pool type cannot be resolved.
			containedType = Type.GetType("Minonex.ResourceManager.Pool", true);
		}

		/// <summary>
		/// Constructor, Gives back the pool data if the pools that are passed.
		/// </summary>
		/// <param name="pools">List of pools.</param>
		public PoolCollection(params Pool [] pools) : this()
		{
			eleArray = new ArrayList();

			foreach( Pool pool in pools )
				eleArray.Add( pool );
		}

		/// <summary>
		/// Constructor, Gives back the data of the pools that have the specified poolIds.
		/// </summary>
		/// <param name="poolIds">List of poolIds.</param>
		public PoolCollection( params int [] poolIds ) : this()
		{
			eleArray = new ArrayList();

			// Each id becomes its own Pool, so a repeated id gives repeated entries.
			foreach( int poolId in poolIds )
				eleArray.Add( new Pool( poolId ) );
		}

		/// <summary>
		/// Constructor, Gives back pools satisfying search criteria.
		/// </summary>
		/// <param name="so">SearchObject containing search conditions.</param>
		public PoolCollection( SearchObject so ) : this()
		{
			search = so;
		}

		/// <summary>
		/// Constructor, Gives back the pools whose RoleId is the id of the specified role.
		/// </summary>
		/// <param name="role">The role.</param>
		public PoolCollection( Role role ) : this()
		{
			// A null role throws when its Id is read.
			search = new SearchObject();
			search.AddComparison(
				new Comparison( "PoolRoleId", CompareType.Equals, role.Id )
			);
		}

        /// <summary>
		/// Updates the values of multiple pools in the db, that satisfy a criteria. Specify the search condition
		/// containing the 'where' part of the select and the second table object array containing the column names
		/// that need to be changed as part the of 'set'.
		/// </summary>
		/// <param name="dbconn">The DBManager object.</param>
		/// <param name="SetColumnValue">Set part of the sql statement.</param>
		/// <param name="so">The search object.</param>
		public static void UpdatePools( DBManager dbconn, Hashtable SetColumnValue, SearchObject so )
		{
			// With no search object, every pool except those with RoleId 1 gets the new values.
			if( so == null )
				so = new SearchObject();

			// Pools with RoleId 1 are never updated here. The condition is added to the caller's
			// search object itself, so it stays on that object after the call.
			so.AddComparison(
				new Comparison( "RoleId", CompareType.NotEquals, "1" )
			);

			dbconn.update(
				RMDBConstants.RM_TABLE_PREFIX + "Pool",
				SetColumnValue,
				so
			);
		}
	}
}
