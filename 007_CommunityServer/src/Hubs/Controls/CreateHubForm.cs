/*
 * A templated form that creates a new hub. OnLoad redirects anonymous users to the login page.
 * AttachChildControls finds the template controls by id, fills the hub types, builds the group
 * dropdown with top-level groups and child groups inserted under their parents, runs the custom
 * validator and hooks the create button. DataBind hides the form when the user cannot create hubs
 * or the group list is empty, and on first load it preselects the current group. The click handler
 * derives a unique application key, builds the hub owned by the current user, and may create a new
 * group. It then runs the sub forms around Hubs.Add and executes the success actions with the new
 * hub.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.Security;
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
    public class CreateHubForm : WrappedFormBase
    {
        /// <summary>
        /// Only the create button, name box, hub type list, group list and custom validator are
        /// required; the other controls may be absent and are null-checked where used.
        /// </summary>
        private IButton CreateButton = null;
        private TextBox NameTextBox = null;
        private TextBox ApplicationKeyTextBox = null;
        private TextBox GroupNameTextBox = null;
        private DropDownList GroupDropDownList = null;
        private RadioButtonList HubTypeRadioButtonList = null;
        private CustomValidator CustomValidator = null;
        private CommunityServer.Controls.Editor DescriptionEditor = null;
        private CheckBox EnableContactCheckBox = null;
        private CheckBox EnablePagesCheckBox = null;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Defines the actions to take when the hub is created in successfully")]
        [Browsable(false)]
        [DefaultValue((string)null)]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            set
            {
                // Removes the old actions from the child controls before swapping, so only one set
                // stays attached.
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
        private Actions _successActions = null;

        /// <summary>
        /// Gets or sets the ids of the sub forms.
        /// </summary>
        /// <value>The sub form ids.</value>
        public string SubFormIds
        {
            get { return InternalSubFormIds; }
            set { InternalSubFormIds = value; }
        }

        #region Properties

        /// <summary>
        /// Each control id is kept in ViewState and reads as an empty string when unset.
        /// </summary>
        public string CreateButtonId
        {
            get { return (ViewState["CreateButtonId"] as string) ?? string.Empty; }
            set { ViewState["CreateButtonId"] = value; }
        }

        public string EnablePagesCheckBoxId
        {
            get { return (ViewState["EnablePagesCheckBoxId"] as string) ?? string.Empty; }
            set { ViewState["EnablePagesCheckBoxId"] = value; }
        }

        public string NameTextBoxId
        {
            get { return (ViewState["NameTextBoxId"] as string) ?? string.Empty; }
            set { ViewState["NameTextBoxId"] = value; }
        }

        public string ApplicationKeyTextBoxId
        {
            get { return (ViewState["ApplicationKeyTextBoxId"] as string) ?? string.Empty; }
            set { ViewState["ApplicationKeyTextBoxId"] = value; }
        }

        public string CustomValidatorId
        {
            get { return (ViewState["CustomValidatorId"] as string) ?? string.Empty; }
            set { ViewState["CustomValidatorId"] = value; }
        }

        public string GroupNameTextBoxId
        {
            get { return (ViewState["GroupNameTextBoxId"] as string) ?? string.Empty; }
            set { ViewState["GroupNameTextBoxId"] = value; }
        }

        public string GroupDropDownListId
        {
            get { return (ViewState["GroupDropDownListId"] as string) ?? string.Empty; }
            set { ViewState["GroupDropDownListId"] = value; }
        }

        public string HubTypeRadioButtonListId
        {
            get { return (ViewState["HubTypeRadioButtonListId"] as string) ?? string.Empty; }
            set { ViewState["HubTypeRadioButtonListId"] = value; }
        }

        public string DescriptionEditorId
        {
            get { return (ViewState["DescriptionEditorId"] as string) ?? string.Empty; }
            set { ViewState["DescriptionEditorId"] = value; }
        }
        public string EnableContactCheckBoxId
        {
            get { return (ViewState["EnableContactCheckBoxId"] as string) ?? string.Empty; }
            set { ViewState["EnableContactCheckBoxId"] = value; }
        }
        #endregion

        #region Base Methods
        
        protected override void OnLoad(EventArgs e)
        {
            if (HubControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous)
            {
                // Passing true ends the response, so base.OnLoad is not reached for anonymous
                // users.
                this.Context.Response.Redirect(SiteUrls.Instance().Login, true);
            }

            base.OnLoad(e);
        }

        protected override void AddPropertyControls()
        {
            // Ensures the success actions sit in the child collection before the base class adds
            // its property controls.
            if (null != SuccessActions)
                this.Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        protected override void AttachChildControls()
        {
            CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);

            this.NameTextBox = HubControlUtility.Instance().FindControl(this, NameTextBoxId) as TextBox;
            this.ApplicationKeyTextBox = HubControlUtility.Instance().FindControl(this, ApplicationKeyTextBoxId) as TextBox;
            this.CreateButton = HubControlUtility.Instance().FindButtonControl(this, CreateButtonId);
            this.GroupDropDownList = HubControlUtility.Instance().FindControl(this, GroupDropDownListId) as DropDownList;
            this.HubTypeRadioButtonList = HubControlUtility.Instance().FindControl(this, HubTypeRadioButtonListId) as RadioButtonList;
            this.CustomValidator = HubControlUtility.Instance().FindControl(this, CustomValidatorId) as CustomValidator;
            this.DescriptionEditor = HubControlUtility.Instance().FindControl(this, DescriptionEditorId) as CommunityServer.Controls.Editor;
            this.EnableContactCheckBox = HubControlUtility.Instance().FindControl(this, EnableContactCheckBoxId) as CheckBox;
            this.GroupNameTextBox = HubControlUtility.Instance().FindControl(this, GroupNameTextBoxId) as TextBox;
            this.EnablePagesCheckBox = HubControlUtility.Instance().FindControl(this, EnablePagesCheckBoxId) as CheckBox;

            // Throws when any required control id fails to resolve to a control of the expected
            // type.
            if (null == this.NameTextBox || 
                null == this.CreateButton || 
                null == this.HubTypeRadioButtonList ||
                null == this.GroupDropDownList || 
                null == this.CustomValidator)
            {
                throw new InvalidOperationException("NameTextBoxId, CreateButtonId, HubTypeRadioButtonListId, CustomValidatorId, and GroupDropDownListId must be valid controls for the CreateHub Form to work.");
            }

            HubControlUtility.Instance().PopulateWithHubTypes(this.HubTypeRadioButtonList);

            // Saves the current selection before the list is cleared and rebuilt, so it can be
            // restored afterwards.
            string previousSelectedValue = this.GroupDropDownList.SelectedValue;
            this.GroupDropDownList.Items.Clear();
            var childGroups = new List<CommunityServer.Components.Group>();
            var allGroups = HubGroups.GetHubGroups(false, false, false);

            // The "0" entry stands for a new category. It is offered only to group administrators
            // and only when a group name box exists; CreateButton_Click treats GroupID 0 as a
            // request to create that group.
            if (this.GroupNameTextBox != null && csContext.User.IsGroupAdministrator)
            {
                this.GroupDropDownList.Items.Add(new ListItem(ResourceManager.GetString("NewCategory"), "0"));
            }

            foreach(Group thisGroup in allGroups)
            {
                // A ParentGroupID of 0 marks a top-level group. These are listed in the order
                // returned; the rest are held back for placement under their parents.
                if (thisGroup.ParentGroupID == 0)
                {
                    this.GroupDropDownList.Items.Add(new ListItem(thisGroup.Name, thisGroup.GroupID.ToString()));

                    // Selects whatever item sits at index 1 once the list holds two items. With
                    // the new-category entry present, that is the first top-level group; without
                    // it, it is the second.
                    if(this.GroupDropDownList.Items.Count == 2)
                        this.GroupDropDownList.Items[1].Selected = true;
                }
                else
                {
                    childGroups.Add(thisGroup);
                }
            }

            // Each child is inserted directly after its parent, so later inserts land above
            // earlier ones. For example, children Alpha and Beta sorted by name end up as parent,
            // " - Beta", " - Alpha". A child whose parent is not in the list is left out.
            childGroups.Sort(new GroupSorter(GroupSortBy.Name, SortOrder.Ascending));
            foreach(Group thisGroup in childGroups)
            {
                ListItem parentNode = this.GroupDropDownList.Items.FindByValue(thisGroup.ParentGroupID.ToString());

                if(parentNode != null)
                {
                    var idx = this.GroupDropDownList.Items.IndexOf(parentNode) + 1;
                    this.GroupDropDownList.Items.Insert(idx, new ListItem(string.Format(" - {0}", thisGroup.Name),thisGroup.GroupID.ToString()));
                }
            }

            // Restores the saved selection only on non-postback requests, and only if that value
            // still exists in the rebuilt list.
            if(!Page.IsPostBack)
            {
                // Need to re-select the value post-binding
                if (this.GroupDropDownList.Items.FindByValue(previousSelectedValue) != null)
                    this.GroupDropDownList.SelectedValue = previousSelectedValue;
            }

            // The validator is run at once, so its result is already set when the create click is
            // handled.
            CustomValidator.ServerValidate += CustomValidator_ServerValidate;
            CustomValidator.Validate();
            this.CreateButton.Click += CreateButton_Click;
        }

        /// <summary>
        /// Returns -1 when the name box is blank or the page is invalid. If a group with the same
        /// name already exists (compared case-insensitively, so "Sales" matches "sales"), its id is
        /// returned instead of creating a new one. Otherwise it returns the value from
        /// Groups.AddGroup.
        /// </summary>
        private int CreateNewGroup()
        {
            if (string.IsNullOrEmpty(GroupNameTextBox.Text.Trim()))
            {
                return -1;
            }

            Group hubGroup = new Group(GroupNameTextBox.Text.Trim());
            hubGroup.ApplicationType = ApplicationType.Hub;

            IList<Group> existingGroups = HubGroups.GetHubGroups(true, true, true);
            foreach (Group grp in existingGroups)
            {
                if (grp.Name.ToLower() == hubGroup.Name.ToLower())
                {
                    return grp.GroupID;
                }
            }

            // Checked after the duplicate search, so a matching existing group is returned even
            // when the page is invalid.
            if(!Page.IsValid)
            {
                return -1;
            }

            return Groups.AddGroup(hubGroup);
        }

        public override void  DataBind()
        {
            base.DataBind();

            CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);
            
            // Hides the form when the user may not create hubs or when the list is empty, for
            // example when there are no groups and no new-category entry.
            if (!csContext.SiteSettings.CanCreateHubs(csContext.User) || this.GroupDropDownList.Items.Count == 0)
            {
                this.AutomatedVisible = false;
                return;
            }

            // Only group administrators see the box for naming a new group.
            if (this.GroupNameTextBox != null && !csContext.User.IsGroupAdministrator)
            {
                this.GroupNameTextBox.Visible = false;
            }

            if (!Page.IsPostBack)
            {
                // On first load, selects the group from the current context if it is in the list.
                // This overrides the selection made while building the list.
                Group selectedGroup = HubControlUtility.Instance().GetCurrentGroup(this);
                if (selectedGroup != null)
                {
                    if (this.GroupDropDownList.Items.FindByValue(selectedGroup.GroupID.ToString()) != null)
                    {
                        this.GroupDropDownList.SelectedValue = selectedGroup.GroupID.ToString();
                    }
                }
            }
        }

        #endregion

        #region Event Handlers

        private void CreateButton_Click(object sender, EventArgs e)
        {
            CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);
            // Repeats the permission check at click time and throws instead of hiding the form.
            if (!csContext.SiteSettings.CanCreateHubs(csContext.User))
            {
                throw new CSException(CSExceptionType.AuthenticatedUserNeeded);
            }

            if ((CreateButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            string validApplicationKey = null;
            string applicationKey = null;
            int count = 0;

            string applicationKeySource;
            // Uses the explicit key text when given; otherwise it falls back to the hub name.
            if (ApplicationKeyTextBox != null && !string.IsNullOrEmpty(ApplicationKeyTextBox.Text))
            {
                applicationKeySource = ApplicationKeyTextBox.Text;
            }
            else
            {
                applicationKeySource = NameTextBox.Text;
            }

            // Produces the normalized key in validApplicationKey; that output is the base used for
            // the uniqueness search.
            Globals.ValidateApplicationKey(applicationKeySource, out validApplicationKey);

            var config = HubConfiguration.Instance(false);

            applicationKey = validApplicationKey;

            // Appends an increasing counter until the key is free. For example, if "team" and
            // "team1" exist, the key becomes "team2".
            while (CommunityServer.Hubs.Components.Hubs.Exists(applicationKey, -1))
            {
                count++;
                applicationKey = validApplicationKey + count.ToString();
            }

            var hub = new Hub
                          {
                              ApplicationKey = applicationKey,
                              IsActive = true,
                              SettingsID = csContext.SiteSettings.SettingsID,
                              ApplicationType = ApplicationType.Hub,
                              IsSearchable = true,
                              Name = NameTextBox.Text,
                              GroupID = int.Parse(GroupDropDownList.SelectedValue),
                              Theme = config.DefaultTheme,
                          };

            hub.SetOwners(csContext.User.Username);

            // Replaces the new-category value 0 only for group administrators with a name box.
            // CreateNewGroup may still return -1 or an existing group's id.
            if(hub.GroupID == 0 && GroupNameTextBox != null && csContext.User.IsGroupAdministrator)
            {
                hub.GroupID = CreateNewGroup();
            }

            if (DescriptionEditor != null)
            {
                hub.HtmlDescription = DescriptionEditor.Text;
            }

            if (EnablePagesCheckBox != null)
            {
                hub.EnablePages = EnablePagesCheckBox.Checked;
            }
            if (EnableContactCheckBox != null)
            {
                hub.EnableContact = EnableContactCheckBox.Checked;
            }

            // Sets the hub type from the radio list selection.
            HubControlUtility.Instance().SetHubType(HubTypeRadioButtonList, hub);

            // Sub forms run before and after Hubs.Add, and both see the same hub instance.
            ExecuteSubFormsBeforeCommit(hub);
            CommunityServer.Hubs.Components.Hubs.Add(hub);
            ExecuteSubFormsAfterCommit(hub);

            // The success actions receive the newly added hub.
            if (null != SuccessActions)
                SuccessActions.Execute(this, hub);
        }

        private void CustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // Fails validation with a localized message only when the group list is empty;
            // otherwise it leaves args.IsValid at its default of true.
            if (this.GroupDropDownList.Items.Count == 0)
            {
                args.IsValid = false;
                this.CustomValidator.ErrorMessage = ResourceManager.GetString("CreateHub_NoGroups");
            }
        }

        #endregion
    }
}
