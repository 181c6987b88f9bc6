using System;
using System.Collections;
using System.Data.SqlClient;
using System.Text;

namespace Minonex.Lib.DataBase
{
	/// <summary>
	/// A connection to one of the panel's SQL Server databases, with the queries the parts run
	/// through it. Searches (SearchObject) become WHERE clauses whose values go as parameters.
	/// </summary>
	public class DBManager : IDisposable
	{
		private string connectionString;
		private SqlConnection connection;

		/// <summary>The database on the given server, with the Windows login of the caller.</summary>
		public DBManager(string server, string database)
		{
			connectionString = "Data Source=" + server + ";Initial Catalog=" + database + ";Trusted_Connection=Yes;Pooling=false";
		}

		public void connect()
		{
			if (connection == null)
			{
				connection = new SqlConnection(connectionString);
				connection.Open();
			}
		}

		public void Dispose()
		{
			if (connection != null)
			{
				connection.Close();
				connection = null;
			}
		}

		/// <summary>The column of the first row of the table that the search matches (null when none).</summary>
		public object singleSelect(string table, string column, SearchObject search)
		{
			SqlCommand command = connection.CreateCommand();
			command.CommandText = "SELECT " + column + " FROM " + table + Where(search, command);
			object value = command.ExecuteScalar();
			return value == DBNull.Value ? null : value;
		}

		/// <summary>" WHERE ..." for the search (empty for no comparisons); values become parameters of the command.</summary>
		public static string Where(SearchObject search, SqlCommand command)
		{
			if (search == null || search.Comparisons.Count == 0)
				return "";
			Comparison[] all = (Comparison[])search.Comparisons.ToArray(typeof(Comparison));
			return " WHERE " + Join(all, " AND ", command);
		}

		private static string Join(Comparison[] comparisons, string op, SqlCommand command)
		{
			StringBuilder sb = new StringBuilder();
			foreach (Comparison c in comparisons)
			{
				if (sb.Length > 0)
					sb.Append(op);
				sb.Append(Condition(c, command));
			}
			return sb.ToString();
		}

		private static string Condition(Comparison c, SqlCommand command)
		{
			CompositeComparison group = c as CompositeComparison;
			if (group != null)
			{
				string inner = Join(group.comparisons, group.disjunction ? " OR " : " AND ", command);
				return group.nested ? "(" + inner + ")" : inner;
			}
			string p = "@p" + command.Parameters.Count;
			object value = c.Value == null ? DBNull.Value : c.Value;
			if (c.Type == CompareType.KeyMatch)
				value = "%" + c.Value + "%";
			command.Parameters.AddWithValue(p, value);
			string field = "[" + c.Field + "]";
			switch (c.Type)
			{
				case CompareType.NotEquals: return field + " <> " + p;
				case CompareType.Greater: return field + " > " + p;
				case CompareType.GE: return field + " >= " + p;
				case CompareType.Le: return field + " <= " + p;
				case CompareType.LIKE:
				case CompareType.KeyMatch: return field + " LIKE " + p;
				case CompareType.GreaterThanEqualOrNull: return "(" + field + " >= " + p + " OR " + field + " IS NULL)";
				case CompareType.LessThanEqualOrNull: return "(" + field + " <= " + p + " OR " + field + " IS NULL)";
				default: return field + " = " + p;
			}
		}
	}
}
