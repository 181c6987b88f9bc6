/*
 * Shows general web hosting details as a read-only FormTable: bandwidth quota, disk quota,
 * organization type and IP address. RenderForm queries the backend on each request and adds a
 * WebHostingDetailsTable in SearchResult mode without buttons. It then calls LoadData, which maps
 * the raw details into display values keyed by the row names created in the table's OnInit.
 */
using System;
using System.Collections;
using Minonex.CP.siteadmin;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;

namespace Minonex.Services.WebHosting
{
    public class WebHostingDetails : VirtualServicePage
    {
        private WebHostingDetailsTable webHostingDetailsTable;

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                EnsureChildControls();
            }
        }

        /// <summary>
        /// Builds up the Html showing the general web hosting information
        /// </summary>
        public override void RenderForm()
        {
            Html html = new Html();

            WebHostingVSCBackend backend = new WebHostingVSCBackend();
            EDictionary details = backend.GetWebHostingDetails();

            webHostingDetailsTable = new WebHostingDetailsTable();
            webHostingDetailsTable.Mode = FormTableMode.SearchResult;
            webHostingDetailsTable.HasButtons = false;
            webHostingDetailsTable.Title = _("MSGID_WVH_B36CD45");
            HelpId = "wvh_viewing_general_information";
            html += webHostingDetailsTable;

            this.SetHtml(html);
            // LoadData runs after the table is added to the page HTML, and the details are fetched
            // again on every request, postbacks included.
            webHostingDetailsTable.LoadData(details);
        }

        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }

    public class WebHostingDetailsTable : FormTable
    {
        protected override void OnInit(EventArgs e)
        {
            TextBoxRow bandwidthQuotaRow = new TextBoxRow("bandwidthquota", _("MSGID_WVH_C7F8F07"));
            bandwidthQuotaRow.ExtraRightColumnText = _("MSGID_WVH_9677806");
            Rows.Add(bandwidthQuotaRow);

            TextBoxRow diskQuotaRow = new TextBoxRow("diskquota", _("MSGID_WVH_28762B6F"));
            diskQuotaRow.ExtraRightColumnText = _("MSGID_WVH_31421B8F");
            Rows.Add(diskQuotaRow);

            TextBoxRow orgTypeRow = new TextBoxRow("orgtype", _("MSGID_WVH_28C90EB0"));
            Rows.Add(orgTypeRow);

            TextBoxRow ipRow = new TextBoxRow("ip", _("MSGID_WVH_7AC9FFE"));
            Rows.Add(ipRow);
        }

        /// <summary>
        /// Sets up the FormTable so that the given details are displayed.
        /// Negative quotas are shown as unlimited.
        /// </summary>
        public void LoadData(EDictionary h)
        {
            Hashtable hash = new Hashtable();

            // Convert.ToInt32 turns a missing entry into 0, which is not negative, so the raw null
            // value is copied. Any negative quota, such as -1, shows as the message text instead
            // of a number.
            if (Convert.ToInt32(h["bandwidthquota"]) < 0)
                hash["bandwidthquota"] = _("MSGID_WVH_37E7A24E");
            else
                hash["bandwidthquota"] = h["bandwidthquota"];

            if (Convert.ToInt32(h["diskquota"]) < 0)
                hash["diskquota"] = _("MSGID_WVH_37E7A24E");
            else
                hash["diskquota"] = h["diskquota"];

            // The IP address is copied unchanged.
            hash["ip"] = h["ip"];

            // isipbased must be a boxed bool, because a missing entry makes the cast throw. Its
            // value picks one of two organization-type messages.
            if ((bool)h["isipbased"])
                hash["orgtype"] = _("MSGID_WVH_F57DA5B");
            else
                hash["orgtype"] = _("MSGID_WVH_166BBDB3");

            SetFormProperties(hash);
        }
    }
}
