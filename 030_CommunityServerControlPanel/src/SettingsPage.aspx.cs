/*
 * Lets a signed-in user view and change their control panel display preferences, which are stored
 * as extended attributes on their user record. These cover grouping, the search box, advanced
 * tabs, grid mode and page-size scaling. Unauthenticated requests are redirected to the login page
 * during OnInit. The form is filled on the first load, and saving writes every choice back and
 * then updates the user.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Controls;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;

namespace CommunityServer.ControlPanel
{
	public class SettingsPage : Page
	{
		protected ResourceLinkButton Save;
		protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynExpandGrouping;
		protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynEnableGrouping;
		protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynEnableSearchBox;
		protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynScalePageSize;
		protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynShowAdvanced;
		protected System.Web.UI.WebControls.DropDownList GridMode;

		protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon4;
		protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel4;
		protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon5;
		protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel5;
		protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon3;
		protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel3;
		protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon6;
		protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel6;
		protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon7;
		protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel7;
		protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon8;
		protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel8;
		protected ResourceLinkButton SaveButton;

		protected CommunityServer.Components.User u;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Set on every request, postbacks included, because Save_Click writes to this user.
			u = CSContext.Current.User;
			// When an attribute is missing, expand groups defaults to yes and the other options
			// default to no.
			if (!Page.IsPostBack && u != null)
			{
				//Grouping
				ynExpandGrouping.Items.FindByValue(Globals.SafeBool(u.GetExtendedAttribute("CPExpandGroups"), true).ToString()).Selected = true;

				//Enable Grouping
				ynEnableGrouping.Items.FindByValue(Globals.SafeBool(u.GetExtendedAttribute("CPEnableGroups"), false).ToString()).Selected = true;

				//Enable Search Box
				ynEnableSearchBox.Items.FindByValue(Globals.SafeBool(u.GetExtendedAttribute("CPEnableSearchBox"), false).ToString()).Selected = true;

				//Show Advanced Tabs
				ynShowAdvanced.Items.FindByValue(Globals.SafeBool(u.GetExtendedAttribute("CPShowAdvanced"), false).ToString()).Selected = true;

				ListItem li;

				//Grid Mode
				string GMode = u.GetExtendedAttribute("CPGridMode");

				// Unlike the yes/no lists, a stored grid mode may match no item, so the result is
				// null-checked and nothing is selected in that case.
				li = GridMode.Items.FindByValue(GMode.ToString());
				if (li != null)
					li.Selected = true;

				//Scale Page size
				ynScalePageSize.Items.FindByValue(Globals.SafeBool(u.GetExtendedAttribute("CPPageSizeScale"), false).ToString()).Selected = true;

			}
		}

		/// <summary>
		/// Only administrators can save, and anyone else gets a CSException of type UnknownError.
		/// Each choice is stored as the text of its selected value, and the user record is written
		/// once at the end.
		/// </summary>
		public void Save_Click(object sender, EventArgs e)
		{
			if (!CSContext.Current.User.IsAdministrator)
				throw new CSException(CSExceptionType.UnknownError);

			//Expand Grouping
			u.SetExtendedAttribute("CPExpandGroups", ynExpandGrouping.SelectedValue.ToString());

			//Scale Page size
			u.SetExtendedAttribute("CPPageSizeScale", ynScalePageSize.SelectedValue.ToString());
			
			//Enable Grouing
			u.SetExtendedAttribute("CPEnableGroups", ynEnableGrouping.SelectedValue.ToString());

			//Enable Search
			u.SetExtendedAttribute("CPEnableSearchBox", ynEnableSearchBox.SelectedValue.ToString());
			
			//Show Advanced Tabs
			u.SetExtendedAttribute("CPShowAdvanced", ynShowAdvanced.SelectedValue.ToString());

			//Grid Mode
			u.SetExtendedAttribute("CPGridMode", GridMode.SelectedValue.ToString());

			// Save @ db 
			Users.UpdateUser(u);
		}

		/// <summary>
		/// Virtual, so a derived page can replace the check.
		/// </summary>
		protected virtual void Authorize()
		{
			// Response.Redirect(string) ends the response, so the rest of the request does not run
			// for anonymous users.
			if (!CSContext.Current.IsAuthenticated)
				Response.Redirect(Globals.GetSiteUrls().Login);

		}

		override protected void OnInit(EventArgs e)
		{
			// Runs first in OnInit, so the redirect happens before any handlers are attached.
			Authorize();
			InitializeComponent();
			base.OnInit(e);
			Save.Click += Save_Click;
		}

		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
