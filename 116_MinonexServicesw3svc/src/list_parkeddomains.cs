/*
 * Lists the parked domains of the working domain and lets the admin remove one. Every load first
 * reads an optional sid query value into login-level data. RenderForm fetches the list from
 * SCBackend; on failure it shows an error and passes a null list. A remove command names the
 * parked domain, whose hosting server is found by scanning all sites before SCBackend removes it
 * and the page reloads itself.
 */
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.CP.ispadmin;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Minonex.Services.w3svc
{
	public class list_parkeddomains : W3SvcISPAdminPage
    {
		
		private ParkedDomainList m_pdlist;

		private void Page_Load(object sender, System.EventArgs e)
		{
			ReadQueryStr();
			
			if (Page.IsPostBack == false) {
				this.EnsureChildControls();
			}
		}	
		
		protected void ReadQueryStr()
        {
            string sidstr = Request["sid"];
            // Without sid the stored service selection is left as it was. With one, e.g. sid=7,
            // both ServiceID and SelectedService become 7, and a non-numeric value such as abc is
            // rethrown as InternalErrorException.
            if (sidstr != null) {
                try {
                    
					int sid = int.Parse(sidstr);
					Globals.LoginLevelData["ServiceID"] = sid;
					Globals.LoginLevelData["SelectedService"] = sid;
            	}
            	catch (Exception ex) {
            		throw new InternalErrorException(string.Format("Invalid argument for ServiceID: {0}",
						sidstr), ex);
            	}
            }
        }

		public override void RenderForm()
		{
			Html html = new Html();

            m_pdlist = new ParkedDomainList ();
			EDictionary PdList = null;
			m_pdlist.AddItemButtonText = _("MSGID_WVH_19E25C30");
			m_pdlist.AddItemButtonUrl = "create_parkeddomain.aspx";
            try
            {
                PdList = this.SCBackend.ListParkedDomains(Globals.WorkingDomain);
            }
            catch(Exception ex)
            {
                string message = string.Format(_("MSGID_WVH_4F3FEE5"),Helper.GetLocalizedMessage(ex));
		        SetErrorMessage(message);
            }
            m_pdlist.DataSource = new ParkedDomainListData(PdList);
			this.HelpId = "wvh_about_domain_parking";
			m_pdlist.Command += new CommandEventHandler (List_Action_Handler);
			html +=m_pdlist;
			this.SetHtml(html);
		}
       
		private string getpdhserver(string pdhname)
		{
		    string srvr = "";
		    // Walks every site and its services and returns the Server config of the WebHosting
		    // service on the site named pdhname; with no match the result is an empty string.
		    SiteInfoList allsites = this.ProvEngine.GetSiteInfoList(null, true);            
            foreach (SiteInfo si in allsites.sites)
            {
                SiteData sd = si.Site;
                foreach (VirtualServiceInfo vsi in si.Services)
                {
                    VirtualServiceData vsd = vsi.VirtualService;
                    if (sd.Name == pdhname && vsi.Name == "WebHosting")
                    {
                        srvr = (string)vsd.config["Server"];
                        return srvr;
                    }
                }
            }
            return srvr;
		}
		private void List_Action_Handler (object sender, CommandEventArgs e)
		{
            string rowselected = (string)e.CommandArgument;
            switch (e.CommandName)
			{
                case "remove":
				{
                    // The argument is colon-separated and only fields 1 and 2 are used: a:b:c
                    // gives b as the site searched for its server and c as the third argument;
                    // fewer than three fields throws IndexOutOfRangeException.
                    string[] arg = rowselected.Split (':');
                    string pdhserver = getpdhserver (arg [1]);
                    this.SCBackend.RemoveParkedDomain(pdhserver, arg[1], arg[2], Minonex.CP.Lib.Globals.WorkingDomain);
					Response.Redirect ("list_parkeddomains.aspx");
					break;
				}
				default: break;

			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.ID = "w3svcparkeddomain";
			this.Load += new EventHandler(this.Page_Load);

		}		
		#endregion
		
	}


}
