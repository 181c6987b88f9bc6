/*
 * Lets a permitted user set a question thread's status from a drop-down list that posts back as
 * soon as the choice changes. AttachChildControls finds the list by StatusDropDownListId, fills it
 * with thread statuses and points its onchange at this control's postback. RaisePostBackEvent
 * saves the selected status for the thread and then runs SuccessActions. DataBind hides the form
 * unless it has a thread, the current post is at level 1, thread status is enabled, the thread is
 * a Question, and the user holds Create_Moderated permission for that post. Otherwise it
 * preselects the thread's current status.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// The ThreadStatusForm is used for rendering the thread status selection form.
	/// </summary>
	public class ThreadStatusForm : WrappedFormBase, IPostBackEventHandler
	{
        protected DropDownList StatusDropDownList;
        
	    #region Child Controls

        private Actions _successActions;

        /// <summary>
        /// The actions to take after the form is processed successfully
        /// </summary>
        [
            Browsable(false),
            DefaultValue(null),
            PersistenceMode(PersistenceMode.InnerProperty),
            Description("Defines the action to take after the form is processed successfully")
        ]
        public virtual Actions SuccessActions
        {
            get
            {
                return this._successActions;
            }
            set
            {
                // The old actions control is removed before the new one is added, so only the
                // current SuccessActions stays in the control tree.
                if (_successActions != null)
                    this.Controls.Remove(_successActions);
                _successActions = value;
                if (_successActions != null)
                    this.Controls.Add(_successActions);
            }
        }

        public string StatusDropDownListId
        {
            get {return (string)this.ViewState["StatusDropDownListId"] ?? string.Empty;}
            set {this.ViewState["StatusDropDownListId"] = value;}
        }

        #endregion

        private Thread _thread = null;
        public override object DataSource
        {
            get
            {
                // When no thread has been set, the current thread is looked up once and kept for
                // later reads.
                if (this._thread == null)
                    this._thread = ForumControlUtility.Instance().GetCurrentThread(this);

                return this._thread;
            }
            set
            {
                // Null is not a Thread, so it throws as well, which means DataSource cannot be
                // cleared through this setter.
                if (value is Thread)
                    this._thread = value as Thread;
                else
                    throw new InvalidCastException("DataSource must be a valid Thread object");
            }
        }

        protected override void AttachChildControls()
        {
            this.StatusDropDownList = ForumControlUtility.Instance().FindControl(this, StatusDropDownListId) as DropDownList;
            if (this.StatusDropDownList == null) throw new InvalidOperationException("StatusDropDownListId must be a valid DropDownList control to render a ThreadStatusForm");

            PostBackOptions options = new PostBackOptions(this);

            if (this.StatusDropDownList != null)
            {
                ForumControlUtility.Instance().PopulateWithThreadStatuses(this.StatusDropDownList);
                // The postback script is encoded into a string literal and run through setTimeout
                // with a delay of 0. That lets the change event finish before the postback starts.
                this.StatusDropDownList.Attributes["onchange"] = "window.setTimeout('" + JavaScript.Encode(this.Page.ClientScript.GetPostBackEventReference(options, false)) + "',0)";
            }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            // The selected value is parsed back to the enum's integer, the same format DataBind
            // writes with ((int)thread.Status).ToString(). A non-numeric value makes int.Parse
            // throw.
            Threads.UpdateThreadStatus(((Thread)this.DataSource).ThreadID, (ThreadStatus)int.Parse(StatusDropDownList.SelectedValue));

            // SuccessActions run only after the status update has returned.
            if (this.SuccessActions != null)
                this.SuccessActions.Execute(this, null);
        }

        public override void DataBind()
        {
            base.DataBind();

            Thread thread = this.DataSource as Thread;
            if (thread == null)
            {
                // Without a thread there is nothing to show, so AutomatedVisible hides the form.
                this.AutomatedVisible = false;
                return;
            }

            ForumPost post = ForumControlUtility.Instance().GetCurrentForumPost(this);
            CSContext cntx = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);
            // The check goes in this order: the post must exist and be at level 1, the feature
            // must be enabled, the thread must be a Question, and then the permission is tested
            // against the thread's forum for that post.
            if (post == null || post.PostLevel != 1 || !ForumConfiguration.Instance().EnableThreadStatus || thread.ThreadType != ThreadType.Question
                || !Permissions.ValidatePermissions(thread.Forum, CommunityServer.Components.Permission.Create_Moderated, cntx.User, post))
            {
                this.AutomatedVisible = false;
                return;
            }

            // The thread's current status is preselected as its integer value, which must match
            // one of the items that PopulateWithThreadStatuses added.
            this.StatusDropDownList.SelectedValue = ((int)thread.Status).ToString();
        }
	}
}
