/*
 * Shows and changes the bandwidth sampling interval, in hours, for the msftpsvc service component.
 * RenderForm builds a BWidthConfigureForm and wires its Command event to OnClick. The form is
 * read-only without buttons when the query has mode=overview, and editable otherwise. On the first
 * request Page_Load fills the form with the interval from the value query parameter, or the
 * default of 3. A valid submit sends the new interval to the server component and redirects back
 * here in overview mode, carrying that interval.
 */
using System;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.WVH.Entity.Constants;
using Minonex.Lib.Entity;

namespace Minonex.CP.ispadmin.usage
{
	/// <summary>
	/// This is the aspx for configuring the bandwidth for MSFTPSVC service component.
	/// </summary>
	public class bwidthConfigure : ServicePage
	{
		private BWidthConfigureForm m_bandwidth;
        /// <summary>
        /// Default shown when the query has no value parameter. The field only lives for one
        /// request, so the redirect after a save passes the saved value back in the query.
        /// </summary>
        private int BWtimeInterval = 3;

		private void Page_Load(object sender, EventArgs e)
		{
			if(!this.Page.IsPostBack)
			{
				Minonex.Lib.LocalLog.Log(_("MSGID_WVH_2250B33F"));
				EnsureChildControls();

                if (Request.QueryString["value"] != null)
                {
                    // The parameter must be an integer string, since int.Parse throws on anything
                    // else.
                    BWtimeInterval = int.Parse(Request.QueryString["value"]);
                }
			    m_bandwidth.LoadData(BWtimeInterval);
  			}

		}

		

		public override void RenderForm()
		{
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();

			m_bandwidth = new BWidthConfigureForm();
            HelpId = "wvh_FTP_bandwidth_collection";
			
			if (Request.QueryString["mode"] == "overview")
			{
				m_bandwidth.Mode = FormTableMode.Overview;
				m_bandwidth.HasButtons = false;
			}
			else
			{
				m_bandwidth.Mode = FormTableMode.Edit;
			}

			m_bandwidth.Title = _("MSGID_WVH_5EEFCB3");
			m_bandwidth.Command += new System.Web.UI.WebControls.CommandEventHandler(OnClick);
			html += m_bandwidth;
			html += Minonex.Lib.UI.HtmlUtil.Br();

			this.SetHtml(html);

		}
	

		private void OnClick(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			switch(e.CommandName)
			{				
				case "submit":
					try
					{
						if(Page.IsValid)
						{
						    // A non-numeric entry throws FormatException here. The catch below
						    // reports it with the same message as a zero or negative value.
						    int timeInterval = m_bandwidth.GetTimeInterval();

							if (timeInterval > 0) 
							{
                                object [] args = new object[1];
                                args[0] = timeInterval;
                               
                                // Identifies the msftpsvc component by its name and version
                                // together with this service's name and version.
                                ServiceComponentKey key = new ServiceComponentKey(Minonex.Services.msftpsvc.CommonDefinitions.ComponentName,
                                    Minonex.Services.msftpsvc.CommonDefinitions.ComponentVersion, ServiceInfo.Name,
                                    ServiceInfo.Service.Version);

                                // The interval travels as the single element of args. An
                                // SDPException from the remote call is reported with the message
                                // about the remote service.
                                ProvEngine.InvokeSvcMethodOnServer(null, key, "UpdateBWTimeInterval", args);

                                BWtimeInterval = timeInterval;
                              
                                // Example: saving 6 redirects to
                                // bwidthConfigure.aspx?mode=overview&value=6, where Page_Load
                                // parses 6 and shows it read-only.
                                Response.Redirect("bwidthConfigure.aspx?mode=overview&value=" + BWtimeInterval );
							}
							else
							{
								SetErrorMessage(_("MSGID_WVH_296B1B85"));
							}
							
						}
					}

					catch(FormatException)
					{
						SetErrorMessage(_("MSGID_WVH_296B1B85"));
					}
					catch(SDPException)
					{
						SetErrorMessage(_("Unable to set the Time Interval.Please verify that \"Minonex Remote Service\" is running at all the servers. "));
					}
					catch(Exception)
					{
						SetErrorMessage(_("MSGID_WVH_47CC951"));
					}
					break;
				default:
					break;
			}
		}

		

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent wires Page_Load to Load before base.OnInit runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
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
			this.Load += new System.EventHandler(this.Page_Load);
	
		}
		#endregion
	}
}
