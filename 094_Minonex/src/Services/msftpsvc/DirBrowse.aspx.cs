/*
 * Lets an organization admin browse FTP virtual directories one level at a time. The page keeps
 * the current path in view state and builds a list whose rows link one level deeper, with links to
 * the parent and to a create page. ListVirtualDir sets up the list and handles its remove command.
 * VirtualDirectoryListData asks the backend for the children of the current path and turns them
 * into rows. VirtualDirectoryPath holds the slash-separated path and derives the parent, child,
 * display and URL forms of it.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Controls;
using Minonex.ServiceComponentInstantiation.ServiceFrontend;
using Minonex.ServiceComponentInstantiation;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.Fliplist;
using Action = Minonex.Lib.UI.Fliplist.Action;

namespace Minonex.Services.msftpsvc
{
	public class ListVirtualDir : MsFtpsvcOrgAdminPage
	{
		public ListVirtualDir() : base()
		{
			// Starts at the root, the empty path, so CurrentDir is never null before
			// ReadQueryString can replace it from the request.
			CurrentDir = new VirtualDirectoryPath ();
		}

		protected override void ReadQueryString ()
		{
			base.ReadQueryString();
			// A missing dir parameter keeps the existing value, while an empty one selects the
			// root, because an empty path is the root.
			string dir = Request["dir"];
			if (dir != null)
				CurrentDir = new VirtualDirectoryPath (dir);
		}

		/// <summary>
		/// Kept in ViewState so the path survives postbacks such as the remove command, which is
		/// why VirtualDirectoryPath is marked serializable.
		/// </summary>
		protected VirtualDirectoryPath CurrentDir
		{
			get
			{ return ViewState["dir"] as VirtualDirectoryPath;}
			set
			{ ViewState["dir"] = value;}
		}

		public override void RenderForm()
		{
			Html html = new Html();
			// The list gets the path now so the edit links it builds in OnInit point back to this
			// directory.
			VirtualDirectoryList list = new VirtualDirectoryList (CurrentDir);

			EncLabel lb = new EncLabel (_("MSGID_WVH_1C754555"));
			lb.CssClass = "text-normal";
			html += lb;

			html += HtmlUtil.nbsp();
			EncLabel vd = new EncLabel (CurrentDir.DisplayString);
			vd.CssClass = "text-normal";
			vd.Font.Bold = true;
			html += vd;

			html += HtmlUtil.Br(2);
			
			ToolbarLink prevDir = new ToolbarLink (_("MSGID_WVH_161D0B55"),
				"ListVirtualDir.aspx?dir=");
			// The root has no parent and ParentFolder would throw there, so the link is disabled
			// instead.
			if (CurrentDir.IsRoot)
				prevDir.Enabled = false;
			else
			{
				// Example: at /a/b the link becomes ListVirtualDir.aspx?dir= followed by the
				// encoded /a.
				prevDir.NavigateUrl = "ListVirtualDir.aspx?dir="
					+ CurrentDir.ParentFolder.UrlEncode;
			}
			list.GlobalActions.Add (prevDir);

			list.GlobalActions.Add (new ToolbarLink (_("MSGID_WVH_213770D6"),
				"CreateVirtualDir.aspx?dir=" + CurrentDir.ToString()));

			HelpId = "iis_view_ftp_virtual_directories";
			list.Command += new CommandEventHandler (List_Action_Handler);
			VirtualDirectoryListData dataSource =
				new VirtualDirectoryListData (VSCBackend, 
				CurrentDir
				);
			list.DataSource = dataSource;
			html += list;

			SetHtml (html);
		}

		private void List_Action_Handler(object sender, CommandEventArgs e)
		{
			// Only the remove command is handled; its argument is the name of the chosen entry
			// under CurrentDir.
			if (e.CommandName != "remove")
				return;

			string selectedVirtDir = (string) e.CommandArgument;
			try
			{
				VSCBackend.RemoveVirtualDirectory(CurrentDir.ToString(), selectedVirtDir);
				// Redirecting to the same directory reloads the list without the removed entry;
				// passing false lets the request finish instead of ending the response at this
				// point.
				Response.Redirect(
					"ListVirtualDir.aspx?dir=" + CurrentDir.UrlEncode,
					false
					);
			}
			catch (Exception ex)
			{
				// The backend error is localized and shown on this page, and the user stays on the
				// list.
				string msg = string.Format(
					_("MSGID_WVH_2F26DF34"),
					Helper.GetLocalizedMessage(ex)
					);
				SetErrorMessage (msg);
			}
		}

		internal class VirtualDirectoryList : Fliplist
		{
			private VirtualDirectoryPath _currentDir;

			public VirtualDirectoryList(VirtualDirectoryPath currentDir) : base()
			{
				_currentDir = currentDir;
			}

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				ID = "virtualdir";
				Title = _("MSGID_WVH_20DF6E47");
				ShowAlwaysAllItems = true;

				// Action Column
				ActionsColumn ac = new ActionsColumn ("displayname");
				// The current directory is fixed in the URL, and {0} is left open for the selected
				// entry of each row.
				string link = "EditVirtualDir.aspx?dir="
					+ _currentDir.UrlEncode + "&selectedVirtDir={0}";
				ac.Actions += new ActionLink(ActionType.EditAction, link);
				ac.Actions += new Action(ActionType.ConfirmDeleteAction, false);
				ac.Command += new CommandEventHandler (ParentCommandHandler);
				AddColumn (ac);

				// The Virtual Directory.
				HLinkColumn dirName = new HLinkColumn ("displayname", _("MSGID_WVH_1B8C70B0"));
				// Names link through the full path in the name field, so clicking one opens this
				// same page one level deeper.
				dirName.DataNavigateUrlField = "name";
				dirName.DataNavigateUrlFormatString = "ListVirtualDir.aspx?dir={0}";
				AddColumn (dirName, true, false, false);

				// The dirpath.
				AddColumn ("dirpath", _("MSGID_WVH_335A1574"), true, false, false);
			}
		}

		internal class VirtualDirectoryListData : DataSource
		{
			private VirtualDirectoryPath _parentDir;
			private MsFtpSvcVSCBackend _backend;

			public VirtualDirectoryListData (
				MsFtpSvcVSCBackend backend, VirtualDirectoryPath parentDir)
				: base()
			{
				_backend = backend;
				_parentDir = parentDir;
			}

			/// <summary>
			/// Builds all rows on each call from a new backend listing of the parent path; a null
			/// result is treated as empty and gives no rows.
			/// </summary>
			protected override DataView GetData ()
			{
				EDictionary dict = _backend.ListVirtualDirectory (_parentDir.ToString());
				if (dict == null)
					dict = new EDictionary();

				Hashtable MsFtpVdlist = (Hashtable) dict;

				DataTable dt = new DataTable("Fliplist Data Table");
				dt.Columns.Add(new DataColumn( "displayname", typeof(System.String) ));
				dt.Columns.Add(new DataColumn( "dirpath", typeof(System.String) ));
				dt.Columns.Add(new DataColumn ("name", typeof(System.String)));

				foreach(string virtDirName in MsFtpVdlist.Keys)
				{
					// Example: under parent /a the entry b gets name /a/b, while the display shows
					// only b and dirpath shows the value stored under b.
					string newPath = _parentDir.Combine(virtDirName).ToString();
					DataRow newRow = dt.NewRow();
					newRow["displayname"] = virtDirName;
					newRow["dirpath"] = MsFtpVdlist[virtDirName];
					newRow["name"] = newPath;
					dt.Rows.Add(newRow);
				}

				return dt.DefaultView;
			}
		}
	}

	/// <summary>
	/// A virtual directory path, used as the state of the
	/// virtual directory list.
	/// </summary>
	[Serializable]
	public class VirtualDirectoryPath
	{
		private string _path;
		public VirtualDirectoryPath ()
		{ _path = "";}

		public VirtualDirectoryPath (string path) : this()
		{ if (path!=null) _path = path;}

		public VirtualDirectoryPath ParentFolder
		{
			get
			{
				// The root has no parent, so asking for one throws.
				if (this.IsRoot) throw new DirectoryNotFoundException ();
				// Paths built from the root by Combine start with the separator, so /a/b gives /a
				// and /a gives the empty root.
				int index = _path.LastIndexOf (Separator);
				return new VirtualDirectoryPath (_path.Substring (0, index));
			}
		}

		public void Append (string relPath)
		{
			// Adds the separator only when it is missing, so the root "" plus b becomes /b and /a
			// plus b becomes /a/b.
			if (!_path.EndsWith (Separator))
				_path += Separator;
			_path += relPath;
		}

		public VirtualDirectoryPath Combine (string relPath)
		{
			// Appends to a new instance so this path stays unchanged.
			VirtualDirectoryPath copy = new VirtualDirectoryPath ((string)_path.Clone());
			copy.Append (relPath);
			return copy;
		}
		
		public override string ToString ()
		{ return _path;}

		public string DisplayString
		{
			get
			{
				// The root is stored as an empty string but shown as the separator.
				if (IsRoot)
					return Separator;
				return ToString();
			}
		}

		public string UrlEncode
		{
			get
			{
				return HtmlUtil.UrlEncode (this.ToString());
			}
		}

		public bool IsRoot
		{
			get
			{ return _path==string.Empty;}
		}

		public string Separator
		{
			get
			{ return "/";}
		}
	}
}
