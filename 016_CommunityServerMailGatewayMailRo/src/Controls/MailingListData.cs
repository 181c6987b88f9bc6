/*
 * Data control exposing a mailing list to templates. The list is looked up once per control from
 * the current section, or for a hub from its sub-application of type HubSubApplicatonType.
 * GetPropertyValue answers "ListAddress" with the list's e-mail address and passes other names to
 * the base. GetHyperLink builds a mailto link when LinkTo asks for one.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.MailGateway.MailRoom.Controls
{
	public class MailingListData : ObjectDataBase 
	{		
		internal MailingList list = null;		
		internal bool listLoaded = false;


		#region Protected

		protected override object GetPropertyValue(string property)
		{
			if (property != null && property.Length > 0 && DataSource != null)
			{				
				MailingList v = (MailingList)DataSource;

				switch (property)
				{
					case "ListAddress":
						return v.DetermineEmailAddress();
				}
			}

			return base.GetPropertyValue(property);
		}

		protected override HyperLink GetHyperLink()
		{
			HyperLink link = null;

			if (this.LinkTo != MailingListLinkTo.Nothing)
			{
				MailingList v = this.DataSource as MailingList;
				CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

				if (v != null)
				{
					switch (LinkTo)
					{
						case MailingListLinkTo.MailingList:
							// A link is made only for an active mailing list on a site with the
							// gateway on. Otherwise the whole control hides itself and null is
							// returned.
							if (v.IsMailingList && v.IsActive && csContext.SiteSettings.EnableMailGateway)
							{
								link = new HyperLink();
								link.NavigateUrl = "mailto:" + v.DetermineEmailAddress(); ;
							}
							else
							{
								this.Visible = false;
							}
							break;
					}					
				}
			}

			return link;
		}

		#endregion

		#region Public Properties

		public override object DataSource
		{
			get
			{
				// The lookup runs at most once. If nothing is found, list stays null and later
				// gets return null without searching again.
				if (list == null && !listLoaded)
				{
					// need to prevent infinite recursion when fetching mailing lists
					listLoaded = true;
					
					Section sec = CSControlUtility.Instance().GetCurrentSection(this);
					if (sec != null)
					{
						Hub h = sec as Hub;
						if (h != null)
						{
							// For a hub, the list belongs to its sub-application, which is the
							// forum unless HubSubApplicatonType is set.
							Section subSection = h.GetSubApplicationContainer(HubSubApplicatonType, true) as Section;
							if (subSection != null)
							{
								list = MailingLists.GetMailingList(subSection.SectionID);
							}
						}
						else
						{
							list = MailingLists.GetMailingList(sec.SectionID);
						}
					}
				}
				return list;
			}
			set
			{
				// Null is rejected too, since null is not a MailingList.
				if (value is MailingList)
				{
					list = value as MailingList;
				}
				else
				{
					throw new InvalidCastException("Value is not of type CommunityServer.MailGateway.MailRoom.Components.MailingList");
				}
			}
		}

		public ApplicationType HubSubApplicatonType
		{
			// Defaults when ViewState holds nothing: the Forum sub-application and no link.
			get { return (ApplicationType)(ViewState["HubSubApplicationType"] ?? ApplicationType.Forum); }
			set { ViewState["HubSubApplicationType"] = value; }
		}

		public MailingListLinkTo LinkTo
		{
			get { return (MailingListLinkTo)(ViewState["LinkTo"] ?? MailingListLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
		#endregion
	}
}
