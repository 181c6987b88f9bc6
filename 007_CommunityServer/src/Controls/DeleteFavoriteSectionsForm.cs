/*
 * Provides a form control that lets a signed-in user remove sections from their favorites.
 * AttachChildControls must run first: it finds the submit button by SubmitButtonId and wires its
 * click. The click handler reads every value posted under the checkbox name as a section ID and
 * deletes that favorite for the current user. SuccessActions is kept as a child control and runs
 * only after at least one section was submitted.
 */
using CommunityServer.Components;
using System;
using System.ComponentModel;
using System.Web.UI;

namespace CommunityServer.Controls
{
    public class DeleteFavoriteSectionsForm : WrappedFormBase
    {
        #region Public Declaration
        protected IButton SubmitButton;

        /// <summary>
        /// Backing field for SuccessActions; the setter keeps it in step with the Controls
        /// collection.
        /// </summary>
        private Actions _successActions;
        #endregion


        #region Public Properties

        /// <summary>
        /// The success actions.
        /// </summary>
        [DefaultValue(null),
        Browsable(false),
        Description("Defines the action to take after the form is processed successfully"),
        PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            set
            {
                // The old actions control is taken out of Controls before the new one goes in, so
                // replacing it never leaves two instances as children.
                if (_successActions != null)
                    this.Controls.Remove(_successActions);
                _successActions = value;
                if (_successActions != null)
                    this.Controls.Add(_successActions);
            }
        }

        /// <summary>
        /// The Checkbox name for the selected sections.
        /// </summary>
        public string SectionCheckboxName
        {
            get { return (string)ViewState["SectionCheckboxName"] ?? "SectionCheckBox"; }
            set { ViewState["SectionCheckboxName"] = value; }
        }

        /// <summary>
        /// The control ID of the submit button
        /// </summary>
        public string SubmitButtonId
        {
            get { return (string)ViewState["SubmitButtonId"] ?? string.Empty; }
            set { ViewState["SubmitButtonId"] = value; }
        }

        #endregion

        #region Protected Methods

        protected override void AttachChildControls()
        {
            // The button is looked up by ID relative to this form. An empty or wrong
            // SubmitButtonId yields null and stops the page with the exception below.
            SubmitButton = CSControlUtility.Instance().FindButtonControl(this, this.SubmitButtonId);
            if (SubmitButton == null)
                throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a DeleteFavoriteSectionsForm");
            SubmitButton.Click += new EventHandler(SubmitButton_Click);
        }

        protected override void AddPropertyControls()
        {
            // SuccessActions is added back to Controls before the base class adds its own property
            // controls.
            if (SuccessActions != null)
                this.Controls.Add(SuccessActions);
            base.AddPropertyControls();
        }

        public override bool Visible
        {
            get
            {
                CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
                // Anonymous users never see the form, whatever Visible was set to.
                if (csContext.User.IsAnonymous) return false;
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        #endregion

        #region Event Handlers

        protected virtual void SubmitButton_Click(object sender, EventArgs e)
        {
            // Page-level validation is checked only when the button triggers validation. The
            // form's own IsValid check always applies.
            if ((SubmitButton.CausesValidation && !Page.IsValid) || !this.IsValid()) { return; }
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
            // Checkboxes that share one name post one value each, so this returns every checked
            // section ID. It returns null when none is checked, and then nothing is deleted and no
            // success actions run.
            string[] joinId = Page.Request.Form.GetValues(this.SectionCheckboxName);

            if (joinId != null)
            {
                foreach (string id in joinId)
                {
                    //remove from favorites
                    Favorites.DeleteFavorite(FavoriteType.Sections, csContext.User.UserID, Int32.Parse(id));
                }
                if (SuccessActions != null)
                    SuccessActions.Execute(this, csContext.User);
            }
        }
        #endregion

    }
}
