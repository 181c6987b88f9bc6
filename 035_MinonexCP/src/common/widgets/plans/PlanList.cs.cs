/*
 * Builds the plan definition grid for a fliplist. On init it adds, in order, optional enabled and
 * disabled filters with a status column, then a name column linking to the overview page, then a
 * description column. A services icon column follows when Globals.HasServices is true, and an
 * actions column with View and Edit links comes last. OverviewUrl and EditUrl are read only in
 * OnInit, so they must be assigned before it runs. PlanInfoList is a separate holder pairing a
 * count with an array of service bundles.
 */
namespace Minonex.CP.common.widgets.plans
{
    using System;

    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using Minonex.Lib.DataBase;
    using Minonex.Lib.UI.Fliplist;
    using Minonex.CP.Lib;

    public class PlanList : Minonex.Lib.UI.Fliplist.Fliplist
    {
        /// <summary>
        /// Should StatusColumn be displayed
        /// </summary>
        public bool ShowStatusColumn = true;       
		/// <summary>
		/// Target page for the name link and the View action; the plan id is appended as the
		/// planDefID query value.
		/// </summary>
		public string OverviewUrl;
        /// <summary>
        /// Target page for the Edit action; when left null, no Edit action is added.
        /// </summary>
        public string EditUrl;        

        /// <summary>
        /// Method to initialize the page elements.
        /// </summary>
        /// <param name="e"> variable.</param>
        protected override void OnInit(EventArgs e)
        {
            if (ShowStatusColumn)
            {
                // Icon paths for the two status filters: an IconPath of /icons gives
                // /icons/status_up.gif and /icons/status_down.gif.
                string enabled    = Globals.LoginLevelData ["IconPath"].ToString () + "/status_up.gif";
                string disabled   = Globals.LoginLevelData ["IconPath"].ToString() + "/status_down.gif";

                // The two filters limit rows to Enabled equal to 1 or to 0.
                base.Search.Filters.Add(new Filter(_("MSGID_992"), enabled, new Comparison("Enabled", 1)));
                base.Search.Filters.Add(new Filter(_("MSGID_283"), disabled, new Comparison("Enabled", 0)));

                AddColumn(new StatusColumn("Enabled", _("MSGID_261"), Globals.LoginLevelData ["IconPath"].ToString()));

            }

            HLinkColumn hc = new HLinkColumn("Name", _("MSGID_1035"));

            hc.DataNavigateUrlField = "PlanDefID";
			// For a row whose PlanDefID is 7, the name links to OverviewUrl?planDefID=7.
			hc.DataNavigateUrlFormatString = OverviewUrl+"?planDefID={0}";

            AddColumn(hc, true, true, false);

            AddColumn("Description", _("MSGID_535"), false, false, false);
            if (Globals.HasServices)
            {
                IconsColumn ic = new IconsColumn("Services", _("MSGID_23"));
                AddColumn(ic, false, false, false);
            }

            //Actions column
			ActionsColumn ac = new ActionsColumn("PlanDefID", _("MSGID_892"));
            // Each action is added only when its URL is set, so with both URLs null the column has
            // no links.
            if (OverviewUrl != null)
            {
                ac.Actions += new ActionLink(ActionType.View, OverviewUrl + "?planDefID={0}");
            }
            if (EditUrl != null)
            {
                ac.Actions += new ActionLink(ActionType.Edit, EditUrl + "?planDefID={0}");
            }
		    ac.ItemStyle.Width = new Unit (90, UnitType.Pixel);

            AddColumn(ac);
            return;
        }
    } //class PlanList


	/// <summary>
	/// Holds totalCount next to the plans array; nothing here keeps the count equal to the array
	/// length.
	/// </summary>
	public class PlanInfoList 
	{
		public int totalCount;
		public Minonex.WVH.ServiceBundle[] plans;		
	}
}
