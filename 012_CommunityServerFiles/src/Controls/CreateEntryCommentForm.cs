/*
 * Renders and processes a comment form for a file gallery entry. AttachChildControls locates the
 * text boxes, check box and button by the IDs stored in view state and wires the button's click;
 * it requires Message and Submit. DataBind hides the form when there is no entry or the user lacks
 * Create_Comments. Otherwise it pre-fills the name and URL from the signed-in user or from the
 * CommentUser cookie. Submit_Click repeats the entry and permission checks and builds an
 * EntryComment. It sets approval from the section's moderation setting, optionally writes the
 * cookie, saves the comment and runs SuccessActions with the saved result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// Provides entry comment capabilities
	/// </summary>
	public class CreateEntryCommentForm : WrappedFormBase
	{
		#region Private fields

		private TextBox Subject;
		private TextBox Name;
		private TextBox Message;
		private TextBox Url;
		private CheckBox Remember;
		
		private IButton Submit;

		/// <summary>
		/// Filled in AttachChildControls from a comma-separated ID list. DataBind hides these
		/// controls for authenticated users.
		/// </summary>
		protected List<Control> ControlsToHideFromRegisteredUsers;

		private Actions _successActions;

		/// <summary>
		/// Cached entry behind DataSource, looked up from the current context on first read.
		/// </summary>
		private Entry _entry;

		#endregion

		#region Actions

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		[Description("Defines the action to take after the form is processed successfully")]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			set 
			{ 
				// The previous Actions control is removed before the new one is added, so
				// replacing it does not leave two in Controls.
				if(_successActions != null)
				{
					Controls.Remove(_successActions);
				}
				_successActions = value;
				if(_successActions != null)
				{
					Controls.Add(_successActions);
				}
			}
		}

		#endregion

		#region Public Properties
		public string SubjectTextBoxId
		{
			// Each child-control ID is kept in view state and defaults to an empty string.
			get { return (string) ViewState["SubjectTextBoxId"] ?? string.Empty; }
			set { ViewState["SubjectTextBoxId"] = value; }
		}

		public string NameTextBoxId
		{
			get { return (string) ViewState["NameTextBoxId"] ?? string.Empty; }
			set { ViewState["NameTextBoxId"] = value; }
		}

		public string UrlTextBoxId
		{
			get { return (string) ViewState["UrlTextBoxId"] ?? string.Empty; }
			set { ViewState["UrlTextBoxId"] = value; }
		}

		public string MessageTextBoxId
		{
			get { return (string) ViewState["MessageTextBoxId"] ?? string.Empty; }
			set { ViewState["MessageTextBoxId"] = value; }
		}

		public string RememberCheckboxId
		{
			get { return (string) ViewState["RememberCheckboxId"] ?? string.Empty; }
			set { ViewState["RememberCheckboxId"] = value; }
		}

		public string SubmitButtonId
		{
			get { return (string) ViewState["SubmitButtonId"] ?? string.Empty; }
			set { ViewState["SubmitButtonId"] = value; }
		}

		public string ControlIdsToHideFromRegisteredUsers
		{
			get { return (string) ViewState["ControlIdsToHideFromRegisteredUsers"] ?? string.Empty; }
			set { ViewState["ControlIdsToHideFromRegisteredUsers"] = value; }
		}
		
		#endregion
		
		protected override void AttachChildControls()
		{
			Subject = FileControlUtility.Instance().FindControl(this, SubjectTextBoxId) as TextBox;
			Name = FileControlUtility.Instance().FindControl(this, NameTextBoxId) as TextBox;
			Url = FileControlUtility.Instance().FindControl(this, UrlTextBoxId) as TextBox;
			Message = FileControlUtility.Instance().FindControl(this, MessageTextBoxId) as TextBox;
			Remember = FileControlUtility.Instance().FindControl(this, RememberCheckboxId) as CheckBox;
			Submit = FileControlUtility.Instance().FindButtonControl(this, SubmitButtonId);

			// An empty setting still yields one empty ID. Only IDs that resolve to a control are
			// kept.
			string[] controlIds = ControlIdsToHideFromRegisteredUsers.Split(',');
			ControlsToHideFromRegisteredUsers = new List<Control>();
			if(controlIds != null && controlIds.Length > 0)
			{
				foreach(string controlId in controlIds)
				{
					Control c = FileControlUtility.Instance().FindControl(this, controlId);
					if(c != null)
					{
						ControlsToHideFromRegisteredUsers.Add(c);
					}
				}
			}

			// Subject, Name, Url and Remember are optional. Only Message and Submit must exist.
			if(Message == null
				|| Submit == null)
			{
				throw new InvalidOperationException("MessageTextBoxId, and SubmitButtonId must be valid controls to render a CreateEntryCommentForm");
			}

			
			Submit.Click += new EventHandler(this.Submit_Click);
			
		}

		#region properties

        /// <summary>
        /// The default binding behavior for the control. If the underlying data source is not a valid Entry object then the control will be hidden
        /// </summary>
        public override void DataBind()
	    {
	        base.DataBind();

	        Entry post = DataSource as Entry;

	        if (post == null)
	        {
	            // Without an entry the form hides itself and skips all pre-filling.
	            AutomatedVisible = false;
	            return;
	        }

	        // Uses the entry's loaded section when present, otherwise fetches the folder by
	        // SectionID.
	        Folder section = (Folder) post.Section ?? Folders.GetFolder(post.SectionID);

	        CSContext context = FileControlUtility.Instance().GetCurrentCSContext(Page);

	        if (Permissions.ValidatePermissions(section, CommunityServer.Components.Permission.Create_Comments, context.User, post) == false)
	        {
	            AutomatedVisible = false;
	            return;
	        }

			// Signed-in users get their display name and weblog URL, and anonymous users get the
			// cookie values. Both are filled on first load only, so text edited before a post back
			// is kept.
			if(Page.Request.IsAuthenticated)
			{
				if(Name != null && !Page.IsPostBack)
				{
					Name.Text = context.User.DisplayName;
				}

				if(Url != null && !Page.IsPostBack)
				{
					Url.Text = context.User.Profile.WebLog;
				}

				foreach(Control c in ControlsToHideFromRegisteredUsers)
				{
					c.Visible = false;
				}
			}
			else if(!Page.IsPostBack)
			{
                HttpCookie cookie = Context.Request.Cookies["CommentUser"];
                if (cookie != null)
                {
					if (Name != null && !Page.IsPostBack)
					{
						Name.Text = cookie.Values["Name"];
					}

					if (Url != null && !Page.IsPostBack)
					{
						Url.Text = cookie.Values["Url"];
					}
                }

			}

			if(Subject != null)
			{
				// The subject is reset on every bind, post backs included, to "re: " plus the
				// decoded entry subject.
				Subject.Text = "re: " + Globals.HtmlDecode(post.Subject);
			}

	    }

	    #region DataSource
		/// <summary>
		/// Gets/sets the datasource
		/// </summary>
		public override object DataSource
		{
			get {
				if(_entry == null)
				{
					// The entry is fetched from the surrounding context once and then reused.
					_entry = FileControlUtility.Instance().GetCurrentEntry(this);
				}
				return _entry;
			}
			set 
			{
				// Assigning anything other than an Entry, null included, throws
				// InvalidCastException.
				if(value is Entry)
				{
					_entry = value as Entry;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Entry object");
				}
			}
		}
		#endregion

		/// <summary>
		/// Adds any custom properties to the put form
		/// </summary>
		protected override void AddPropertyControls()
		{
			if(SuccessActions != null)
			{
				// Places SuccessActions among the child controls before the base class adds its
				// own.
				Controls.Add(SuccessActions);
			}

			base.AddPropertyControls ();
		}
		#endregion
		

		#region Event Handlers

		/// <summary>
		/// The Submit click event handler
		/// Creates a comment on the entry
		/// </summary>
		protected virtual void Submit_Click(object sender, EventArgs e)
	    {
	        // in order to process events during runtime, you must call EnsureChildControls
	        EnsureChildControls();

            Entry post = DataSource as Entry;

	        // Stops without saving when page validation ran and failed, when the form's own
	        // IsValid fails, or when there is no entry.
	        if ((Submit.CausesValidation && !Page.IsValid) || IsValid() == false || post == null)
	        {
	            return;
	        }

			Folder section = (Folder) post.Section ?? Folders.GetFolder(post.SectionID);

	        CSContext context = FileControlUtility.Instance().GetCurrentCSContext(Page);

			// Permission is checked again on submit. A failure returns without saving.
			if (Permissions.ValidatePermissions(section, CommunityServer.Components.Permission.Create_Comments, context.User, post) == false)
			{
				return;
			}

			EntryComment comment = new EntryComment();

			comment.TitleUrl = Url != null ? Url.Text : string.Empty;
			// Falls back to "re: " plus the entry subject when the subject box is missing or
			// empty.
			comment.Subject = Subject != null && !string.IsNullOrEmpty(Subject.Text) ? Subject.Text : "re: " + Globals.HtmlDecode(post.Subject);
			comment.Body = Message.Text;
			comment.Excerpt =  string.Empty;
			
			// In moderated sections only users with Moderate_Comments get their comment approved
			// at once. In other sections every comment is approved.
			if(section.ModerateComments)
			{
				if(Permissions.ValidatePermissions(section, Permission.Moderate_Comments, context.User))
				{
					comment.IsApproved = true;
				}
				else
				{
					comment.IsApproved = false;
				}
			}
			else
			{
				comment.IsApproved = true;
			}

			comment.ParentID = post.PostID;
			comment.SectionID = section.SectionID;
			comment.UserHostAddress = Page.Request.UserHostAddress;
			// UserTime and PostDate both receive the server's current time.
			comment.UserTime = comment.PostDate = DateTime.Now;
			// Without a Name box, the current user's display name is used.
			comment.SubmittedUserName = Name != null ? Name.Text : context.User.DisplayName;
			comment.UserID = context.User.UserID;

			if(!string.IsNullOrEmpty(comment.TitleUrl) && !comment.TitleUrl.StartsWith("http://") && !comment.TitleUrl.StartsWith("https://"))
			{
				comment.TitleUrl = "http://" + comment.TitleUrl;
			}

			if(Remember != null && Remember.Checked)
			{
				// No expiry is set, so this is a session cookie. Its Name and Url values are what
				// DataBind reads back for anonymous users.
				HttpCookie cookie = new HttpCookie("CommentUser");
				cookie.Values.Add("Name", Name != null ? Name.Text : string.Empty);
				cookie.Values.Add("Url", Url != null ? Url.Text : string.Empty);

				Context.Response.SetCookie(cookie);
			}

			// The comment returned by CreateComment replaces the local one, and SuccessActions
			// receives that returned comment.
			comment = EntryComments.CreateComment(post.PostID, comment);

			if(SuccessActions != null)
			{
				SuccessActions.Execute(this, comment);
			}
	    }
		#endregion
	}
}
