/*
 * Displays bandwidth figures per service as a read-only FormTable whose row names match the keys
 * of the dictionary passed to LoadData. OnInit adds the two time-interval rows only on postback,
 * ahead of the traffic and total rows. LoadData formats the incoming values, derives the total and
 * hands everything to SetFormProperties.
 */
using System;
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;

namespace Minonex.CP.orgadmin.usage {
    /// <summary>
    /// Table showing the bandwidth usage per service.
    /// </summary>
    public class BandwidthUsage : FormTable
    {
        protected override void OnInit(EventArgs e)
        {
            // The interval rows are added only when the page is posted back, so on a first request
            // the table holds just the traffic and total rows.
            if (Page.IsPostBack)
            {
                TextBoxRow timeIntervalW3SvcRow = new TextBoxRow("timeintervalw3svc", _("MSGID_WVH_2D07E92C"));
                timeIntervalW3SvcRow.ExtraRightColumnText = " Hr";
                timeIntervalW3SvcRow.OverviewStyle = FormTableRowStyle.Left;
                Rows.Add(timeIntervalW3SvcRow);

                TextBoxRow timeIntervalMsftpRow = new TextBoxRow("timeintervalmsftpsvc", _("MSGID_WVH_114BF922"));
                timeIntervalMsftpRow.ExtraRightColumnText = " Hr";
                timeIntervalMsftpRow.OverviewStyle = FormTableRowStyle.Left;
                Rows.Add(timeIntervalMsftpRow);
            }

            TextBoxRow httpInRow = new TextBoxRow("httpin", _("MSGID_WVH_590EC6D"));
            httpInRow.ExtraRightColumnText = " Gb";
            Rows.Add(httpInRow);

            TextBoxRow httpOutRow = new TextBoxRow("httpout", _("MSGID_WVH_18EB8F44"));
            httpOutRow.ExtraRightColumnText = " Gb";
            Rows.Add(httpOutRow);

            TextBoxRow ftpInRow = new TextBoxRow("ftpin", _("MSGID_WVH_27B73FA0"));
            ftpInRow.ExtraRightColumnText = " Gb";
            Rows.Add(ftpInRow);

            TextBoxRow ftpOutRow = new TextBoxRow("ftpout", _("MSGID_WVH_1D59E918"));
            ftpOutRow.ExtraRightColumnText = " Gb";
            Rows.Add(ftpOutRow);

            TextBoxRow totalUsageRow = new TextBoxRow("totalusage", _("MSGID_WVH_5414BA3"));
            totalUsageRow.ExtraRightColumnText = " Gb";
            Rows.Add(totalUsageRow);
        }

        /// <summary>
        /// Sets up the FormTable so that the given bandwidth data is displayed.
        /// </summary>
        public void LoadData( EDictionary h )
        {
            Hashtable hash = new Hashtable();
            // A null or empty dictionary shows every row as zero, and h is never read.
            if (h == null || h.Keys.Count == 0)
            {
                hash["timeintervalw3svc"] = 0;
                hash["timeintervalmsftpsvc"] = 0;
                hash["httpin"] = 0;
                hash["httpout"] = 0;
                hash["ftpin"] = 0;
                hash["ftpout"] = 0;
                hash["totalusage"] = 0;
            }
            else
            {
                // Each value is stored as a string with 15 fixed decimals and also added into a
                // running total. The first key seeds the total as such a string, and later keys
                // add to it as a double.
                foreach (string key in h.Keys)
                {
                    double byteToGigaByte = Convert.ToDouble(h[key].ToString());
                    hash[key] = byteToGigaByte.ToString("F15");
                    if(hash["totalusage"] != null )
                    {
                        hash["totalusage"] = Convert.ToDouble(hash["totalusage"].ToString()) + Convert.ToDouble(h[key].ToString());                            
                    }
                    else
                    {
                        double tmpByteToGigaByte = Convert.ToDouble(h[key].ToString());
                        hash["totalusage"] = tmpByteToGigaByte.ToString("F15");
                    }                        
                }

                // The running total included both interval values, so they are subtracted again.
                // Example: intervals 2 and 3 with httpin 0.5 and httpout 1.5 give a sum of 7,
                // minus 5, stored as 2 with 15 decimals. Both interval keys must be present in h
                // here.
                hash["totalusage"] = Convert.ToDouble(hash["totalusage"].ToString()) - ( Convert.ToDouble(h["timeintervalw3svc"].ToString()) + Convert.ToDouble(h["timeintervalmsftpsvc"].ToString()) );
                double totalByteToGigaByte = Convert.ToDouble(hash["totalusage"].ToString());
                hash["totalusage"] = totalByteToGigaByte.ToString("F15");
                // The interval entries are replaced by h's raw values, overwriting the 15-decimal
                // strings written in the loop.
                hash["timeintervalw3svc"] = h["timeintervalw3svc"];
                hash["timeintervalmsftpsvc"] = h["timeintervalmsftpsvc"];
            }
            SetFormProperties(hash);
        }
    }
}
