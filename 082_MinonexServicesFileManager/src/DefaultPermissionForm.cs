/*
 * A one-row form showing a read-only text message; Showhelp picks either apply and cancel buttons
 * or a single done button, and the owning page fills the text through LoadData.
 */
using System;
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using System.Collections;

namespace Minonex.Services.FileManager
{
	/// <summary>
	/// Summary description for DefaultPermissionForm.
	/// </summary>
	public class DefaultPermissionForm : FormTable
	{
		/// <summary>
		/// Defaults to true, so the form offers apply and cancel unless a caller sets it false.
		/// </summary>
		private bool _showhelp = true;
		public bool Showhelp
		{
			get { return _showhelp; }
			set { _showhelp =value; }
		}

		protected override void OnInit(EventArgs e)
		{
			// The row name "messageData" must match the key used in LoadData, or the loaded text
			// will not reach this row.
			TextAreaRow mReturnMessage = new TextAreaRow("messageData",_("MSGID_WVH_27FE0770"));
			mReturnMessage.AddStyle=FormTableRowStyle.PLAIN_TEXT;
			Rows.Add(mReturnMessage);
		}

		public void LoadData(string text)
		{
			Hashtable Table = new Hashtable();
			Table.Add("messageData",text);
			this.SetFormProperties(Table);
		}

		protected override void RenderButtons(System.Web.UI.WebControls.Table table)
		{
			if (Showhelp == true)
			{
				AddButton("apply",  _("MSGID_WVH_14BC89E6"), false);
				AddButton("cancel", _("MSGID_WVH_32BFF32D"), false);
			}
			else {
				AddButton("done",  _("MSGID_WVH_326DFE57"), false);
			}
			base.RenderButtons (table);            
		}
	}
}
