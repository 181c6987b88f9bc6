/*
 * Form control that marks forums as read for the signed-in user when its attached submit button is
 * clicked, then runs optional success actions. AttachChildControls must find the button named by
 * SubmitButtonId and hooks its click event. DataBind hides the form for anonymous users and for a
 * forum whose SectionID is 0. The click handler picks the scope from the current group and forum,
 * then reloads the user's read-state collections and runs SuccessActions.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;


namespace CommunityServer.Discussions.Controls
{
    public class MarkAllReadForm : WrappedFormBase
    {
        /// <summary>
        /// Defines the action to take after the form is processed successfully
        /// </summary>
        [DefaultValue((string)null), Description("Defines the action to take after the form is processed successfully"), Browsable(false), PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            set
            {
                // The previous actions instance is removed from the child controls before the new
                // one is added, so only the current instance stays in the control tree.
                if(_successActions != null) Controls.Remove(_successActions);
                _successActions = value;
                if(_successActions != null) Controls.Add(_successActions);
            }
        }


        /// <summary>
        /// ID of the Submit button control to "attach" to this form
        /// </summary>
        public string SubmitButtonId
        {
            // A null view state entry becomes an empty string, which the button lookup in
            // AttachChildControls must then resolve.
            get { return (string)ViewState["SubmitButtonId"] ?? string.Empty; }
            set { ViewState["SubmitButtonId"] = value; }
        }

        #region Control children

        /// <summary>
        /// Assigned by AttachChildControls and null before it runs.
        /// </summary>
        protected IButton Submit;

        #endregion

        #region Action declarations

        private Actions _successActions = null;

        #endregion

        #region Overrides of WrappedFormBase

        protected override void AttachChildControls()
        {
            // A missing or wrong ID throws here, so a misconfigured form fails while building its
            // children instead of rendering with no working button.
            Submit = ForumControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
            if(Submit == null)
            {
                throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a MarkAllReadForm");
            }

            Submit.Click += new EventHandler(Submit_Click);
            // With this false, the click handler skips the Page.IsValid test and relies only on
            // the form's own IsValid.
            Submit.CausesValidation = false;
        }

        protected override void AddPropertyControls()
        {
            // The success actions are placed among the child controls whenever the property
            // controls are built.
            if(SuccessActions != null) Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        public override void DataBind()
        {
            base.DataBind ();

            //This control doesn't make sense for Anonymous users
            if (ForumControlUtility.Instance().GetCurrentCSContext(this.Page).User.IsAnonymous)
            {
                AutomatedVisible = false;
            }

            Forum forum = ForumControlUtility.Instance().GetCurrentForum(this);
            if (forum != null && forum.SectionID == 0)
            {
                //this doesn't make sense for an Aggregate Forum
                AutomatedVisible = false;
            }
        }

        #endregion

        #region Event handlers

        protected virtual void Submit_Click(object sender, EventArgs e)
        {
            // Do not run if not valid or CausesValidation = false is set in the SubmitButton
            if ((Submit.CausesValidation && !Page.IsValid) || !IsValid())
            {
                return;
            }
            EnsureChildControls();


            Group group = ForumControlUtility.Instance().GetCurrentGroup(this);
            Forum forum = ForumControlUtility.Instance().GetCurrentForum(this);
            CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(Page);

            // Anonymous users return before any change, matching the DataBind rule even if a click
            // is posted.
            if (csContext.User.IsAnonymous) {
                return;
            }

            // With neither a group nor a forum, both IDs are 0 and the flag is false. With only a
            // group, its GroupID goes in the second argument. Any current forum takes precedence
            // over a group and passes its SectionID with the flag true.
            if (group == null && forum == null) 
            {
                Forums.MarkAllForumsRead(csContext.User.UserID, 0, 0, false);
            }
            else if (group != null && forum == null) 
            {
                Forums.MarkAllForumsRead(csContext.User.UserID, group.GroupID, 0, false);
            } 
            else if (forum != null) 
            {
                Forums.MarkAllForumsRead(csContext.User.UserID, 0, forum.SectionID, true);

                //This is here to preload the collections and save us a little time elsewhere
                Threads.GetReadThreads(forum.SectionID, csContext.User.UserID, true);

            }

            //And now the preload
            Forums.GetForumsRead(csContext.User.UserID, true);

            // Actions run only after the read state has been saved and reloaded. They receive this
            // control and a null argument.
            if (SuccessActions != null) 
            {
                ((ActionBase) SuccessActions).Execute(this, null);
            }
        }
        
        #endregion

    }
}
