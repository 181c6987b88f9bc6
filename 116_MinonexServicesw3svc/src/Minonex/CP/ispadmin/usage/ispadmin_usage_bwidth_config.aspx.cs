/*
 * A form with one numeric field for a time interval in hours, plus a submit button. LoadData fills
 * it, and GetTimeInterval reads it back as an int.
 */
using System;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.usage
{
	public class BWidthConfigureForm : Minonex.Lib.UI.FormTable.FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			TextBoxRow timeInterval = new NumericRow("timeInterval", _("MSGID_WVH_382C8D47"));
			SubtitleRow subtitle = new SubtitleRow(_("MSGID_WVH_2EA0C2ED"));
			timeInterval.ExtraRightColumnText = " Hrs";
			Rows.Add(subtitle);
			Rows.Add(timeInterval);
			AddButton("submit", _("MSGID_WVH_22D569E5"), true);
		}

		public void LoadData(int timeInterval)
		{
			System.Collections.Hashtable ht = new System.Collections.Hashtable();
			ht.Add("timeInterval", timeInterval);
			SetFormProperties(ht);
		}

		public int GetTimeInterval()
		{
			System.Collections.Hashtable ht = (System.Collections.Hashtable) GetFormProperties();
			// The value goes through ToString and then Convert.ToInt32, so text that is not a
			// whole number throws FormatException.
			return Convert.ToInt32(ht["timeInterval"].ToString());
		}
	}

}
