/*
 * Builds the date-range form used when collecting one reseller's bandwidth data. OnInit adds a
 * subtitle, from and to date boxes hinted mm/dd/yyyy, and a submit button. It also fetches the
 * reseller list. The page seeds the fields through LoadData and reads them back through the
 * getters once submit fires.
 */
namespace Minonex.CP.ispadmin.usage
{
	using System;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.I18N;
	using Minonex.Lib.WVH;
	using Minonex.Utility.PathMask;
	using Minonex.WVH;
	using System.Collections;
	using System.Web.UI.WebControls;

	/// <summary>
	/// Date range form for collecting bandwidth data of a reseller
	/// </summary>
	public class BandwidthForm  : FormTable
	{
		///<value>Resellers summary</value>
		protected ResellerDataList Resellers;

		
		/// <summary>
		/// Returns the first reseller whose Name, converted to a string, compares equal to
		/// resellerID, or null when none does. If the fetch in OnInit failed, Resellers is null and
		/// the loop cannot run.
		/// </summary>
		public ResellerData GetResellerData(string resellerID)
		{
			foreach(ResellerData resellerData in Resellers.resellers)
			{
				if (Convert.ToString(resellerData.Name).CompareTo(resellerID) == 0)
				{
					return resellerData;
				}
			}
			return null;
		}

		protected override void OnInit(EventArgs e)
		{
			SubtitleRow lable = new SubtitleRow(this._("MSGID_WVH_2A475D84")); ;
			Rows.Add(lable);

			TextBoxRow from = new TextBoxRow("fromDate", this._("MSGID_WVH_363A4B57"));
			from.ExtraRightColumnText = " mm/dd/yyyy";
			Rows.Add(from);

			TextBoxRow to = new TextBoxRow("toDate", this._("MSGID_WVH_23BEB5BF"));
			to.ExtraRightColumnText = " mm/dd/yyyy";
			Rows.Add(to);

			// The command name "submit" is the one the page's click handler switches on.
			AddButton("submit", this._("MSGID_WVH_649CA83"), true);

			//----------------------------------------------
			// Get the Resellers
			//----------------------------------------------

			try 
			{
				Resellers = ((IProvEngine)ConnectionManager.CurrentProvEngine()).GetResellerDataList(null);

			}
			catch (System.Exception ex) 
			{
				// On failure the message goes to the session key "errorMessage" instead of being
				// thrown, so the form still builds and Resellers stays unset.
				string errorMessage = this._("MSGID_WVH_22C594C7") + ex.Message;
				ErrorHandler error = new ErrorHandler(Severity.SEVERE, errorMessage, ex);
				Context.Session["errorMessage"] = error.getMessage();
			}
		}

		public void LoadData(string resellerName, string fromDate, string toDate)
		{
			// loads data into rows ....
			
			
			Hashtable values = new Hashtable();
			
			values.Add("Reseller", resellerName);
					
		
			values.Add("fromDate", fromDate);
			values.Add("toDate", toDate);
			SetFormProperties(values);
		}
		public string GetFromDate()
		{
			Hashtable toBeDsiplayedValues = (Hashtable) GetFormProperties();
			return (string)toBeDsiplayedValues["fromDate"];
		}
		public string GetToDate()
		{
			Hashtable toBeDsiplayedValues = (Hashtable) GetFormProperties();
			return (string)toBeDsiplayedValues["toDate"];
		}
		public string GetReseller()
		{
			IDictionary gotValues = GetFormProperties();
			// ToString is called directly on the entry, so the "Reseller" entry must be present in
			// the form properties.
			return gotValues["Reseller"].ToString();
		}


		}
}
