/*
 * Renders a form that lets a signed-in user delete one of their own OpenId records. The OpenId
 * comes from the page context unless assigned. The submit button is located by the id in
 * SubmitButtonId when child controls are attached. Its click handler deletes the record and then
 * runs the optional success actions. Data binding hides the form when there is no OpenId, the user
 * is anonymous, or the OpenId belongs to another user.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.ComponentModel;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class DeleteOpenIdForm : WrappedFormBase
    {
        protected IButton SubmitButton;

        private Actions _successActions;
        private OpenId _openId;

        #region Actions
        /// <summary>
        /// A strongly typed object describing the actions to take when the form is successfully processed
        /// </summary>
        /// <remarks>Is not required and defaults to null</remarks>
        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Browsable(false),
        Description("Defines the action to take after the form is processed successfully")
        ]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            // The previous Actions control is removed from the child collection before the new one
            // is added, so only the current set stays a child.
            set
            {
                if (_successActions != null)
                    this.Controls.Remove(_successActions);

                _successActions = value;

                if (_successActions != null)
                    this.Controls.Add(_successActions);
            }
        }
        #endregion

        public override Object DataSource
        {
            get
            {
                if (_openId == null)
                    _openId = CSControlUtility.Instance().GetCurrentOpenId(this);

                return _openId;
            }
            set
            {
                if (value is OpenId)
                    _openId = value as OpenId;
                else
                    throw new InvalidCastException("DataSource must be a valid OpenId object");
            }
        }

		#region Properties

		/// <summary>
		/// An implicit property defining the id of the submit button
		/// </summary>
		public string SubmitButtonId
		{
			get { return (ViewState["SubmitButtonId"] as string) ?? string.Empty; }
			set { ViewState["SubmitButtonId"] = value; }
		}

        #endregion
        protected override void AttachChildControls()
        {
            // A missing or unmatched button id makes rendering fail with an exception rather than
            // showing a form that cannot submit.
            SubmitButton = CSControlUtility.Instance().FindButtonControl(this, SubmitButtonId);

            if (SubmitButton == null)
                throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a DeleteOpenIdForm");

            SubmitButton.Click += new EventHandler(SubmitButton_Click);
        }

        protected override void AddPropertyControls()
        {
            // Re-adds the success actions as a child when property controls are rebuilt, before
            // the base adds its own.
            if (SuccessActions != null)
                this.Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

		public override void DataBind()
		{
			base.DataBind();

            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
            OpenId openId = DataSource as OpenId;

            // Ownership is decided by comparing user ids, so an OpenId linked to a different
            // account hides the form instead of throwing.
            if (openId == null || context.User.IsAnonymous || context.User.UserID != openId.User.UserID)
                AutomatedVisible = false;
		}

        #region Event Handlers
        /// <summary>
        /// submit event handler.
        /// </summary>
        protected virtual void SubmitButton_Click(object sender, EventArgs e)
        {
            // Returns without deleting when a validating button's page validation fails or the
            // form's own IsValid check fails.
            if ((SubmitButton.CausesValidation && !Page.IsValid) || (!IsValid()))
            {
                return;
            }
            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
            OpenId openId = DataSource as OpenId;

            if (openId != null)
            {
                // Success actions run only when the delete call reports success, and they receive
                // the current user as their parameter.
                if (OpenIds.DeleteOpenId(openId))
                {
                    if (SuccessActions != null)
                        SuccessActions.Execute(this, context.User);
                }
            }
        }
        #endregion
    }
}
