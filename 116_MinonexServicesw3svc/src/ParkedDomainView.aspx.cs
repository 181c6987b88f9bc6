/*
 * Lists parked domains with name and host columns and a remove action. ParkedDomainList declares
 * the columns. ParkedDomainListData builds each page from a Hashtable of colon-separated tuples
 * read by integer key. The whole tuple is kept in "pdtuple", so the remove command passed to
 * ParentCommandHandler receives it intact.
 */
namespace Minonex.Services.w3svc
{
	using System;
	using Minonex.Lib.UI.Fliplist;
	using Action = Minonex.Lib.UI.Fliplist.Action;
	using Minonex.Lib.WVH;
	using Minonex.Lib.UI;
	using Minonex.Lib;
	using System.Data;
	using System.Collections;
    using System.Web.UI.WebControls;

	public class ParkedDomainList :Fliplist    
	{	
        protected override void OnInit(EventArgs e)
		{
			this.ID="parkeddomains";
			this.Title = this._("MSGID_WVH_32A99921");
			AddColumn("name",_("MSGID_WVH_1B8C70B0"), true, true, false);
			AddColumn("host",_("MSGID_WVH_36FECDA9"), true, true, false);

			ActionsColumn column = new ActionsColumn("pdtuple");
			column.Actions += new Action(ActionType.Remove,false);
			column.Command += new CommandEventHandler (this.ParentCommandHandler);
			column.ItemStyle.Width = new Unit(120,UnitType.Pixel);
			AddColumn(column);
		}
	}
	
	public class ParkedDomainListData : DataSource
	{
		private Hashtable m_parkeddomainlist;
		public ParkedDomainListData(EDictionary data)
		{
			if(data != null)
			{
				m_parkeddomainlist = (Hashtable) data;
			}
			else 
			{
				m_parkeddomainlist = new Hashtable();
			}
		}
		
		public override DataView GetPage(int page)
		{
			DataTable dTable = new DataTable("Fliplist Data Table");
			
			DataColumn dCol;
			dCol = new DataColumn("Name", typeof(string));
			dTable.Columns.Add(dCol);
			dCol = new DataColumn("Host", typeof(string));
			dTable.Columns.Add(dCol);
			dCol = new DataColumn("pdtuple", typeof(string));
			dTable.Columns.Add(dCol);
			            
			// Page 1 with a page size of 5 covers keys 5 to 9, cut short at ItemCount.
			int start = Math.Max(0,page * m_PageSize);
			int end = Math.Min(start + m_PageSize, ItemCount);
			
			for (int i = start; i < end && i < m_parkeddomainlist.Count; i++)
			{
				DataRow row = dTable.NewRow();

				string parkeddomain = (string)m_parkeddomainlist[i];
				// Each tuple needs at least three colon-separated fields: for "x:h:n" the host is
				// "h" and the name is "n", and the first field is not shown; fewer fields make the
				// indexing below throw.
				string [] parkeddomainarray = parkeddomain.Split(new char[] {':'});
                row["pdtuple"] = parkeddomain;
                // The lowercase names resolve to the "Host" and "Name" columns because lookups
                // ignore case.
                row["host"] = parkeddomainarray[1];
                row["name"] = parkeddomainarray[2];
                dTable.Rows.Add(row);
			 }
			            
			return dTable.DefaultView;
		}

		
		/// <summary>
		/// Returns the entry count, or 0 if reading it throws.
		/// </summary>
		public override int  ItemCount
		{
			get 
			{
				try
				{
					return m_parkeddomainlist.Count;
				}
				catch(Exception)
				{
					return 0;
				}
			}
		}
	}
}
