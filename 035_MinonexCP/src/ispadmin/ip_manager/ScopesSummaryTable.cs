/*
 * Renders the IP scope summary as a small table: a title row spanning all columns, a header row of
 * labels, and a row of values taken from SummaryData. headerDefs pairs each SummaryData column
 * name with its label, so the columns appear in headerDefs order rather than in the data table's
 * order. When there are no scopes, SummaryData has no rows and only the title and header rows are
 * drawn.
 */
using Minonex.CP;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.ip_manager
{
    class ScopesSummaryTable : Minonex.Lib.UI.MinonexTable
    {
        protected override void CreateChildControls()
        {
            this.CssClass = "text-normal";
            TitleRow.Text = _("MSGID_332");
            Rows.Add(TitleRow);

            string [][] headerDefs = {
                                      new string [] {"ScopeCount" , _("MSGID_950")},
                                      new string [] { "TotalIPs" , _("MSGID_527")},
                                      new string [] { "Assigned" , _("MSGID_937")},
                                      new string [] { "Reserved" , _("MSGID_695")},
                                      new string [] {"UnAssigned" , _("MSGID_243")}
            };

            TitleRow.ColumnSpan = headerDefs.Length;

            SummaryData siteData = new SummaryData();
            // UpdateData must run before DataView is read below.
            siteData.UpdateData();

            // Row 0 is the header and each further row is one data row, so at most two rows are
            // added here.
            for (int i = 0; i < siteData.DataView.Table.Rows.Count+1; i++)
            {
                TableRow row = new TableRow();
                this.Rows.Add(row);
                // Data rows alternate styles by index parity; the single data row at index 1 gets
                // rowDivider-b.
                if (i == 0)
                {
                    row.CssClass = "tableContent-columnHead";
                }
                else if (i % 2 == 0)
                {
                    row.CssClass = "tableContent-rowDivider-a";
                }
                else
                {
                    row.CssClass = "tableContent-rowDivider-b";
                }
                for (int j = 0; j < headerDefs.Length; j++)
                {
                    TableCell cell = new TableCell();
                    string cssType;
                    // The first cell gets the left style, the last gets the right style, and the
                    // rest get the middle style.
                    if (j == 0)
                    {
                        cssType = "tableContent-leftColumn";
                    }
                    else if (j == headerDefs.Length - 1)
                    {
                        cssType = "tableContent-rightColumn";
                    }
                    else
                    {
                        cssType = "tableContent-middleColumn";
                    }
                    cell.CssClass = cssType;
                    cell.HorizontalAlign = HorizontalAlign.Center;

                    if (i == 0)
                    {
                        cell.Text = headerDefs[j][1];
                    }
                    else
                    {
                        // Values are read from the first data row by column name.
                        DataRow dr = siteData.DataView.Table.Rows[0];
                        cell.Text = dr[headerDefs[j][0]].ToString();
                    }
                    row.Cells.Add(cell);
                }
            }
        }
    }
}
