/*
 * A templated form that adds users to a hub's section membership. AttachChildControls finds the
 * template's controls by the configured ids, fills the membership-type list and hooks the save
 * button. DataBind hides the form unless the current user may administer the hub, limits the
 * lookup box to 20 users, and switches it to LDAP lookup when the "Ldap" package is configured. On
 * save, each selected user who is not already a member becomes a SectionMembership record. Each
 * record passes through the sub forms before and after it is stored, and an email notice goes out
 * for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using CommunityServer.Hubs.Controls;

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// A form for adding section members
    /// </summary>
    public class AddMemberForm 
        : WrappedFormBase
    {
        /// <summary>
        /// Optional; when this is null, every new member gets SectionMembershipType.Member.
        /// </summary>
        private DropDownList SectionMembershipTypeDropDownList = null;
        /// <summary>
        /// Required together with SaveButton; AttachChildControls throws if either id does not
        /// resolve.
        /// </summary>
        private UserLookUpTextBox UserNameUserLookUpTextBox = null;
        private IButton SaveButton = null;
        private Actions _successActions = null;
        /// <summary>
        /// Caches the hub. It is filled lazily by the DataSource getter or set directly through the
        /// DataSource setter.
        /// </summary>
        private Hub _hub = null;

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="Actions"/> to execute
        /// after members have been added to the hub
        /// </summary>
        /// <value>The success actions.</value>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Defines the actions to take when the section member is deleted successfully")]
        [Browsable(false)]
        [DefaultValue((string)null)]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            set
            {
                // Takes the old actions out of the child control collection, so replacing them
                // does not leave both attached.
                if (null != _successActions)
                {
                    Controls.Remove(_successActions);
                }

                _successActions = value;

                if (null != _successActions)
                {
                    Controls.Add(_successActions);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ids of the sub forms.
        /// </summary>
        /// <value>The sub form ids.</value>
        public string SubFormIds
        {
            // Stored in the base class's InternalSubFormIds, which the sub form before and after
            // commit calls rely on.
            get { return InternalSubFormIds; }
            set { InternalSubFormIds = value; }
        }

        /// <summary>
        /// Gets or sets the section membership type drop down list id.
        /// </summary>
        /// <value>The section membership type drop down list id.</value>
        public string SectionMembershipTypeDropDownListId
        {
            // Kept in ViewState, so the id survives postbacks. When unset it reads as an empty
            // string, never null.
            get { return (ViewState["SectionMembershipTypeDropDownListId"] as string) ?? string.Empty; }
            set { ViewState["SectionMembershipTypeDropDownListId"] = value; }
        }

        /// <summary>
        /// Gets or sets the user lookup text box id.
        /// </summary>
        /// <value>The user lookup text box id.</value>
        public string UserLookUpTextBoxId
        {
            get { return (ViewState["UserLookUpTextBoxId"] as string) ?? string.Empty; }
            set { ViewState["UserLookUpTextBoxId"] = value; }
        }

        /// <summary>
        /// Gets or sets the save button id.
        /// </summary>
        /// <value>The save button id.</value>
        public string SaveButtonId
        {
            get { return (ViewState["SaveButtonId"] as string) ?? string.Empty; }
            set { ViewState["SaveButtonId"] = value; }
        }

        /// <summary>
        /// Gets or sets if we are loading Ldap groups
        /// </summary>
        /// <value>true if we are being used to load ldap groups.</value>
        public bool IsLdapGroup
        {
            // When unset it reads as false.
            get { return (bool)(ViewState["IsLdapGroup"] ?? false); }
            set { ViewState["IsLdapGroup"] = value; }
        }

        #endregion

        #region Base Properties

        /// <summary>
        /// Gets or sets the back end data source.
        /// </summary>
        /// <value>The data source.</value>
        public override object DataSource
        {
            get
            {
                // On first access the current hub is looked up from the control's context and
                // cached. If the lookup yields null, the next read tries again.
                if (null == _hub)
                    _hub = HubControlUtility.Instance().GetCurrentHub(this);

                return _hub;
            }
            set
            {
                // Only Hub instances are accepted. Null is not a Hub, so assigning null also
                // throws.
                if (value is Hub)
                {
                    _hub = value as Hub;
                    return;
                }

                throw new InvalidCastException("DataSource must be a valid Hub object");
            }
        }

        #endregion

        #region Base Methods

        protected override void AddPropertyControls()
        {
            // Ensures the actions control is in the child collection before the base class adds
            // its own property controls.
            if (null != SuccessActions)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        protected override void AttachChildControls()
        {
            // The dropdown is cast with "as", so a missing id or a control of another type leaves
            // it null, and the form goes without a membership-type choice.
            this.SectionMembershipTypeDropDownList = HubControlUtility.Instance().FindControl(this, SectionMembershipTypeDropDownListId) as DropDownList;
            this.SaveButton = HubControlUtility.Instance().FindButtonControl(this, SaveButtonId);
            this.UserNameUserLookUpTextBox = HubControlUtility.Instance().FindControl(this, UserLookUpTextBoxId) as UserLookUpTextBox;

            // Only these two controls are mandatory; the dropdown is checked for null wherever it
            // is used.
            if (null == this.SaveButton || null == this.UserNameUserLookUpTextBox)
            {
                throw new InvalidOperationException("SaveButtonId and UserLookUpTextBoxId must reference a valid controls to render an EditMemberForm");
            }

            SaveButton.Click +=SaveButton_Click;

            if (null != SectionMembershipTypeDropDownList)
            {
                // Fills the list whose SelectedValue is later parsed as an int and cast to
                // SectionMembershipType on save.
                HubControlUtility.Instance().PopulateWithSectionMembershipTypes(SectionMembershipTypeDropDownList);
            }
        }

        public override void DataBind()
        {
            base.DataBind();

            // May trigger the lazy hub lookup in the DataSource getter.
            Hub currentHub = DataSource as Hub;

            // Hides the form when no hub is found or the user lacks Administer permission on it;
            // the LDAP setup below is then skipped.
            if (null == currentHub
                || !Permissions.ValidatePermissions(currentHub, Permission.Administer, HubControlUtility.Instance().GetCurrentCSContext(Page).User))
            {
                AutomatedVisible = false;
                return;
            }

            // Caps the selection size. For example, 50 becomes 20, while 10 is left as it is.
            if (this.UserNameUserLookUpTextBox.MaximumUsers > 20)
            {
                this.UserNameUserLookUpTextBox.MaximumUsers = 20;
            }

            // Hide the control when it is meant for LDAP groups
            // but LDAP is not installed or configured
            if (CommunityServer.Configuration.PackagesConfiguration.GetPackage("Ldap") == null && IsLdapGroup)
            {
                AutomatedVisible = false;
            }

            // With LDAP configured, the lookup box reads either groups (IsLdapGroup) or users from
            // LDAP; this code never sets both flags.
            if (CommunityServer.Configuration.PackagesConfiguration.GetPackage("Ldap") != null)
            {
                if (IsLdapGroup)
                {
                    UserNameUserLookUpTextBox.LoadGroupsFromLdap = true;
                }
                else
                {
                    UserNameUserLookUpTextBox.LoadUsersFromLdap = true;
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the SaveButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Goes through DataSource, so a hub that was never set is looked up here.
            Hub hub = DataSource as Hub;

            if (null == hub)
            {
                return;
            }

            // Stops if the form's own validation fails, or if the button triggers page validation
            // and the page is invalid.
            if (!IsValid() || (SaveButton.CausesValidation && !Page.IsValid))
                return;


            SectionMembershipType membershipTypeChosen = SectionMembershipType.Member;

            if (null != SectionMembershipTypeDropDownList)
            {
                // Relies on the list values set by PopulateWithSectionMembershipTypes being
                // integer values of the enum.
                membershipTypeChosen = (SectionMembershipType)int.Parse(SectionMembershipTypeDropDownList.SelectedValue);
            }

            if (UserNameUserLookUpTextBox.SelectedUsers.Count > 0)
            {
                SectionMembership sectionMember = null;

                // The existing members' user ids are gathered first so they can be skipped. For
                // example, with members 5 and 7 and selected users 5 and 9, only user 9 is added.
                var stingyMembership = SectionMemberships.GetSectionMembership(hub.SectionID);
                var currentMembership = new List<int>();
                foreach (var m in stingyMembership)
                {
                    currentMembership.Add(m.UserID);
                }

                foreach(User hubUser in UserNameUserLookUpTextBox.SelectedUsers)
                {
                    User addingUser = hubUser;

                    if (UserNameUserLookUpTextBox.LoadUsersFromLdap || UserNameUserLookUpTextBox.LoadGroupsFromLdap)
                    {
                        // An LDAP entry with UserID 0 has no local account yet. Ldap.CreateCSUser
                        // supplies one, and its id is what gets checked and stored.
                        if (hubUser.UserID == 0)
                            addingUser = Ldap.CreateCSUser(hubUser);
                    }

                    if (!currentMembership.Contains(addingUser.UserID))
                    {
                        sectionMember = new SectionMembership();
                        sectionMember.UserID = addingUser.UserID;
                        sectionMember.SectionID = hub.SectionID;
                        sectionMember.ApplicationType = hub.ApplicationType;
                        sectionMember.MembershipType = membershipTypeChosen;

                        // The order is: sub forms before commit, storing the record, the email
                        // notice, then sub forms after commit.
                        ExecuteSubFormsBeforeCommit(sectionMember);
                        SectionMemberships.Add(sectionMember);
                        HubEmailsProvider.Instance().UserAdded(sectionMember);
                        ExecuteSubFormsAfterCommit(sectionMember);                        
                    }
                }                

                // Receives only the last membership created in the loop, or null when every
                // selected user was already a member.
                if (null != SuccessActions)
                    SuccessActions.Execute(this, sectionMember);
            }

            // Clears the selection so the lookup box starts empty after a save.
            UserNameUserLookUpTextBox.SelectedUsers = null;
        }

        #endregion
    }
}
