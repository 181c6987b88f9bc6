/*
 * Data access for IP banning, where single addresses and address ranges each have one stored
 * procedure for create, update and delete, plus a read that loads them per site into hashtables.
 * Every call opens its own connection from the provider's connection string and prefixes procedure
 * names with the database owner. Reads are scoped to the current context's site settings ID, while
 * writes use the settings ID stored on the banned item.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using CommunityServer.Components;
using Valbeto.Common;
using Valbeto.Common.Components;

namespace CommunityServer.IPBanning.Components
{
	internal class IPBanningDAL
	{
		#region Constructor

		private IPBanningDAL() 
		{
		}

		#endregion

		#region Private

    private static SqlConnection CreateConnection()
    {
      return new SqlConnection(DataProvider.GetConnectionString());
    }

    private static string CreateSqlText(string sproc)
    {
      // Example: owner "dbo" and "cs_BannedNetworks_Get" give "dbo.cs_BannedNetworks_Get".
      return string.Format("{0}.{1}", DataProvider.GetDatabaseOwner(), sproc);
    }

		#endregion

		#region Public Methods

	  /// <summary>
	  /// One procedure serves create, update and delete, with the action's integer value selecting
	  /// which; no ID parameter is sent, unlike the network variant below.
	  /// </summary>
	  public static void CreateUpdateDeleteBannedAddress(BannedAddress ba, DataProviderAction action)
	  {
      using(SqlConnection conn = CreateConnection())
      {
        using(SqlCommand cmd = new SqlCommand(CreateSqlText("cs_BannedAddress_CreateUpdateDelete"), conn))
        {
          cmd.CommandType = System.Data.CommandType.StoredProcedure;
          cmd.Parameters.Add("@SettingsID", System.Data.SqlDbType.Int).Value = ba.SettingsID;
          cmd.Parameters.Add("@NetworkAddress", System.Data.SqlDbType.NVarChar).Value = ba.Address;
          cmd.Parameters.Add("@BannedDate", System.Data.SqlDbType.DateTime).Value = ba.Date;
          cmd.Parameters.Add("@ActionType", System.Data.SqlDbType.Int).Value = (int)action;
          conn.Open();
          cmd.ExecuteNonQuery();
          conn.Close();
        }
      }
	  }

    /// <summary>
    /// Sends both ends of the range and the network's ID together with the action value.
    /// </summary>
    public static void CreateUpdateDeleteBannedNetwork(BannedNetwork network, DataProviderAction action)
    {
      using(SqlConnection conn = CreateConnection())
      {
        using(SqlCommand cmd = new SqlCommand(CreateSqlText("cs_BannedNetwork_CreateUpdateDelete"), conn))
        {
          cmd.CommandType = System.Data.CommandType.StoredProcedure;
          cmd.Parameters.Add("@SettingsID", System.Data.SqlDbType.Int).Value = network.SettingsID;
          cmd.Parameters.Add("@StartingAddress", System.Data.SqlDbType.NVarChar).Value = network.Address;
          cmd.Parameters.Add("@EndingAddress", System.Data.SqlDbType.NVarChar).Value = network.EndAddress;
          cmd.Parameters.Add("@BannedDate", System.Data.SqlDbType.DateTime).Value = network.Date;
          cmd.Parameters.Add("@BannedNetworkID", System.Data.SqlDbType.Int).Value = network.BannedID;
          cmd.Parameters.Add("@ActionType", System.Data.SqlDbType.Int).Value = (int)action;
          conn.Open();
          cmd.ExecuteNonQuery();
          conn.Close();
        }
      }
    }

    #region Fetch Methods

    public static IDictionary FetchBannedNetworks()
    {
      Hashtable networks = new Hashtable();
      using(SqlConnection conn = CreateConnection())
      {
        using(SqlCommand cmd = new SqlCommand(CreateSqlText("cs_BannedNetworks_Get"), conn))
        {
          cmd.CommandType = System.Data.CommandType.StoredProcedure;
          // Needs a current context with site settings, and only that site's banned ranges are
          // returned.
          cmd.Parameters.Add("@SettingsID", System.Data.SqlDbType.Int).Value = CSContext.Current.SiteSettings.SettingsID;
          conn.Open();
          // CloseConnection makes closing the reader close the connection as well.
          using(SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.CloseConnection))
          {
            BannedNetwork n = null;
            while(reader.Read())
            {
              n = new BannedNetwork();
              n.Address = DataRecordHelper.GetString(reader, "StartingAddress");
              n.EndAddress = DataRecordHelper.GetString(reader, "EndingAddress");
              // SqlDateTime.MinValue is passed as the default value for the ban date; the address
              // reader below passes none.
              n.Date = DataRecordHelper.GetDateTime(reader, "BannedDate", System.Data.SqlTypes.SqlDateTime.MinValue.Value);
              n.SettingsID = DataRecordHelper.GetInt32(reader, "SettingsID");
              n.BannedID = DataRecordHelper.GetInt32(reader, "BannedNetworkID");
              // Keyed by BannedNetworkID, so Hashtable.Add throws if two rows share an ID.
              networks.Add(n.BannedID, n);
            }
            reader.Close();
            conn.Close();
          }
        }
      }
      return networks;
    }

    /// <summary>
    /// Same pattern as FetchBannedNetworks, for single addresses.
    /// </summary>
    public static IDictionary FetchBannedAddresses()
    {
      Hashtable addresses = new Hashtable();
      using(SqlConnection conn = CreateConnection())
      {
        using(SqlCommand cmd = new SqlCommand(CreateSqlText("cs_BannedAddresses_Get"), conn))
        {
          cmd.CommandType = System.Data.CommandType.StoredProcedure;
          cmd.Parameters.Add("@SettingsID", System.Data.SqlDbType.Int).Value = CSContext.Current.SiteSettings.SettingsID;
          conn.Open();
          using(SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.CloseConnection))
          {
            BannedAddress a = null;
            while(reader.Read())
            {
              a = new BannedAddress();
              a.Address = DataRecordHelper.GetString(reader, "NetworkAddress");
              a.Date = DataRecordHelper.GetDateTime(reader, "BannedDate");
              a.SettingsID = DataRecordHelper.GetInt32(reader, "SettingsID");
              // Keyed by the address string, so a repeated address in the result makes Add throw.
              addresses.Add(a.Address, a);
            }
            reader.Close();
            conn.Close();
          }
        }
      }
      return addresses;
    }
    #endregion
		#endregion
	}
}
