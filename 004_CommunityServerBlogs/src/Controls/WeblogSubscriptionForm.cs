/*
 * Handles the e-mail subscription form of a blog. AttachChildControls finds the skin's text box,
 * button, description and panel by the ids set on the control and wires the button's click. The
 * click subscribes the typed address to the blog's section and mails a confirmation carrying the
 * new subscription's id. It then hides the panel and replaces the description with a confirmation
 * text.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// E-mail subscription to the current blog: the address typed in the text box is subscribed
	/// to the blog's section and sent a confirmation mail (WeblogSubscriptionConfirmation confirms
	/// it); the panel is then hidden and the description tells the visitor to check the mail.
	/// </summary>
	public class WeblogSubscriptionForm : WrappedFormBase
	{
		/// <summary>
		/// AttachChildControls fills these fields from the Id properties below; only the text box
		/// and the button are required.
		/// </summary>
		protected TextBox SubscriptionEmailTextBox;
		protected IButton SubscriptionEmailButton;
		protected IText SubscriptionDescription;
		protected Control SubscriptionPanel;

		public string SubscriptionEmailTextBoxId
		{
			// An unset id reads as empty rather than null.
			get { return (ViewState["SubscriptionEmailTextBoxId"] as string) ?? string.Empty; }
			set { ViewState["SubscriptionEmailTextBoxId"] = value; }
		}

		public string SubscriptionEmailButtonId
		{
			get { return (ViewState["SubscriptionEmailButtonId"] as string) ?? string.Empty; }
			set { ViewState["SubscriptionEmailButtonId"] = value; }
		}

		public string SubscriptionDescriptionId
		{
			get { return (ViewState["SubscriptionDescriptionId"] as string) ?? string.Empty; }
			set { ViewState["SubscriptionDescriptionId"] = value; }
		}

		public string SubscriptionPanelId
		{
			get { return (ViewState["SubscriptionPanelId"] as string) ?? string.Empty; }
			set { ViewState["SubscriptionPanelId"] = value; }
		}

		protected override void AttachChildControls()
		{
			SubscriptionEmailTextBox = CSControlUtility.Instance().FindControl(this, SubscriptionEmailTextBoxId) as TextBox;
			SubscriptionEmailButton = CSControlUtility.Instance().FindButtonControl(this, SubscriptionEmailButtonId);
			SubscriptionDescription = CSControlUtility.Instance().FindControl(this, SubscriptionDescriptionId) as IText;
			SubscriptionPanel = CSControlUtility.Instance().FindControl(this, SubscriptionPanelId);

			// The description and panel may be missing; the click handler checks them for null.
			if (SubscriptionEmailTextBox == null || SubscriptionEmailButton == null)
				throw new InvalidOperationException("SubscriptionEmailTextBoxId and SubscriptionEmailButtonId must be valid controls to render a WeblogSubscriptionForm");

			SubscriptionEmailButton.Click += new EventHandler(SubscriptionEmailButton_Click);
		}

		void SubscriptionEmailButton_Click(object sender, EventArgs e)
		{
			Weblog weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
			string email = SubscriptionEmailTextBox.Text.Trim();
			// Page.IsValid reflects the page's validators, so an address they reject, or one left
			// blank, subscribes nothing.
			if (weblog == null || !Page.IsValid || email.Length == 0)
				return;

			CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);
			// The returned Guid keys the subscription; the current user's id is stored with it
			// alongside the typed address.
			Guid subscriptionID = CommonDataProvider.Instance().SubscribeToSection(email, weblog.SectionID, EmailSubscriptionType.Thread, csContext.User.UserID);

			// The confirmation mail goes to the typed address, carrying the subscription's key.
			User recipient = new User();
			recipient.Email = email;
			// This User object carries the address and the subscription key to the mail provider.
			recipient.SetExtendedAttribute("SubscriptionID", subscriptionID.ToString());
			WeblogEmailsProvider.Instance().WeblogSubscriptionConfirmation(recipient, weblog);

			if (SubscriptionPanel != null)
				SubscriptionPanel.Visible = false;
			if (SubscriptionDescription != null)
				SubscriptionDescription.Text = ResourceManager.GetString("Weblog_Subscription_Confirmation");
		}
	}
}
