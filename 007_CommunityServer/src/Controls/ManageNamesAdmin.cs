/*
 * Edits a list of disallowed names through a DataList with display rows, one edit row and a footer
 * for adding a name. OnLoad sets the list's source to DisallowedNames.GetNames() on every request,
 * and the edit and delete handlers index that source by item position to find the affected name.
 * It binds only on the first request. The name being edited is kept in view state as SelectedName
 * so that an update can tell the old value from the new one. Each change to the stored names
 * re-fetches and rebinds the list, while edit and cancel only rebind.
 */
namespace CommunityServer.Controls
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using CommunityServer.Components;

	/// <summary>
	/// Admin UI.
	/// </summary>
	[ParseChildren(false)]
	public class ManageNamesAdmin : TemplatedWebControl
	{
		/// <summary>
		/// The cast and InitializeChildControls assume the skin contains a DataList with this ID.
		/// </summary>
		private DataList ManageNames;

		#region Properties

		protected override void AttachChildControls()
		{
			ManageNames = (DataList) Control.FindControl("ManageNames");		

			InitializeChildControls();
		}

		private void InitializeChildControls()
		{
			ManageNames.ItemDataBound += new DataListItemEventHandler(ManageNames_ItemDataBound);
			ManageNames.EditCommand += new DataListCommandEventHandler(ManageNames_EditCommand);
			ManageNames.CancelCommand += new DataListCommandEventHandler(ManageNames_CancelCommand);
			ManageNames.DeleteCommand += new DataListCommandEventHandler(ManageNames_DeleteCommand);
			ManageNames.UpdateCommand += new DataListCommandEventHandler(ManageNames_UpdateCommand);
			ManageNames.ItemCommand += new DataListCommandEventHandler(ManageNames_ItemCommand);
		}

		/// <summary>
		/// Gets or sets selected name.
		/// </summary>
		public string SelectedName 
		{ 
			// Returns an empty string rather than null when nothing is stored, so UpdateName can
			// compare against it before any edit.
			get 
			{
				object obj = ViewState["SelectedName"];
				if (obj != null)
					return (string)obj;
				else
					return "";
			}
			set { ViewState["SelectedName"] = value; }
		}
		#endregion		

		#region ManageNames events

		/// <summary>
		/// The DataList raises ItemCommand for every command, but only the footer's "Create" is
		/// acted on here. Edit, Update, Delete and Cancel are handled by their own events.
		/// </summary>
		private void ManageNames_ItemCommand(object source, DataListCommandEventArgs e)
		{
			switch (e.CommandName) 
			{
				case "Create":
					CreateName(e);
					break;
			}
		}

		private void ManageNames_EditCommand(object source, DataListCommandEventArgs e)
		{
			EditName(e);
		}

		private void ManageNames_DeleteCommand(object source, DataListCommandEventArgs e)
		{
			DeleteName(e);
		}

		private void ManageNames_UpdateCommand(object source, DataListCommandEventArgs e)
		{
			UpdateName(e);
		}

		private void ManageNames_CancelCommand(object source, DataListCommandEventArgs e)
		{
			CancelEditName(e);
		}
		
		/// <summary>
		/// Handles adding name to disallowed names.
		/// </summary>
		/// <param name="e">An e that contains the event data.</param>
		protected virtual void CreateName(DataListCommandEventArgs e)
		{
			// Every page validator is first reset to valid, so only the footer's two validators,
			// run next, can mark the add as invalid.
			DisableValidators();

			RequiredFieldValidator addNameReqFVldt = (RequiredFieldValidator)e.Item.FindControl("addNameReqFVldt");
			RegularExpressionValidator addNameRegExVldt = (RegularExpressionValidator)e.Item.FindControl("addNameRegExVldt");
			// If either validator is missing, the add is skipped without a message.
			if (addNameReqFVldt == null  ||  addNameRegExVldt == null)
				return;

			addNameReqFVldt.Validate();
			addNameRegExVldt.Validate();
			if (!addNameReqFVldt.IsValid  ||  !addNameRegExVldt.IsValid) 
				return;

			//Get name
			TextBox bannedName = (TextBox)e.Item.FindControl("BannedName");
			if (bannedName == null) 
				return;

			// The trimmed text is what gets stored.
			string name = bannedName.Text.Trim();
			DisallowedNames.CreateName(name);

			// Closes any open edit row before rebinding.
			ManageNames.EditItemIndex = -1;
			//Refresh list
			UpdateList();			

		}

		/// <summary>
		/// Handles editing a disallowed name.
		/// </summary>
		/// <param name="e">An e that contains the event data.</param>
		protected virtual void EditName(DataListCommandEventArgs e)
		{
			// Takes the name by item index from the source set in OnLoad, which is re-fetched this
			// request. For example, clicking Edit on the third row gives ItemIndex 2, which opens
			// that row for editing and stores its name as SelectedName.
			ManageNames.EditItemIndex = e.Item.ItemIndex;
			SelectedName = ((System.Collections.ArrayList)ManageNames.DataSource)[e.Item.ItemIndex].ToString();
			ManageNames.DataBind();		
		}

		/// <summary>
		/// Handles deleting a disallowed name.
		/// </summary>
		/// <param name="e">An e that contains the event data.</param>
		protected virtual void DeleteName(DataListCommandEventArgs e)
		{
			// Finds the name by position in the source fetched in OnLoad, the same way EditName
			// does.
			string name = ((System.Collections.ArrayList)ManageNames.DataSource)[e.Item.ItemIndex].ToString();

			DisallowedNames.DeleteName(name);
			ManageNames.EditItemIndex = -1;
			//Refresh list
			UpdateList();
		}

		/// <summary>
		/// Handles updating a disallowed name.
		/// </summary>
		/// <param name="e">An e that contains the event data.</param>
		protected virtual void UpdateName(DataListCommandEventArgs e)
		{
			// Resets all validators, then runs only the edit row's two, as CreateName does for the
			// footer.
			DisableValidators();

			RequiredFieldValidator editNameReqFVldt = (RequiredFieldValidator)e.Item.FindControl("editNameReqFVldt");
			RegularExpressionValidator editNameRegExVldt = (RegularExpressionValidator)e.Item.FindControl("editNameRegExVldt");
			if (editNameReqFVldt == null  ||  editNameRegExVldt == null)
				return;

			editNameReqFVldt.Validate();
			editNameRegExVldt.Validate();
			if (!editNameReqFVldt.IsValid  ||  !editNameRegExVldt.IsValid) 
				return;

			TextBox name = (TextBox)e.Item.FindControl("Name");
			if (name == null) 
				return;

			string stringValue = name.Text.Trim();
			// An unchanged name closes the edit row without touching storage. The comparison is
			// case-sensitive and uses the trimmed text.
			if (stringValue == SelectedName) 
			{
				ManageNames.EditItemIndex = -1;
				ManageNames.DataBind();
				return;
			}

			DisallowedNames.UpdateName(stringValue, SelectedName);
			// Cleared because the edit is finished.
			SelectedName = "";

			ManageNames.EditItemIndex = -1;
			UpdateList();		
		}

		/// <summary>
		/// Handles canceling editing a disallowed name.
		/// </summary>
		/// <param name="e">An e that contains the event data.</param>
		protected virtual void CancelEditName(DataListCommandEventArgs e)
		{
			// Discards the remembered name and closes the edit row without any change to storage.
			SelectedName = "";

			ManageNames.EditItemIndex = -1;
			ManageNames.DataBind();
		}
		#endregion

		#region Helpers

		// there's no good way to disable validators
		private void DisableValidators()
		{
			// Sets IsValid to true on every validator registered with the page. This clears
			// earlier failures so that only validators run afterwards decide the outcome.
			System.Collections.IEnumerator enumerator = this.Page.Validators.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IValidator validator = enumerator.Current as IValidator;
				validator.IsValid = true;
			}
		}
		#endregion

		/// <summary>
		/// PageLoad event handles setting the datasource for the ManageNames Datalist.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			// Forces the child controls to be created so ManageNames is found before it is used.
			this.EnsureChildControls();

			//Set datasource
			ManageNames.DataSource = DisallowedNames.GetNames();

			if(!this.Page.IsPostBack)
			{
				// On postback the rows come from view state instead of being bound again.
				DataBind();
			}
			
			base.OnLoad(e);
		}

		/// <summary>
		/// Handles databinding the DataList.
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();

			ManageNames.DataBind();
		}

		/// <summary>
		/// Re-fetches because the stored names have just changed, so the source set in OnLoad is
		/// out of date.
		/// </summary>
		private void UpdateList()
		{
			//Refresh list
			ManageNames.DataSource = DisallowedNames.GetNames();
			ManageNames.DataBind();
		}

		/// <summary>
		/// Display rows show the name with Edit and Delete buttons, the edit row preloads the name
		/// into its text box, and the footer gets localized text for its validators and Create
		/// button. Every lookup is cast directly, so each template must contain all the named
		/// controls.
		/// </summary>
		private void ManageNames_ItemDataBound(object sender, DataListItemEventArgs e)
		{
			//Styling
			switch(e.Item.ItemType)
			{
				case ListItemType.Item:
				case ListItemType.AlternatingItem:
					Label NameLabel = (Label)e.Item.FindControl("NameLabel");
					NameLabel.Text = Convert.ToString(e.Item.DataItem);

					Button Edit = (Button) e.Item.FindControl("Edit");
					Edit.Text = ResourceManager.GetString("Edit");

					Button Delete = (Button)e.Item.FindControl("Delete");
					Delete.Text = ResourceManager.GetString("Delete");
					break;
				case ListItemType.EditItem:
					TextBox Name = (TextBox)e.Item.FindControl("Name");
					Name.Text = Convert.ToString(e.Item.DataItem);

					RequiredFieldValidator editNameReqFVldt = (RequiredFieldValidator) e.Item.FindControl("editNameReqFVldt");
					editNameReqFVldt.ErrorMessage = ResourceManager.GetString("ManageNames_ReqFieldValidator");

					RegularExpressionValidator editNameRegExVldt = (RegularExpressionValidator) e.Item.FindControl("editNameRegExVldt");			
					editNameRegExVldt.ErrorMessage = ResourceManager.GetString("ManageNames_RegExValidator");

					Button Update = (Button) e.Item.FindControl("Update");
					Update.Text = ResourceManager.GetString("Update");

					Button Cancel = (Button)e.Item.FindControl("Cancel");
					Cancel.Text = ResourceManager.GetString("Cancel");
					break;

				case ListItemType.Footer:
					//Create new item
					RequiredFieldValidator addNameReqFVldt = (RequiredFieldValidator) e.Item.FindControl("addNameReqFVldt");
					addNameReqFVldt.ErrorMessage = ResourceManager.GetString("ManageNames_ReqFieldValidator");

					RegularExpressionValidator addNameRegExVldt = (RegularExpressionValidator) e.Item.FindControl("addNameRegExVldt");			
					addNameRegExVldt.ErrorMessage = ResourceManager.GetString("ManageNames_RegExValidator");
			
					Button Create = (Button) e.Item.FindControl("Create");
					Create.Text = ResourceManager.GetString("Create");
					break;
			}
		}
	}
}
