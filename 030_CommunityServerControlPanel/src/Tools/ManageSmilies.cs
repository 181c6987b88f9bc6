/*
 * Shows all smilies in a DataList, where each row can be edited in place or deleted and the footer
 * holds fields for adding a new one. OnInit wires every list event. The list is bound once on the
 * first request. After that, each command handler makes its change through Smilies and then
 * rebinds, so the rows show the stored state. ItemDataBound fills each row's controls from its
 * Smiley, choosing the display, edit or footer controls by item type. Delete and update find the
 * row's id through the data keys set up in OnInit.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Tools
{
	public class ManageSmilies : BaseToolsPage
	{
		protected CommunityServer.ControlPanel.Controls.StatusMessage Status;
		protected CommunityServer.ControlPanel.Controls.ControlPanelSelectedNavigation SelectedNavigation1;
		protected CommunityServer.ControlPanel.Controls.ResourceControl RegionTitle;
		protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol1;
		protected DataList SmiliesList;

		protected override void OnInit(EventArgs e)
		{
			// Keying rows by SmileyID lets later postbacks turn a row's ItemIndex back into its
			// smiley id through DataKeys.
			SmiliesList.DataKeyField = "SmileyID";
			SmiliesList.ItemDataBound += new DataListItemEventHandler(ManageSmilies_ItemDataBound);
			SmiliesList.EditCommand += new DataListCommandEventHandler(ManageSmilies_EditCommand);
			SmiliesList.CancelCommand += new DataListCommandEventHandler(ManageSmilies_CancelCommand);
			SmiliesList.DeleteCommand += new DataListCommandEventHandler(ManageSmilies_DeleteCommand);
			SmiliesList.UpdateCommand += new DataListCommandEventHandler(ManageSmilies_UpdateCommand);
			SmiliesList.ItemCommand += new DataListCommandEventHandler(ManageSmilies_ItemCommand);
			
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		void Page_Load(object sender, EventArgs e)
		{
			// Postbacks skip this bind; the command handlers rebind after each change instead.
			if(!Page.IsPostBack)
				Bind();
		}

		protected void Bind()
		{
			BindSmilies();
		}

		private void BindSmilies()
		{
			SmiliesList.DataSource = Smilies.GetSmilies(false);
			SmiliesList.DataBind();
		}

		private void ManageSmilies_EditCommand(object source, DataListCommandEventArgs e)
		{
			// Rebinding after EditItemIndex changes is what switches the clicked row from its
			// display controls to its edit controls.
			SmiliesList.EditItemIndex = e.Item.ItemIndex;
			BindSmilies();
		}

		private void ManageSmilies_CancelCommand(object source, DataListCommandEventArgs e)
		{
			SmiliesList.EditItemIndex = -1;
			BindSmilies();
		}

		private void ManageSmilies_DeleteCommand(object source, DataListCommandEventArgs e)
		{
			DeleteSmiley(e);
			
			// Edit mode is cleared so that, after the change, every row rebinds read-only.
			SmiliesList.EditItemIndex = -1;
			BindSmilies();
		}

		private void ManageSmilies_UpdateCommand(object source, DataListCommandEventArgs e)
		{
			UpdateSmiley(e);
			
			SmiliesList.EditItemIndex = -1;
			BindSmilies();
		}

		private void ManageSmilies_ItemCommand(object source, DataListCommandEventArgs e)
		{
			// Edit, Cancel, Delete and Update have their own handlers, so only the footer's Create
			// command is handled here. EditItemIndex is not reset, so a row that is already open
			// for editing stays open.
			if(e.CommandName == "Create")
			{
				CreateSmiley(e);
				
				BindSmilies();
			}
		}

		/// <summary>
		/// Deletes a smiley
		/// </summary>
		protected virtual void DeleteSmiley(DataListCommandEventArgs e)
		{
			// Turns the clicked row into its smiley id through the keys stored at bind time.
			int smileyID = Convert.ToInt32(SmiliesList.DataKeys[e.Item.ItemIndex]);
			Smiley smiley = GetSmiley(smileyID);
			
			Smilies.DeleteSmiley(smiley);
		}

		/// <summary>
		/// Edits a smiley.
		/// </summary>
		protected virtual void UpdateSmiley(DataListCommandEventArgs e)
		{
			TextBox SmileyCode = (TextBox)e.Item.FindControl("SmileyCodeEdit");
			TextBox SmileyUrl = (TextBox)e.Item.FindControl("SmileyUrlEdit");
			TextBox SmileyText = (TextBox)e.Item.FindControl("SmileyTextEdit");

			// If any edit box is missing from the row, the update is skipped without a message.
			if(SmileyCode == null || SmileyUrl == null || SmileyText == null)
				return;

			int smileyID = Convert.ToInt32(SmiliesList.DataKeys[e.Item.ItemIndex]);
			Smiley smiley = GetSmiley(smileyID);
			
			// The store call is skipped if nothing changed. For example, pressing Update without
			// typing leaves all three values equal, so the method returns here.
			if(smiley.SmileyCode == SmileyCode.Text
				&& smiley.SmileyUrl == SmileyUrl.Text
				&& smiley.SmileyText == SmileyText.Text)
				return;
			
			smiley.SmileyCode = SmileyCode.Text;
			smiley.SmileyUrl = SmileyUrl.Text;
			smiley.SmileyText = SmileyText.Text;

			Smilies.UpdateSmiley(smiley);
		}

		/// <summary>
		/// Creates a new smiley.
		/// </summary>
		protected virtual void CreateSmiley(DataListCommandEventArgs e)
		{
			TextBox NewSmileyCode = (TextBox)e.Item.FindControl("NewSmileyCode");
			TextBox NewSmileyUrl = (TextBox)e.Item.FindControl("NewSmileyUrl");
			TextBox NewSmileyText = (TextBox)e.Item.FindControl("NewSmileyText");

			if(NewSmileyCode == null || NewSmileyUrl == null || NewSmileyText == null)
				return;

			// The new smiley is built with id 0 and false, and the three footer texts are passed
			// exactly as typed, untrimmed.
			Smiley smiley = new Smiley(0, NewSmileyCode.Text, NewSmileyUrl.Text, NewSmileyText.Text, false);
			Smilies.CreateSmiley(smiley);
		}

		/// <summary>
		/// Handles the item databound event
		/// </summary>
		private void ManageSmilies_ItemDataBound(object sender, DataListItemEventArgs e)
		{
			// For the footer row this cast yields null, which is harmless because the footer
			// branch never reads smiley.
			Smiley smiley = e.Item.DataItem as Smiley;
			
			ListItemType listType = e.Item.ItemType;

			switch (listType)
			{
				case ListItemType.Item:case ListItemType.AlternatingItem:
					Label id = (Label)e.Item.FindControl("SmileyID");
					Label code = (Label)e.Item.FindControl("SmileyCode");
					Label url = (Label)e.Item.FindControl("SmileyUrl");
					System.Web.UI.WebControls.Image image = (System.Web.UI.WebControls.Image)e.Item.FindControl("SmileyImage");
					Label text = (Label)e.Item.FindControl("SmileyText");
					LinkButton edit = (LinkButton)e.Item.FindControl("Edit");
					LinkButton delete = (LinkButton)e.Item.FindControl("Delete");
					
					id.Text = smiley.SmileyId.ToString();
					code.Text = smiley.SmileyCode;
					url.Text = smiley.SmileyUrl;
					image.AlternateText = smiley.SmileyText;
					// The stored URL is joined to the application path; for example, /cs and
					// images/a.gif give /cs/images/a.gif.
					image.ImageUrl = Globals.ApplicationPath + "/" + smiley.SmileyUrl;
					text.Text = smiley.SmileyText;
					edit.Text = ResourceManager.GetString("Edit");
					delete.Text = ResourceManager.GetString("Delete");
					break;
				case ListItemType.EditItem:
				{
					Label id_edit = (Label)e.Item.FindControl("SmileyIDEdit");
					TextBox code_edit = (TextBox)e.Item.FindControl("SmileyCodeEdit");
					TextBox url_edit = (TextBox)e.Item.FindControl("SmileyUrlEdit");
					TextBox text_edit = (TextBox)e.Item.FindControl("SmileyTextEdit");
					LinkButton update = (LinkButton)e.Item.FindControl("Update");
					LinkButton cancel = (LinkButton)e.Item.FindControl("Cancel");

					if(id_edit == null) throw new Exception("hey!");

					id_edit.Text = smiley.SmileyId.ToString();
					code_edit.Text = smiley.SmileyCode;
					url_edit.Text = smiley.SmileyUrl;
					text_edit.Text = smiley.SmileyText;
					update.Text = ResourceManager.GetString("Update");
					cancel.Text = ResourceManager.GetString("Cancel");
					break;
				}
				case ListItemType.Footer:
				{
					// This is the button whose "Create" command ManageSmilies_ItemCommand handles.
					LinkButton create	= (LinkButton)e.Item.FindControl("Create");
					create.Text = ResourceManager.GetString("Create");
					break;
				}
			}
		}

		private void InitializeComponent()
		{
		}
		
		/// <summary>
		/// Tries the direct lookup first. If that returns null, it scans the list from GetSmilies()
		/// for a matching id, and returns null if neither finds one.
		/// </summary>
		private Smiley GetSmiley(int smileyID)
		{
			Smiley smiley = Smilies.GetSmiley(smileyID);
			
			if( smiley != null )
				return smiley;
				
			foreach( Smiley filterScan in Smilies.GetSmilies() )
				if( filterScan.SmileyId == smileyID )
					return filterScan;
					
			return null;
		}
	}
}
