using System;
using System.Collections;
using System.Data;
using System.Reflection;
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
