/*
 * Lets a forum administrator or moderator move the threads they ticked, by sending their IDs to
 * the moderate-threads-move page. AttachChildControls must find a submit button by SubmitButtonId
 * and wire its Click. DataBind refuses to run inside a hub. On a valid click, the posted value of
 * the checkbox field goes into the redirect, together with the encoded current URL.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Controls;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// The MoveThreadsForm is used for rendering the moderate threads move form.
	/// </summary>
	public class MoveThreadsForm : WrappedFormBase
	{
	    protected IButton SubmitButton;
        
        public string ThreadCheckboxName
        {
            // Falls back to "ThreadCheckBox" when no name is set. SubmitButtonId falls back to an
            // empty string, and an empty ID only works if FindButtonControl resolves it.
            get {return (string)this.ViewState["ThreadCheckboxName"] ?? "ThreadCheckBox";}
            set {this.ViewState["ThreadCheckboxName"] = value;}
        }

        public string SubmitButtonId
        {
            get {return (string)this.ViewState["SubmitButtonId"] ?? string.Empty;}
            set {this.ViewState["SubmitButtonId"] = value;}
        }

        protected override void AttachChildControls()
        {
            this.SubmitButton = ForumControlUtility.Instance().FindButtonControl(this, this.SubmitButtonId);
            // A missing button is an error here rather than a silent no-op, because the form has
            // no other way to submit.
            if (this.SubmitButton == null) throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a MoveThreadsForm");

            this.SubmitButton.Click += new EventHandler(SubmitButton_Click);
        }

        public override void DataBind()
        {
            base.DataBind();

            // The hub check comes after base.DataBind, so the base binding has already run when
            // this throws.
            if (HubControlUtility.Instance().GetCurrentHub(this) != null)
                throw new InvalidOperationException("The MoveThreadsForm cannot be used within the context of a Hub");
        }

        public override bool Visible
        {
            get
            {
                CSContext cntx = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);
                // The current user is checked on every get, so the stored Visible value only
                // matters for forum administrators and moderators.
                if (!cntx.User.IsForumAdministrator && !cntx.User.IsModerator)
                    return false;

                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        protected virtual void SubmitButton_Click(object sender, EventArgs e)
        {
            // Page validation counts only when the button causes validation. The form's own
            // IsValid check always applies.
            if ((this.SubmitButton.CausesValidation && !this.Page.IsValid) || !this.IsValid())
                return;

            // Checkboxes sharing this name post one value each, and Request.Form joins them with
            // commas, for example "12,15". That joined string is passed on as is, and an empty or
            // missing value leaves the page without redirecting.
            string formValue = this.Page.Request.Form[this.ThreadCheckboxName];
            if (!string.IsNullOrEmpty(formValue))
            {
                this.Context.Response.Redirect(Globals.GetSiteUrls().ModerateThreadsMove(formValue,
                    Globals.UrlEncode(CSContext.Current.RawUrl)), true);
            }
        }
	}
}
