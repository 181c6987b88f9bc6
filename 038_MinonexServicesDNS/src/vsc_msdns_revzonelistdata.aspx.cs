using System;
using System.Data;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.UI;
using Minonex.WVH;
using System.Web;

namespace Minonex.Services.DNS
{
	/// <summary> 
	/// This class is responsible to implement interface for list of reverse DNS zones.
	/// </summary>
	public class DNSRevZoneListData: DataSource
	{
		private string[] m_DNSRevZoneList = null;

		public string[] Data
		{
			get{return m_DNSRevZoneList;}
			set{m_DNSRevZoneList = value;} 
		}

		/// <summary>
		/// Stores the given list of reverse zones
		/// </summary>
		public DNSRevZoneListData(string[] DNSZoneList)
		{
			try
			{
				m_DNSRevZoneList = DNSZoneList;

				m_DataSource = m_DNSRevZoneList;
			}
			catch(Exception exception)
			{
				//Catching generic exception because we don't really know what backend is gonna throw
				ErrorHandler handler = 
					new ErrorHandler(Severity.ERROR, _("MSGID_WVH_14E76127"), exception);

				HttpContext.Current.Session["errorMessage"] = handler.getMessage();

				m_DNSRevZoneList = new string[0];
				m_DataSource = m_DNSRevZoneList;
			}
		}

		/// <summary>
		/// Copies zone list
		/// </summary>
		public override void SetActualDataSource()
		{
			m_DNSRevZoneList = new string[((object[])m_DataSource).Length];

			for(int i = 0; i < ((object[])m_DataSource).Length;i++)
			{
				m_DNSRevZoneList[i] = (string)((object[])m_DataSource)[i];
			}
			
			m_DataSource = m_DNSRevZoneList;
		}

		/// <summary>
		/// Get total items count (for pagination of dataset)
		/// </summary>
		public override int ItemCount
		{
			get
			{
				try
				{
					return m_DNSRevZoneList.Length;
				}
				catch(Exception)
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Creates data table with current page zone list
		/// </summary>
		/// <param name="page">Current page number</param>
		/// <returns>Table with one current page zone list</returns>
		public override DataView GetPage(int page)
		{
			// create datatable to bind the zone list to it.
			DataTable dataTable = new DataTable("Fliplist Data Table");

			// Add columns for DNSZone and Select.
			dataTable.Columns.Add(new DataColumn("uid", typeof(int)));
			dataTable.Columns.Add(new DataColumn("Zone", typeof(string)));
			dataTable.Columns.Add(new DataColumn("select", typeof(string)));

			int FirstRowOnPage = Math.Max(0, page * this.m_PageSize);
			int LastRowOnPage = Math.Min(FirstRowOnPage + this.m_PageSize, this.ItemCount);
			for (int i = FirstRowOnPage; i<LastRowOnPage; i++)
			{
				string r = m_DNSRevZoneList[i];
				{
					DataRow dataRow = dataTable.NewRow();
					dataRow["uid"] =  i;
					string s = r;
					dataRow["Zone"] = s;
					dataRow["select"] = dataRow["uid"];

					dataTable.Rows.Add(dataRow);
				}
			}

			return dataTable.DefaultView;
		}
	}
}
