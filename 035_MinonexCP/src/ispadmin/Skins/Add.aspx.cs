/*
 * Admin page for adding or editing a skin: query value ID "0" means add, and any other value is
 * the ID of the skin to edit. RenderForm creates the AddSkinForm, sets the title and help ID for
 * the mode, and routes the form's commands to OnClick. Page_Load calls EnsureChildControls so the
 * form exists, then fills it with stored data on the first request. Save reads the form, uploads
 * the files with an "add" or "edit" command and returns to list.aspx; errors are shown on this
 * page instead. Cancel returns to the list.
 */
using System;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH;

using QuaviRa;
namespace Minonex.CP.ispadmin.Skins
{
	public class AddSkin : ISPAdminPage
	{
		/// <summary>
		/// Assigned in RenderForm; Page_Load checks it for null before loading data into it.
		/// </summary>
		AddSkinForm m_Addskin;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			//load data in the page 
			this.EnsureChildControls();
			// Data is loaded only on the first request, so a save postback keeps the values the
			// user typed rather than overwriting them with stored data.
			if(!Page.IsPostBack && m_Addskin != null && Request.QueryString["ID"] != "0")
			   m_Addskin.LoadData(Request.QueryString["ID"].ToString());		
		}
		public override void RenderForm()
		{
			Html html = new Html();

			m_Addskin = new AddSkinForm();
			m_Addskin.Mode = FormTable.FormTableMode.EDIT;
			m_Addskin.Command += new CommandEventHandler(this.OnClick);

			// An ID of "0" chooses add mode with the add help topic and title; any other ID
			// chooses edit mode.
			if (Request.QueryString["ID"] == "0")
			{
				HelpId = "appliance_add_skin";
				m_Addskin.Title = _("MSGID_1EACE97");		 // "Add Skin"
				Minonex.CP.Lib.Globals.PageNameValue = _("MSGID_1EACE97");
			}
			else
			{
				HelpId = "appliance_edit_skin";
				m_Addskin.Title = _("MSGID_2FF5A020");		 // "Edit Skin"
				Minonex.CP.Lib.Globals.PageNameValue = _("MSGID_2FF5A020");
			}

			html += m_Addskin;
			SetHtml(html);
		}
		private void OnClick(Object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "save":
				{
					try
					{
						if (this.Page.IsValid)
						{
							string dirCommand = "";
							// Copies the posted field values into the form object before the
							// upload uses them.
							m_Addskin.GetData();
							ConnectionManager.CurrentProvEngine();
							if (Request.QueryString["ID"] == "0")
								dirCommand = "add";
							else
								dirCommand = "edit";
							// Passes "add" or "edit" together with the ID from the query string,
							// which is "0" when adding.
							m_Addskin.UploadFiles(dirCommand, Request.QueryString["ID"].ToString());
							Response.Redirect("list.aspx");
						}
					}
					catch(StyleSheetNotSpecifiedException e1) 
					{						
						// Each skin-specific exception shows only its own message and returns,
						// leaving the form on the page so the input can be corrected.
						SetErrorMessage(e1.Message); 
						return;
					}	
					catch(ZipNotSpecifiedException e1) 
					{						
						SetErrorMessage(e1.Message); 
						return;
					}	
					catch(SkinInvalidCSSFileException e1) 
					{						
						SetErrorMessage(e1.Message); 
						return;
					}	
					catch(SkinInvalidZipFileException e1) 
					{						
						SetErrorMessage(e1.Message); 
						return;
					}	
					catch(SkinInvalidZipContentsException e1) 
					{						
						SetErrorMessage(e1.Message); 
						return;
					}	
					catch(SkinWithSameNameException e1) 
					{						
						SetErrorMessage(e1.Message); 
						return;
					}	
					catch(SkinMissingImagesException e1) 
					{						
						SetErrorMessage(e1.Message); 
						return;
					}
					catch(SkinMoreFilesException e1) 
					{						
						SetErrorMessage(e1.Message); 
						return;
					}
					catch(SkinMissingIconsException e1) 
					{						
						SetErrorMessage(e1.Message); 
						return;
					}
					catch(SkinMissingReqdFilesException e1) 
					{						
						SetErrorMessage(e1.Message); 
						return;
					}
					catch(SkinAddnDirs e1) 
					{						
						SetErrorMessage(e1.Message); 
						return;
					}
					catch(Exception ex)
					{
						// For any other exception, the message is prefixed with an "added" or
						// "modified" failure text chosen by the same ID test as above.
						if (Request.QueryString["ID"] == "0")
							SetErrorMessage(_("MSGID_FAE0013") + ex.Message);			 // "Skin could not be added!"
						else
							SetErrorMessage(_("MSGID_2E3EF8F") + ex.Message);			 // "Skin could not be modified!"
					}
				}
					break;
					
				case "cancel":
				{
					// Cancel skips validation and discards the input.
					Context.Response.Redirect("list.aspx");
					break;
				}
			}
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{			

			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
