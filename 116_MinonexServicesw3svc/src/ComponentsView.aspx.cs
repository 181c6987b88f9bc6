/*
 * Shows a paged list of component entries, each with a remove action. ComponentsList declares a
 * "components" text column and an actions column keyed on "sccomponents", and passes the remove
 * command to ParentCommandHandler. ComponentsListData fills those columns one page at a time from
 * a Hashtable of colon-separated strings.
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

	public class ComponentsList :Fliplist    
	{	
        protected override void OnInit(EventArgs e)
		{
			this.ID="standardcomponents";
			this.Title = this._("MSGID_WVH_21272482");
            AddColumn("components",_("MSGID_WVH_1255DDA3"), true, true, false);

			// The actions column is bound to "sccomponents", so a remove command carries the whole
			// stored entry, not just the displayed name.
			ActionsColumn column = new ActionsColumn("sccomponents");
			column.Actions += new Action(ActionType.Remove,false);
			column.Command += new CommandEventHandler (this.ParentCommandHandler);
			column.ItemStyle.Width = new Unit(120,UnitType.Pixel);
			AddColumn(column);
		}
	}
	
	public class ComponentsListData : DataSource
	{
		private Hashtable m_componentlist;
		public ComponentsListData(EDictionary data)
		{
			if(data != null)
			{
				m_componentlist = (Hashtable) data;
			}
			else 
			{
				m_componentlist = new Hashtable();
			}
		}
		
		public override DataView GetPage(int page)
		{
			DataTable dTable = new DataTable("Fliplist Data Table");
			
			DataColumn dCol;
            dCol = new DataColumn("Components", typeof(string));
            dTable.Columns.Add(dCol);
            dCol = new DataColumn("sccomponents", typeof(string));
            dTable.Columns.Add(dCol);
			            
			// With m_PageSize 10 and page 2, start is 20 and end is min(30, ItemCount); a negative
			// page clamps start to 0.
			int start = Math.Max(0,page * m_PageSize);
			int end = Math.Min(start + m_PageSize, ItemCount);
			
			for (int i = start; i < end && i < m_componentlist.Count; i++)
			{
				DataRow row = dTable.NewRow();

				// Entries are read by integer key, and only the text before the first colon is
				// shown; an entry starting with ':' gives an empty first part and is skipped, so a
				// page can hold fewer rows than m_PageSize.
				string component = (string) m_componentlist[i];
				string [] temparray = component.Split(new char[] {':'});
				if (temparray[0] != "")
				{
					row["sccomponents"] = component;
					// DataTable column lookup ignores case here, so "components" reaches the
					// column created as "Components".
					row["components"] = temparray[0];
					dTable.Rows.Add(row);
				}
			 }
			            
			return dTable.DefaultView;
		}

		
		public override int  ItemCount
		{
			get 
			{
				try
				{
					return m_componentlist.Count;
				}
				catch(Exception)
				{
					return 0;
				}
			}
		}
	}
}
