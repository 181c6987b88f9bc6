/*
 * Lets an administrator change the spam score thresholds and switch individual content scorers on
 * or off. On the first request, DataBind fills the threshold boxes from SpamConfiguration and
 * HubConfiguration and binds the scorer list. RulesList_ItemDataBound then fills each row with an
 * ID, name, description, enabled check box and settings link. On save, the hidden RuleID literal
 * in each row is the key that ties that row's check box to its scorer, so SaveSettings depends on
 * the row layout the item handler produced. Refresh clears the scorer cache and rebinds the list
 * without saving.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Spam;
using CommunityServer.ControlPanel.Components;
using TextBox=System.Web.UI.WebControls.TextBox;
using ResourceManager=CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServerWeb.ControlPanel.Tools
{
	public class ManageSpamRules : BaseToolsPage
	{
		protected StatusMessage		Status;
		protected Panel				ConfigurationPanel;

		protected TextBox AutoModerateValue;
		protected TextBox AutoDeleteValue;
		protected TextBox GroupModerateValue;

		protected CommunityServer.Controls.IButton SaveButton;
		protected CommunityServer.Controls.IButton RefreshButton;

		protected RequiredFieldValidator AutoModerateValueValidator;
		protected RequiredFieldValidator AutoDeleteValueValidator;

		protected Literal  AutoModerateLabel;
		protected Literal  AutoDeleteLabel;
		protected Repeater RulesList;

		protected System.Web.UI.HtmlControls.HtmlTableRow GroupModerateRow;

		System.Collections.ArrayList ConfiguredRules;

		/// <summary>
		/// Wires up the button and repeater event handlers.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			SaveButton.Click    += new EventHandler(SaveButton_Click);
			RefreshButton.Click += new EventHandler(RefreshButton_Click);
			RulesList.ItemDataBound += new RepeaterItemEventHandler(RulesList_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		/// <summary>
		/// Binds the form on the first request.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Load(object sender, EventArgs e)
		{
			// Binding only on the first request keeps the posted text and check box values.
			// Rebinding on postback would overwrite them with the stored values before
			// SaveButton_Click reads them.
			if (!Page.IsPostBack)
				DataBind();

		}

		/// <summary>
		/// DataBind this form.
		/// </summary>
		public override void DataBind()
		{
			CSContext csContext = CSContext.Current;

			// Hidden here. Only the Save and Refresh handlers show a status message.
			Status.Visible = false;

			((ITextControl)RefreshButton).Text = ResourceManager.GetString("Spam_ManageSpamRules_Refresh");
			AutoModerateLabel.Text = ResourceManager.GetString("Spam_ManageSpamRules_AutoModerate");
			AutoDeleteLabel.Text  = ResourceManager.GetString("Spam_ManageSpamRules_AutoDelete");

			// The group-moderation row is hidden only when it exists and the Hub application is
			// disabled. In every other case its text box is loaded with the hub's contact
			// auto-moderate score.
			if(GroupModerateRow != null && !ApplicationSet.Applications[ApplicationType.Hub].Enabled)
				GroupModerateRow.Visible = false;
			else
				GroupModerateValue.Text = HubConfiguration.Instance().ContactAutoModerateScore.ToString();

			SpamConfiguration spamConfiguration = SpamConfiguration.Instance();

			AutoModerateValue.Text = spamConfiguration.AutoModerateScore.ToString();
			AutoDeleteValue.Text   = spamConfiguration.AutoDeleteScore.ToString();

			RulesList.DataSource = ContentScorers.GetContentScorers();
			RulesList.DataBind();

		}

		/// <summary>
		/// Copies the form back into the configuration objects. The hub score is written and saved
		/// only while its row exists and is visible. Threshold text is parsed with int.Parse, so
		/// non-numeric or out-of-range text throws. The required-field validators only catch empty
		/// boxes.
		/// </summary>
		private void SaveSettings()
		{
			if(GroupModerateRow != null && GroupModerateRow.Visible)
			{
				HubConfiguration hubConfiguration = HubConfiguration.Instance();
				hubConfiguration.ContactAutoModerateScore = int.Parse(GroupModerateValue.Text.Trim());
				hubConfiguration.Save();
			}
			SpamConfiguration spamConfiguration = SpamConfiguration.Instance(false);
			spamConfiguration.AutoModerateScore = int.Parse(AutoModerateValue.Text.Trim());
			spamConfiguration.AutoDeleteScore   = int.Parse(AutoDeleteValue.Text.Trim());

			System.Collections.ArrayList contentScorers = ContentScorers.GetContentScorers();
			// Rows are matched to scorers by the Guid in each row's RuleID literal, not by
			// position. Rows lacking the check box or literal, and IDs with no matching scorer,
			// are skipped. Malformed Guid text makes the Guid constructor throw.
			for (int i = 0; i < RulesList.Items.Count; i++)
			{
				CheckBox theType = RulesList.Items[i].FindControl("RuleEnabled") as CheckBox;
				
				if (theType != null)
				{
					Literal theID = RulesList.Items[i].FindControl("RuleID") as Literal;
					if (theID != null)
					{
						Guid theTypeId = new Guid(theID.Text);
						IContentScorer item = ContentScorers.GetContentScorer(theTypeId);

						if (item != null)
							item.Enabled = theType.Checked;
					}

				}
			}
			ContentScorers.ClearContentScorersCache();
		}

		/// <summary>
		/// Saves the spam thresholds and the enabled state of each rule.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SaveButton_Click(object sender, EventArgs e)
		{
			// Returns when any validator failed, for example an empty threshold box, so
			// SaveSettings never parses blank text.
			if( !Page.IsValid )
				return;

			SaveSettings();

			Status.Visible = true;
			Status.Success = true;
			Status.Text    = ResourceManager.GetString("Spam_ManageSpamRules_SaveSuccessful");
		}

		/// <summary>
		/// Clears the cached rules and binds them again.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RefreshButton_Click(object sender, EventArgs e)
		{
			// The cache is cleared before the data source is read so that the rebound list is
			// fetched fresh. Posted threshold values are left as typed.
			ContentScorers.ClearContentScorersCache();
			RulesList.DataSource = ContentScorers.GetContentScorers();
			RulesList.DataBind();

			Status.Visible = true;
			Status.Success = true;
			Status.Text    = ResourceManager.GetString("Spam_ManageSpamRules_RuleReloaded");
		}

        private void RulesList_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator rows carry no data item, so only item and
            // alternating-item rows are filled.
            if (e.Item.ItemType != ListItemType.AlternatingItem &&
                e.Item.ItemType != ListItemType.Item)
                return;

            var theItem = e.Item.DataItem as IContentScorer;
            if (theItem == null)
                return;

            // RuleID
            var theID = e.Item.FindControl("RuleID") as Literal;
            if (theID != null)
                theID.Text = theItem.ContentScorerId.ToString();

            // RuleName
            var theName = e.Item.FindControl("RuleName") as Literal;
            if (theName != null)
                theName.Text = theItem.ScorerName;

            // RuleDesc
            var theDesc = e.Item.FindControl("RuleDesc") as Literal;
            if (theDesc != null)
                theDesc.Text = theItem.ScorerDescription;

            // RuleEnabled
            var theEnabled = e.Item.FindControl("RuleEnabled") as CheckBox;
            if (theEnabled != null)
                theEnabled.Checked = theItem.Enabled;

            // Settings link for configurable rules
            var settingsUrl = e.Item.FindControl("Settings") as HyperLink;

            // Only scorers deriving from ConfigurableContentScorerBase get a settings link. It
            // opens ConfigureAddon.aspx in a 600 by 525 modal with the scorer's ID as AddonId. The
            // link is disabled when the scorer returns null or an empty array of property groups.
            if (theItem is ConfigurableContentScorerBase && settingsUrl != null)
            {
                var thePropertyGroups = ((ConfigurableContentScorerBase) theItem).GetPropertyGroups();
                settingsUrl.Text = ResourceManager.GetString("Spam_ManageSpamRules_Configure");
                settingsUrl.NavigateUrl = String.Format("javascript:Valbeto_Modal.Open('../utility/ConfigureAddon.aspx?AddonId={0}', 600, 525, null);", theItem.ContentScorerId);

                if (thePropertyGroups == null || thePropertyGroups.Length <= 0)
                    settingsUrl.Enabled = false;
            }
        }
    }
}
