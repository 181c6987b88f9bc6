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
	using Minonex.Lib.DataBase;

	/// <summary>
	/// Admin page for totalling one reseller's traffic, or that of all resellers when roleid is
	/// "ALL", over a chosen date range.
	/// </summary>
	public class bandwidth : ServicePage
	{
		///<value>toolbar of bandwidthmonitoring</value>
		protected BandwidthMonitoringToolbar toolbar;

		string  resellerID = "";


		/// <summary>
		///	BandwidthForm html form tag
		/// </summary>
		private BandwidthForm m_bandwidth;
        
		private BandwidthUsage m_usage;

			
		private void Page_Load(object sender, System.EventArgs e)
		{
			// we do not want to recalc data again if its post back
			if (!Page.IsPostBack)
			{
				LocalLog.Log(this._("MSGID_WVH_89574A3"));
				// need to do this because OnInit(.) should complete firstly
				// if no this statement, error will happen.
				EnsureChildControls();
				if (Request.QueryString["roleid"] != null)
				{
					resellerID=(String)Request.QueryString["roleid"];
				}
				// Both ends default to today on the first request.
				string fromDate = System.DateTime.Today.ToShortDateString();;
				string toDate = System.DateTime.Today.ToShortDateString();
				m_bandwidth.LoadData(resellerID, fromDate, toDate);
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

			m_bandwidth = new BandwidthForm();
			m_bandwidth.Mode = FormTableMode.READONLY;
			if (Request.QueryString["roleid"] != null)
			{
				resellerID=(String)Request.QueryString["roleid"];
			}
			// Only the exact string "ALL" selects every reseller.
			if(resellerID.CompareTo("ALL")==0)
			{
				this.HelpId="wvh_collecting_bandwidth_information_for_all_resellers";
				m_bandwidth.Title = this._("MSGID_WVH_65391E8");
			}
			else
			{
				this.HelpId="wvh_collecting_bandwidth_information_for_a_resellers";
				m_bandwidth.Title = String.Format(this._("MSGID_WVH_1C718BA9"),(String)resellerID);
			}
			m_bandwidth.Command += new CommandEventHandler(OnClick);
			html += m_bandwidth;
			html += HtmlUtil.Br();


			// The results form exists only on postback, which is the only time OnClick runs.
			if (Page.IsPostBack)
			{
				m_usage = new BandwidthUsage();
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
						if (Request.QueryString["roleid"] != null)
						{
							resellerID=(String)Request.QueryString["roleid"];
						}
						DateTime fromDate = DateTime.Parse(this.m_bandwidth.GetFromDate());
						DateTime toDate = DateTime.Parse(this.m_bandwidth.GetToDate());
						if (fromDate > toDate)
							SetErrorMessage(this._("MSGID_WVH_258D93C8"));
						else
						{
							if(resellerID.CompareTo("ALL")==0)
							{
								
								// A null key with WVHOU_RESELLER requests totals across all
								// resellers.
								EDictionary usage = ((IProvEngine)
									ProvEngine).GetOUBandwidthData(
									null, BandwidthAggregationType.WVHOU_RESELLER,  fromDate, toDate);
								m_usage.Visible = true;
								m_usage.LoadData(usage);
							}
							else
							{
								
								// A single reseller is queried by its roleid through the custom
								// reseller aggregation.
								OUKey ouKey=new OUKey(resellerID);
								EDictionary usage = ((IProvEngine)
									ProvEngine).GetOUBandwidthData(
									ouKey, BandwidthAggregationType.WVHOU_CUSTOM_RESELLER,  fromDate, toDate);
								m_usage.Visible = true;
								m_usage.LoadData(usage);
							
				

							}

						}
					}
					catch (FormatException e)
					{
						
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
