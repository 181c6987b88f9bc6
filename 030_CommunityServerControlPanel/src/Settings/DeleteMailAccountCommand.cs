/*
 * Settings command that deletes a stored mail account chosen by its position, passed as
 * "AccountID" in the query. Message builds the confirmation text, Action removes the account and
 * saves the site settings, and CloseScript closes the modal.
 */
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Settings
{
	public class DeleteMailAccountCommand : SettingsCommand
	{
		public override string Title
		{
			get { return "Delete Link"; }
		}

		public override string Message(SettingsCommandPage page)
		{
			SiteSettings siteSettings = CSContext.Current.SiteSettings;
			// The index defaults to -1, so a missing AccountID shows the error message with "-1".
			int index = Globals.SafeInt(page.Request.QueryString["AccountID"], -1);

			if (index > -1 && index < siteSettings.Accounts.Count)
			{
				Valbeto.MailGateway.Common.Components.MailAccount account = siteSettings.Accounts[index];
				// Fills the [hostname], [username] and [accountid] placeholders of the
				// confirmation resource.
				return ResourceManager.GetString("CP_Settings_Email_MG_AccountsForm_DeleteConfirmation", "MGResources.xml").Replace("[hostname]", account.Hostname).Replace("[username]", account.Username).Replace("[accountid]", index.ToString());                
			}
			return ResourceManager.GetString("CP_Settings_Email_MG_AccountsForm_DeleteIndexError", "MGResources.xml").Replace("[accountid]", index.ToString());
		}
		
		public override void Action(SettingsCommandPage page)
		{
			if (page.IsValid)
			{
				SiteSettings siteSettings = CSContext.Current.SiteSettings;
				int index = Globals.SafeInt(page.Request.QueryString["AccountID"], -1);

				// Re-reads and re-checks the index rather than trusting Message, because the list
				// may have changed between the two requests.
				if (index > -1 && index < siteSettings.Accounts.Count)
				{
					siteSettings.Accounts.RemoveAt(index);
					SiteSettingsManager.Save(siteSettings);
				}
			}
		}

		public override void CloseScript(SettingsCommandPage page)
		{
			CommunityServer.Controls.Modal.ClosePage(page.Page,"true");
		}

	}
}
