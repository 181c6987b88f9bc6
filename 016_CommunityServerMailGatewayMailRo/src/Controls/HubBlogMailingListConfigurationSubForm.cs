/*
 * Hub edit sub-form that turns the mail gateway on or off for the hub's weblog. IsEnabled shows it
 * only when the user may enable mail for the hub and the site has the gateway on.
 * AttachChildControls finds the checkbox by EnableMailGatewayId. DataBind loads the checkbox from
 * the weblog's mailing list, and ApplyChangesAfterCommit writes the checked state back after the
 * hub is saved.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using CommunityServer.Hubs.Controls;

namespace CommunityServer.MailGateway.MailRoom.Controls
{
	public class HubBlogMailingListConfigurationSubForm : WrappedSubFormBase
	{
		internal CheckBox enableMailGateway;
		internal Hub hub;

		#region Properies (public)

		public string EnableMailGatewayId
		{
			// Unset gives an empty id, so the checkbox is not found and both DataBind and
			// ApplyChangesAfterCommit leave mail settings alone.
			get { return (string)(ViewState["EnableMailGatewayId"] ?? string.Empty); }

			set { ViewState["EnableMailGatewayId"] = value; }
		}

		#endregion

		#region Public Methods

		public override object DataSource
		{
			get
			{
				if (hub == null)
				{
					hub = HubControlUtility.Instance().GetCurrentHub(this);
				}
				return hub;
			}
			set
			{
				// Null is accepted and clears the cached hub, so the next get looks up the current
				// hub again.
				if (value is Hub || value == null)
				{
					hub = value as Hub;
				}
				else
				{
					throw new InvalidCastException("Value is not of type CommunityServer.Hubs.Components.Hub");
				}
			}
		}

		public override bool IsEnabled()
		{
			Hub hub = DataSource as Hub;

			if (hub == null || !Permissions.ValidatePermissions(hub, Permission.ManageSectionEnableMail, HubControlUtility.Instance().GetCurrentCSContext(Page).User))
				return false;

			if(!CSControlUtility.Instance().GetCurrentCSContext(this.Page).SiteSettings.EnableMailGateway)
				return false;

			return true;
		}

		protected override void AttachChildControls()
		{
			enableMailGateway = HubControlUtility.Instance().FindControl(this, EnableMailGatewayId) as CheckBox;
		}

		public override void DataBind()
		{
			base.DataBind();

			Hub h = DataSource as Hub;
			if (h == null)
			{
				return;
			}
			
			// Only on the first request, so a posted-back checkbox value is not overwritten before
			// ApplyChangesAfterCommit reads it.
			if (!Page.IsPostBack)
			{
				Weblog weblog = h.GetSubApplicationContainer(ApplicationType.Weblog, false) as Weblog;

				if(weblog ==null)
					return;

				MailingList mailingList = MailingLists.GetMailingList(weblog.SectionID);

				if(enableMailGateway != null)
				{
					enableMailGateway.Checked = mailingList != null && mailingList.IsMailingList;
				}
			}
		}

		public override void ApplyChangesAfterCommit(object activeObject)
		{
			Hub h = activeObject as Hub;

			if (h == null)
			{
				return;
			}

			if (enableMailGateway != null)
			{
				Weblog w = h.GetSubApplicationContainer(ApplicationType.Weblog, false) as Weblog;
				if (w != null)
				{
					// A fresh list carrying only section, settings and the flag is passed to
					// UpdateMailingList, whether the box is checked or not.
					MailingList list = new MailingList();

					list.SectionID = w.SectionID;
					list.IsMailingList = enableMailGateway.Checked ;
					list.SettingsID = w.SettingsID;
					MailingLists.UpdateMailingList(list);
				}
			}
		}

		#endregion
	}
}
