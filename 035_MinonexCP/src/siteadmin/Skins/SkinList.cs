/*
 * Fliplist of skins with a SkinName column and a column of per-row actions: edit, delete, and
 * three post links to SAApplySkin.aspx. The three links differ only in the settings constant they
 * pass: current, default or preview.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;


using Minonex.CP.Lib;
using Minonex.CP.Lib.UI;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.Fliplist;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.Skins {
	internal class SkinList : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);
			// A fixed ID is set after base.OnInit, so this list keeps the same control ID on every
			// request.
			ID = "SASkinList";
			Title = _("MSGID_12459150");

			ActionsColumn actions = new ActionsColumn( "ID" );
			actions.Actions += new Minonex.Lib.UI.Fliplist.Action( ActionType.Edit );
			actions.Actions += new Minonex.Lib.UI.Fliplist.Action( ActionType.Delete );
			
			ActionLink applybutton = new ActionLink( ActionType.Post, 
				"SAApplySkin.aspx?ID={0}&settings="+Constants.SKIN_CONFIG_CURRENT);
			applybutton.Init( "apply", _("MSGID_FDEE50D") );
			actions.Actions += applybutton; 
			
			ActionLink defaultbutton = new ActionLink( ActionType.Post, 
				"SAApplySkin.aspx?ID={0}&settings="+Constants.SKIN_CONFIG_DEFAULT);
			defaultbutton.Init( "Set default", _("MSGID_3175CBCA") );
			actions.Actions += defaultbutton;
			
			ActionLink previewbutton = new ActionLink( ActionType.Post, 
				"SAApplySkin.aspx?ID={0}&settings="+Constants.SKIN_CONFIG_PREVIEW);
			previewbutton.Init( "Preview", _("MSGID_2BE125B1") );
			actions.Actions += previewbutton;
			
			// Commands from every action in the column, built-in or link, go to
			// ParentCommandHandler.
			actions.Command += new CommandEventHandler( ParentCommandHandler );
			AddColumn( actions );

			AddColumn( "SkinName", _("MSGID_22864050"), true, false, false );
		}

	}
}
