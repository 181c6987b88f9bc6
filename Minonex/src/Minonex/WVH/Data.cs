using System;
using System.Collections;
using System.Data;
using System.Reflection;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	/// <summary>Marks a field of a record that comes from the record's database view, not its table.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ViewAttribute : Attribute { }

	/// <summary>
	/// A record of the configuration database: its public fields are filled from a table (name -> value),
	/// a database reader (column -> value) or an XML node; a field whose type is a Key gets a key of the
	/// stored number. Each record names its table, key column and view.
	/// </summary>
	[Serializable]
	public abstract class Data
	{
		protected Data() { }

		protected Data(IDictionary dict)
		{
			if (dict == null)
				return;
			foreach (DictionaryEntry e in dict)
				SetField(Convert.ToString(e.Key), e.Value);
		}

		protected Data(IDataReader rdr)
		{
			for (int i = 0; i < rdr.FieldCount; i++)
				SetField(rdr.GetName(i), rdr.IsDBNull(i) ? null : rdr.GetValue(i));
		}

		protected Data(EXMLNode root) : this(new EDictionary(root)) { }

		public abstract string getPrimaryKey();
		public abstract string getTableName();
		/// <summary>The view that also gives the [View] fields; null when the record has none.</summary>
		public abstract string getViewName();

		/// <summary>Queues the insert of this record into its table (run with the manager's batch or transaction).</summary>
		public void insertQ(DBManager dbm)
		{
			dbm.QueueRequests(new DBManager.Insert(getTableName(), TableValues(true)));
		}

		/// <summary>Inserts this record into its table now.</summary>
		public void insert(DBManager dbm)
		{
			dbm.ExecuteBatch(new DBManager.Insert(getTableName(), TableValues(true)));
		}

		/// <summary>Writes this record's table fields over the row of its primary key.</summary>
		public void set(DBManager dbm)
		{
			IDictionary values = TableValues(false);
			object key = values[getPrimaryKey()];
			values.Remove(getPrimaryKey());
			if (key == null)
				throw new InvalidOperationException("The record has no " + getPrimaryKey());
			System.Data.SqlClient.SqlCommand command = dbm.Command();
			ArrayList assignments = new ArrayList();
			foreach (DictionaryEntry e in values)
			{
				string p = "@p" + command.Parameters.Count;
				command.Parameters.AddWithValue(p, e.Value);
				assignments.Add("[" + e.Key + "] = " + p);
			}
			string kp = "@p" + command.Parameters.Count;
			command.Parameters.AddWithValue(kp, key);
			command.CommandText = "UPDATE " + getTableName() + " SET " + string.Join(", ", (string[])assignments.ToArray(typeof(string)))
				+ " WHERE [" + getPrimaryKey() + "] = " + kp;
			command.ExecuteNonQuery();
		}

		/// <summary>
		/// The record's table columns: its public fields that are not [View] fields; a key field gives its
		/// number; empty (null) fields are left out of an insert, written as NULL by an update.
		/// </summary>
		private IDictionary TableValues(bool forInsert)
		{
			Hashtable values = new Hashtable();
			foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (field.IsDefined(typeof(ViewAttribute), true))
					continue;
				object value = field.GetValue(this);
				Key key = value as Key;
				if (key != null)
					value = key.ID;
				if (value == null)
				{
					if (forInsert)
						continue;
					value = DBNull.Value;
				}
				values[field.Name] = value;
			}
			// The primary key is looked up with the name the record gives.
			foreach (DictionaryEntry e in new Hashtable(values))
				if (string.Equals((string)e.Key, getPrimaryKey(), StringComparison.OrdinalIgnoreCase) && (string)e.Key != getPrimaryKey())
				{
					values.Remove(e.Key);
					values[getPrimaryKey()] = e.Value;
				}
			return values;
		}

		private void SetField(string name, object value)
		{
			FieldInfo field = GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			if (field == null || value == null)
				return;
			Type type = field.FieldType;
			if (type.IsInstanceOfType(value))
			{
				field.SetValue(this, value);
			}
			else if (typeof(Key).IsAssignableFrom(type))
			{
				Key key = (Key)Activator.CreateInstance(type);
				key.ID = Convert.ToInt32(value);
				field.SetValue(this, key);
			}
			else
			{
				field.SetValue(this, Convert.ChangeType(value, type));
			}
		}
	}
}
