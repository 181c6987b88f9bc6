/*
 * Shows a form for adding or editing a database tool, picking the mode from the toolid query
 * value, where "0" means add. RenderForm builds the form in edit mode and sets its title and help
 * topic. On a first request for an existing tool, Page_Load fills the form from that id. Save
 * sends the form data to the provisioning engine as an add or an edit, then returns to
 * database_tools.aspx.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Resources;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP;
using Minonex.WVH;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>
	/// Summary description for AddDatabaseTool.
	/// </summary>
	public class AddDatabaseTool : ISPAdminPage
	{
		/// <summary>
		/// Created in RenderForm; Page_Load and OnClick both use it.
		/// </summary>
		private AddDatabaseToolForm m_AddDBTool;

		private void Page_Load(object sender, System.EventArgs e)
		{
			EnsureChildControls();
			// Loads stored values only on the first request, so a postback keeps the values the
			// user posted.
			if ((! (Page.IsPostBack)) && (m_AddDBTool != null)  )
			{			
				// A toolid of "0" marks a new tool, so there is nothing to load.
				if ( Request.QueryString["toolid"] != "0" )
				{
					m_AddDBTool.LoadData( Request.QueryString["toolid"].ToString() );
				}
			}
		}

		/// <summary>
		/// Render the html of the form into the form.
		/// </summary>
		public override void RenderForm()
		{
			Html html = new Html();
			m_AddDBTool = new AddDatabaseToolForm();
			m_AddDBTool.Mode = Minonex.Lib.UI.FormTable.FormTableMode.EDIT;
			m_AddDBTool.Command += new CommandEventHandler(OnClick);

			if (Request.QueryString["toolid"] == "0")
			{
				m_AddDBTool.Title = _("MSGID_1C4BD3B5");
				Globals.PageNameValue = _("MSGID_1C4BD3B5"); 
				HelpId = "appliance_add_database_tool";
			}
			else
			{
				m_AddDBTool.Title = _("MSGID_9BAD27D");
				Globals.PageNameValue = _("MSGID_9BAD27D");
				HelpId = "appliance_edit_database_tool";
			}
			html += m_AddDBTool;
			SetHtml(html);
		}
		
		private void OnClick(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "save":
					try
					{
						if (Page.IsValid)
						{
							string action = "";
							DatabaseToolsData dbToolsData = m_AddDBTool.GetData();
							IProvEngineConn con = ConnectionManager.CurrentProvEngine();

							if (Request.QueryString["toolid"] == "0")
							{
								action = "add";
							}
							else
							{
								action = "edit";
								// int.Parse throws on a non-numeric toolid, and the catch below
								// reports that with the edit error message.
								dbToolsData.ID = new DatabaseToolsKey(int.Parse(Request.QueryString["toolid"]));								
							}							
							con.EditDatabaseTool(dbToolsData, action);
							// Passing false stops Redirect from aborting the thread, so the catch
							// does not treat a redirect as a save failure.
							Response.Redirect("database_tools.aspx", false);
						}
					}
					catch (Exception ex)
					{
						// Picks the error message with the same add/edit test used for the action.
						if (Request.QueryString["toolid"] == "0")
							SetErrorMessage(_("MSGID_294651FD"), ex);
						else						
							SetErrorMessage(_("MSGID_145ABFF3"), ex);
					}
					break;
				case "cancel":
					// Cancel saves nothing and returns to the list.
					Context.Response.Redirect("database_tools.aspx");
					break;
				default:
					break;
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
