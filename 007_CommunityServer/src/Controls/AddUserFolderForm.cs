/*
 * Lets a signed-in user create a folder in their own file storage. AttachChildControls finds the
 * name box and save button by their configured IDs and wires the click handler, so it must succeed
 * before a click can be handled. DataBind hides the form when folder creation would be refused.
 * The click handler repeats those checks, adds the folder under the current parent folder, and
 * passes the new folder to the success actions.
 */
using System;
using System.Collections.Generic;

using CommunityServer.Controls;
using System.Web.UI;
using System.Web.UI.WebControls;

using CsControls = CommunityServer.Controls;
using CsComponents = CommunityServer.Components;
using System.ComponentModel;

namespace CommunityServer.Controls
{
    /// <summary>
    /// A form for adding a user folder.
    /// </summary>
    public class AddUserFolderForm : WrappedFormBase
    {
        #region Properties
        TextBox NameTextBox;
        IButton SaveButton;
        Actions _successActions;
        
        /// <summary>
        /// Gets/sets the actions to be performed when the folder is added
        /// </summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
        [Description("Defines the actions to take when the folder is added successfully")]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            // Removes the previous actions control from Controls before adding the new one, so
            // replacing the value never leaves two action sets as children; assigning null only
            // removes.
            set
            {
                if (_successActions != null)
                    this.Controls.Remove(_successActions);

                _successActions = value;

                if (_successActions != null)
                    this.Controls.Add(_successActions);
            }
        }

        /// <summary>
        /// Gets/sets the ID of the NameTextBox control.
        /// </summary>
        public string NameTextBoxId { get { return ((string)ViewState["NameTextBoxId"]) ?? string.Empty; } set { ViewState["NameTextBoxId"] = value; } }

        /// <summary>
        /// Gets/sets the ID of the SaveButton button
        /// </summary>
        public string SaveButtonId { get { return ((string)ViewState["SaveButtonId"]) ?? string.Empty; } set { ViewState["SaveButtonId"] = value; } }

        #endregion

        #region Event Handlers

        protected override void AttachChildControls()
        {
            // attach controls
            NameTextBox = CSControlUtility.Instance().FindControl(this, NameTextBoxId) as System.Web.UI.WebControls.TextBox;
            SaveButton = CSControlUtility.Instance().FindButtonControl(this, SaveButtonId);

            // Both IDs are required, so a missing or mistyped ID fails at attach time with
            // InvalidOperationException rather than as a null reference on click.
            if (NameTextBox == null || SaveButton == null)
                throw new InvalidOperationException("NameTextBoxId and SaveButtonId must be valid controls to render an AddUserFolderForm");
            SaveButton.Click += new EventHandler(SaveButton_Click);
        }

        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        public override void DataBind()
        {
            base.DataBind();

            // The form is hidden for anonymous users, when site file storage is off, or when the
            // current parent folder belongs to another user; a null parent folder is allowed.
            CommunityServer.Components.CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
            CommunityServer.Components.UserFolder parentFolder = CSControlUtility.Instance().GetCurrentUserFolder(this);
            // users can only add folders for themselves
            if (csContext.User.IsAnonymous || !csContext.SiteSettings.EnableUserFileStorage ||
                parentFolder != null && parentFolder.UserID != csContext.User.UserID)
            {
                AutomatedVisible = false;
            }
        }

        /// <summary>When the save button is clicked, save the user folder and execute the success actions.</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            // && binds tighter than ||, so the click is ignored when the button validates and the
            // page is invalid, or when the form's own IsValid fails.
            if (SaveButton.CausesValidation && !Page.IsValid || !IsValid())
                return;

            // The checks are repeated because a postback reaches this handler whatever visibility
            // DataBind set; a name that is empty after trimming is also rejected without a
            // message.
            CommunityServer.Components.CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
            CommunityServer.Components.UserFolder parentFolder = CSControlUtility.Instance().GetCurrentUserFolder(this);
            // users can only add folders for themselves
            if (csContext.User.IsAnonymous ||
                !csContext.SiteSettings.EnableUserFileStorage ||
                parentFolder != null && parentFolder.UserID != csContext.User.UserID ||
                string.IsNullOrEmpty(NameTextBox.Text.Trim()))
                return;

            CommunityServer.Components.UserFolder newFolder = CommunityServer.Components.UserFiles.AddFolder(csContext.User.UserID, NameTextBox.Text, parentFolder);

            // The new folder is the parameter, so an action such as GoToCurrentUserFolderAction
            // can redirect to it.
            if (SuccessActions != null)
                SuccessActions.Execute(this, newFolder);
        }

        #endregion
    }
}
