/*
 * Blog contact form control that binds to named child text boxes and a submit button, and shows
 * itself only when the current weblog allows contact. AttachChildControls resolves the controls
 * from their IDs and wires the click handler. DataBind hides the whole form, or hides chosen
 * controls from signed-in users. On submit the request is scored for spam and saved, and it is
 * emailed to the blog's address only when it was not flagged for moderation.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.ComponentModel;
using System.Net;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Controls;
using CommunityServer.Spam;

namespace CommunityServer.Blogs.Controls
{
	public class ContactForm : WrappedFormBase
	{
		#region Events
		[
		Browsable(false),
		DefaultValue(null),
		Description("Defines the action to take after the form is processed successfully"),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual CommunityServer.Controls.Actions SuccessActions
		{
			get { return _successActions; }
			// Swapping the actions also swaps them in the child control collection, so only the
			// current set stays attached.
			set { if( _successActions != null ) Controls.Remove( _successActions ); _successActions = value; if( _successActions != null ) Controls.Add( _successActions ); }
		}
		#endregion



		#region Properties

		public string SubjectTextBoxId
		{
			get { return (ViewState[ "SubjectTextBoxId" ] ?? string.Empty) as string; }
			set { ViewState[ "SubjectTextBoxId" ] = value; }
		}


		public string NameTextBoxId
		{
			get { return (ViewState[ "NameTextBoxId" ] ?? string.Empty) as string; }
			set { ViewState[ "NameTextBoxId" ] = value; }
		}

		public string EmailTextBoxId
		{
			get { return (ViewState[ "EmailTextBoxId" ] ?? string.Empty) as string; }
			set { ViewState[ "EmailTextBoxId" ] = value; }
		}

		public string MessageTextBoxId
		{
			get { return (ViewState[ "MessageTextBoxId" ] ?? string.Empty) as string; }
			set { ViewState[ "MessageTextBoxId" ] = value; }
		}

		public string SubmitButtonId
		{
			get { return (ViewState[ "SubmitButtonId" ] ?? string.Empty) as string; }
			set { ViewState[ "SubmitButtonId" ] = value; }
		}

		public string ControlIdsToHideFromRegisteredUsers
		{
			// Comma-separated list of control IDs, for example "NameBox,EmailBox". IDs that match
			// no control are skipped.
			get { return (ViewState["ControlIdsToHideFromRegisteredUsers"] ?? String.Empty) as string; }
			set { ViewState["ControlIdsToHideFromRegisteredUsers"] = value; }
		}
		#endregion

		#region Code

		protected override void AttachChildControls()
		{
			// Subject and Name are optional and may stay null, while Email, Message and Submit are
			// checked below.
			Subject = WeblogControlUtility.Instance().FindControl(this, SubjectTextBoxId) as TextBox;
			Name = WeblogControlUtility.Instance().FindControl(this, NameTextBoxId) as TextBox;
			Email = WeblogControlUtility.Instance().FindControl(this, EmailTextBoxId) as TextBox;
			Message = WeblogControlUtility.Instance().FindControl(this, MessageTextBoxId) as TextBox;
			Submit = WeblogControlUtility.Instance().FindButtonControl(this, SubmitButtonId);

			string[] ids = ControlIdsToHideFromRegisteredUsers.Split(',');
			ControlsToHideFromRegisteredUsers = new List<Control>();
			if (ids != null && ids.Length > 0)
			{
				Control c;
				foreach (string id in ids)
				{
					c = WeblogControlUtility.Instance().FindControl(this, id);
					if (c != null)
						ControlsToHideFromRegisteredUsers.Add(c);
				}
			}

			// Thrown here so a misconfigured template fails when the controls are attached rather
			// than on submit.
			if( Email == null || Message == null || Submit == null )
				throw new InvalidOperationException( "EmailTextBoxId, MessageTextBoxId, and SubmitButtonId must be valid controls to render a ContactForm" );

			Submit.Click += new EventHandler( Submit_Click );
		}

		protected override void AddPropertyControls()
		{
			if( SuccessActions != null )
				Controls.Add( SuccessActions );
			base.AddPropertyControls();
		}

		public override object DataSource
		{
			get
			{
				// When nothing was assigned, or null was assigned, the current weblog is looked up
				// and cached.
				if( _blog == null )
					_blog = WeblogControlUtility.Instance().GetCurrentWeblog( this );
				return _blog;
			}
			set
			{
				if( value == null || value is Weblog )
					_blog = value as Weblog;
				else
					throw new InvalidCastException( "DataSource must be a valid Weblog object" );
			}
		}

		public override void DataBind()
		{
			base.DataBind();

			Weblog blog = DataSource as Weblog;
			// When there is no weblog or contact is turned off, the whole form is hidden and the
			// per-user hiding below is skipped.
			if( blog == null || ! blog.ShowContact )
			{
				this.AutomatedVisible = false;
				return;
			}

			if (Page.Request.IsAuthenticated)
			{
				foreach (Control c in ControlsToHideFromRegisteredUsers)
					c.Visible = false;
			}
		}

		protected virtual void Submit_Click(object sender, System.EventArgs e)
		{
			// Child controls must exist before Subject, Name, Email and Message are read.
			EnsureChildControls();

			Weblog blog = DataSource as Weblog;

			// Stops on a failed form check, a missing blog, or failed page validators when the
			// button triggers validation.
			if( ! IsValid() || blog == null || ( Submit.CausesValidation && ! Page.IsValid ) )
				return;

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
			string fromName = string.Empty;
			if( Name != null )
				fromName = Name.Text;
			string subject = string.Empty;
			if( Subject != null )
				subject = Subject.Text;

			// The full URL of the blog home page is passed along to the queued email.
			string toAddress = Globals.FullPath( BlogUrls.Instance().HomePage( blog.ApplicationKey ) );

			IPAddress ip = IPAddress.Parse( context.Context.Request.UserHostAddress );
			CommunityServer.Spam.ScoreableContent scoreableContent =
				new ScoreableContent(context.User,  System.DateTime.Now, ip, typeof(ContactForm), new string[] { subject, Message.Text, Email.Text });

			WeblogContactRequest wcr =
				new WeblogContactRequest(blog.SectionID, subject, Message.Text, false, Email.Text, System.DateTime.Now, fromName);

			WeblogConfiguration config = WeblogConfiguration.Instance();

			int autoModerateScore = 0;
			// The request is flagged for moderation only when a score is available and strictly
			// above the configured threshold. With a threshold of 10, a score of 11 is moderated
			// and a score of 10 is not.
			if (ContentScorers.GetContentScorers(true).TryGetScore(scoreableContent, out autoModerateScore))
			{
				if (autoModerateScore > config.ContactAutoModerateScore)
					wcr.IsModerated = true;
			}

			// The request is saved before any email is sent, and the returned object is used for
			// the moderation check.
			wcr = WeblogContactRequests.Add(wcr);
			if (wcr.IsModerated == false)
				CommonEmailsProvider.Instance().QueueContactRequest( blog.Email, Email.Text, subject, Message.Text, blog.Name, toAddress, fromName );

			// Success actions run whether or not the request was held for moderation.
			if( SuccessActions != null )
				SuccessActions.Execute( this, null );
		}
		#endregion

		protected System.Web.UI.WebControls.TextBox Subject;
		protected System.Web.UI.WebControls.TextBox Name;
		protected System.Web.UI.WebControls.TextBox Email;
		protected System.Web.UI.WebControls.TextBox Message;
		protected IButton Submit;
		protected List<Control> ControlsToHideFromRegisteredUsers;
		private CommunityServer.Blogs.Components.Weblog _blog = null;
		private Actions _successActions = null;
	}
}
