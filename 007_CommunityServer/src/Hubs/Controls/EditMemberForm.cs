using System;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using CommunityServer.Hubs.Components;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// Edit form for one group member's role. The Save button is required, while the role drop-down
    /// is optional and is only applied when found.
    /// </summary>
    public class EditMemberForm : WrappedFormBase
    {
        #region Private Members
        private DropDownList SectionMembershipTypeDropDownList = null;
        private IButton SaveButton = null;
        private Actions _successActions = null;
        private SectionMembership _sectionMember = null;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the success actions.
        /// </summary>
        /// <value>The success actions.</value>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
        [Browsable(false)]
        [Description("Defines the actions to take when the section member is deleted successfully")]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            set
            {
                // Detach the previous action set first, so that replacing it never leaves two
                // action collections in the child controls.
                if (_successActions != null)
                    Controls.Remove(_successActions);

                _successActions = value;

                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }
        /// <summary>
		/// Gets or sets the Ids of any additional SubForms to invoke on the form
		/// </summary>
        public string SubFormIds
        {
			get { return InternalSubFormIds; }
			set { InternalSubFormIds = value; }
		}
        /// <summary>
        /// Gets or sets the SectionMembershipTypeDropDownList id.
        /// </summary>
        /// <value>The SectionMembershipTypeDropDownList id.</value>
        public string SectionMembershipTypeDropDownListId
        {
            // A missing id reads as an empty string, never null, so FindControl always receives a
            // string.
            get { return (string)ViewState["SectionMembershipTypeDropDownListId"] ?? string.Empty; }
            set { ViewState["SectionMembershipTypeDropDownListId"] = value; }
        }

        /// <summary>
        /// Gets or sets the save button id.
        /// </summary>
        /// <value>The save button id.</value>
        public string SaveButtonId
        {
            get { return (string)ViewState["SaveButtonId"] ?? string.Empty; }
            set { ViewState["SaveButtonId"] = value; }
        }

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        public override object DataSource
        {
            get
            {
                // Resolved lazily from the current request and cached. A null result is not
                // cached, so it is looked up again on the next read.
                if (_sectionMember == null)
                    _sectionMember = HubControlUtility.Instance().GetCurrentSectionMembership(this, false);

                return _sectionMember;
            }
            set
            {
                // Only a SectionMembership is accepted. Null also fails the type test and throws,
                // so the source cannot be cleared this way.
                if (value is SectionMembership)
                    _sectionMember = (SectionMembership)value;
                else
                    throw new InvalidCastException("DataSource must be a valid SectionMembership object");
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Adds controls that will be used to gather information for the form
        /// </summary>
        protected override void AddPropertyControls()
        {
            // SuccessActions are re-added here because they must be in the control tree before the
            // base form adds its own property controls.
            if (SuccessActions != null)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        /// <summary>
        /// Attaches the form controls and any associated event handlers.
        /// </summary>
        protected override void AttachChildControls()
        {
            // Create child controls representing the data fields      
            SectionMembershipTypeDropDownList = HubControlUtility.Instance().FindControl(this, SectionMembershipTypeDropDownListId) as DropDownList;
            // The Save button is mandatory. Without it no update can ever run, so attaching fails
            // loudly instead of rendering an inert form.
            SaveButton = HubControlUtility.Instance().FindButtonControl(this, SaveButtonId);

            // Throw an exception if we're unable to find a save button (that's a deal breaker)
            if (SaveButton == null)
                throw new InvalidOperationException("SaveButtonId must reference a valid IButton control to render an EditMemberForm");

            // Wireup the event handlers
            SaveButton.Click += SaveButton_Click;

            // Only populate the SectionMembershipTypeDropDownList if we were actually passed one
            if (SectionMembershipTypeDropDownList != null)
				HubControlUtility.Instance().PopulateWithSectionMembershipTypes(SectionMembershipTypeDropDownList);
        }

        /// <summary>
        /// Binds the section membership data to the editing controls
        /// </summary>
        public override void DataBind()
        {
            // With no membership to edit, the whole form hides and nothing is bound.
            SectionMembership m = DataSource as SectionMembership;

            if (m == null)
            {
                AutomatedVisible = false;
                return;
            }

            // Call base bind to make sure wrapped content is processed
            base.DataBind();

            // Hide control if user can't adjust memberships
            Hub h = m.Section as Hub;
            // Visibility is removed unless the membership belongs to a Hub and the current user is
            // a group administrator there, so other section types never show this form.
            if (h == null || !CommunityServer.Components.Permissions.ValidatePermissions(h, Permission.Groups_IsGroupAdministrator, HubControlUtility.Instance().GetCurrentCSContext(Page).User))
                AutomatedVisible = false;

            // The role is only preselected on first load. On postback the user's choice is kept
            // and is not reset before the Save handler reads it.
            if (!Page.IsPostBack)
            {
                // Select the appropriate membership role type in the drop down
                if (SectionMembershipTypeDropDownList != null)
                    SectionMembershipTypeDropDownList.SelectedValue = ((int)m.MembershipType).ToString();
            }
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            SectionMembership m = DataSource as SectionMembership;

            // Just in case
            if (m == null)
                return;

            // Both the form's own validation and page validation must pass. Page.IsValid is only
            // consulted when the button triggers validation.
            if (!IsValid()
                || (SaveButton.CausesValidation && !Page.IsValid)) // check page -- shouldn't need due to isvalid above, but in case
            {
                return;
            }

            // Update the role, but only if it isn't the last remaining section owner or admin
            if (SectionMembershipTypeDropDownList != null)
            {
                // The role only changes when the member is not an owner, or when there is not
                // exactly one owner. This keeps the sole remaining owner from being demoted. For
                // example, with 1 owner, an owner's role is left untouched.
                if (m.MembershipType != SectionMembershipType.Owner
                    || SectionMemberships.GetSectionMembership(m.SectionID, SectionMembershipType.Owner).Count != 1)
                    m.MembershipType = (SectionMembershipType)int.Parse(SectionMembershipTypeDropDownList.SelectedValue);
            }

            // Sub-forms run before and after the commit so they can adjust the membership first
            // and then act on the saved state.
            ExecuteSubFormsBeforeCommit(m);

            // Complete the update
            SectionMemberships.Update(m);

            ExecuteSubFormsAfterCommit(m);
            
            // Run any success actions
            if (SuccessActions != null)
                SuccessActions.Execute(this, m);
        }

        #endregion
    }
}
