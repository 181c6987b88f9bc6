/*
 * Wiki picker for the control panel. Authorize lists the wikis in a repeater or reports that none
 * exist. On a first request, Page_Load sends a wiki application administrator straight to the wiki
 * that GetWiki finds.
 */
using System;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Wikis.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Controls;
namespace CommunityServer.ControlPanel.ManageWikis
{
	public class WikiSwitchPage : BaseWikiPage
	{
		protected StatusMessage Status;
		protected System.Web.UI.WebControls.Repeater theWikis;
		protected IText message;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!Page.IsPostBack)
			{
				Wiki wikiSwitch = GetWiki();

				if (wikiSwitch != null)
				{
					Response.Redirect("~/controlpanel/wikis/default.aspx?wikiid=" + wikiSwitch.ID.ToString(),true);					
				}
			}
		}

		/// <summary>
		/// Asks for one wiki with GetWikis(0,1) and returns it when exactly one item comes back;
		/// non-administrators always get null, so they stay on the list.
		/// </summary>
		private static Wiki GetWiki()
		{
			Wiki wikiSwitch = null;
			if (ApplicationSet.Applications[ApplicationType.Wiki].IsApplicationAdministrator())
			{
				PagedSet<Wiki> pg = CommunityServer.Wikis.Components.Wikis.GetWikis(0,1);
				if(pg.Items != null && pg.Items.Count == 1)
				{
					wikiSwitch = pg.Items[0];
				}
			}
			return wikiSwitch;
		}

		override protected void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		
		protected override void Authorize()
		{
			
			message.Visible = false;

			// Requests up to 9999 wikis in one set, so the repeater shows every wiki as long as
			// there are no more than that.
			PagedSet<Wiki> groups = CommunityServer.Wikis.Components.Wikis.GetWikis(0,9999);
			if (groups.TotalItems == 0 )
			{
				Status.Success = false;
				Status.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Wiki_Switch_NoWikisExist");
				Status.Visible = true;
			}

			if(groups != null && groups.Items.Count > 0)
			{
				theWikis.DataSource = groups.Items;
				theWikis.DataBind();
			}
			else
			{
				theWikis.Visible=false;
			}


		}
	}
}
