/*
 * Form with four text box rows keyed billing1, billing2, appxchange and registration. The
 * parameterless LoadForm sets all four to empty strings. LoadForm(EDictionary) copies only the
 * keys the dictionary contains before handing the Hashtable to SetFormProperties. Row keys and
 * Hashtable keys must match for values to land.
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

namespace Minonex.CP.ispadmin.settings
{
	public class SettingsForm : FormTable 
	{
		protected override void OnInit(EventArgs e)
		{
			FormTableRow billing1Row =  new TextBoxRow("billing1", _("MSGID_1004"));
			FormTableRow billing2Row =  new TextBoxRow("billing2", _("MSGID_1005"));
			FormTableRow appxchangeRow =  new TextBoxRow("appxchange", _("MSGID_1054"));
			FormTableRow registrationRow =  new TextBoxRow("registration", _("MSGID_112"));
			Rows.Add(billing1Row);
			Rows.Add(billing2Row);
			Rows.Add(appxchangeRow);
			Rows.Add(registrationRow);
		}
		
		public void LoadForm()
		{
			Hashtable ht = new Hashtable();
			ht.Add("billing1", "");
			ht.Add("billing2", "");
			ht.Add("appxchange", "");
			ht.Add("registration", "");

			SetFormProperties(ht);
		}

		public void LoadForm(EDictionary data)
		{
			Hashtable ht = new Hashtable();
			// Keys missing from the dictionary are simply not passed on. For example, data holding
			// only registration sets just that one row.
			if (data.ContainsKey("billing1"))
				ht.Add("billing1", data["billing1"]);
			if (data.ContainsKey("billing2"))
				ht.Add("billing2", data["billing2"]);
			if (data.ContainsKey("appxchange"))
				ht.Add("appxchange", data["appxchange"]);
			if (data.ContainsKey("registration"))
				ht.Add("registration", data["registration"]);

			SetFormProperties(ht);
		}
	}
}
