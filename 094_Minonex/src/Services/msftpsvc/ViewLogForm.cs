/*
 * Shows read-only help text on viewing log files. LoadData builds the text with GetHelp and places
 * it into the single helpcontent row.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;

namespace Minonex.Services.msftpsvc
{
public class ViewLogForm : FormTable {
    public ViewLogForm () {
    }

    protected override void OnInit(System.EventArgs e) 
    {
    	Rows.Add(new SubtitleRow(_("MSGID_WVH_2C87636")));
    	TextAreaRow helpcontent = new TextAreaRow("helpcontent","How to view Log Files");
    	// The help text contains &nbsp; entities, so encoding is off to let them render as spaces.
    	helpcontent.EncodeHtml = false;
    	Rows.Add(helpcontent);
	}

	public void LoadData(string url)
	{
    	Hashtable desc = new Hashtable();
    	desc.Add ("helpcontent", GetHelp(url));
    	SetFormProperties(desc);

	}


   	

	private string GetHelp(string url)
	{
		// Joins localized fragments in a fixed order, with four non-breaking spaces before each of
		// the last three fragments to indent them.
		string desc = _("MSGID_WVH_32CAA8FD");
		desc += _("MSGID_WVH_35A4D128");
		desc += _("MSGID_WVH_2E6A4771");
		desc += "&nbsp;&nbsp;&nbsp;&nbsp;";
		desc += _("MSGID_WVH_C4128FB");
		desc += "&nbsp;&nbsp;&nbsp;&nbsp;";
		desc += _("MSGID_WVH_25333D2E");
		desc += "&nbsp;&nbsp;&nbsp;&nbsp;";
		desc += _("MSGID_WVH_659286B");
		return desc;
	}
}
}
