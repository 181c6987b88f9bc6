using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using I18N=Minonex.Lib.UI.I18N;
using Minonex.WVH;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// List the reverse zones.
	/// 
	/// </summary>
	public class msdns_list_reverse_zones : DNSISPAdminPage
	{
		DNSRevZoneListData dataSource;

		/// <summary>
		/// event handler for page load event
		/// </summary>
		/// <param name="sender">
		/// A <see cref="System.Object">System.Object</see> 
		/// </param>
		/// <param name="e">
		/// A <see cref="System.EventArgs">System.EventArgs</see> 
		/// </param>
		private void Page_Load(object sender, EventArgs e)
		{
			
			/// Load ui components only on the initial load
			if(!Page.IsPostBack) 
			{
				this.EnsureChildControls();
			}
			
		}
		/// <summary>
		/// Callback method for operation on the FlipList (List or Delete)
		/// </summary>
		/// <param name="sender">
		/// A <see cref="System.Object">System.Object</see> 
		/// </param>
		/// <param name="e">
		/// A <see cref="System.Web.UI.WebControls.CommandEventArgs">System.Web.UI.WebControls.CommandEventArgs</see> 
		/// </param>
		private void OnDNSZoneListCommand (Object sender, CommandEventArgs e)
		{

			try { 
				// The command argument is the row's zone (the list's key column), stored as the
				// selected zone before either action runs, so later pages see it.
				Context.Session["SelectedZone"] = (string)e.CommandArgument;
			} catch (Exception ex) {
				throw new Exception( string.Format( _("MSGID_DNS_4F2220E"), ex.Message));
			}

			switch(e.CommandName)
			{
				case "listRecord":
					Response.Redirect("revlist.aspx?RevZoneName=" + (string) (Context.Session["SelectedZone"]));
					break;
				case "remove":
					try { 
						// Deletes the zone through a different backend than the listing used for
						// the organisation's zones.
						SCIBackend.DeleteZone( (string) (Context.Session["SelectedZone"]) );
					} catch (Exception ex) {
						string errid = _("MSGID_DNS_10A54435");
                                          new ErrorHandler(Severity.WARNING, errid, ex);
                                          SetErrorMessage(String.Format
                                                          (_("MSGID_DNS_9D03E1D"),
                                                           I18N.Helper.GetLocalizedMessage(ex)));
						// On failure the page stays here to show the error instead of redirecting.
						return;
					}
					Response.Redirect("ListZones.aspx");
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Create a list of zones.(Default page for the Service.)
		/// 
		/// </summary>
		public override void RenderForm()
		{
			SetDiveInToolbar( new DnsRevZoneSingularToolbar() );

			string[] zones = null;   
			Html htmlOutput = new Html();
			DNSRevZoneList revZoneList = new DNSRevZoneList();

			// Fetching the zones from the backend.
			zones = SCIBackend.GetZones();

			// The data source is kept in a field so the command handler can map the row index back
			// to a zone name.
			revZoneList.DataSource = dataSource = new DNSRevZoneListData (zones);
			
			// Setting delegates.
			revZoneList.Command += new CommandEventHandler(OnDNSZoneListCommand);

			HelpId = "wvh_dns_listing_reverse_zones";

			/*
			 *Set the actions on the default toolbar
			 */
			revZoneList.GlobalActions.Add(new ToolbarLink (_("MSGID_DNS_D44888E"), "AddZone.aspx"));	
			htmlOutput += revZoneList;
			SetHtml(htmlOutput);
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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
			ID = "msdns_list_reverse_zones";
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
