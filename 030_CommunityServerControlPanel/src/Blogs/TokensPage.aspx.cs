/*
 * Lists the current weblog's text tokens in a repeater and lets the user delete one. OnInit hooks
 * Page_Load, which wires the repeater's ItemCommand and ItemCreated handlers on every request but
 * binds the list only on the first request that is not a callback. ItemCreated adds a confirmation
 * prompt to each row's delete link. ItemCommand deletes the matching token and then redirects to
 * the same URL, so the next plain request rebinds the updated list.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Blogs
{
	public class TokensPage : UI.BaseBlogPage
    {
        protected Controls.ControlPanelSelectedNavigation SelectedNavigation1;
        protected Controls.ResourceLabel title;
        protected Controls.ResourceControl Resourcecontrol2;
        protected Repeater theTokens;
		
		#region Event Handlers
		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
		    // Attached on every request, not only the first, because ItemCommand is raised on the
		    // postback from a row's delete link.
		    theTokens.ItemCommand += new RepeaterCommandEventHandler(theTokens_ItemCommand);
            theTokens.ItemCreated += new RepeaterItemEventHandler(theTokens_ItemCreated);
			CommunityServer.Components.JavaScript.RegisterRefresh(Page); 
			
              // Binding only on the first request is enough, because every command postback ends
              // in a redirect that starts a fresh request.
              if ( !Page.IsPostBack && ! base.IsCallBack ) {
                    buildGrid();
              }
		}
        #endregion
        protected void buildGrid() {
            // Tokens are fetched for the current weblog's SectionID.
            ArrayList theParts = CommunityServer.Components.TextTokens.GetTokens(CurrentWeblog.SectionID);
            theTokens.DataSource = theParts;
            theTokens.DataBind();
        }
        private void theTokens_ItemCommand(object source, RepeaterCommandEventArgs e) {

            if (e.CommandName == "Delete")
            {

                // CommandArgument is parsed with -1 as the fallback. For example, "17" looks for
                // token 17, while "abc" gives -1, skips the delete and still redirects.
                int id = Globals.SafeInt(e.CommandArgument.ToString(), -1);
                if (id > -1)
                {
                    // The list is reloaded and searched by TokenID, so only a token in the list
                    // GetTokens returns for this weblog can be deleted. The loop stops at the
                    // first match.
                    ArrayList theParts = CommunityServer.Components.TextTokens.GetTokens(CurrentWeblog.SectionID);
                    foreach (TextToken tt in theParts)
                    {
                        if (tt.TokenID == id)
                        {
                            CommunityServer.Components.TextTokens.Delete(tt);
                            break;
                        }
                    }

                }
            }
            // Any command, including one with an unknown name, redirects to the same URL so the
            // page reloads as a plain request. Response.End stops the rest of page processing.
            Response.Redirect(this.Request.Url.ToString());  
            Response.End();
       }
        private void theTokens_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator rows are skipped. The confirm result returned from
            // onclick decides whether the postback happens.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                LinkButton delButton = e.Item.FindControl("DeleteButton") as LinkButton;
                if (delButton != null)
                {                  
                    delButton.Attributes.Add("onclick", "return confirm('" + CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_TextParts_DeleteWarning") + "');");
                }

            }
        }
	}
}
