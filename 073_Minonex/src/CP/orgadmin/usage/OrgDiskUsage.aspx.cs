/*
 * Shows the organization's disk usage by reading quota and usage values from the web hosting
 * backend and rendering them in one of two ways. A quota of -1 gives a plain "title: used units"
 * line, and any other quota gives a progress bar of used against total. Page_Load calls
 * EnsureChildControls on the first request, and RenderForm builds the Html, sets the help id and
 * passes the result to SetHtml.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.CP.siteadmin;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;

using Minonex.Lib.WVH;

namespace Minonex.CP.orgadmin.usage
{
    public class OrgDiskUsage : Minonex.CP.siteadmin.VirtualServicePage
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
            if( !Page.IsPostBack )
            {
				EnsureChildControls();
            }
        }
		
		public override void RenderForm()
		{
			Html html = new Html();
			double total, used;

			String diskQuotaTitle = _("MSGID_WVH_2008C2CC");
			String units = _("MSGID_WVH_156D7D6E");

			EDictionary	dictionary;

			Minonex.Services.WebHosting.WebHostingVSCBackend whBeg = new Minonex.Services.WebHosting.WebHostingVSCBackend();
			dictionary = whBeg.GetOrganizationDiskUsage();
			// Both entries must hold boxed doubles, because unboxing a value stored as any other
			// numeric type throws an InvalidCastException.
			total = (double)dictionary["diskquota"];
			used = (double)dictionary["diskusage"];

			// A total of -1 leaves no quota to scale a bar against, so only the used amount and
			// units are written.
			if ( total == -1 )
			{
				Panel panel = new Panel();
				panel.Controls.Add( new EncLabel( String.Format( "{0}:", diskQuotaTitle ),
					"subhead" ) );
				panel.Controls.Add( HtmlUtil.nbsp(2) );
				panel.Controls.Add( new EncLabel( String.Format( "{0} {1}", used, units ) ) );
					
				html += panel;
			}
			else
			{
				ProgressBar pb = new ProgressBar();
				pb.Title = diskQuotaTitle;
				pb.Units = units;
				pb.Used = used;
				pb.Total = total;
				pb.WarningLevelPercent = 90;
				pb.TitleStyle = ProgressBar.DisplayStyle.Bold;
				pb.TitleLayout = ProgressBar.LayoutStyle.Inline;
				pb.Size = ProgressBar.BarSize.Medium;

				html += pb;
			}
			
			HelpId = "wvh_diskusage";

			SetHtml( html );
		}
        
        #region Web Form Designer generated code
        
        protected override void OnInit( EventArgs e )
        {            
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first so that Page_Load is attached to Load before the base
            // Init work runs.
            base.OnInit( e );
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler( this.Page_Load );
        }
        
        #endregion
    }
}
