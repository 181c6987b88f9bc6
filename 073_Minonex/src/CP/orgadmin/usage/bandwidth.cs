/*
 * Serves the bandwidth report page: a date-range search form, plus a usage table on postback.
 * RenderForm builds both controls on each request and wires the form's Command event to OnClick.
 * Page_Load seeds both dates with today on the first request. OnClick validates the range, fetches
 * HTTP-aggregated data for the current site's OUKey from the provisioning engine and loads it into
 * the usage table.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex;

using Minonex.Auth;
using Minonex.Lib.Security.Encryption;
using Minonex.CP;
using Minonex.CP.siteadmin;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.Services;
using Minonex.WVH;
using Minonex.WVH.CP;


namespace Minonex.CP.orgadmin.usage
{
	public class bandwidth : VirtualServicePage
	{
		
		private BandwidthForm m_bandwidth;
		private BandwidthUsage m_usage;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
            if (!Page.IsPostBack)
            {
                LocalLog.Log( _("MSGID_WVH_89574A3") );
                // Child controls must exist before LoadData can write into the form.
                // ToShortDateString uses the current culture, as does DateTime.Parse in OnClick.
                EnsureChildControls();

                string today = DateTime.Today.ToShortDateString();
                m_bandwidth.LoadData(today, today);
            }
		}

		/// <summary>
		/// Builds up the Html using various widgets
		/// </summary>
		public override void RenderForm()
		{
			Html html = new Html(); 

            m_bandwidth = new BandwidthForm();
            m_bandwidth.Mode = FormTableMode.Search;
            HelpId = "wvh_collecting_bandwidth_information_for_an_organization";
            m_bandwidth.Title = _("MSGID_WVH_5EEFCB3");
            m_bandwidth.Command += new CommandEventHandler( OnClick );
            html += m_bandwidth;

            html += HtmlUtil.Br();

            // The usage table is created only on postback, which is also the only time a submit
            // command reaches OnClick and uses m_usage.
            if ( Page.IsPostBack ) {
                // Usage
                m_usage = new BandwidthUsage();
                m_usage.Mode = FormTableMode.SearchResult;
                m_usage.HasButtons = false;
                m_usage.Title = _("MSGID_WVH_3B1DFDE9");
                html += m_usage;
            }
            
			this.SetHtml(html);
		}
	
        void OnClick( object sender, CommandEventArgs e )
        {
            switch ( e.CommandName ) 
            {
                case "submit": 
                    try 
                    {
                        DateTime fromdate = DateTime.Parse(m_bandwidth.GetFromDate());
                        DateTime todate = DateTime.Parse(m_bandwidth.GetToDate());
                        // Equal dates are accepted. Only a start after the end is rejected, and
                        // the usage table's visibility is left unchanged.
                        if (fromdate > todate)
                        {
                            SetErrorMessage(_("MSGID_WVH_3576B77"));
                            return;
                        }

                        OUKey key = new OUKey(SiteInfo.Site.Name);
                        IProvEngine pe = (IProvEngine)ProvEngine;
                        EDictionary bwData = pe.GetOUBandwidthData(key, BandwidthAggregationType.HTTP, fromdate, todate);
                        m_usage.Visible = true;
                        m_usage.LoadData(bwData);
                    } 
                    catch (FormatException)
                    {
                        // Reached when DateTime.Parse cannot read a date; the usage table is
                        // hidden. Any other failure, including one from the provisioning call,
                        // only sets a generic error message.
                        String errorMsg = _("MSGID_WVH_23E37F48");
                        m_usage.Visible = false;
                        SetErrorMessage(errorMsg);
                    } 
                    catch (Exception)
                    {
                        SetErrorMessage(_("MSGID_WVH_4ED79F7"));
                    }
                    break;
                default:
                    break;
            }
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first, so Page_Load is attached to Load before the base
			// page initializes.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
