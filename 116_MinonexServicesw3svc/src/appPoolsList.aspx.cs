/*
 * Lists IIS application pools by name, each leading to configureAppPools.aspx with the pool name
 * as the poolName query value. listApplicationPools shows the name as a hyperlink and adds an Edit
 * action link to the same page. AppPoolsListData pages a Hashtable of pool names into a one-column
 * table. Its "apppool" column feeds both link columns.
 */
namespace Minonex.Services.w3svc
{
    using System;
    using System.Collections;
    using System.Data;
    using System.DirectoryServices;
    using Minonex.CP.Lib;
    using Minonex.Lib;
    using Minonex.Lib.UI.Fliplist;
    using Minonex.Lib.UI;
    using Microsoft.Win32;
    using System.Web.UI.WebControls;

    public class listApplicationPools : Fliplist
    {
        protected override void OnInit(EventArgs e)
        {
            this.ID = "listApplicationPools";
            this.Title = this._("MSGID_WVH_3AF8BD2A");

            // The {0} in the format string is replaced by the row's "apppool" value, so pool "P1"
            // links to configureAppPools.aspx?poolName=P1.
            HLinkColumn column = new HLinkColumn("apppool", this._("MSGID_WVH_3AF8BD2A"));
            column.DataNavigateUrlField = "apppool";
            column.DataNavigateUrlFormatString = "configureAppPools.aspx?poolName={0}";
            this.AddColumn(column, true, true, false);

            // This column also reads "apppool", so the edit link and the hyperlink lead to the
            // same URL.
            ActionsColumn column1 = new ActionsColumn("apppool", this._("MSGID_892"));
            column1.Actions += new ActionLink(ActionType.Edit, "configureAppPools.aspx?poolName={0}");
            column1.Command += new CommandEventHandler(this.ParentCommandHandler);
            column1.ItemStyle.Width = new Unit(100, UnitType.Pixel);
            this.AddColumn(column1);
        }
    }
	
    public class AppPoolsListData : DataSource
    {
        private Hashtable m_appPoollist;
        public AppPoolsListData(Minonex.Lib.WVH.EDictionary data)
        {
            if (data != null)
            {
                m_appPoollist = (Hashtable)data;
            }
            else
            {
                m_appPoollist = new Hashtable();
            }
        }

        public override DataView GetPage(int page)
        {
            DataTable dTable = new DataTable("Fliplist Data Table");
			
            DataColumn dCol;
            dCol = new DataColumn("apppool", typeof(string));
            dTable.Columns.Add(dCol);

            // page * m_PageSize gives the first key; end is capped by ItemCount, so the last page
            // may be short.
            int start = Math.Max(0, page * m_PageSize);
            int end = Math.Min(start + m_PageSize, ItemCount);

            for (int i = start; i < end && i < m_appPoollist.Count; i++)
            {
                DataRow row = dTable.NewRow();
                // Each entry is turned into text with ToString before the cast, so a value that is
                // not a string is stored as its text form.
                row["apppool"] = (string)m_appPoollist[i].ToString();
                dTable.Rows.Add(row);
            }
			            
            return dTable.DefaultView;
        }


        /// <summary>
        /// Falls back to 0 when Count throws, so GetPage then returns an empty table.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                try
                {
                    return m_appPoollist.Count;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }
    }
}
