using System.Data;
using System.Data.SqlClient;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Spam
{
	/// <summary>
	/// Runs the spam rules' stored procedures on the site's database (the connection of the provider
	/// CommonDataProvider in communityserver.config).
	/// </summary>
	internal static class SqlHelper
	{
		public static SqlParameter CreateParameter(string name, SqlDbType type, int size, object value)
		{
			SqlParameter parameter = new SqlParameter(name, type, size);
			parameter.Value = value;
			return parameter;
		}

		public static SqlParameter CreateParameter(string name, SqlDbType type, object value)
		{
			SqlParameter parameter = new SqlParameter(name, type);
			parameter.Value = value;
			return parameter;
		}

		public static object ExecuteScalar(string procedure, SqlParameter[] parameters)
		{
			Valbeto.Common.Components.Provider provider = (Valbeto.Common.Components.Provider)CSConfiguration.GetConfig().Providers[CommonDataProvider.CommonDataProviderName];
			using (SqlConnection connection = new SqlConnection(DataProviders.GetConnectionString(provider)))
			using (SqlCommand command = new SqlCommand(DataProviders.GetDatabaseOwner(provider) + "." + procedure, connection))
			{
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.AddRange(parameters);
				connection.Open();
				return command.ExecuteScalar();
			}
		}
	}
}
