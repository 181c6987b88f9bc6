using System;
using System.Text;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web;
using System.Web.UI.WebControls;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// This controls renders a LinkButton that allows the change of the control panel manage view.  When 
	/// clicked the link updates the database and then redirects to the page specified by ViewChangeUrl property.
	/// The link text is updated onLoad automatically. 
	/// </summary>
	public class ControlPanelChangeManageView : System.Web.UI.WebControls.LinkButton
	{  
        CSContext csContext;

		private ControlPanelManageView currentView;

		public ControlPanelManageView CurrentView
		{
			get { return currentView;}
			set { currentView = value;}
		}
        string viewChangeUrl = "~/ControlPanel/Setup.aspx";

		public string ViewChangeUrl
		{
			get { return viewChangeUrl;}
			set { viewChangeUrl = value;}
		}
        public ControlPanelChangeManageView()
        {
            this.csContext = CommunityServer.Components.CSContext.Current;
            this.currentView = this.csContext.User.ControlPanelManageView;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit (e);

			this.Click += new EventHandler(OnClick);

        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);
            
			if (this.CurrentView == ControlPanelManageView.Tree)
				this.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ControlPanelChangeManageView_ChangeToTree");
			else
				this.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ControlPanelChangeManageView_ChangeToGrid");

        }

		#region events

		private void OnClick(object sender, EventArgs e)
		{
			if (this.CurrentView == ControlPanelManageView.Tree)
				csContext.User.ControlPanelManageView = ControlPanelManageView.Grid;
			else
				csContext.User.ControlPanelManageView = ControlPanelManageView.Tree;

			Users.UpdateUser(csContext.User);

			this.Page.Response.Redirect(this.ViewChangeUrl);
		}


		#endregion
	}
}
