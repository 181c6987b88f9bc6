using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Hubs;
using CommunityServer.Hubs.Components;
using CommunityServer.Hubs.Controls;
using CommunityServer.Components;
using Valbeto.Glow;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// A form rendering control used to create or edit static pages
	/// </summary>
	[PersistChildren(false), ParseChildren(true), DefaultProperty("SuccessActions")]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[PartialCaching(0)]
	public class CreateEditHubPageForm : WrappedFormBase, Valbeto.Glow.ICallbackEventHandler
	{
		#region Properties

		/// <summary>
		/// Defines the actions to take when the page is saved successfully
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null), Description("Defines the actions to take when the page is saved successfully")]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			// Removes the previous actions control before adding the new one, so setting this
			// twice never leaves two Actions controls in the collection.
			set
			{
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
		private Actions _successActions;

		/// <summary>
		/// A comma-seperated list of associated sub form Ids
		/// </summary>
		public string SubFormIds
		{
			get { return InternalSubFormIds; }
			set { InternalSubFormIds = value; }
		}

		/// <summary>
		/// The ID of the button to use to submit the page
		/// </summary>
		public string SubmitButtonId
		{
			get { return (string) ViewState["SubmitButtonId"] ?? string.Empty; }
			set { ViewState["SubmitButtonId"] = value; }
		}

		/// <summary>
		/// The ID of the TextBox control to use for the name
		/// </summary>
		public string NameTextBoxId
		{
			get { return (string) ViewState["NameTextBoxId"] ?? string.Empty; }
			set { ViewState["NameTextBoxId"] = value; }
		}

		/// <summary>
		/// The ID of the Editor control to use for the body
		/// </summary>
		public string BodyEditorId
		{
			get { return (string) ViewState["BodyEditorId"] ?? string.Empty; }
			set { ViewState["BodyEditorId"] = value; }
		}

		/// <summary>
		/// The ID of the HubPageList control to use for rendering the preview
		/// </summary>
		public string PreviewHubPageListId
		{
			get { return (string) ViewState["PreviewHubPageListId"] ?? string.Empty; }
			set { ViewState["PreviewHubPageListId"] = value; }
		}

		/// <summary>
		/// The HubPage object to bind to
		/// </summary>
		public override object DataSource
		{
			// Lazily resolves the current hub page on first read and caches it; stays null when no
			// page is in context, which makes the form a create form.
			get
			{
				if (_hubPage == null)
					_hubPage = HubControlUtility.Instance().GetCurrentHubPage(this);
				return _hubPage;
			}
			set
			{
				// Anything other than a HubPage, including null, throws, so the data source cannot
				// be cleared through this setter.
				if (value is HubPage)
					_hubPage = value as HubPage;
				else
					throw new InvalidCastException(@"DataSource must be a valid HubPage object");
			}
		}
		private HubPage _hubPage;
		#endregion

		#region Child Controls

		private IButton SubmitButton;
		private TextBox NameTextBox;
		private Editor BodyEditor;
		protected HubPageList PreviewHubPageList;
		private CallbackManager _callbackManager;

		#endregion

		#region PropertyControls

		/// <summary>
		/// Adds the actions controls collection for inner properties
		/// </summary>
		protected override void AddPropertyControls()
		{
			// The callback manager is created once and reused, because GetPreviewScript builds its
			// callback reference through this same instance.
			if(_callbackManager == null)
				_callbackManager = new CallbackManager(this, false);
			Controls.Add(_callbackManager);
			
			if(SuccessActions != null)
			{
				Controls.Add(SuccessActions);
			}
			base.AddPropertyControls();
		}

		#endregion

		/// <summary>
		/// Finds the NameTextBox, SubmitButton, BodyEditor, and PreviewHubPageList controls as specified by the NameTextBoxId, SubmitButtonId, BodyEditorId, and PreviewHubPageListId properties
		/// </summary>
		protected override void AttachChildControls()
		{
			NameTextBox = HubControlUtility.Instance().FindControl(this, NameTextBoxId) as TextBox;
			SubmitButton = HubControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
			BodyEditor = HubControlUtility.Instance().FindControl(this, BodyEditorId) as Editor;
			PreviewHubPageList = HubControlUtility.Instance().FindControl(this, PreviewHubPageListId) as HubPageList;

			// The preview list is optional; the other three controls are required and the form
			// throws at attach time without them.
			if( (NameTextBox == null) || (SubmitButton == null) || (BodyEditor == null) )
				throw new InvalidOperationException("NameTextBoxId, SubmitButtonId, and BodyEditorId must be valid controls for the CreateEditPageForm to work.");

			SubmitButton.Click += new EventHandler(SubmitButton_Click);
			if(PreviewHubPageList != null)
			{
				// Starts the preview list empty so a normal render shows nothing until a preview
				// callback fills it.
				PreviewHubPageList.DataSource = new List<HubPage>();
				if(PreviewHubPageList.Tag == WrappedControlTag.Unknown)
					PreviewHubPageList.Tag = WrappedControlTag.Div;
				// The preview script targets the container by this id on the client, so it must
				// never be empty.
				if(string.IsNullOrEmpty(PreviewHubPageList.ContainerId))
					PreviewHubPageList.ContainerId = PreviewHubPageList.ClientID;
			}
		}

		/// <summary>
		/// Populates the UI from the Resource
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();

			HubConfiguration hConfig = HubConfiguration.Instance();
			Hub curHub = HubControlUtility.Instance().GetCurrentHub(this);
			HubPage curPage = this.DataSource as HubPage;
			CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(this.Page);

			// The form hides itself when pages are off site-wide or for the hub, or when the user
			// cannot add posts; editing an existing page also needs EditOthersPosts on that page.
			if (curHub == null || !hConfig.EnablePages || !curHub.EnablePages || !Permissions.ValidatePermissions(curHub, Permission.AddEditPost, csContext.User) || (curPage != null && !Permissions.ValidatePermissions(curHub, Permission.EditOthersPosts, csContext.User, curPage)))
			{
				AutomatedVisible = false;
				return;
			}

			// Databind Fields
			if(!Page.IsPostBack)
			{
				if(curPage != null)
				{
					if(NameTextBox != null)
						NameTextBox.Text = Globals.HtmlDecode(curPage.Subject);
					if(BodyEditor != null)
						BodyEditor.Text = curPage.Body;
				}
			}
		}

		private void SubmitButton_Click(object sender, EventArgs e)
		{
			// Validation and permissions are checked again on submit, because the postback may
			// arrive without the rendered form having been shown.
			if((SubmitButton.CausesValidation && !Page.IsValid) || !IsValid())
				return;

			CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(this.Page);
			Hub hub = HubControlUtility.Instance().GetCurrentHub(this);
			HubPage page = this.DataSource as HubPage;

			// Validate permissions
			if(hub == null || !Permissions.ValidatePermissions(hub, Permission.AddEditPost, csContext.User) || (page != null && !Permissions.ValidatePermissions(hub, Permission.EditOthersPosts, csContext.User, page)))
				return;

			// Populate the post
			page = PopulatePage();

			// Create or update the page
			if(page.PostID > 0)
			{	// Update
				HubPages.Update(page);
			}
			else if(hub != null)
			{	// Create
				HubPages.Create(hub.SectionID, page);
			}
			// Sub forms run after the save, so they see the page with its assigned PostID.
			ExecuteSubFormsAfterCommit(page);

			// Do post-save actions
			if(SuccessActions != null)
			{
				SuccessActions.Execute(this, page);
			}
		}

		/// <summary>
		/// Builds an unsaved page from the current inputs, formats it and returns the preview
		/// list's rendered HTML; nothing is persisted.
		/// </summary>
		protected string Preview()
		{
			HubPage page = PopulatePage();
			HubPages.FormatHubPage(page);
			if(PreviewHubPageList != null)
			{
				List<HubPage> hubPages = new List<HubPage>();
				hubPages.Add(page);
				PreviewHubPageList.DataSource = hubPages;
				PreviewHubPageList.DataBind();
				StringWriter sw = new StringWriter();
				HtmlTextWriter widerOutput = new HtmlTextWriter(sw);
				PreviewHubPageList.RenderControl(widerOutput, false);
				return sw.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Reuses the bound page when there is one, so edits keep its PostID; the author is always
		/// set to the current user. Throws when there is no current hub.
		/// </summary>
		protected HubPage PopulatePage()
		{
			HubPage page = this.DataSource as HubPage;

			if(page == null)
				page = new HubPage();

			page.Subject = NameTextBox.Text;
			page.Body = BodyEditor.Text;
			page.SectionID = HubControlUtility.Instance().GetCurrentHub(this).SectionID;
			page.UserID = HubControlUtility.Instance().GetCurrentCSContext(Page).User.UserID;
			page.PostMedia = PostMediaType.Text;
			page.PostType = PostContentType.SimplePage;

			ExecuteSubFormsBeforeCommit(page);
			return page;
		}

		private string _callbackArgument;

		/// <summary>
		/// Raises the callback event.
		/// </summary>
		/// <param name="eventArgument">The event argument.</param>
		public void RaiseCallbackEvent(string eventArgument)
		{
			_callbackArgument = eventArgument;
		}

		/// <summary>
		/// Returns the results of a callback event that targets a control.
		/// </summary>
		/// <returns>
		/// The result of the callback.
		/// </returns>
		public string GetCallbackResult()
		{
			// With no callback argument, an empty result is returned and child controls are not
			// built.
			if(_callbackArgument == null)
				return string.Empty;

			// Child controls must exist before Preview reads the text box and editor.
			EnsureChildControls();

			switch(_callbackArgument)
			{
				case "preview":
					return Preview();
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns script that clears the preview container and empties the posted form data before
		/// the callback, so the callback posts none of the form's fields; the result is written
		/// into the container and callbackScript runs afterward.
		/// </summary>
		public string GetPreviewScript(string callbackScript)
		{
			EnsureChildControls();
			if(PreviewHubPageList != null)
			{
				// we won't send anything (readerHubPages.innerHTML='') to the control, but we need to modify the page post data to not include this form
				// this will omit all controls that may be posted on the client
				return "document.getElementById('" + PreviewHubPageList.ContainerId + "').innerHTML=''; __theFormPostData = ''; __theFormPostCollection = new Array(); WebForm_InitCallback(); "
						+ _callbackManager.GetCallbackEventReference(this, "'preview'", "new Function('result', 'document.getElementById(\\'" + PreviewHubPageList.ContainerId + "\\').innerHTML=result;" + JavaScript.Encode(callbackScript ?? "") + "')", "", "", false);
			}
			// Without a preview list there is nowhere to show a preview, so no script is produced.
			return string.Empty;
		}
	}
}
