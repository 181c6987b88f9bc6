/*
 * Shows a one-field form for an IP address: OnInit adds the required row, LoadData resets it to an
 * empty string, and GetData copies only that field out of the form properties into a new table.
 */
using System;
using System.Collections;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.appliance
{
	public class AddNamebasedIPForm :  FormTable
	{	
		protected override void OnInit(EventArgs e) 
		{
			TextBoxRow tBox1 = new TextBoxRow("ipaddress", _("MSGID_669"), FormTableFlags.Required);
			this.Rows.Add(tBox1);
		}	

		public void LoadData()
		{
			Hashtable h = new Hashtable();

			h.Add("ipaddress","");
			
			this.SetFormProperties(h);
		}

		public Hashtable GetData()
		{
			Hashtable h = new Hashtable();

			Hashtable configurationFile = (Hashtable) this.GetFormProperties();
			h["ipaddress"] = configurationFile["ipaddress"];

			return h;
		}
	}
}
