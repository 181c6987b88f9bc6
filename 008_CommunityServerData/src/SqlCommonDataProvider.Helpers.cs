using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Data
{
	/// <summary>
	/// The SQL Server implementation of the platform's CommonDataProvider. DataProviders creates it
	/// with (databaseOwner, connectionString) from the "CommonDataProvider" entry of
	/// communityserver.config; the other files of this class hold the members by area.
	/// </summary>
	public partial class SqlCommonDataProvider : CommonDataProvider
	{
		/// <summary>
		/// The database owner is prefixed to every procedure name, for example "dbo.cs_Users_Get".
		/// </summary>
		public SqlCommonDataProvider(string databaseOwner, string connectionString)
		{
			this.ConnectionString = connectionString;
			this.databaseOwner = databaseOwner;
			this.sqlHelper = ProviderHelper.Instance();
		}

		#region Initialization and Helper Attributes

		private string connectionString;
		protected string databaseOwner = "dbo";
		private ProviderHelper sqlHelper;

		public string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value; }
		}

		protected int GetSettingsID()
		{
			return sqlHelper.GetSettingsID();
		}

		protected SqlParameter SettingsIDParameter()
		{
			return SettingsIDParameter(GetSettingsID());
		}

		protected SqlParameter SettingsIDParameter(int settingsID)
		{
			SqlParameter parameter = new SqlParameter("@SettingsID", SqlDbType.Int);
			parameter.Value = settingsID;
			return parameter;
		}

		/// <summary>
		/// A malformed connection string is reported as a CSException, as the other SQL providers do.
		/// </summary>
		protected SqlConnection GetSqlConnection()
		{
			try
			{
				return new SqlConnection(ConnectionString);
			}
			catch
			{
				throw new CSException(CSExceptionType.SQLConnectionError, "SQL Connection String is invalid.");
			}
		}

		/// <summary>
		/// A stored procedure command of this provider's database owner.
		/// </summary>
		protected SqlCommand CreateSprocCommand(string sprocName, SqlConnection connection)
		{
			SqlCommand command = new SqlCommand(databaseOwner + "." + sprocName, connection);
			command.CommandType = CommandType.StoredProcedure;
			return command;
		}

		protected static SqlParameter Param(string name, SqlDbType type, object value)
		{
			SqlParameter parameter = new SqlParameter(name, type);
			parameter.Value = value ?? DBNull.Value;
			return parameter;
		}

		protected static SqlParameter Output(string name, SqlDbType type)
		{
			SqlParameter parameter = new SqlParameter(name, type);
			parameter.Direction = ParameterDirection.Output;
			return parameter;
		}

		/// <summary>
		/// Runs the procedure; output parameters hold their values afterwards.
		/// </summary>
		protected int ExecuteNonQuery(string sprocName, params SqlParameter[] parameters)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = CreateSprocCommand(sprocName, conn);
				cmd.Parameters.AddRange(parameters);
				conn.Open();
				return cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Runs a create/update/delete procedure (@Action, the object's int ID in and out, its values,
		/// @SettingsID); returns the ID, the new one on create.
		/// </summary>
		protected int CreateUpdateDelete(string sprocName, string idName, int id, DataProviderAction action, params SqlParameter[] values)
		{
			SqlParameter idParameter = Param(idName, SqlDbType.Int, id);
			idParameter.Direction = ParameterDirection.InputOutput;
			List<SqlParameter> parameters = new List<SqlParameter>(values);
			parameters.Insert(0, idParameter);
			parameters.Insert(0, Param("@Action", SqlDbType.Int, (int)action));
			parameters.Add(SettingsIDParameter());
			ExecuteNonQuery(sprocName, parameters.ToArray());
			return (int)idParameter.Value;
		}

		/// <summary>
		/// One object per row of the procedure's first result set.
		/// </summary>
		protected List<T> ExecuteList<T>(string sprocName, Converter<IDataRecord, T> populate, params SqlParameter[] parameters)
		{
			List<T> items = new List<T>();
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = CreateSprocCommand(sprocName, conn);
				cmd.Parameters.AddRange(parameters);
				conn.Open();
				using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
						items.Add(populate(reader));
				}
			}
			return items;
		}

		/// <summary>
		/// The object of the first row, or the type's default when there is none.
		/// </summary>
		protected T ExecuteSingle<T>(string sprocName, Converter<IDataRecord, T> populate, params SqlParameter[] parameters)
		{
			List<T> items = ExecuteList(sprocName, populate, parameters);
			return items.Count > 0 ? items[0] : default(T);
		}

		/// <summary>
		/// Tag lists go to the procedures in the same XML as blog categories.
		/// </summary>
		private static object ConvertCategoriesToXML(string[] tags)
		{
			return WeblogDataProvider.ConvertCategoriesToXML(tags);
		}

		#endregion
	}
}
