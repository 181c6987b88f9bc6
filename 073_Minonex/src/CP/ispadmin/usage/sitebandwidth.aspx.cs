/*
 * Page for collecting bandwidth data of one site, or of all sites when the name query value is
 * "ALL". RenderForm builds the toolbar and the date-range form on every request and adds the usage
 * form only on postbacks. The first load seeds both dates with today. When submit arrives, OnClick
 * parses the dates and queries the provisioning engine with WVHOU_SITE aggregation, then loads the
 * result into the usage form. Bad dates and failed calls become page error messages.
 */
namespace Minonex.CP.ispadmin.usage
{
	using System;
	using System.Web;
	using Minonex.Lib;
	using Minonex.WVH;
	using Minonex.CP;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.I18N;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.WVH;
	using Minonex.Utility.PathMask;
	using Minonex.Lib.DataBase;

	public class sitebandwidth : ServicePage
	{
		///<value>toolbar of bandwidthmonitoring</value>
		protected BandwidthMonitoringToolbar toolbar;

		/// <summary>
		/// Each request gets a new page object, so the value is re-read from the "name" query value
		/// in Page_Load, RenderForm and OnClick. Without that value it stays empty and the
		/// single-site branch runs.
		/// </summary>
		string  siteName = "";

		/// <summary>
		///	BandwidthForm html form tag
		/// </summary>
		private SiteBandwidthForm m_bandwidth;

		private SiteBandwidthUsage m_usage;


			
		private void Page_Load(object sender, System.EventArgs e)
		{
			// we do not want to recalc data again if its post back
			if (!Page.IsPostBack)
			{
				LocalLog.Log(this._("MSGID_WVH_89574A3"));

				// need to do this because OnInit(.) should complete firstly
				// if no this statement, error will happen.
				EnsureChildControls();
				if (Request.QueryString["name"] != null)
				{
					siteName=(String)Request.QueryString["name"];
				}
				// Both dates start as today in the current culture's short date format, which
				// DateTime.Parse in OnClick reads back.
				string fromDate = System.DateTime.Today.ToShortDateString();;
				string toDate = System.DateTime.Today.ToShortDateString();
				// m_bandwidth is assigned only in RenderForm, so RenderForm must have run before
				// this call.
				m_bandwidth.LoadData(siteName, fromDate, toDate);
			}
		}

		/// <summary>
		///	Handles rendering of the final HTML page
		/// </summary>
		public override void RenderForm()
		{
			Html html = new Html();

			toolbar = new BandwidthMonitoringToolbar(IEToolbar.Position.BOTTOM);
			SetDiveInToolbar(toolbar);

			m_bandwidth = new SiteBandwidthForm();
			m_bandwidth.Mode = FormTableMode.READONLY;
			if (Request.QueryString["name"] != null)
			{
				siteName=(String)Request.QueryString["name"];
			}
			if(siteName.CompareTo("ALL")==0)
			{
				this.HelpId="wvh_collecting_bandwidth_information_for_all_organizations";
				m_bandwidth.Title = this._("MSGID_WVH_1735D688");
			}
			else
			{
				this.HelpId="wvh_collecting_bandwidth_information_for_an_organization";
				m_bandwidth.Title = string.Format(this._("Bandwidth Data Collection Settings For \"{0}\""), siteName);
			}
			m_bandwidth.Command += new CommandEventHandler(OnClick);
			html += m_bandwidth;
			html += HtmlUtil.Br();


			// The command handler only runs on postback, so m_usage exists whenever OnClick uses
			// it.
			if (Page.IsPostBack)
			{
				m_usage = new SiteBandwidthUsage();
				m_usage.Mode = FormTableMode.DISABLED;
				m_usage.HasButtons = false;
				m_usage.Title = this._("MSGID_WVH_3B1DFDE9");
				html += m_usage;
			}
			SetHtml(html);
		}

		/// <summary>
		/// Handler - handle button clicks 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnClick(object sender, CommandEventArgs args)
		{
			switch (args.CommandName)
			{
				case "submit":
					try
					{
						if (Request.QueryString["name"] != null)
						{
							siteName=(String)Request.QueryString["name"];
						}
						DateTime fromDate = DateTime.Parse(this.m_bandwidth.GetFromDate());
						DateTime toDate = DateTime.Parse(this.m_bandwidth.GetToDate());
						// Equal dates are accepted; only a start later than the end is rejected.
						if (fromDate > toDate)
							SetErrorMessage("Please Enter the valid dates, From Date is greater than To Date.");
						else
						{
							if(siteName.CompareTo("ALL")==0)
							{
								EDictionary usage = ((IProvEngine)
									ProvEngine).GetOUBandwidthData(
									null, BandwidthAggregationType.WVHOU_SITE,  fromDate, toDate);
								m_usage.Visible = true;
								m_usage.LoadData(usage);
							}
							else
							{
								// A named site is resolved through GetSite, and the key is built
								// from the returned site's name rather than from the query value.
								SiteInfo site = GetSite(siteName);
								OUKey ouKey = new OUKey(site.Site.Name);
								EDictionary usage = ((IProvEngine)
									ProvEngine).GetOUBandwidthData(
									ouKey, BandwidthAggregationType.WVHOU_SITE, fromDate, toDate);
								m_usage.Visible = true;
								m_usage.LoadData(usage);
							}

						}
					}
					catch (FormatException e)
					{
						// Unparseable dates hide the usage form as well as showing the message.
						string errorMessage = this._("MSGID_WVH_23E37F48");
						m_usage.Visible = false;
						SetErrorMessage(errorMessage);
					}
					catch (Exception e)
					{
						SetErrorMessage(this._("MSGID_WVH_4ED79F7"));
					}
					break;

			}
		}

		/// <summary>
		/// Any lookup failure is rethrown as InternalErrorException, which the general catch in
		/// OnClick turns into its generic error message.
		/// </summary>
		private SiteInfo GetSite(string siteName)
		{
			SiteInfo  siteInfo;
			try
			{
				siteInfo = new SiteInfo();
				siteInfo = ((IProvEngine)ConnectionManager.CurrentProvEngine()).GetSiteInfo(new OUKey(siteName));
			}
			catch (Exception e)
			{
				throw new InternalErrorException(this._("MSGID_WVH_2ED8A40B"), e);
			}

			return siteInfo;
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
