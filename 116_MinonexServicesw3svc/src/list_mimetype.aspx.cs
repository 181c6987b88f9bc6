using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.Services.w3svc
{
	public class list_mimetype : W3svcOrgAdminPage
	{
		public override void RenderForm()
		{
			// Create a new Html component for the Form
			Html html = new Html();
			
			// Create new instance of Fliplist
			MimeTypeList mimeTypelist = new MimeTypeList();

			// Add buttons on global actions Tab
			mimeTypelist.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_32563EAB"),"create_mimetype.aspx"));

			// To fill the Fliplist with data
			mimeTypelist.DataSource = new MimeTypeListData(VSCBackend);

			// This sets help topic of page.
			this.HelpId = "iis_view_mime_type";

			// Add event handler for user actions
			mimeTypelist.Command += new CommandEventHandler(this.List_Action_Handler);

			// for inserting the list into page
			html += mimeTypelist;

			// To display the HTML Component
			SetHtml(html);
		}

		private void List_Action_Handler(object sender, CommandEventArgs e)
		{
			// Only "remove" is handled. CommandArgument carries the MimeTypeInfo taken from the
			// "extensionmimetype" column.
			if (e.CommandName != "remove") return;

			MimeTypeInfo mti = (MimeTypeInfo) e.CommandArgument;
			try 
			{
				EDictionary ed = EDictionary.Class2EDictionary(mti);
				VSCBackend.RemoveMimeType(ed);
				// After a removal the page redirects to itself, so the list is read again.
				Response.Redirect("list_mimetype.aspx",false);
			}
			catch (Exception ae)
			{
				string s = string.Format(_("MSGID_WVH_12864B67"), ae.Message);
				this.SetErrorMessage( s );		
			}
		}
		#region Fliplist
		internal class MimeTypeList : Fliplist 
		{
			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				this.ID = "mimetypes";
				ShowAlwaysAllItems = true;
				Title = _("MSGID_WVH_28FA6AE");

				// Create actions column and delete action
				ActionsColumn actions = new ActionsColumn("extensionmimetype");
				// The actions column is bound to the same column that holds the whole
				// MimeTypeInfo, which is why the handler can cast the argument back to it.
				actions.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.DeleteMultiple,false);
				actions.Command +=new CommandEventHandler(this.ParentCommandHandler);
				AddColumn(actions);

				// Create columns to be shown.
				AddColumn("extension", _("MSGID_WVH_199C82CC"), true, false, false);
				AddColumn("mimetype", _("MSGID_WVH_311BEC66"), false, false, false);
			}
		}

		internal class MimeTypeListData : DataSource	
		{
			private W3SvcVSCBackend _backend = null;

			public MimeTypeListData( W3SvcVSCBackend backend )
			{
				_backend = backend;
			}

			protected override DataView GetData()
			{			
				// Get all the avaialble types first.
				EDictionary listMime=null;
				listMime = _backend.ListMimeType();
				// A null result from the backend becomes an empty list, so the table has columns
				// but no rows.
				if (listMime==null)
					listMime = new EDictionary();
				Hashtable htMime = (Hashtable)listMime;			
		
				DataTable table = new DataTable("Fliplist Data Table");
				table.Columns.Add(new DataColumn("extension", typeof(string)));
				table.Columns.Add(new DataColumn("mimetype", typeof(string)));            
				table.Columns.Add(new DataColumn("extensionmimetype", typeof(MimeTypeInfo)));

				// Each row keeps its MimeTypeInfo object so that removal can send it back to the
				// backend whole.
				foreach(MimeTypeInfo mi in htMime.Values)
				{
					DataRow row = table.NewRow();
					row["extension"] = mi.Extension;
					row["mimetype"] = mi.Mimetype;
					row["extensionmimetype"] = mi;
					table.Rows.Add(row);
				}
				return table.DefaultView; 
			}
		}

		#endregion fliplist

	}
}
