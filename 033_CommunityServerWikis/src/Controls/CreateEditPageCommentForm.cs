using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using Valbeto.Components;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
	/// <summary>
	/// A form for the Creating/Editing a page comment
	/// </summary>
	public class CreateEditPageCommentForm : WrappedFormBase, IDataItemsContainer
	{
		#region Declarations
		/// <summary>
		/// The box used to enter content for a page comment
		/// </summary>
		protected TextBox BodyTextBox;
		
		/// <summary>
		/// The button used to submit the form and start processing 
		/// </summary>
		protected IButton SubmitButton;
		
		/// <summary>
		/// A hook into the pages validation that will all you to tell the page/form some important information
		/// </summary>
		protected CustomValidator CustomValidator;

		private Actions _successActions = null;
		private PageComment _wikiPageComment = null;
		private Page _wikiPage = null;
		#endregion

		#region Properties
		/// <summary>
		/// Defines the action to take after the form is processed successfully
		/// </summary>
		[Description("Defines the action to take after the form is processed successfully"),
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		DefaultValue(null)
		]
		public virtual Actions SuccessActions
		{
			get
			{
				return _successActions;
			}
			set
			{
				// Remove the previous actions control before replacing it, so only the current
				// SuccessActions instance stays in Controls.
				if(_successActions != null)
					Controls.Remove(_successActions);
				_successActions = value;
				if(_successActions != null)
					Controls.Add(_successActions);
			}
		}

		/// <summary>
		/// Gets/Sets the name of the wiki page comment body's box within the container of this control
		/// </summary>
		public string BodyTextBoxId
		{
			get 
			{
				// Unset ids come back as an empty string rather than null, so lookups by id never
				// receive null.
				return (string)(this.ViewState["BodyTextBoxId" ] ) ?? String.Empty;
			}

			set 
			{
				this.ViewState["BodyTextBoxId" ] = value;
			}
		}
		
		/// <summary>
		/// Gets/Sets the name of the submit button within the container of this control
		/// </summary>
		public string SubmitButtonId
		{
			get 
			{
				return (string)(this.ViewState["SubmitButtonId" ] ) ?? String.Empty;
			}

			set 
			{
				this.ViewState["SubmitButtonId" ] = value;
			}
		}
		
		/// <summary>
		/// Gets/Sets the name of the custom validator within the container of this control
		/// </summary>
		public string CustomValidatorId
		{
			get 
			{
				return (string) (this.ViewState["CustomValidatorId" ]) ?? String.Empty;
			}

			set 
			{
				this.ViewState["CustomValidatorId" ] = value;
			}
		}

		/// <summary>
		/// Gets/Sets the Ids of subform controls that will be created after this form is executed
		/// </summary>
		/// <remarks>SubFormIds is a indirect way to inline a subform to create/edit cohesive
		/// data objects and ensure that the subform is executed after a base form (which is necessary
		/// to create/edit foreign key fields.
		/// </remarks>
		public string SubFormIds
		{
			get
			{
				return InternalSubFormIds;
			}
			set
			{
				InternalSubFormIds = value;
			}
		}

		/// <summary>
		/// Gets or sets the data source for this control. This control accepts data matching CommunityServer.Wikis.Components.PageComment.
		/// </summary>
		public override object DataSource
		{
			get
			{
				// Loaded once per request. The current comment is re-read by ID so the form works
				// on the stored copy, not the one held in context.
				if (_wikiPageComment == null)
				{
					_wikiPageComment = WikiControlUtility.Instance().GetCurrentPageComment(this);

					if (_wikiPageComment != null)
					{
						_wikiPageComment = Components.Wikis.GetPageComment(_wikiPageComment.ID);
					}
				}

				return _wikiPageComment;
			}
			set
			{
				// Only a PageComment is accepted. Anything else, including null, throws, so a set
				// DataSource is never cleared this way.
				if (value is PageComment)
					_wikiPageComment = value as PageComment;
				else
					throw new InvalidCastException("DataSource must be a valid PageComment object");
			}
		}

		/// <summary>
		/// Gets the wiki page associated with this CreateEditPageCommentForm.
		/// </summary>
		public virtual Page WikiPage
		{
			get
			{
				if (_wikiPage == null)
				{
					// A comment's own page wins over the page in context, so editing a comment
					// always targets the page it belongs to.
					if (DataSource != null && DataSource is PageComment)
						_wikiPage = (DataSource as PageComment).Page;
					else
						_wikiPage = WikiControlUtility.Instance().GetCurrentPage(this);
				}

				return _wikiPage;
			}
			set { _wikiPage = value; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Used to add any property controls to teh current control object
		/// </summary>
		/// <remarks>
		/// Prior to calling this method the child controls of the control will have been cleared and should all be
		/// property controls. Why add it? Well, if this is done then you can get nice design time support in VS.Net
		/// as it will treat the control as a container. Just add it to the control collection.
		/// </remarks>
		protected override void AddPropertyControls()
		{
			// Re-add SuccessActions after the child controls are cleared, so it stays part of the
			// control tree.
			if(SuccessActions != null)
				Controls.Add(SuccessActions);

			base.AddPropertyControls();
		}

		/// <summary>
		/// This method is used to finish hooking up child controls that were not 
		/// available when the original control tree was assembled. 
		/// </summary>
		/// <remarks> Override this method if you require additional initialization per control
		/// but be sure to call the base method to ensure the base method sets all of it's
		/// child controls correctly. Alternatively, orginal child controls can be accessed 
		/// using an overriden Controls property.
		/// </remarks>
		protected override void AttachChildControls()
		{
			BodyTextBox = WikiControlUtility.Instance().FindControl(this, BodyTextBoxId) as TextBox;
			CustomValidator = WikiControlUtility.Instance().FindControl(this, CustomValidatorId) as CustomValidator;
			SubmitButton = WikiControlUtility.Instance().FindButtonControl(this, SubmitButtonId) as IButton;

			// The validator is optional. Without a body box or submit button the form cannot work,
			// so it fails early.
			if(BodyTextBox == null || SubmitButton == null)
			{
				throw new InvalidOperationException("BodyTextBoxId and SubmitButtonId must be valid controls to render a CreateEditPageCommentForm");
			}

			// Hook in the event to the calling controls event
			SubmitButton.Click += new EventHandler(SubmitButton_Click);
		}

		/// <summary>
		/// DataBind this control to it's current data context
		/// </summary>
		/// <remarks>
		/// When a control inherits from WebControl, the DataBind is end in effect. If a DataSource is set
		/// then certain values are set upon the bind. This method usually requires more care than the run
		/// of the mill that come with these automatically handled DataBind calls. Therefore, this decision
		/// was not made to require an inherited implementation.
		/// </remarks>
		public override void DataBind()
		{
			base.DataBind ();

			PageComment pageComment = DataSource as PageComment;
			Page page = WikiPage;
			// A missing page gives a null wiki, which hides the form below.
			Wiki wiki = (page == null ? null : page.Wiki);
			CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(this.Page);

			// If no wiki is available, we can't load this form
			if (wiki == null)
			{
				// Hide the form and stop, because the access check needs a wiki to validate
				// permissions against.
				this.AutomatedVisible = false;
				return;
			}

			// Perform a quick access check
			AccessCheck(wiki, context.User, page, pageComment);

			// If the wiki isn't being post back then we need to set the control values once
			if(!Page.IsPostBack && pageComment != null)
			{
				// Filled only on the first load. On postback, overwriting the box would discard
				// what the user typed.
				BodyTextBox.Text = pageComment.Body;
			}
		}

		/// <summary>
		/// Handle the submit button being clicked
		/// </summary>
		/// <param name="sender">The button clicked</param>
		/// <param name="e">Event arguments</param>
		void SubmitButton_Click(object sender, EventArgs e)
		{
			// The page validators matter only when the button triggers validation. The form's own
			// IsValid check always runs.
			if ((this.SubmitButton.CausesValidation && !Page.IsValid) || !this.IsValid())
			{
				// Either the page or form is not valid
				return;
			}
			CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(this.Page);
			PageComment pageComment = PopulatePageComment();
				pageComment = SavePageComment(pageComment);
			// A null result means the save failed and the error was already shown through the
			// validator. Subforms and success actions then do not run.
			if(pageComment != null)
			{
				// Success!
				ExecuteSubFormsAfterCommit(pageComment);

				if( SuccessActions != null)
				{
					SuccessActions.Execute(this, pageComment);
				}
			}
		}

		/// <summary>
		/// Save the PageComment to the database
		/// </summary>
		/// <returns>The saved PageComment (including updates) if successful, null otherwise</returns>
		protected virtual PageComment SavePageComment(PageComment pageComment)
		{
			try
			{
				// A positive ID marks an already stored comment. Zero or less means a new one.
				if (pageComment.ID > 0)
				{
					// Updating
					Components.Wikis.UpdatePageComment(pageComment);
				}
				else
				{
					// Adding
					Components.Wikis.AddPageComment(pageComment);
				}
			}
			catch(CSException cse)
			{
				// With a validator present, the error is shown on the form and null is returned.
				// Without one, the exception propagates.
				if(CustomValidator != null)
				{
					CustomValidator.ErrorMessage = cse.Message;
					CustomValidator.IsValid = false;
				}
				else
					throw;

				return null;
			}

			// Everything is successful
			return pageComment;
		}

		/// <summary>
		/// Populates the PageComment from the form fields
		/// </summary>
		/// <returns>The PageComment</returns>
		protected virtual PageComment PopulatePageComment()
		{
			// Are we creating a new Page?
			PageComment pageComment = DataSource as PageComment;

			// An existing comment is reloaded from the database, so only Body from this form
			// overwrites the stored values.
			if (pageComment != null)
			{
				// Pull a fresh version from the database
				pageComment = Components.Wikis.GetPageComment(pageComment.ID);
			}
			else
			{
				// New page
				pageComment = new PageComment();
				// New comments take their page, time and author from the current context. Here the
				// author comes from CSContext.Current, not the page context.
				pageComment.Page = WikiPage;
				pageComment.PublishedDate = DateTime.Now;
				pageComment.User = CSContext.Current.User;
			}

			// Set basic page properties
			pageComment.Body = BodyTextBox.Text;
			
			// Subforms run before the save so they can add their values to the comment being
			// committed.
			ExecuteSubFormsBeforeCommit(pageComment);

			return pageComment;
		}

		/// <summary>
		/// Does a quick access check to determine if this form should be visible
		/// </summary>
		protected virtual void AccessCheck(Wiki wiki, User user, Page page, PageComment pageComment)
		{
			// Do all control security stuff here
			//
			// Note: make sure to be paranoid about anonymous user names, we don't let them do any *changes* at all
			// Either your code must prohibit the changes, or you need to ensure that membership provider anonymous
			// user names are disabled in config.
			if (pageComment != null && pageComment.ID > 0)
				this.Visible = WikiPermissions.Validate(wiki, Permission.Wiki_EditPageComment, user);
			else
				this.Visible = WikiPermissions.Validate(wiki, Permission.Wiki_CreatePageComment, user);

			// Remaining checks require user not to be anonymous, so bail if that is the case
			if (user.IsAnonymous)
			{
				this.Visible = false;
				return;
			}
		}

		public object[] DataItems
		{
			get
			{
				// Exposes the wiki page, not the comment, as the data item for child binding.
				return new object[] { WikiPage };
			}
		}

		#endregion
	}
}
