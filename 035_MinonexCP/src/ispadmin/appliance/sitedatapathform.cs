/*
 * Form with a single text box row keyed "sitedatapath". LoadData fills it by passing a one-entry
 * Hashtable under that same key to SetFormProperties, so the two keys must match.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;

using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.appliance
{
	public class SiteDataPathForm : FormTable 
	{
		protected override void OnInit(EventArgs e)
		{
			FormTableRow addrowNr = new TextBoxRow("sitedatapath", _("MSGID_111ECDD5"));
			Rows.Add(addrowNr);
		}
		
		public void LoadData(string sitedatapath)
		{
			Hashtable ht = new Hashtable();
			ht.Add("sitedatapath", sitedatapath);
			SetFormProperties(ht);
		}
	}
}
