using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using Minonex.Services;
using Minonex.WVH;
using Minonex.WVH.CP;
using Minonex.Services.WebHosting;

namespace Minonex.Services.WebHosting.Frontend.OrgAdmin
{
    /// <summary>
    /// Organization administrator dashboard: a web hosting section when the site has the ignite or
    /// webalizer component, followed by the site overview.
    /// </summary>
    public class Dashboard : Minonex.CP.siteadmin.VirtualServicePage
    {
        // List of Dashboard appropriate to the login
        private ArrayList Dashboards = new ArrayList();

        // common controls/sections

        SiteOverviewSection SiteOverview;

        public void PrepareDashboards()
        {
            // Only one of these components needs to exist for the web hosting section to be added.
            if (ServiceAccess.HasVirtualServiceComponent("ignite")
                || ServiceAccess.HasVirtualServiceComponent("webalizer"))
            {
                Dashboards.Add(new WebhostingDashboardSection());
            }
        }

		/// <summary>
		/// Picks the first service named "WebHosting" on the working site and stores it as the
		/// selected service for the login; if there is none, the earlier selection is left as it
		/// was.
		/// </summary>
		protected override void ReadQueryString()
        {
            base.ReadQueryString();
            SiteInfo site = Globals.WorkingSiteInfo();
            VirtualServiceInfo wvhService = null;
            foreach (VirtualServiceInfo sInfo in site.Services)
            {
                if(sInfo.VirtualService.ServiceName=="WebHosting")
                {
                    wvhService = sInfo;
                    break;
                }
            }       
            if( wvhService != null )
            {                            
                Globals.LoginLevelData["SelectedService"] = wvhService.ServiceID;
                Globals.LoginLevelData["SelectedVirtualService"] = wvhService.VirtualService.VirtualServiceID;
            }
        }

		
        public override void RenderForm()
        {
            // populate dashboard list appropriate to login
            PrepareDashboards();

            Html html = new Html();

            // add the respective dashboards
            foreach( DashboardSection dashboard in Dashboards )
                html += dashboard;

            // add common sections
            SiteOverview = new SiteOverviewSection();
            html += SiteOverview;

            HelpId = "wvh_using_the_dashboard";

            this.SetHtml(html);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Initialize the controls
            if (!Page.IsPostBack)
            {
                EnsureChildControls();

                // get the ignite status once.  It will be saved within the object
                // until it is garbage collected.  

                WebHostingVSCBackend backend = new WebHostingVSCBackend();
                // The status and the types are fetched once here and shared by every section.
                IDictionary status = backend.GetIgniteInfo();

                // get the ignite types once, again they will be saved for the lifetime
                // of this object.
                IDictionary igniteTypes = GetIgniteTypesForServiceComponents();
                EDictionary settings = IgniteConfig;

                // if any of this data is null, its possible that the user lacks the
                // right permissions.
                foreach( DashboardSection dashboard in Dashboards ) {
                    // GetIgniteTypesForServiceComponents always returns a table, so this is always
                    // true; sections also check IgniteTypes before showing the widget.
                    dashboard.HasIgnite = ( igniteTypes != null ) ? true : false;
                    dashboard.IgniteControl.PrepareData( settings, status, igniteTypes, dashboard.IgniteCategories );
                }
            }
        }

        /// <summary>
        /// Config of the first "ignite" component found on any service of the working site, or null
        /// if there is none.
        /// </summary>
        protected EDictionary IgniteConfig
        {
            get {
                SiteInfo site = Globals.WorkingSiteInfo();
                foreach( VirtualServiceInfo vInfo in site.Services ) {
                    foreach ( VirtualServiceComponentData com in vInfo.VirtualServiceComponents ) {
                        if ( com.ComponentName == "ignite" )
                            return com.config;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// get ignite types for components and group them by categories
        /// </summary>
        /// <returns></returns>
        protected IDictionary GetIgniteTypesForServiceComponents()
        {
            WebHostingVSCBackend backend = new WebHostingVSCBackend();
            IDictionary result = new Hashtable();
            // Groups the types into lists by their "Category" value. A type with no category
            // string would give a null key, which Hashtable rejects.
            foreach(IDictionary igniteType in backend.GetIgniteTypeList()) {
                string category = igniteType["Category"] as string;
                ArrayList categorized = result[category] as ArrayList;
                if (categorized == null)
                    result[category] = categorized = new ArrayList();

                categorized.Add(igniteType);
            }
            return result;
        }
    }
}
