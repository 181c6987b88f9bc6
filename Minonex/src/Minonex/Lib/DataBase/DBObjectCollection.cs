using System;
using System.Collections;

namespace Minonex.Lib.DataBase
{
	/// <summary>
	/// A list of database objects of one type (containedType): given as objects or ids, or read
	/// with Load from the rows of the select table (a view) that the search matches, one object
	/// per row (built from the row's table of column name to value). Changes go to the edit table.
	/// </summary>
	public class DBObjectCollection
	{
		protected string selectTableName;
		protected string editTableName;
		protected Type containedType;
		protected SearchObject search;
		/// <summary>The objects; null until given or loaded.</summary>
		protected ArrayList eleArray;

		public bool IsInit { get { return eleArray != null; } }

		public int Count { get { return IsInit ? eleArray.Count : 0; } }

		/// <summary>Reads the objects the search matches (all rows without one).</summary>
		public void Load(DBManager db)
		{
			ArrayList list = new ArrayList();
			foreach (Hashtable row in db.select(selectTableName, search))
				list.Add(Activator.CreateInstance(containedType, new object[] { row }));
			eleArray = list;
		}
	}
}
