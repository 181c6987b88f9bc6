/*
 * Lists every Power Tool type the backend returns, with links to install a type or to view its
 * installations. The page binds a PowerToolsFliplist to PowerToolsDataSource, which copies each
 * PowerToolData into a DataTable row. The fliplist's column renderers and action links then read
 * those rows by field name, so the field names in GetData and in the renderers must stay in step.
 * The per-row booleans status and installed decide which action links are enabled.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.Controls;
using Minonex.WVH;
using Minonex.Lib.UI;
using System.Data;

namespace Minonex.Services.PowerTools.Frontend.OrgAdmin
{

	public class ListPowerTools : PowerToolsOrgAdminPage
	{
		public override void RenderForm()
		{
			// Define Return front-end page
			Html controller = new Html();
			PowerToolsFliplist powertoolslist = new PowerToolsFliplist();
			powertoolslist.ShowAlwaysAllItems = true;
			powertoolslist.DataSource = new PowerToolsDataSource(VSCBackend);
			this.HelpId = "wvh_list_powertool";

			controller += powertoolslist;
			this.SetHtml(controller);
		}
	}

	class PowerToolsFliplist : Minonex.Lib.UI.Fliplist.Fliplist
	{
		protected override void OnInit(System.EventArgs e)
		{
			this.Title = _("MSGID_WVH_11AEB180");

			// Actions are keyed by the typeid field, so both links refer to the row's type.
			Minonex.Lib.UI.Fliplist.ActionsColumn action = 
				new Minonex.Lib.UI.Fliplist.ActionsColumn("typeid");
			
			ActionLink install = new ActionLink(Minonex.Lib.UI.Fliplist.ActionType.Edit, 
										"Install.aspx?typeid={0}");
			// The install link is enabled only when the row's status field is true.
			install.EnableDisplayField="status";
			action.Actions += install;

			ActionLink inst = new ActionLink("installations",
										                   _("MSGID_WVH_1FB04908"),
										                   "ListInstallations.aspx?typeid={0}");
			// The installations link is enabled only when installed is true, which GetData sets
			// for types with at least one instance.
			inst.EnableDisplayField="installed";
			action.Actions += inst;

			action.ItemStyle.Width = new Unit(30, UnitType.Pixel);
			this.AddColumn(action);

			Minonex.Lib.UI.Fliplist.CustomColumn homelink =
				new Minonex.Lib.UI.Fliplist.CustomColumn(_("MSGID_WVH_31957606"));
			homelink.Renderer += new Minonex.Lib.UI.Fliplist.CustomColumnEventHandler(RenderHomePageLink);
			this.AddColumn(homelink);

			Minonex.Lib.UI.Fliplist.CustomColumn desc =
				new Minonex.Lib.UI.Fliplist.CustomColumn(_("MSGID_WVH_36722C74"));
			desc.Renderer += new Minonex.Lib.UI.Fliplist.CustomColumnEventHandler(RenderDescription);
			this.AddColumn(desc);

			Minonex.Lib.UI.Fliplist.CustomColumn inst1 =
				new Minonex.Lib.UI.Fliplist.CustomColumn(_("MSGID_WVH_23FE0A36"));
			inst1.Renderer += new Minonex.Lib.UI.Fliplist.CustomColumnEventHandler(RenderInstallations);
			this.AddColumn(inst1);

			// The status column is built but hidden, so its renderer's output is not shown.
			Minonex.Lib.UI.Fliplist.CustomColumn status =
				new Minonex.Lib.UI.Fliplist.CustomColumn("Status");
			status.Visible = false;
			status.Renderer += new Minonex.Lib.UI.Fliplist.CustomColumnEventHandler(RenderStatus);
			this.AddColumn(status);
		}
		/// <summary>
		/// Shows name and version in bold above the description, all HTML-encoded before going into
		/// a literal. The whole block is wrapped in a link to the type's installation list.
		/// </summary>
		private static void RenderDescription(object sender, Minonex.Lib.UI.Fliplist.CustomColumnEventArgs e)
		{
			if (e.Item == null)
			{
				return;
			}

			int typeid = (int)e.Item.Row["typeid"];
			string name = HtmlUtil.Encode(e.Item.Row["longname"] as string);
			string ver = HtmlUtil.Encode(e.Item.Row["version"] as string);
			string desc = HtmlUtil.Encode(e.Item.Row["description"] as string);

			LiteralControl link = new LiteralControl();
			link.Text = string.Format("<b>{0} {1}</b><br>{2}", name, ver, desc);

			HyperLink hyplink = new HyperLink();
			hyplink.NavigateUrl = string.Format("ListInstallations.aspx?typeid={0}", typeid);
			hyplink.Controls.Add(link);

			e.Cell.Controls.Add(hyplink);

		}
		/// <summary>
		/// The product image is fetched from PowerToolImage.aspx by typeid and links to the product
		/// URL. The window is named producthome, so repeated clicks reuse one window; only the
		/// alternate text is encoded.
		/// </summary>
		private static void RenderHomePageLink(object sender, Minonex.Lib.UI.Fliplist.CustomColumnEventArgs e)
		{
			if (e.Item == null)
			{
				return;
			}

			int typeid = (int)e.Item.Row["typeid"];
			string url = e.Item.Row["producturl"] as string;

			System.Web.UI.WebControls.Image image = new System.Web.UI.WebControls.Image();
			image.ImageUrl = string.Format("PowerToolImage.aspx?typeid={0}", typeid);
			image.AlternateText = HtmlUtil.Encode(url);

			HyperLink hyplink = new HyperLink();
			hyplink.NavigateUrl = url;
			hyplink.Target = "producthome";
			hyplink.Controls.Add(image);

			e.Cell.Controls.Add(hyplink);
		}
		private static void RenderInstallations(object sender, Minonex.Lib.UI.Fliplist.CustomColumnEventArgs e)
		{
			if (e.Item == null)
			{
				return;
			}
			// The cast unboxes the int stored by GetData; a DBNull or any other type in this field
			// would throw.
			int installations = (int)e.Item.Row["installations"];
			e.Cell.Controls.Add(new EncLabel(installations.ToString()));
		}
		private static void RenderStatus(object sender, Minonex.Lib.UI.Fliplist.CustomColumnEventArgs e)
		{
			if (e.Item == null)
			{
				return;
			}
			// Unboxes the bool GetData copied from PowerToolData.Status.
			bool status = (bool)e.Item.Row["status"];
			e.Cell.Controls.Add(new EncLabel(status.ToString()));
		}

	}

	/// <summary>
	/// Builds the rows for the type list from the backend's result for the fliplist's search,
	/// adding no filter of its own.
	/// </summary>
	class PowerToolsDataSource : DBDataSource
	{
		private PowerToolsVSCBackend _backend;

		public PowerToolsDataSource(PowerToolsVSCBackend backend)
		{
			_backend = backend;
		}
		
		protected override DataView GetData(SearchObject search)
		{
			PowerToolData[] powerToolList = _backend.GetPowerToolsList(search);

			// Set the item count that is used by the fliplist
			itemCount = powerToolList.Length;

			//Create Data Table to return
			DataTable dataTable = new DataTable("Fliplist Data Table");

			// add column names for the Data Table
			dataTable.Columns.Add(new DataColumn("powertooldata", typeof (PowerToolData)));
			dataTable.Columns.Add(new DataColumn("longname", typeof(string)));
			dataTable.Columns.Add(new DataColumn("version", typeof(string)));
			dataTable.Columns.Add(new DataColumn("description", typeof(string)));
			dataTable.Columns.Add(new DataColumn("producturl", typeof(string)));
			dataTable.Columns.Add(new DataColumn("installations", typeof(int)));
			dataTable.Columns.Add(new DataColumn("typeid", typeof(int)));
			dataTable.Columns.Add(new DataColumn("installed", typeof(bool)));
			dataTable.Columns.Add(new DataColumn("notinstalled", typeof(bool)));
			dataTable.Columns.Add(new DataColumn("status", typeof(bool)));

			DataRow dataRow;

			foreach(PowerToolData pt in powerToolList)
			{
				dataRow = dataTable.NewRow();
				dataRow["powertooldata"] = pt;
				dataRow["longname"] = pt.DisplayName;
				dataRow["version"] = pt.Version;
				dataRow["description"] = pt.Description;
				dataRow["installations"] = pt.InstanceCount;
				dataRow["producturl"] = pt.URL;
				dataRow["typeid"] = pt.TypeID.ID;
				dataRow["status"] = pt.Status;
				// With InstanceCount 3, installed is true and notinstalled is false. With
				// InstanceCount 0 it is the reverse, which disables the installations link.
				bool bval = (pt.InstanceCount > 0);
				dataRow["installed"] = bval;
				dataRow["notinstalled"] = !bval;
				dataTable.Rows.Add(dataRow);
			}
			return dataTable.DefaultView;
		}
	}
}
