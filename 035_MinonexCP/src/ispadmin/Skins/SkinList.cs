/*
 * Lists the available skins in a grid. The grid has an action column with Edit, Delete and three
 * ApplySkin links, plus a skin-name column. SkinListData supplies the rows from the current
 * provisioning engine's skin configuration table.
 */
namespace Minonex.CP.ispadmin.Skins
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using Minonex.Lib.DataBase;
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.WVH;
	using Minonex.Lib.UI.Fliplist;
	using Action = Minonex.Lib.UI.Fliplist.Action;

	internal class SkinList : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			this.ID = "SkinList";
			Title = _("MSGID_12459150");
			ActionsColumn actColumn = new ActionsColumn("ID");
			actColumn.Actions += new Action(ActionType.Edit);
			actColumn.Actions += new Action(ActionType.Delete);
			// The three ApplySkin links differ only in the settings value: current, default or
			// preview. Each link's {0} placeholder is filled per row from the column keyed on ID.
			ActionLink actApply = new ActionLink(ActionType.Command, "ApplySkin.aspx?ID={0}&settings=" + Constants.SKIN_CONFIG_CURRENT);
				actApply.Init("apply", _("MSGID_FDEE50D"));
			actColumn.Actions += actApply;
			ActionLink actPreview2 = new ActionLink(ActionType.Command, "ApplySkin.aspx?ID={0}&settings=" + Constants.SKIN_CONFIG_DEFAULT);
				actPreview2.Init("Set default", _("MSGID_3175CBCA"));
			actColumn.Actions += actPreview2;
			ActionLink actPreview = new ActionLink(ActionType.Command, "ApplySkin.aspx?ID={0}&settings=" + Constants.SKIN_CONFIG_PREVIEW);
				actPreview.Init("Preview", _("MSGID_2BE125B1"));
			actColumn.Actions += actPreview;
			// Commands raised by the action links are passed to ParentCommandHandler and not
			// handled in this class.
			actColumn.Command += new CommandEventHandler(this.ParentCommandHandler);
			AddColumn(actColumn);
			AddColumn("SkinName", _("MSGID_22864050"), true, false, false);

		}
	}


	internal class SkinListData : DataSource
	{
		protected override DataView GetData()
		{
			IProvEngineConn provEngine = Minonex.CP.ConnectionManager.CurrentProvEngine();
			DataTable skins = provEngine.GetSkinsListConfig(null);
			// The table's default view is returned as it is, with no filter or sort applied here.
			return skins.DefaultView;
		}
	}
}
