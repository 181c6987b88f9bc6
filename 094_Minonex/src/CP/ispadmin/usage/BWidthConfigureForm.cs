/*
 * Form table with a subtitle, one numeric row for the sampling interval labelled in hours, and a
 * submit button. LoadData and GetTimeInterval move the value in and out under the key
 * timeInterval.
 */
using System;
using System.Web;
using Minonex.Lib.UI.FormTable;
using System.Collections;

namespace Minonex.CP.ispadmin.usage
{

	/// <summary>
	/// Form for configuring the bandwidth sampling interval.
	/// </summary>
	public class BWidthConfigureForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			SubtitleRow titleRow = new SubtitleRow(_("MSGID_WVH_25E95003"));
			NumericRow numericRow = new NumericRow("timeInterval", _("MSGID_WVH_382C8D47"));
			numericRow.ExtraRightColumnText = " Hrs";
			Rows.Add(titleRow);
			Rows.Add(numericRow);

			AddButton("submit",_("MSGID_WVH_22D569E5"),true);
		}

		public void LoadData(int timeInterval)
		{
			Hashtable formData = new Hashtable();
			formData.Add("timeInterval", timeInterval);
						
			SetFormProperties(formData);
		}

		public int GetTimeInterval() 
		{
			Hashtable formData = (Hashtable) GetFormProperties();

			// Converts through a string, so a non-numeric entry throws FormatException for the
			// calling page to handle.
			return Convert.ToInt32(formData["timeInterval"].ToString());
			
		}
		
	}
}
