/*
 * Displays a message value in a form-table row. A TextBox data control gets the raw text. A Label
 * gets an HTML-encoded copy with CRLF breaks turned into <br> tags. The overview layout uses two
 * top-aligned half-width cells.
 */
using System;
using System.Web.UI.WebControls;
using System.Web;
using Minonex.Lib.UI.FormTable;

public class FTPMessageTextBoxRow : TextBoxRow
{
    public FTPMessageTextBoxRow(string id, string label) : base(id, label)
    {
    }

    protected override void OnDataItem(object item)
    {
        string mesg = "";
        if (m_dataControl is TextBox)
        {
            ((TextBox)m_dataControl).Text = System.Convert.ToString(item);
        }
        else if (m_dataControl is Label)
        {
            // Encoding before the replace keeps the added <br> tags from being escaped: "a<b\r\nc"
            // becomes "a&lt;b<br>c". A lone "\n" is left unchanged.
            mesg = System.Web.HttpUtility.HtmlEncode(System.Convert.ToString(item));
            mesg = mesg.Replace("\r\n", "<br>");
            ((Label)m_dataControl).Text = mesg;
        }
    }

    public override void CreateOverviewRow(TableRow row)
    {
        TableCell labelCell = new TableCell();
        labelCell.CssClass = "tableContent-leftColumn-rightAlign";
        labelCell.Width = System.Web.UI.WebControls.Unit.Percentage(50);
        labelCell.VerticalAlign = VerticalAlign.Top;
        row.Cells.Add(labelCell);
        this.CreateLeftColumn(labelCell);

        TableCell dataCell = new TableCell();
        dataCell.Width = System.Web.UI.WebControls.Unit.Percentage(50);
        dataCell.VerticalAlign = VerticalAlign.Top;
        dataCell.CssClass = "tableContent-rightColumn";
        row.Cells.Add(dataCell);
        this.CreateRightOverviewColumn(dataCell);

        // Help is added after the overview content, so it follows that content in the cell.
        this.AddEmbeddedHelp(dataCell);
    }
}
