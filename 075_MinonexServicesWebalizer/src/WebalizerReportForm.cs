/*
 * Form table with one fill-styled text area row named messageData, added in OnInit. LoadData
 * places the given string in that row, and because EncodeHtml is off, its markup is rendered as
 * HTML.
 */
using System;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using System.Collections;

namespace Minonex.Services.Webalizer
{
	public class WebalizerReportForm:FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			TextAreaRow row = new TextAreaRow ( "messageData", _("MSGID_WVH_22151875") );
			
			row.AddStyle = FormTableRowStyle.Fill;
			row.EncodeHtml = false;
			
			Rows.Add( row );
		}
		
		public void LoadData(String reportData)
		{
			Hashtable formData = new Hashtable();
			
			formData.Add( "messageData", reportData );

			SetFormProperties( formData );
		}
	}
}
