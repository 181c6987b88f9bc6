/*
 * Contact form for a hub. It finds its input controls through configured IDs and shows itself only
 * for a hub that has contact enabled and has owners. On submit it records a contact request and
 * emails the hub owners. The subject, message and email are scored by the content scorers, and a
 * score above the configured threshold marks the request as moderated, which stops the owner
 * emails.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using CommunityServer.Spam;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Net;
using Globals = CommunityServer.Components.Globals;

namespace CommunityServer.Hubs.Controls
{
    public class ContactForm : WrappedFormBase
  {
	#region Declarations
	/// <summary>
	/// Actions run after a submission has been stored.
	/// </summary>
	protected Actions _successActions;
	protected IButton SubmitButton;
	protected TextBox SubjectTextBox;
	protected TextBox NameTextBox;
    protected TextBox EmailTextBox;
    protected TextBox MessageTextBox;
    protected List<Control> ControlsToHideFromRegisteredUsers;

	private Hub _hub;
	#endregion

	#region Properties

	[DefaultValue((string)null)]
	[Description("Defines the actions to take when the contact form is submitted successfully")]
	[PersistenceMode(PersistenceMode.InnerProperty)]
	[Browsable(false)]
	public virtual Actions SuccessActions
	{
		get { return _successActions; }
		// Replacing the actions removes the old instance from the child controls and adds the new
		// one.
		set
		{
			if(_successActions != null)
				Controls.Remove(_successActions);

			_successActions = value;

			if (_successActions != null)
				Controls.Add(_successActions);
		}
	}

	public string SubmitButtonId
	{
		get { return ViewState["SubmitButtonId"] as string ?? string.Empty; }
		set { ViewState["SubmitButtonId"] = value; }
	}

	public string SubjectTextBoxId
	{
		get { return ViewState["SubjectTextBoxId"] as string ?? string.Empty; }
		set { ViewState["SubjectTextBoxId"] = value; }
	}

	public string NameTextBoxId
	{
		get { return ViewState["NameTextBoxId"] as string ?? string.Empty; }
		set { ViewState["NameTextBoxId"] = value; }
	}

	public string EmailTextBoxId
	{
		get { return ViewState["EmailTextBoxId"] as string ?? string.Empty; }
		set { ViewState["EmailTextBoxId"] = value; }
	}

	public string MessageTextBoxId
	{
		get { return ViewState["MessageTextBoxId"] as string ?? string.Empty; }
		set { ViewState["MessageTextBoxId"] = value; }
	}

	/// <summary>
	/// Comma-separated list of control IDs to hide when the request is authenticated.
	/// </summary>
	public string ControlIdsToHideFromRegisteredUsers
	{
		get { return ViewState["ControlIdsToHideFromRegisteredUsers"] as string ?? string.Empty; }
		set { ViewState["ControlIdsToHideFromRegisteredUsers"] = value; }
	}

	public override object DataSource
	{
		get
		{
			// The hub is resolved from the page on the first read and then cached; assigning
			// anything but a Hub, null included, throws.
			if (this._hub == null)
			{
				this._hub = HubControlUtility.Instance().GetCurrentHub(this);
			}

			return this._hub;
		}
		set
		{
			if (value is Hub)
			{
				this._hub = value as Hub;
			}
			else
			{
				throw new InvalidCastException("DataSource must be a valid Hub object");
			}
		}
	}

	#endregion

	#region Overrides
	protected override void AddPropertyControls()
	{
		// The current actions are added to the child controls again when the property controls are
		// built.
		if (this.SuccessActions != null)
			Controls.Add(SuccessActions);

		base.AddPropertyControls();
	}

	protected override void AttachChildControls()
	{
		SubmitButton = HubControlUtility.Instance().FindButtonControl(this, this.SubmitButtonId);
		SubjectTextBox = HubControlUtility.Instance().FindControl(this, SubjectTextBoxId) as TextBox;
		NameTextBox = HubControlUtility.Instance().FindControl(this, NameTextBoxId) as TextBox;
		EmailTextBox = HubControlUtility.Instance().FindControl(this, this.EmailTextBoxId) as TextBox;
		MessageTextBox = HubControlUtility.Instance().FindControl(this, this.MessageTextBoxId) as TextBox;

		// IDs that match no control are skipped, so the list can be shorter than the ID list.
		string[] controlIds = this.ControlIdsToHideFromRegisteredUsers.Split(',');
		this.ControlsToHideFromRegisteredUsers = new List<Control>();
		if(controlIds != null && controlIds.Length > 0)
		{
			foreach(string controlId in controlIds)
			{
				Control control = HubControlUtility.Instance().FindControl(this, controlId);

				if(control != null)
				{
					this.ControlsToHideFromRegisteredUsers.Add(control);
				}
			}
		}

		// The subject and name boxes are optional, but a missing button, email box or message box
		// throws.
		if(this.SubmitButton == null || this.EmailTextBox == null || this.MessageTextBox == null)
			throw new InvalidOperationException("SubmitButtonId, EmailTextBoxId, and MessageTextBoxId must reference valid controls for the ContactForm to render");

		// The click handler is attached each time the child controls are attached.
		this.SubmitButton.Click += new EventHandler(SubmitButton_Click);
	}

	public override void DataBind()
	{
		base.DataBind();

		Hub hub = this.DataSource as Hub;

		//check the "requires valid owners" last, because it is the most forgiving
		//this way, if the data is supplied programmtically, it can still render
		if (hub == null || !hub.EnableContact || Globals.IsNullorEmpty(hub.Owners))
		{
			// A missing hub, contact being disabled, or an empty owner value hides the form.
			this.AutomatedVisible = false;
		}
		else
		{
			// For authenticated requests the controls listed in
			// ControlIdsToHideFromRegisteredUsers are hidden.
			if (Page.Request.IsAuthenticated)
			{
					// hide unnecessary parts, as submitter will be logged in
				foreach(Control control in this.ControlsToHideFromRegisteredUsers)
				{
					control.Visible = false;
				}
			}
		}
	}
	#endregion

	#region DataBinding Methods

	private void SubmitButton_Click(object sender, EventArgs e)
	{

		// Makes sure the button and text box fields are filled before they are read.
		EnsureChildControls();

		Hub hub = this.DataSource as Hub;

		// Page validation counts only when the button triggers validation; after that IsValid
		// applies the form's own checks, and a missing hub also stops the submission.
		if(this.SubmitButton.CausesValidation && !Page.IsValid)
			return;
		if(!IsValid() || hub == null)
			return;

		// Name and subject fall back to empty strings when their boxes are absent.
		string name = string.Empty;
		if(NameTextBox != null)
			name = NameTextBox.Text;

		string subject = string.Empty;
		if(SubjectTextBox != null)
			subject = SubjectTextBox.Text;

		CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);
		// IPAddress.Parse throws when the host address is not a valid IP.
		IPAddress ipTemp = IPAddress.Parse(csContext.Context.Request.UserHostAddress);

		// The scorers see the subject, message and email text; the name is not scored.
		ScoreableContent sc = new ScoreableContent(csContext.User, DateTime.Now, ipTemp, typeof(ContactForm), new string[] { subject, MessageTextBox.Text, EmailTextBox.Text });

		HubContactRequest c = new HubContactRequest(
			hub.SectionID,
			subject,
			MessageTextBox.Text,
			false,
			EmailTextBox.Text,
			DateTime.Now,
			name);

        int score = 0;
        // If no score is produced, the request stays unmoderated. A score equal to the threshold
        // is not moderated either: with a threshold of 50, a score of 50 passes and 51 is
        // moderated.
        if(ContentScorers.GetContentScorers(true).TryGetScore(sc, out score))
        {
            if(score > HubConfiguration.Instance().ContactAutoModerateScore)
            {
				c.IsModerated = true;
            }
        }

		// The stored request replaces the local one, so its moderation state decides whether the
		// emails below are sent.
		c = HubContactRequests.Add(c);

		if(!c.IsModerated)
		{
			string hubUrl = Globals.FullPath(HubUrls.Instance().HomePage(hub.ApplicationKey));

			// One email is queued for each owner ID that resolves to a user, and unknown IDs are
			// skipped; each email carries the sender's address, subject, message, hub name, full
			// hub URL and name.
			foreach (string userId in hub.OwnerArray)
			{
				User user = Users.GetUser(userId);

				if (user != null)
				{
					CommonEmailsProvider.Instance().QueueContactRequest(user.Email, EmailTextBox.Text, subject, MessageTextBox.Text, hub.Name, hubUrl, name);
				}
			}
		}

		// Success actions run whether or not the request was moderated.
		if(this.SuccessActions != null)
			this.SuccessActions.Execute(this, null);
	}
	#endregion
  }

}
