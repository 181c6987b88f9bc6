/*
 * Builds DataTables from lists of objects by reflection. A column shell per type is built once
 * from its readable string, int, bool, double and Guid properties and kept in a static table keyed
 * by type. Each call then fills that shell with one row per non-null item.
 */
using System;
using System.Collections;
using System.Data;

namespace CommunityServer.Components
{
	/// <summary>
	/// Converts lists of objects into DataTables.
	/// </summary>
	public class CADataConverter
	{
		private CADataConverter(){}

		static Hashtable types = new Hashtable();
		/// <summary>
		/// The column layout comes from the first item, so it must be non-null, and an empty list
		/// throws because there is no item to take a type from.
		/// </summary>
		public static DataTable ToDataTable(IList list)
		{
			if(list == null)
				throw new ArgumentNullException("list","List can not be null");
			if(list.Count == 0)
				throw new ArgumentOutOfRangeException("list","List can not be empty without supplying a type. Please use the other overload");
			object t = list[0];
			if(t == null)
				throw new ArgumentOutOfRangeException("list","First item in collection can not equal null");
			return ToDataTable(list, t.GetType());
		}
		
		public static DataTable ToDataTable(IList list, Type type)
		{
			DataTable table = types[type] as DataTable;
			if(table == null)
			{
				table = CreateShell(type);
			}else{
				// Later calls for the same type clone the cached shell, which copies its columns
				// but none of its rows.
				table = table.Clone();
			}
			
			if(list == null || list.Count == 0)
				return table;

			foreach(object curItem in list)
			{
				if(curItem != null)
				{
					DataRow r = table.NewRow();
					foreach(DataColumn c in table.Columns)
					{
						// If a property cannot be read, the exception is swallowed and that cell
						// keeps its default value.
						try{
							r[c.ColumnName] = type.GetProperty(c.ColumnName).GetValue(curItem,null);
						}catch{}
					}
					table.Rows.Add(r);
				}
			}
			return table;
		}

		protected static DataTable CreateShell(Type type)
		{
			DataTable table = new DataTable(type.Name);
			System.Reflection.PropertyInfo[] c = type.GetProperties();
			
			foreach(System.Reflection.PropertyInfo pi in c)
			{
				if(!pi.CanRead)
					continue;
				string typeName = pi.PropertyType.ToString();
				switch(typeName)
				{
					case "System.String":
					case "System.Int32":
					case "System.Boolean":
					case "System.Double":
					case "System.Guid":
						table.Columns.Add(pi.Name,pi.PropertyType);
						break;
					default:
						break;
				}
			}
			types[type] = table;
			return table;
		}
	}
}
