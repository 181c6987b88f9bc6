/*
 * Links a hub's forum to a mailing list address on the hub create and edit form.
 * AttachChildControls finds the address box, validator and check box by ids kept in view state.
 * DataBind fills them from the stored list on first load. After the hub is saved,
 * ApplyChangesAfterCommit turns the list off for a blank address, or configures the forum and
 * saves a list for the address. IsValid guards the save.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using CommunityServer.Discussions.Controls;
using CommunityServer.Hubs.Components;
using CommunityServer.Hubs.Controls;

namespace CommunityServer.MailGateway.MailRoom.Controls
{
	/// <summary>
	/// Sub form that links the forum of a hub to a mailing list address
	/// </summary>
	public class EvolutionCreateEditHubSubForm : CommunityServer.Controls.WrappedSubFormBase
	{

        /// <summary>
        /// The ids are kept in view state so they survive postbacks, and an unset id reads as an
        /// empty string, not null.
        /// </summary>
        public string EvolutionEmailAddressId
        {
            get { return ViewState["EvolutionEmailAddressId"] as string ?? string.Empty; }
            set { ViewState["EvolutionEmailAddressId"] = value; }
        }

        public string EvolutionEmailValidatorId
        {
            get { return ViewState["EvolutionEmailValidatorId"] as string ?? string.Empty; }
            set { ViewState["EvolutionEmailValidatorId"] = value; }
        }

        public string EnableEvolutionListNameId
        {
            get { return ViewState["EnableEvolutionListNameId"] as string ?? string.Empty; }
            set { ViewState["EnableEvolutionListNameId"] = value; }
        }

        /// <summary>
        /// These stay null until AttachChildControls runs, or when no control matches the
        /// configured id or the found control has another type, which is why the methods below
        /// check them.
        /// </summary>
        internal TextBox evolutionEmailAddress;
        internal CustomValidator customValidator;
        internal CheckBox enableListName;
        internal Hub _hub;

        /// <summary>
        /// The sub form is enabled only when the "Obrevia.Evolution" package is installed.
        /// </summary>
        public override bool IsEnabled()
        {
            return CommunityServer.Configuration.PackagesConfiguration.IsPackageInstalled("Obrevia.Evolution");
        }

        protected override void AttachChildControls()
        {
            evolutionEmailAddress = HubControlUtility.Instance().FindControl(this, EvolutionEmailAddressId) as TextBox;
            customValidator = HubControlUtility.Instance().FindControl(this, EvolutionEmailValidatorId) as CustomValidator;
            enableListName = HubControlUtility.Instance().FindControl(this, EnableEvolutionListNameId) as CheckBox;
        }


        public override object DataSource
        {
            // The hub is looked up from the control's context only on first read and then cached
            // in _hub.
            get
            {
                if (_hub == null)
                    _hub = HubControlUtility.Instance().GetCurrentHub(this);

                return _hub;
            }
            set
            {
                // Only a Hub or null is accepted, and setting null makes the next read look the
                // current hub up again.
                if (value is Hub || value == null)
                    _hub = value as Hub;
                else
                    throw new System.InvalidCastException("In order to use Control '" + GetType().Name + "' the value of the DataSource property ust be of Type 'Hub'.");
            }
        }

        public override void DataBind()
        {
            base.DataBind();

            // Fields are filled only on the first request, so on postback the user's edits are not
            // overwritten with stored values.
            if (Page.IsPostBack)
                return;

            Hub hub = (DataSource as Hub);
            if (hub == null)
                return;

            Forum forum = hub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum;
            if (forum == null)
                return;

            MailingList list = MailingLists.GetMailingList(forum.SectionID);

            if (list != null && list.IsMailingList && evolutionEmailAddress != null)
            {
                evolutionEmailAddress.Text = list.EmailAddress;

                if (enableListName != null)
                    enableListName.Checked = list.EnableListName;
            }

         


        }
        
        public override void ApplyChangesAfterCommit(object activeObject)
        {
            // Nothing is saved when the address box was not found or the package checked by
            // IsEnabled is not installed.
            if (evolutionEmailAddress == null || !CommunityServer.Configuration.PackagesConfiguration.IsPackageInstalled("Obrevia.Evolution"))
                return;

            Hub activeHub = activeObject as Hub;

            // A blank or whitespace-only address turns an existing list off by clearing its
            // address and flag and saving it, instead of removing it.
            if (string.IsNullOrEmpty(evolutionEmailAddress.Text.Trim()))
            {
                Forum forum = activeHub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum;
                if (forum == null)
                    return;

                MailingList list = MailingLists.GetMailingList(forum.SectionID);
                if (list != null && list.IsMailingList)
                {
                    list.EmailAddress = "";
                    list.IsMailingList = false;
                    list.ApplicationType = ApplicationType.Forum;

                    MailingLists.UpdateMailingList(list);
                }
            }
            else
            {
                // The forum is configured first and then fetched, so the steps below work with the
                // configured forum.
                HubForumConfigurationSubForm.ConfigureHubForum(activeHub, true, activeHub.SettingsID);

                Forum forum = activeHub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum;

 
                if (IsValid(forum))
                {

                    MailingList list = new MailingList();
                    list.Name = activeHub.Name;
                    list.SectionID = forum.SectionID;
                    list.EmailAddress = evolutionEmailAddress.Text.Trim();
                    list.IsMailingList = true;
                    list.SettingsID = forum.SettingsID;
                    list.ApplicationType = ApplicationType.Forum;

                    if (enableListName != null)
                        forum.SetExtendedAttribute("EvolutionEnableHubName", enableListName.Checked.ToString());

                    // The hub name, and the check box state when present, go onto the forum as
                    // extended attributes, and the forum is updated before the list is saved.
                    forum.SetExtendedAttribute("EvolutionHubName", activeHub.Name);
                    Forums.Update(forum);

                    MailingLists.UpdateMailingList(list);
                }
            }
        }

        /// <summary>
        /// Rejects an address already used by another section and marks the validator invalid when
        /// it exists. Example: the address belongs to section 5 while this forum is section 7,
        /// giving false; an unused address or one already on section 7 gives true.
        /// </summary>
        protected virtual bool IsValid(Forum forum)
        {
            MailingList list = MailingLists.GetMailingList(evolutionEmailAddress.Text.Trim());
            if (list != null && list.SectionID != forum.SectionID)
            {
                if (customValidator != null)
                    customValidator.IsValid = false;
                return false;
            }

            return true;
        }
     
    }
}
