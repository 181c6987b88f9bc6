/*
 * Lets a signed-in user create a new weblog through a templated form whose child controls are
 * found by the IDs set in the properties. Anonymous users are sent to the login page during load,
 * and DataBind hides the form when the user may not create blogs or no weblog groups exist. When
 * child controls are attached, the group list is rebuilt and the validator and button handlers are
 * wired. On click, a unique application key is derived from the key or name text, and the weblog
 * is built, passed to the sub-forms before and after it is saved, and then handed to
 * SuccessActions or the user is redirected to its home page.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Used to create a new Weblog
	/// </summary>
	public class CreateWeblogForm : WrappedFormBase
	{
		/// <summary>
		/// Whichever Actions object is assigned is also kept in this control's Controls collection,
		/// so it takes part in the control tree.
		/// </summary>
		private Actions _successActions = null;
		private TextBox NameTextBox;
		private TextBox ApplicationKeyTextBox;
		private DropDownList GroupDropDownList;
		private IButton CreateButton;

		private CustomValidator CustomValidator;

		/// <summary>
		/// Defines the actions to take when the blog is created in successfully
		/// </summary>
		/// <value>The success actions.</value>
		[
		Browsable(false),
		Description("Defines the actions to take when the blog is created in successfully"),
		PersistenceMode(PersistenceMode.InnerProperty),
		DefaultValue((string)null)
		]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			set
			{
				// Detaches the previously assigned actions before replacing them, so a
				// reassignment does not leave the old object in the tree.
				if (_successActions != null)
					this.Controls.Remove(_successActions);

				_successActions = value;

				if (_successActions != null)
					this.Controls.Add(_successActions);
			}
		}


		#region Setup and Rendering
		/// <summary>
		/// Adds the success actions to the control collection
		/// </summary>
		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
				this.Controls.Add(SuccessActions);

			base.AddPropertyControls();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Load"></see> event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			CSContext context = WeblogControlUtility.Instance().GetCurrentCSContext(Page);
			// The redirect ends the response, so base.OnLoad never runs for anonymous users.
			if (context.User.IsAnonymous)
				this.Context.Response.Redirect(SiteUrls.Instance().Login, true);

			base.OnLoad(e);
		}

		protected override void AttachChildControls()
		{
			CSContext context = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

			NameTextBox = WeblogControlUtility.Instance().FindControl(this,NameTextBoxId) as TextBox;
			ApplicationKeyTextBox = WeblogControlUtility.Instance().FindControl(this,ApplicationKeyTextBoxId) as TextBox;
			CreateButton = WeblogControlUtility.Instance().FindButtonControl(this, CreateButtonId);
			GroupDropDownList = WeblogControlUtility.Instance().FindControl(this,GroupDropDownListId) as DropDownList;
			CustomValidator = WeblogControlUtility.Instance().FindControl(this,CustomValidatorId) as CustomValidator;

			// All five controls are required; a missing or wrongly typed one stops the form with
			// an exception rather than failing later in the click handler.
			if( NameTextBox == null || CreateButton == null || ApplicationKeyTextBox == null || GroupDropDownList == null || CustomValidator == null )
				throw new InvalidOperationException("NameTextBoxId, CreateButtonId, ApplicationKeyTextBoxId, CustomValidatorId, and GroupDropDownListId must be valid controls for the CreateWeblog Form to work.");

			// The selection is captured before the list is cleared, so a posted-back choice
			// survives the rebuild if that group is still listed.
			string selectedValue = GroupDropDownList.SelectedValue;
			GroupDropDownList.Items.Clear();

			// Items are sorted by name ascending and use the GroupID as their value, which
			// CreateButton_Click later parses with int.Parse.
			List<Group> weblogGroups = WeblogGroups.GetWeblogGroups(true,false,false);
			weblogGroups.Sort(new GroupSorter(GroupSortBy.Name, SortOrder.Ascending));
			foreach(Group g in weblogGroups)
			{
				GroupDropDownList.Items.Add(new ListItem(g.Name,g.GroupID.ToString()));
			}
			if( GroupDropDownList.Items.FindByValue(selectedValue) != null )
				GroupDropDownList.SelectedValue = selectedValue;

			// Bind Validators
			CustomValidator.ServerValidate += new ServerValidateEventHandler(CustomValidator_ServerValidate);
			// Runs the server validation right away, so the no-groups error message is set as soon
			// as the controls are attached.
			CustomValidator.Validate();

			// Bind Button
			CreateButton.Click += new EventHandler(CreateButton_Click);
		}

		/// <summary>
		/// Binds the form, hiding it when the current user cannot create blogs or no groups exist.
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();

			CSContext context = WeblogControlUtility.Instance().GetCurrentCSContext(Page);
			// Relies on AttachChildControls having run first, since GroupDropDownList is used here
			// without a null check.
			if( !WeblogConfiguration.Instance().CanCreateBlogs(context.User) || GroupDropDownList.Items.Count == 0)
			{
				AutomatedVisible = false;
				return;
			}

			// Setup Form
			if( !Page.IsPostBack )
			{
				// The current group is preselected only on the first request, so a user's choice
				// on postback is not overwritten.
				Group currentGroup = WeblogControlUtility.Instance().GetCurrentGroup(this);
				if( currentGroup != null )
				{
					if( GroupDropDownList.Items.FindByValue(currentGroup.GroupID.ToString()) != null )
						GroupDropDownList.SelectedValue = currentGroup.GroupID.ToString();
				}
			}
		}

		public string SubFormIds
		{
			get { return InternalSubFormIds; }
			set { InternalSubFormIds = value; }
		}

		#endregion

		#region Validator Helpers
		public string CustomValidatorId
		{
			// Each ID is kept in ViewState and reads as an empty string when it has not been set.
			get { return ViewState["CustomValidatorId"] as string ?? string.Empty; }
			set { ViewState["CustomValidatorId"] = value; }
		}

		public string CreateButtonId
		{
			get { return ViewState["CreateButtonId"] as string ?? string.Empty; }
			set { ViewState["CreateButtonId"] = value; }
		}

		public string NameTextBoxId
		{
			get { return ViewState["NameTextBoxId"] as string ?? string.Empty; }
			set { ViewState["NameTextBoxId"] = value; }
		}

		public string ApplicationKeyTextBoxId
		{
			get { return ViewState["ApplicationKeyTextBoxId"] as string ?? string.Empty; }
			set { ViewState["ApplicationKeyTextBoxId"] = value; }
		}

		public string GroupDropDownListId
		{
			get { return ViewState["GroupDropDownListId"] as string ?? string.Empty; }
			set { ViewState["GroupDropDownListId"] = value; }
		}


		#endregion

		#region Event Handling
		private void CreateButton_Click(object sender, EventArgs e)
		{
			
			CSContext context = WeblogControlUtility.Instance().GetCurrentCSContext(Page);
			// Permission is checked again at click time, and a denied user gets an AccessDenied
			// exception instead of a silent return.
			if (!WeblogConfiguration.Instance().CanCreateBlogs(context.User))
				throw new CSException(CSExceptionType.AccessDenied);

			// Page validity is only consulted when the button triggers validation; the form's own
			// IsValid check always runs.
			if (CreateButton.CausesValidation && !Page.IsValid)
				return;
			if (!IsValid())
				return;

			// Determine App Key/URL Friendly Id
			string temp = null;
			string ApplicationKey = null;
			int counter = 0;
			// An explicit key takes precedence, and the name is used when the key box is empty;
			// ValidateApplicationKey then writes its result back into temp.
			if( ApplicationKeyTextBox != null && !String.IsNullOrEmpty(ApplicationKeyTextBox.Text) )
				temp = ApplicationKeyTextBox.Text;
			else
				temp = NameTextBox.Text;
			Globals.ValidateApplicationKey(temp,out temp);

			WeblogConfiguration.Instance(false);

			ApplicationKey = temp;
			// Appends a growing counter to the base key until no weblog uses it, e.g. with "news"
			// and "news1" taken the key becomes "news2".
			while( Weblogs.Exists(ApplicationKey, -1) )
			{
				counter++;
				ApplicationKey = temp + counter.ToString();
			}

			// Create and Configure Weblog
			Weblog blog = new Weblog();
			blog.ApplicationKey = ApplicationKey;
			blog.IsActive = true;
			blog.SettingsID = context.SiteSettings.SettingsID;
			blog.ApplicationType = ApplicationType.Weblog;
			blog.SetOwners(context.User.Username);
			blog.IsSearchable = true;
			blog.Name = NameTextBox.Text;
			blog.GroupID = int.Parse(GroupDropDownList.SelectedValue);
			blog.Theme = context.SiteTheme;

			// Sub-forms get the configured weblog both before and after Weblogs.Add, so they can
			// set fields before it is saved or act on it afterwards.
			ExecuteSubFormsBeforeCommit(blog);
			Weblogs.Add(blog);
			ExecuteSubFormsAfterCommit(blog);

			// Execute Actions
			if (SuccessActions != null)
				SuccessActions.Execute(this, blog);
			else
				context.Context.Response.Redirect(BlogUrls.Instance().HomePage(ApplicationKey));
		}

		private void CustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
		{
			// Only an empty group list fails validation; in every other case args is left
			// unchanged.
			if( GroupDropDownList.Items.Count == 0 )
			{
				args.IsValid = false;
				CustomValidator.ErrorMessage = ResourceManager.GetString("CreateBlog_NoGroups");
			}
		}
		#endregion
	}
}
