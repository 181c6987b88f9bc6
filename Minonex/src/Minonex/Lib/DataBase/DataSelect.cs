using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Minonex.Lib.DataBase
{
	/// <summary>
	/// Reads the matching rows of a table or view as records of a type (one made per row from the
	/// row's reader, as the record types' IDataReader constructors do); result holds them after
	/// the batch ran.
	/// </summary>
	public class DataSelect : DBManager.Request
	{
		private DBManager.TableSpec table;
		private DBManager.SearchString where;
		private SearchObject search;
		private Type type;

		public Array result;

		public DataSelect(DBManager.TableSpec table, DBManager.SearchString where, Type type)
		{
			this.table = table;
			this.where = where;
			this.type = type;
		}

		public DataSelect(DBManager.TableSpec table, SearchObject search, Type type)
		{
			this.table = table;
			this.search = search;
			this.type = type;
		}

		public override void Run(DBManager db)
		{
			SqlCommand command = db.Command();
			command.CommandText = "SELECT * FROM " + table + (where != null ? where.Where(command) : DBManager.Where(search, command));
			ArrayList rows = new ArrayList();
			using (SqlDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
					rows.Add(Activator.CreateInstance(type, new object[] { reader }));
			}
			result = rows.ToArray(type);
		}
	}

	/// <summary>Reads the first matching row into the given record (its public fields); the record stays as it was when none matches.</summary>
	public class SingleDataSelect : DBManager.Request
	{
		private DBManager.TableSpec table;
		private DBManager.SearchString where;
		private object target;

		public SingleDataSelect(DBManager.TableSpec table, DBManager.SearchString where, object target)
		{
			this.table = table;
			this.where = where;
			this.target = target;
		}

		public override void Run(DBManager db)
		{
			SqlCommand command = db.Command();
			command.CommandText = "SELECT * FROM " + table + where.Where(command);
			object row = null;
			using (SqlDataReader reader = command.ExecuteReader())
			{
				if (reader.Read())
					row = Activator.CreateInstance(target.GetType(), new object[] { reader });
			}
			if (row == null)
				return;
			foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				f.SetValue(target, f.GetValue(row));
		}
	}
}
