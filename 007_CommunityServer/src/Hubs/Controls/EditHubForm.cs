using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;


namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// Title: EditHubForm
    /// Purpose: The EditHubForm is used to create and edit hubs
    /// </summary>
    public class EditHubForm : WrappedFormBase
    {
        /// <summary>
        /// Held as a child control so its markup is parsed and it joins the control tree.
        /// </summary>
        private Actions _successActions;
        /// <summary>
        /// Defines the actions to take when the hub is created successfully
        /// </summary>
        [
        Description("Defines the actions to take when the hub is created successfully"),
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Browsable(false)
        ]
        public virtual Actions SuccessActions
        {
            get
            {
                return _successActions;
            }
            set
            {
                // The old Actions control is taken out before the new one goes in, so reassigning
                // never leaves two in Controls.
                if (_successActions != null)
                    this.Controls.Remove(_successActions);
                _successActions = value;
                if (_successActions != null)
                    this.Controls.Add(_successActions);
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets a list of ids (comma sepatated) for sub forms on the page
        /// </summary>
        public string SubFormIds
        {
            get { return InternalSubFormIds; }
            set { InternalSubFormIds = value; }
        }

        /// <summary>
        /// Gets or sets the submit button id.
        /// </summary>
        /// <value>The submit button id.</value>
        public string SubmitButtonId
        {
            // An unset id reads as an empty string rather than null.
            get { return (string)ViewState["SubmitButtonId"] ?? String.Empty; }
            set { ViewState["SubmitButtonId"] = value; }
        }

        /// <summary>
        /// Gets or sets the enable pages check box id.
        /// </summary>
        /// <value>The enable pages check box id.</value>
        public string EnablePagesCheckBoxId
        {
            get { return (string)ViewState["EnablePagesCheckBoxId"] ?? String.Empty; }
            set { ViewState["EnablePagesCheckBoxId"] = value; }
        }

        /// <summary>
        /// Gets or sets the name text box id.
        /// </summary>
        /// <value>The name text box id.</value>
        public string NameTextBoxId
        {
            get { return (string)ViewState["NameTextBoxId"] ?? String.Empty; }
            set { ViewState["NameTextBoxId"] = value; }
        }

        /// <summary>
        /// Gets or sets the application key text box id.
        /// </summary>
        /// <value>The application key text box id.</value>
        public string ApplicationKeyTextBoxId
        {
            get { return (string)ViewState["ApplicationKeyTextBoxId"] ?? String.Empty; }
            set { ViewState["ApplicationKeyTextBoxId"] = value; }
        }

        /// <summary>
        /// Gets or sets the group drop down list id.
        /// </summary>
        /// <value>The group drop down list id.</value>
        public string GroupDropDownListId
        {
            get { return (string)ViewState["GroupDropDownListId"] ?? String.Empty; }
            set { ViewState["GroupDropDownListId"] = value; }
        }

        /// <summary>
        /// Gets or sets the hub type radio button list id.
        /// </summary>
        /// <value>The hub type radio button list id.</value>
        public string HubTypeRadioButtonListId
        {
            get { return (string)ViewState["HubTypeRadioButtonListId"] ?? String.Empty; }
            set { ViewState["HubTypeRadioButtonListId"] = value; }
        }

        /// <summary>
        /// Gets or sets the description editor id.
        /// </summary>
        /// <value>The description editor id.</value>
        public string DescriptionEditorId
        {
            get { return (string)ViewState["DescriptionEditorId"] ?? String.Empty; }
            set { ViewState["DescriptionEditorId"] = value; }
        }

        /// <summary>
        /// Gets or sets the enable contact check box id.
        /// </summary>
        /// <value>The enable contact check box id.</value>
        public string EnableContactCheckBoxId
        {
            get { return (string)ViewState["EnableContactCheckBoxId"] ?? String.Empty; }
            set { ViewState["EnableContactCheckBoxId"] = value; }
        }
        #endregion

        #region Controls

        private IButton SubmitButton;
        private TextBox NameTextBox;
        private TextBox ApplicationKeyTextBox;
        private DropDownList GroupDropDownList;
        private RadioButtonList HubTypeRadioButtonList;
        private Editor DescriptionEditor;
        private CheckBox EnableContactCheckBox;
        private CheckBox EnablePagesCheckBox;

        #endregion

        #region Data Controls to Properties
        private Hub _hub = null;
        /// <summary>
        /// Gets or sets the datasource.
        /// </summary>
        /// <value />
        public override object DataSource
        {
            get
            {
                // Resolved lazily from the current hub on first read and cached, so later reads
                // during the request return the same object that the submit handler edits.
                if (_hub == null)
                    _hub = HubControlUtility.Instance().GetCurrentHub(this);

                return _hub;
            }
            set
            {
                // Any non-Hub value, null included, throws instead of clearing the cached hub.
                if (value is Hub)
                    _hub = value as Hub;
                else
                    throw new InvalidCastException("DataSource must be a valid Hub object");
            }
        }
        #endregion

        /// <summary>
        /// Adds the property controls.
        /// </summary>
        protected override void AddPropertyControls()
        {
            // Adds SuccessActions to Controls again; the setter has already added it once.
            if (SuccessActions != null)
                this.Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        /// <summary>
        /// Attaches the child controls.
        /// </summary>
        protected override void AttachChildControls()
        {
            NameTextBox = HubControlUtility.Instance().FindControl(this, NameTextBoxId) as TextBox;
            ApplicationKeyTextBox = HubControlUtility.Instance().FindControl(this, ApplicationKeyTextBoxId) as TextBox;
            SubmitButton = HubControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
            GroupDropDownList = HubControlUtility.Instance().FindControl(this, GroupDropDownListId) as DropDownList;
            HubTypeRadioButtonList = HubControlUtility.Instance().FindControl(this, HubTypeRadioButtonListId) as RadioButtonList;
            DescriptionEditor = HubControlUtility.Instance().FindControl(this, DescriptionEditorId) as Editor;
            EnableContactCheckBox = HubControlUtility.Instance().FindControl(this, EnableContactCheckBoxId) as CheckBox;
            EnablePagesCheckBox = HubControlUtility.Instance().FindControl(this, EnablePagesCheckBoxId) as CheckBox;

            // Only the name box and submit button are required; every other field is optional and
            // null-checked wherever it is used.
            if (NameTextBox == null || SubmitButton == null)
                throw new InvalidOperationException("NameTextBoxId and SubmitButtonId must be valid controls for the EditHubForm to work.");

            if (HubTypeRadioButtonList != null)
            {
                HubControlUtility.Instance().PopulateWithHubTypes(HubTypeRadioButtonList);
            }

            if (GroupDropDownList != null)
            {
                // Kept so the choice made before the list is rebuilt can be restored.
                string selectedValue = GroupDropDownList.SelectedValue;
                GroupDropDownList.Items.Clear();

                List<Group> groups = new List<Group>();
                List<Group> allHubGroups = HubGroups.GetHubGroups(false, false, false);

                // Editing is refused outright when no hub group categories exist, since GroupID
                // would have nothing valid to take.
                if (allHubGroups == null || allHubGroups.Count < 1)
                    throw new InvalidOperationException("A group category must exist to save your group.");

                //split list into parent and child groups
                foreach (Group group in allHubGroups)
                {
                    // A ParentGroupID of 0 marks a top-level group; these go in first, in the
                    // order they come back.
                    if (group.ParentGroupID == 0)
                        GroupDropDownList.Items.Add(new ListItem(group.Name, group.GroupID.ToString()));
                    else
                        groups.Add(group);
                }

                // Children are sorted by name before insertion, and each is inserted directly
                // after its parent, so children under one parent end up in reverse name order.
                groups.Sort(new GroupSorter(GroupSortBy.Name, SortOrder.Ascending));

                //insert child groups after their parent group
                foreach (Group group in groups)
                {
                    ListItem parentItem = GroupDropDownList.Items.FindByValue(group.ParentGroupID.ToString());
                    // A child whose parent is not top-level, or is missing, gets no entry, so only
                    // one level of nesting appears.
                    if (parentItem != null)
                    {
                        int pos = GroupDropDownList.Items.IndexOf(parentItem) + 1;
                        GroupDropDownList.Items.Insert(pos, new ListItem(string.Format(" - {0}", group.Name), group.GroupID.ToString()));
                    }
                }

                // Restores the earlier choice only on first load; on postback the posted value
                // stands.
                if (!this.Page.IsPostBack && (GroupDropDownList.Items.FindByValue(selectedValue) != null))
                    GroupDropDownList.SelectedValue = selectedValue;
            }

            // Attached on every call, since the button is found again each time the child controls
            // are attached.
            SubmitButton.Click += new EventHandler(SubmitButton_Click);
        }

        /// <summary>
        /// Databinds this instance.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            Hub hub = DataSource as Hub;

            // No hub, or no Hubs_Update permission for the current user, hides the whole form
            // before any field is filled.
            if (hub == null || !(Permissions.ValidatePermissions(hub, Permission.Hubs_Update, HubControlUtility.Instance().GetCurrentCSContext(this.Page).User)))
            {
                // hide the control and get out of here
                this.AutomatedVisible = false;
                return;
            }

            // Fields are filled only on first load, so on postback the user's edits are not
            // overwritten by stored values.
            if (hub != null && !this.Page.IsPostBack)
            {
                // The stored name is HTML-decoded for editing; on submit the raw text box value is
                // assigned back.
                NameTextBox.Text = Globals.HtmlDecode(hub.Name);
                if (ApplicationKeyTextBox != null)
                {
                    ApplicationKeyTextBox.Text = hub.ApplicationKey;
                }
                if (DescriptionEditor != null)
                {
                    DescriptionEditor.Text = hub.HtmlDescription;
                }
                if (GroupDropDownList != null)
                    GroupDropDownList.SelectedValue = hub.GroupID.ToString();
                if (HubTypeRadioButtonList != null)
                {
                    HubControlUtility.Instance().SetSelectedHubType(HubTypeRadioButtonList, hub);
                }
                if (EnableContactCheckBox != null)
                    EnableContactCheckBox.Checked = hub.EnableContact;
                if (EnablePagesCheckBox != null)
                    EnablePagesCheckBox.Checked = hub.EnablePages;
            }
        }

        #region Event Handlers

        private void SubmitButton_Click(object sender, EventArgs e)
        {
            // Page validation counts only when the button causes validation; the form's own
            // IsValid check below always runs.
            if (SubmitButton.CausesValidation && !this.Page.IsValid)
                return;

            if (!IsValid())
                return;

            CSContext context = HubControlUtility.Instance().GetCurrentCSContext(this.Page);


            Hub hub = DataSource as Hub;

            hub.Name = NameTextBox.Text;

            // An empty key box leaves the current key unchanged.
            if (ApplicationKeyTextBox != null && !string.IsNullOrEmpty(ApplicationKeyTextBox.Text))
            {
                //generate a valid application key and make sure its unique
                if (hub.ApplicationKey != ApplicationKeyTextBox.Text.ToLower())
                {
                    string generatedKey = null;

                    Globals.ValidateApplicationKey(ApplicationKeyTextBox.Text, out generatedKey);

                    // An empty generated key leaves the existing key in place.
                    if (hub.ApplicationKey != generatedKey && !string.IsNullOrEmpty(generatedKey))
                        //if there's a different key than the original, search for a unique one
                    {
                        string newApplicationKey = generatedKey;
                        int count = 0;
                        // Numbers are appended until the key is unused in this section: if "news"
                        // exists the key becomes "news1", then "news2", and so on. The check
                        // ignores whether the taken key is this hub's own.
                        while (Components.Hubs.Exists(newApplicationKey, hub.SectionID))
                        {
                            count++;
                            newApplicationKey = generatedKey + count.ToString();
                        }
                        hub.ApplicationKey = newApplicationKey;
                    }
                }
            }

            if (DescriptionEditor != null)
                hub.HtmlDescription = this.DescriptionEditor.Text;

            if (HubTypeRadioButtonList != null)
            {
                HubControlUtility.Instance().SetHubType(HubTypeRadioButtonList, hub);
			}
			
			if (GroupDropDownList != null)
                hub.GroupID = int.Parse(GroupDropDownList.SelectedValue);
            if (EnableContactCheckBox != null)
                hub.EnableContact = EnableContactCheckBox.Checked;
            if (EnablePagesCheckBox != null)
                hub.EnablePages = EnablePagesCheckBox.Checked;

            // Sub-forms see the hub with all fields set but before it is saved, and see it again
            // after Update, so they can change it first or use saved values afterwards.
            ExecuteSubFormsBeforeCommit(hub);

            Components.Hubs.Update(hub);

            ExecuteSubFormsAfterCommit(hub);

            if (this.SuccessActions != null)
                this.SuccessActions.Execute(this, DataSource);
        }
        #endregion
    }
}
