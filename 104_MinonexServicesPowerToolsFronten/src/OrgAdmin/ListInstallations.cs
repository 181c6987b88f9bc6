/*
 * Lists the installed instances of one Power Tool type and lets the user add or uninstall
 * instances. The page takes the type key from its base class and builds a fliplist whose columns
 * read the instanceid, displayname and inst_description fields. That list is bound to a data
 * source that asks the backend only for instances of that type. An uninstall command calls the
 * backend and then redirects back to this list with the same typeid, which reloads it. Errors are
 * stored for the session and do not stop the redirect.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.WVH;
using Minonex.Lib.UI.Controls;

namespace Minonex.Services.PowerTools.Frontend.OrgAdmin
{
	public class ListInstallations : SinglePowerToolOrgAdminPage
	{
		/// <summary>
		/// Type data for _typeid. It is filled in Page_Load on the first request only, so on
		/// postbacks it starts null and RenderForm fetches it itself.
		/// </summary>
		PowerToolTypeData ptdata;
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				ptdata = VSCBackend.GetPowerToolTypeData(_typeid);
				// Stored per login so other pages can show the tool name; a name "Blog" with
				// version "1.0" is stored as "Blog 1.0".
				Globals.LoginLevelData["PowerToolName"] = ptdata.DisplayName + " " + ptdata.Version;
			}
		}

		public override void RenderForm()
		{
			// Define Return front-end page
			Html controller = new Html();
			PowerToolInstanceFliplist powertoollist = new PowerToolInstanceFliplist();

			// Added install add button to the fliplist
			string url = string.Format("Install.aspx?typeid={0}", _typeid.ID);
			ToolbarLink link = new ToolbarLink(_("MSGID_WVH_5193FA3"),url);
			if (ptdata == null)
			{
				ptdata = VSCBackend.GetPowerToolTypeData(_typeid);
			}
			// The install button is enabled only when the type's Status is true.
			link.Enabled = ptdata.Status;
			powertoollist.GlobalActions.Add(link);

			powertoollist.Command+=new System.Web.UI.WebControls.CommandEventHandler(this.HandleCommands);
			powertoollist.ShowAlwaysAllItems = true;
			powertoollist.DataSource = new PowerToolInstanceDataSource(_typeid, VSCBackend);

			this.HelpId = "wvh_Viewing_the_list_of_instances_of_a_Power_Tool";

			controller += powertoollist;
			this.SetHtml(controller);
		}

		private void HandleCommands(object sender, CommandEventArgs args)
		{
			// Only the uninstall command is handled. Any other command name is ignored and no
			// redirect happens.
			if (args.CommandName != "uninstall")
				return;

			PowerToolInstanceKey key;
			try
			{
				// CommandArgument must hold a boxed int; anything else throws
				// InvalidCastException. The catch turns that into a session error message, just as
				// it does for a backend failure.
				key = new PowerToolInstanceKey((int)args.CommandArgument);
				VSCBackend.Uninstall(key, SiteInfo);
			}
			catch(Exception ex)
			{
				SetSessionErrorMessage(_("MSGID_WVH_121C96E5"), ex);
			}
			// The redirect runs whether or not the uninstall succeeded, reloading the list so any
			// stored error can be shown. Passing true ends the current response here.
			string url = string.Format("ListInstallations.aspx?typeid={0}", _typeid.ID);
			Response.Redirect(url, true);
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new EventHandler(this.Page_Load);

		}
		#endregion

	}

	/// <summary>
	/// Column layout for the instance list. Every column reads a field name created by
	/// PowerToolInstanceDataSource, so renaming a field there means renaming it here too.
	/// </summary>
	class PowerToolInstanceFliplist : Minonex.Lib.UI.Fliplist.Fliplist
	{
		protected override void OnInit(System.EventArgs e)
		{
			this.Title = _("MSGID_WVH_250C1F99");

			// Actions are keyed by the instanceid field of each row.
			ActionsColumn action = new ActionsColumn("instanceid");
			action.Command+=new System.Web.UI.WebControls.CommandEventHandler(this.ParentCommandHandler);
			action.ItemStyle.Width = new Unit(30, UnitType.Pixel);

			action.Actions += new ActionLink(
				Minonex.Lib.UI.Fliplist.ActionType.Properties,
				"Overview.aspx?ptinstanceid={0}");

			Minonex.Lib.UI.Fliplist.Action actionUninstall = new Minonex.Lib.UI.Fliplist.Action(Minonex.Lib.UI.Fliplist.ActionType.Delete);
			actionUninstall.ConfirmationMsg = _("MSGID_WVH_31728953");
			action.Actions += actionUninstall;

			this.AddColumn(action);

			HLinkColumn site = new HLinkColumn("displayname", _("MSGID_WVH_39F1A3EB"));
			site.DataNavigateUrlField="instanceid";
			// The instanceid value fills the {0}, so instance 42 links to
			// Overview.aspx?ptinstanceid=42.
			site.DataNavigateUrlFormatString="Overview.aspx?ptinstanceid={0}";
			this.AddColumn(site);

			Minonex.Lib.UI.Fliplist.CustomColumn description =
				new Minonex.Lib.UI.Fliplist.CustomColumn(_("MSGID_WVH_15FCE9E4"));
			description.Renderer += new Minonex.Lib.UI.Fliplist.CustomColumnEventHandler(RenderInstanceDescription);
			this.AddColumn(description);
		}

		/// <summary>
		/// Descriptions starting with "http" become an HTML-encoded link that opens in a new
		/// window. Anything else, including null, is shown as an EncLabel.
		/// </summary>
		private static void RenderInstanceDescription(object sender, Minonex.Lib.UI.Fliplist.CustomColumnEventArgs e)
		{
			if (e.Item == null)
			{
				return;
			}

			string inst_description = e.Item.Row["inst_description"] as string;

			if (inst_description != null && inst_description.StartsWith("http"))
			{
				HyperLink link = new HyperLink();
				link.Text = HtmlUtil.Encode(inst_description);
				link.NavigateUrl = inst_description;
				link.Target = "_blank";
				e.Cell.Controls.Add(link);
			}
			else
				e.Cell.Controls.Add(new EncLabel(inst_description));
		}
	}

	/// <summary>
	/// Supplies fliplist rows for one type. GetData narrows the caller's search to this type before
	/// querying the backend, then flattens each result into a DataTable row.
	/// </summary>
	class PowerToolInstanceDataSource : DBDataSource
	{
		private PowerToolTypeKey _typeid;

		private PowerToolsVSCBackend _backend;

		public PowerToolInstanceDataSource(PowerToolTypeKey typeid, PowerToolsVSCBackend backend)
		{
			_typeid = typeid;
			_backend = backend;
		}

		protected override System.Data.DataView GetData(SearchObject search)
		{
			search.AddComparison("TypeID", _typeid.ID);

			PowerToolInstanceData[] instList = _backend.GetPowerToolInstanceDataList(search);

			System.Data.DataTable dataTable = new System.Data.DataTable("PowerToolInstances");

			// itemCount is the inherited count the fliplist uses; here it equals the number of
			// rows built below.
			itemCount = instList.Length;

			dataTable.Columns.Add("typeid",typeof(int));
			dataTable.Columns.Add("instanceid", typeof(int));
			dataTable.Columns.Add("displayname",typeof(string));
			dataTable.Columns.Add("inst_description", typeof(string));

			System.Data.DataRow dataRow;

			foreach(PowerToolInstanceData pt in instList)
			{
				dataRow = dataTable.NewRow();
				dataRow["typeid"] = pt.TypeID.ID;
				dataRow["instanceid"] = pt.InstanceID.ID;
				// Display name and version are joined with a space, so "Blog" and "1.0" give "Blog
				// 1.0".
				dataRow["displayname"] = pt.DisplayName + " " + pt.Version;
				dataRow["inst_description"] = pt.InstanceDescription;
				dataTable.Rows.Add(dataRow);
			}
			return dataTable.DefaultView;
		}
	}
}
