/*
 * Builds a date-range search form for the action log and sends the user to the log list page when
 * it is submitted. RenderForm creates the form and keeps its date row in field r. Action_Handler,
 * attached to the form's Command event, reads that row's dates, so the form must be rendered in
 * the same request before a command is handled. Search passes both dates in the query string,
 * while cancel opens the list with no filter.
 */
using System;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.common.widgets.actionlog;
using System.Web.UI.WebControls;
using Minonex.CP.common.adminuieletement;
using Minonex.CP.common.widgets;
using Minonex.CP;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.logs
{
    /// <summary>
    /// Search page
    /// </summary>
    public class adsearch : ISPAdminPage
    {
        /// <summary>
        /// Set only in RenderForm and read in Action_Handler to get the chosen start and end dates.
        /// </summary>
        private DateRangeRow r;

        public override void RenderForm()
        {
            FormTable form = new FormTable();
            form.Title = _("MSGID_391");
            form.Rows.Add(r = new DateRangeRow("daterange", _("Date range")));
            form.AddButton("search", _("MSGID_391"));
            // The false argument makes this button differ from search in a way FormTable defines.
            form.AddButton("cancel", "Cancel", false);
            form.Command += new CommandEventHandler(Action_Handler);
            Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
            html += form;
            SetHtml(html);
        }

        #region userinterface and func


        public override void Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case ("search"):
                    // Both dates go through ActionLogCommon.parsedate before they become the
                    // StartTime and EndTime query values.
                    Response.Redirect("actionlog_list.aspx?StartTime=" + ActionLogCommon.parsedate(r.FromDate) + "&EndTime=" + ActionLogCommon.parsedate(r.ToDate));
                    break;

                case ("cancel"):
                    Response.Redirect("actionlog_list.aspx");
                    break;
            }
        }

        private void Page_Load(object sender, EventArgs e)
        {
        }

        public adsearch()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new EventHandler(this.Page_Load);
        }
        #endregion
    }
}
