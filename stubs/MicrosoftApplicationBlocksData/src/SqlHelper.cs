// Stands in for Microsoft.ApplicationBlocks.Data.SqlHelper of the Data Access Application Block (no
// package source serves it): runs a command on an open connection and returns all its result sets.
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
	public sealed class SqlHelper
	{
		private SqlHelper()
		{
		}

		/// <summary>
		/// Runs the command text (or stored procedure) with the parameters on the connection, which
		/// is opened first when closed; one table per result set.
		/// </summary>
		public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			using (SqlCommand command = new SqlCommand(commandText, connection))
			{
				command.CommandType = commandType;
				if (commandParameters != null)
				{
					foreach (SqlParameter parameter in commandParameters)
						command.Parameters.Add(parameter);
				}
				if (connection.State != ConnectionState.Open)
					connection.Open();

				DataSet ds = new DataSet();
				using (SqlDataAdapter adapter = new SqlDataAdapter(command))
					adapter.Fill(ds);
				command.Parameters.Clear();
				return ds;
			}
		}
	}
}
