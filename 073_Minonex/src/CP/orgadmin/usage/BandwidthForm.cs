/*
 * Defines a two-field search form that holds a start date and an end date as text, with a submit
 * button whose command name is "submit". LoadData writes both values through a Hashtable keyed by
 * the row names, and GetFromDate/GetToDate read them back from GetFormProperties. The keys
 * "fromDate" and "toDate" must therefore match the names given to the rows in OnInit.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.Lib.UI;

namespace Minonex.CP.orgadmin.usage {
    /// <summary>
    /// Form for entering the date range of the bandwidth report.
    /// </summary>
    public class BandwidthForm : FormTable
    {
        protected override void OnInit(EventArgs e)
        {
            TextBoxRow fromDateRow = new TextBoxRow("fromDate", _("MSGID_WVH_363A4B57"));
            fromDateRow.ExtraRightColumnText = " mm/dd/yyyy";
            Rows.Add(fromDateRow);

            TextBoxRow toDateRow = new TextBoxRow("toDate", _("MSGID_WVH_23BEB5BF"));
            toDateRow.ExtraRightColumnText = " mm/dd/yyyy";
            Rows.Add(toDateRow);

            AddButton("submit", _("MSGID_WVH_649CA83"), true);
        }

        /// <summary>
        /// Sets up the FormTable so that the given dates are displayed.
        /// </summary>
        public void LoadData(String fromDate, String toDate )
        {
            Hashtable hash = new Hashtable();
            hash.Add("fromDate", fromDate);
            hash.Add("toDate", toDate);
            SetFormProperties(hash);
        }

        public string GetFromDate() 
        {
            // The value comes back as the string that was entered; parsing and validation are left
            // to the caller.
            Hashtable hash = (Hashtable)GetFormProperties();
            return (string)hash["fromDate"];
        }

        public string GetToDate() 
        {
            Hashtable hash = (Hashtable)GetFormProperties();
            return (string)hash["toDate"];
        }
    }
}
