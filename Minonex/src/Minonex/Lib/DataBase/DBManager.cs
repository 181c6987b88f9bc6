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
			SqlCommand command = Command();
			command.CommandText = "SELECT " + column + " FROM " + table + Where(search, command);
			object value = command.ExecuteScalar();
			return value == DBNull.Value ? null : value;
		}

		public object singleSelect(string table, string column, SearchString where)
		{
			SqlCommand command = Command();
			command.CommandText = "SELECT " + column + " FROM " + table + where.Where(command);
			object value = command.ExecuteScalar();
			return value == DBNull.Value ? null : value;
		}

		/// <summary>A binary column (an image, a file) of the first matching row; null when none or empty.</summary>
		public byte[] getLargeObject(string table, SearchString where, string column)
		{
			return singleSelect(table, column, where) as byte[];
		}

		/// <summary>The matching rows of the table, each as a table of column name to value.</summary>
		public Hashtable[] select(string table, SearchString where)
		{
			SqlCommand command = Command();
			command.CommandText = "SELECT * FROM " + table + where.Where(command);
			return Rows(command);
		}

		private static Hashtable[] Rows(SqlCommand command)
		{
			ArrayList rows = new ArrayList();
			using (SqlDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					Hashtable row = new Hashtable();
					for (int i = 0; i < reader.FieldCount; i++)
						row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
					rows.Add(row);
				}
			}
			return (Hashtable[])rows.ToArray(typeof(Hashtable));
		}

		/// <summary>The rows of the table that the search matches, each as a table of column name to value.</summary>
		public Hashtable[] select(string table, SearchObject search)
		{
			SqlCommand command = Command();
			command.CommandText = "SELECT * FROM " + table + Where(search, command);
			return Rows(command);
		}

		/// <summary>Sets the columns (name to new value) of the rows of the table that the search matches.</summary>
		public void update(string table, Hashtable setColumnValue, SearchObject search)
		{
			SqlCommand command = Command();
			ArrayList sets = new ArrayList();
			foreach (DictionaryEntry e in setColumnValue)
			{
				string p = "@s" + sets.Count;
				command.Parameters.AddWithValue(p, e.Value == null ? DBNull.Value : e.Value);
				sets.Add("[" + e.Key + "] = " + p);
			}
			command.CommandText = "UPDATE " + table + " SET " + string.Join(", ", (string[])sets.ToArray(typeof(string))) + Where(search, command);
			command.ExecuteNonQuery();
		}

		/// <summary>Deletes the matching rows of the table at once.</summary>
		public void delete(string table, SearchString where)
		{
			ExecuteBatch(new Delete(table, where));
		}

		// Requests: changes and reads that can be queued and run together (in the open transaction).
		private ArrayList queue = new ArrayList();
		private SqlTransaction transaction;

		/// <summary>Keeps the requests to run with the next ExecuteBatch.</summary>
		public void QueueRequests(params Request[] requests)
		{
			queue.AddRange(requests);
		}

		/// <summary>Runs the queued requests, then these, in order.</summary>
		public void ExecuteBatch(params Request[] requests)
		{
			ArrayList all = new ArrayList(queue);
			all.AddRange(requests);
			queue.Clear();
			foreach (Request r in all)
				r.Run(this);
		}

		public void beginTransaction()
		{
			connect();
			transaction = connection.BeginTransaction();
		}

		/// <summary>Runs what is still queued, then makes the transaction's changes last.</summary>
		public void commitTransaction()
		{
			ExecuteBatch();
			transaction.Commit();
			transaction = null;
		}

		/// <summary>Undoes the transaction's changes; queued requests are dropped.</summary>
		public void rollbackTransaction()
		{
			queue.Clear();
			transaction.Rollback();
			transaction = null;
		}

		/// <summary>A command on the connection (opened when needed), inside the open transaction if any.</summary>
		public SqlCommand Command()
		{
			connect();
			SqlCommand command = connection.CreateCommand();
			command.Transaction = transaction;
			return command;
		}

		/// <summary>
		/// The WHERE part of a request: conditions written as SQL (e.g. a key's "PTID = 5") or a
		/// column that must equal a value (sent as a parameter), all of which must hold.
		/// </summary>
		public class SearchString
		{
			private ArrayList clauses = new ArrayList();
			private ArrayList fields = new ArrayList();
			private ArrayList values = new ArrayList();

			public SearchString(string whereClause)
			{
				AddWhere(whereClause);
			}

			public SearchString(string field, object value)
			{
				fields.Add(field);
				values.Add(value);
			}

			/// <summary>Column, value, column, value, ...: each column must equal the value after it.</summary>
			public SearchString(string[] fieldsAndValues)
			{
				for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2)
				{
					fields.Add(fieldsAndValues[i]);
					values.Add(fieldsAndValues[i + 1]);
				}
			}

			public void AddWhere(string whereClause)
			{
				if (whereClause != null && whereClause != "")
					clauses.Add(whereClause);
			}

			/// <summary>" WHERE ..." (empty without conditions); the values become parameters of the command.</summary>
			public string Where(SqlCommand command)
			{
				ArrayList parts = new ArrayList();
				foreach (string c in clauses)
					parts.Add("(" + c + ")");
				for (int i = 0; i < fields.Count; i++)
				{
					string p = "@p" + command.Parameters.Count;
					command.Parameters.AddWithValue(p, values[i] == null ? DBNull.Value : values[i]);
					parts.Add("[" + fields[i] + "] = " + p);
				}
				return parts.Count == 0 ? "" : " WHERE " + string.Join(" AND ", (string[])parts.ToArray(typeof(string)));
			}
		}

		/// <summary>The table or view a request reads, with an optional table hint such as "(UPDLOCK)".</summary>
		public class TableSpec
		{
			public string Name;
			public string Hint;

			public TableSpec(string name) : this(name, null) {}

			public TableSpec(string name, string hint)
			{
				Name = name;
				Hint = hint;
			}

			public override string ToString()
			{
				return Hint == null ? Name : Name + " " + Hint;
			}
		}

		/// <summary>One database request of a batch.</summary>
		public abstract class Request
		{
			public abstract void Run(DBManager db);
		}

		/// <summary>Deletes the rows of the table that the search matches.</summary>
		public class Delete : Request
		{
			private string table;
			private SearchString where;

			public Delete(string table, SearchString where)
			{
				this.table = table;
				this.where = where;
			}

			public override void Run(DBManager db)
			{
				SqlCommand command = db.Command();
				command.CommandText = "DELETE FROM " + table + where.Where(command);
				command.ExecuteNonQuery();
			}
		}

		/// <summary>Adds a row to the table: column name to value (values go as parameters).</summary>
		public class Insert : Request
		{
			private string table;
			private IDictionary values;

			public Insert(string table, IDictionary values)
			{
				this.table = table;
				this.values = values;
			}

			public override void Run(DBManager db)
			{
				SqlCommand command = db.Command();
				ArrayList columns = new ArrayList(), names = new ArrayList();
				foreach (DictionaryEntry e in values)
				{
					string p = "@p" + command.Parameters.Count;
					command.Parameters.AddWithValue(p, e.Value == null ? DBNull.Value : e.Value);
					columns.Add("[" + e.Key + "]");
					names.Add(p);
				}
				command.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", (string[])columns.ToArray(typeof(string)))
					+ ") VALUES (" + string.Join(", ", (string[])names.ToArray(typeof(string))) + ")";
				command.ExecuteNonQuery();
			}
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
