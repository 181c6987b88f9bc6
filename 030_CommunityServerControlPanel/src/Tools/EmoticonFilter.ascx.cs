using System;
using System.Data;
using System.Web;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Tools {

	/// <summary>
	/// Lists emoticons and lets staff create, edit and delete them inside the DataList.
	/// </summary>
	public class EmoticonFilter : BaseToolsPage {

		protected System.Web.UI.WebControls.DataList SmiliesList;

		#region [ Page_Load ]

		protected override void OnInit(EventArgs e) {
			// DataKeys are keyed on SmileyID, which the delete and update handlers read back by
			// item index.
			SmiliesList.DataKeyField = "SmileyID";
			SmiliesList.ItemDataBound += new System.Web.UI.WebControls.DataListItemEventHandler(this.ManageSmilies_ItemDataBound);
			SmiliesList.EditCommand += new System.Web.UI.WebControls.DataListCommandEventHandler(this.ManageSmilies_EditCommand);
			SmiliesList.CancelCommand += new System.Web.UI.WebControls.DataListCommandEventHandler(this.ManageSmilies_CancelCommand);
			SmiliesList.DeleteCommand += new System.Web.UI.WebControls.DataListCommandEventHandler(this.ManageSmilies_DeleteCommand);
			SmiliesList.UpdateCommand += new System.Web.UI.WebControls.DataListCommandEventHandler(this.ManageSmilies_UpdateCommand);
			SmiliesList.ItemCommand += new System.Web.UI.WebControls.DataListCommandEventHandler(this.ManageSmilies_ItemCommand);
			Load += new EventHandler(this.Page_Load);
			
			base.OnInit(e);
		}


		private void Page_Load(object sender, EventArgs e) {
			if (!Page.IsPostBack) 
				this.Bind();
		}


		protected void Bind() {
			BindSmilies();
		}

		private void BindSmilies() {
			// Rebinding after every command refreshes the list and applies the current
			// EditItemIndex.
			SmiliesList.DataSource = Smilies.GetSmilies(false);
			SmiliesList.DataBind();
		}

		#endregion

		#region DataListCommandEvents (Edit, Cancel, Update, and Create)

		/// <summary>
		/// This function gets foired when the SmiliesList DataList is told to edit the datagrid item
		/// when the Edit link button is pressed
		/// </summary>
		private void ManageSmilies_EditCommand(object source, System.Web.UI.WebControls.DataListCommandEventArgs e) {
			SmiliesList.EditItemIndex = e.Item.ItemIndex;
			BindSmilies(); 
		}

		/// <summary>
		/// This function gets foired when the SmiliesList DataList is told to cancel the datagrid item
		/// when the Cancel link button is pressed
		/// </summary>
		private void ManageSmilies_CancelCommand(object source, System.Web.UI.WebControls.DataListCommandEventArgs e) {
			SmiliesList.EditItemIndex = -1;
			BindSmilies();
		}

		
		/// <summary>
		/// This function gets foired when the SmiliesList DataList is told to delete the datagrid item
		/// when the Delete link button is pressed
		/// </summary>
		private void ManageSmilies_DeleteCommand(object source, System.Web.UI.WebControls.DataListCommandEventArgs e) {
			DeleteSmiley(e);
			// Setting EditItemIndex to -1 leaves edit mode so every row renders as a normal item.
			SmiliesList.EditItemIndex = -1;
			BindSmilies();
		}

		/// <summary>
		/// This function gets foired when the SmiliesList DataList is told to update (PUT) the datagrid item
		/// when the Update link button is pressed
		/// </summary>
		private void ManageSmilies_UpdateCommand(object source, System.Web.UI.WebControls.DataListCommandEventArgs e) {
			UpdateSmiley(e);
			SmiliesList.EditItemIndex = -1;
			BindSmilies(); 
		}

		/// <summary>
		/// This function gets foired when the SmiliesList DataList is told to create (POST) the datagrid item
		/// when the Create link button is pressed
		/// </summary>
		private void ManageSmilies_ItemCommand(object source, System.Web.UI.WebControls.DataListCommandEventArgs e) {
			// ItemCommand fires for every command, including Edit, Delete and Update; only Create
			// is handled here so those are not processed twice.
			if (e.CommandName == "Create") {
				CreateSmiley(e);
				BindSmilies();
			}
		}


		protected virtual void DeleteSmiley(System.Web.UI.WebControls.DataListCommandEventArgs e) {
			// The key comes from the item's index, so the list must be bound in the same order as
			// when the page was rendered.
			int smileyID = Convert.ToInt32(SmiliesList.DataKeys[e.Item.ItemIndex]);
			Smiley smiley = GetSmiley(smileyID);
			Smilies.DeleteSmiley(smiley);
		}

		protected virtual void UpdateSmiley(System.Web.UI.WebControls.DataListCommandEventArgs e) {
			/// The TextBoxes to save data in...
			System.Web.UI.WebControls.TextBox txtCode = (System.Web.UI.WebControls.TextBox) e.Item.FindControl("SmileyCodeEdit");
			System.Web.UI.WebControls.TextBox txtUrl = (System.Web.UI.WebControls.TextBox) e.Item.FindControl("SmileyUrlEdit");
			System.Web.UI.WebControls.TextBox txtText = (System.Web.UI.WebControls.TextBox) e.Item.FindControl("SmileyTextEdit");
			
			// Any missing edit box ends the update silently.
			if (txtCode == null || txtText == null || txtUrl == null)
				return;

			int smileyID = Convert.ToInt32(SmiliesList.DataKeys[e.Item.ItemIndex]);
			Smiley oldSmiley = GetSmiley(smileyID);

			// When all three values are unchanged no update is sent.
			if (oldSmiley.SmileyCode == txtCode.Text && oldSmiley.SmileyText == txtText.Text && oldSmiley.SmileyUrl == txtUrl.Text)
				return;

			oldSmiley.SmileyCode = txtCode.Text;
			oldSmiley.SmileyText = txtText.Text;
			oldSmiley.SmileyUrl = txtUrl.Text;

			Smilies.UpdateSmiley(oldSmiley);
		}

		protected virtual void CreateSmiley(System.Web.UI.WebControls.DataListCommandEventArgs e) {
			
			
			System.Web.UI.WebControls.TextBox _txtCode = (System.Web.UI.WebControls.TextBox) e.Item.FindControl("NewSmileyCode");
			System.Web.UI.WebControls.TextBox _txtUrl = (System.Web.UI.WebControls.TextBox) e.Item.FindControl("NewSmileyUrl");
			System.Web.UI.WebControls.TextBox _txtText = (System.Web.UI.WebControls.TextBox) e.Item.FindControl("NewSmileyText");
			
			if (_txtCode == null || _txtUrl == null || _txtText == null)
				return;

			// ID 0 is passed for the new emoticon.
			Smiley newSmiley = new Smiley(0, _txtCode.Text, _txtUrl.Text, _txtText.Text, false);
			Smilies.CreateSmiley(newSmiley);
		}

		#endregion

		private void ManageSmilies_ItemDataBound(object sender, System.Web.UI.WebControls.DataListItemEventArgs e) {

			/*
			 * This function handles the databinding for each DataListItem with the datagrid item info
			 * depending upon what kind it is - Regular, Alternating, or EditItem.  If it is an EditItem,
			 * then more information comes up.
			 */
			
			Smiley smiley = e.Item.DataItem as Smiley;
			
			#region [ ItemTypes ]

			switch (e.Item.ItemType) {
				// This is a data item
				case System.Web.UI.WebControls.ListItemType.Item : 
				case System.Web.UI.WebControls.ListItemType.AlternatingItem : 
					
					// These casts assume the item template holds these controls; a missing one
					// causes a null reference below.
					System.Web.UI.WebControls.Label Label_SMCode = (System.Web.UI.WebControls.Label) e.Item.FindControl("SmileyCode");
					System.Web.UI.WebControls.Image Image_Smiley = (System.Web.UI.WebControls.Image) e.Item.FindControl("SmileyImage");
					System.Web.UI.WebControls.Label Label_STitle = (System.Web.UI.WebControls.Label) e.Item.FindControl("SmileyText");
				
					Label_SMCode.Text = smiley.SmileyCode;
					Label_STitle.Text = smiley.SmileyText;

					Image_Smiley.AlternateText = smiley.SmileyText;
					// Urls are taken as relative to the application root, so "a.gif" becomes
					// ApplicationPath + "/a.gif".
					Image_Smiley.ImageUrl = Globals.ApplicationPath + "/" + smiley.SmileyUrl;
					
					//Section for buttons to edit and delete the smiley/row
					System.Web.UI.WebControls.Button Button_Edit = (System.Web.UI.WebControls.Button) e.Item.FindControl("Edit");
					System.Web.UI.WebControls.Button Button_Delete = (System.Web.UI.WebControls.Button) e.Item.FindControl("Delete");

					Button_Edit.Text = ResourceManager.GetString("Edit");
					Button_Delete.Text = ResourceManager.GetString("Delete");
					
					break;

				//Row is in Edit Mode
				case System.Web.UI.WebControls.ListItemType.EditItem : 
					
					//The row's TextBoxes to edit the Smiley stats
					System.Web.UI.WebControls.TextBox _txtCode = (System.Web.UI.WebControls.TextBox) e.Item.FindControl("SmileyCodeEdit");
					System.Web.UI.WebControls.TextBox _txtUrl = (System.Web.UI.WebControls.TextBox) e.Item.FindControl("SmileyUrlEdit");
					System.Web.UI.WebControls.TextBox _txtText = (System.Web.UI.WebControls.TextBox) e.Item.FindControl("SmileyTextEdit");
					
					//The Button for updating the smiley, or canceling the editing of that smiley
					System.Web.UI.WebControls.Button _btnUpdate = (System.Web.UI.WebControls.Button) e.Item.FindControl("Update");
					System.Web.UI.WebControls.Button _btnCancel = (System.Web.UI.WebControls.Button) e.Item.FindControl("Cancel");
					
					_txtCode.Text = smiley.SmileyCode;
					_txtUrl.Text = smiley.SmileyUrl;
					_txtText.Text = smiley.SmileyText;
					
					_btnUpdate.Text = ResourceManager.GetString("Update");
					_btnCancel.Text = ResourceManager.GetString("Cancel");
					
					break;
                
				//Footer of the DataList
				case System.Web.UI.WebControls.ListItemType.Footer : 
					//Word, Fire the Create Button, for creating a new smiley
					System.Web.UI.WebControls.Button _btnCreate = (System.Web.UI.WebControls.Button) e.Item.FindControl("Create");
					_btnCreate.Text = ResourceManager.GetString("Create");
					break;
			}

			#endregion
		}

		/// <summary>
		/// Looks up the emoticon by ID, falling back to a scan of the list returned by
		/// GetSmilies(); returns null when neither finds it.
		/// </summary>
		private Smiley GetSmiley(int smileyID) {
			Smiley currentSmiley = Smilies.GetSmiley(smileyID);
			if (currentSmiley != null) {
				return currentSmiley;
			}
			else {
				foreach(Smiley smiley in Smilies.GetSmilies()) {
					if (smiley.SmileyId == smileyID) {
						return smiley;
					}
				}
			}
			//no match
			return null;
		}

		#region Web Form Designer generated code
		
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {    
			

		}
		#endregion
	}
}
