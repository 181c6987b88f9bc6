/*
 * Lists the virtual directories under the current path and offers browsing into them, going up a
 * level, creating, editing and deleting. The path comes from the "dir" query value, or the root if
 * that value is absent, and lives in ViewState across postbacks. RenderForm builds the caption,
 * the toolbar links and a Fliplist fed by VirtualDirectoryListData, which asks the backend for
 * that path's children and drops hidden names. Delete commands go to List_Action_Handler, which
 * removes the entry on the backend and redirects back to the same path.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.Controls;
using Action = Minonex.Lib.UI.Fliplist.Action;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// displays the virtualdirs for the org.
	/// </summary>
	public class list_virtualdir : W3svcOrgAdminPage {
		public list_virtualdir() {
			// Starts at the root so CurrentDir is set even when no "dir" value is given;
			// ReadQueryString replaces it when one is.
			CurrentDir = new VirtualDirectoryPath();
		}

		protected override void ReadQueryString() {
			base.ReadQueryString();
			string strDir = Request["dir"];
			
			if (strDir != null) {
				CurrentDir = new VirtualDirectoryPath(strDir);
			}
		}

		protected VirtualDirectoryPath CurrentDir {
			// ViewState keeps the path between postbacks, so the delete handler acts on the
			// directory the list showed.
			get { return ViewState["dir"] as VirtualDirectoryPath; }
			set { ViewState["dir"] = value; }
		}

		//render form
		public override void RenderForm() {
		    Html allCtrls = new Html();
			VirtualDirectoryList vdList = new VirtualDirectoryList(CurrentDir);

			EncLabel strCaption = new EncLabel(_("MSGID_WVH_1C754555"));
			strCaption.CssClass="text-normal";
			allCtrls += strCaption;

			allCtrls += HtmlUtil.nbsp();
			EncLabel strDir = new EncLabel(CurrentDir.DisplayString);
			strDir.CssClass = "text-normal";
			strDir.Font.Bold = true;
			allCtrls += strDir;
			allCtrls += HtmlUtil.Br(2);

			ToolbarLink upFolder = new ToolbarLink(_("MSGID_WVH_161D0B55"), "list_virtualdir.aspx?dir=");
			// The root has no parent and ParentFolder throws there, so the up link is disabled
			// instead.
			if (CurrentDir.IsRoot )	upFolder.Enabled=false;
			else upFolder.NavigateUrl = "list_virtualdir.aspx?dir=" + CurrentDir.ParentFolder.UrlEncode;
			vdList.GlobalActions.Add(upFolder);
			vdList.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_213770D6"),
				"create_virtualdir.aspx?dir=" + CurrentDir.ToString() ));
			vdList.Help = new ContextHelp ("iis_view_virtual_directories");
			vdList.Command += new System.Web.UI.WebControls.CommandEventHandler (List_Action_Handler);
			VirtualDirectoryListData vddata = new VirtualDirectoryListData (VSCBackend, CurrentDir);
			// Hidden names are matched regardless of case, so these stay out of the list in any
			// casing the backend returns.
			vddata.HideDirectory ("_vti_bin");
			
			vddata.HideDirectory ("FMWeb"); // hide fm in virt dir list
			vdList.DataSource = vddata;
			allCtrls += vdList;
		    HelpId = "iis_view_virtual_directories";
			SetHtml (allCtrls);
		}
		
		private void List_Action_Handler(object sender,CommandEventArgs e) {
			if (e.CommandName != "remove")
				return ;

			string fname = (string)e.CommandArgument;
			try {
				VSCBackend.RemoveVirtualDirectory (CurrentDir.ToString(), fname);
				// Passing false lets the response continue instead of ending it, so the redirect
				// does not raise an exception into the catch below.
				Response.Redirect("list_virtualdir.aspx?dir=" + CurrentDir.UrlEncode, false);
			}
			catch (Exception ex) {
			   // The localized text is a format string whose {0} receives the localized exception
			   // message.
			   string str = _("MSGID_WVH_2F26DF34");// "Could not delete the virtual directory due to: " + {0};
			   string localizedErrorMessage = Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage (ex);
			   string errMsg = string.Format(str,localizedErrorMessage); 
			   SetErrorMessage (errMsg);
			}
		}

		///<summary>
		/// This class represent the fliplist for the virtual directories 
		///</summary>
		internal class VirtualDirectoryList : Fliplist {
			private Minonex.Services.w3svc.VirtualDirectoryPath _currentDir;
			public VirtualDirectoryList (Minonex.Services.w3svc.VirtualDirectoryPath currentDir) {
				_currentDir = currentDir;
			}
			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				this.ID="virtualdir";
				Title = _("MSGID_WVH_20DF6E47"); // "W3SVC Virtual Directories List
				
				ActionsColumn edit = new ActionsColumn ("displayname");
				// Edit links carry the current directory as "dir", with {0} standing for the row's
				// entry, which edit_virtualdir reads as selectedVirtDir.
				string editActionUrl = "edit_virtualdir.aspx?dir="+_currentDir.UrlEncode+"&selectedVirtDir={0}";
				edit.Actions += new ActionLink (ActionType.Edit, editActionUrl);
				edit.Actions += new Action (ActionType.Delete, false);
				edit.Command+= new CommandEventHandler(this.ParentCommandHandler);
				AddColumn(edit);
				HLinkColumn dirNameCol = new HLinkColumn("displayname",_("MSGID_WVH_1B8C70B0"));
				// Each name links through the row's "name" field, its full combined path, so
				// clicking it lists that directory's children.
				dirNameCol.DataNavigateUrlField = "name";
				dirNameCol.DataNavigateUrlFormatString = "list_virtualdir.aspx?dir={0}";
				AddColumn(dirNameCol, true, false, false); // "Directory Name"
			}
		}

		//This class represents the data for the virtual directories
	  	internal class VirtualDirectoryListData : Minonex.Lib.DataSource {
				Minonex.Services.w3svc.VirtualDirectoryPath _parentDir;
				Minonex.Services.w3svc.W3SvcVSCBackend _backend;
				System.Collections.IDictionary _hiddenDirectories;

				public VirtualDirectoryListData (
						Minonex.Services.w3svc.W3SvcVSCBackend backend, 
						Minonex.Services.w3svc.VirtualDirectoryPath parentDir) {
					_backend = backend;
					_parentDir = parentDir;
					_hiddenDirectories = new System.Collections.Hashtable();
				}

				override protected System.Data.DataView GetData() {
					// Get the virtual directories from backend
					EDictionary virtDirs = _backend.ListVirtualDirectory(_parentDir.ToString());
					// A null reply is treated as an empty list, giving an empty table rather than
					// an exception.
					if(null == virtDirs) {
						virtDirs = new EDictionary();
					}
					System.Collections.Hashtable allVirtDirs = (System.Collections.Hashtable) virtDirs;

					// display only the virtual directories
					System.Data.DataTable table = new System.Data.DataTable("Fliplist Data Table");
					table.Columns.Add(new System.Data.DataColumn("displayname", typeof(string)));
					table.Columns.Add(new System.Data.DataColumn("name", typeof(string)));

					// Only the dictionary's values, the directory names, are used; the keys are
					// ignored.
					foreach(string dir in allVirtDirs.Values) {
						if(! _IsHiddenDir(dir)) {
							// Combine leaves _parentDir unchanged: parent "" with "docs" gives
							// "/docs", and parent "/docs" with "img" gives "/docs/img".
							String e_urlname = _parentDir.Combine(dir).ToString();
							System.Data.DataRow row = table.NewRow();

							row["displayname"] = dir;
							row["name"] = e_urlname;
							table.Rows.Add(row);						
						}
					}
					return table.DefaultView;
				} // Get data in the flipList

				public void HideDirectory (string dir) {
					// Names are stored lower-cased, so HideDirectory("FMWeb") also hides "fmweb",
					// and adding a name twice just overwrites its entry.
					_hiddenDirectories[dir.ToLower()] = 1;
				}
				private bool _IsHiddenDir (string dir) {
					return _hiddenDirectories.Contains(dir.ToLower());
				}

		} // End of VirtualDirectoryListData class
	}
}
