/*
 * Adapts a dictionary of users and their disk usage for the fliplist. The constructor casts it to
 * Hashtable, and GetPage writes one string row per key.
 */
using System;
using System.Collections;
using System.Data;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.Logging;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.WebHosting
{
	public class UserDiskUsageListData : Minonex.Lib.DataSource
	{
		private Hashtable m_UserDiskUsageListData;

		public UserDiskUsageListData(Minonex.Lib.WVH.EDictionary data)
		{
			m_UserDiskUsageListData = (Hashtable) data;
		}

		/// <summary>
		/// Returns a DataView holding every user together with its disk usage.
		/// </summary>
		/// <param name="page"></param>
		/// <returns></returns>
		public override DataView GetPage(int page)
		{
			// Create the table...
			DataTable result = new DataTable("Fliplist Data Table");
			result.Columns.Add(new DataColumn("username", typeof(string)));
			result.Columns.Add(new DataColumn("diskusage", typeof(string)));
			DataRow dr ;

			int start = Math.Max(0, page * m_PageSize);
			int end = Math.Min(start + m_PageSize, ItemCount);

			// Rows follow the Hashtable's enumeration order, which is not sorted.
			foreach (string str in m_UserDiskUsageListData.Keys) 
			{
				dr = result.NewRow();
				dr["username"] = str;
				dr["diskusage"] = m_UserDiskUsageListData[str];
				result.Rows.Add(dr);
			}

			return result.DefaultView;
		}

		public override int ItemCount 
		{
			get { 
				try {
					// A null dictionary raises NullReferenceException here, which is caught so the
					// count reads 0.
					return m_UserDiskUsageListData.Count;
				}
				catch (Exception) {
					return 0;				
				}
			}
		}
	}
}
