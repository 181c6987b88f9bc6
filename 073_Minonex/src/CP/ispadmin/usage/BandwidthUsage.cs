/*
 * Shows a reseller's usage as five rows labelled in Gb: HTTP in, HTTP out, FTP in, FTP out and
 * total. LoadData turns the usage dictionary into row values, writing each number as a
 * fifteen-decimal string. It computes the total itself instead of reading it from the data.
 */
namespace Minonex.CP.ispadmin.usage
{
	using System;
	using System.Collections;
	using Minonex.Lib;
	using Minonex.Lib.WVH;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.I18N;
	

	/// <summary>
	/// Displays bandwidth usage of a reseller
	/// </summary>
	public class BandwidthUsage  : FormTable
	{
		protected override void OnInit(EventArgs e) 
		{
			// create table row objects and add them to the table
			TextBoxRow httpin = new TextBoxRow("httpin", this._("MSGID_WVH_590EC6D"));
			httpin.ExtraRightColumnText = " Gb";
			Rows.Add(httpin);

			TextBoxRow httpout = new TextBoxRow("httpout", this._("MSGID_WVH_18EB8F44"));
			httpout.ExtraRightColumnText = " Gb";
			Rows.Add(httpout);

			TextBoxRow ftpin = new TextBoxRow("ftpin", this._("MSGID_WVH_27B73FA0"));
			ftpin.ExtraRightColumnText = " Gb";
			Rows.Add(ftpin);

			TextBoxRow ftpout = new TextBoxRow("ftpout", this._("MSGID_WVH_1D59E918"));
			ftpout.ExtraRightColumnText = " Gb";
			Rows.Add(ftpout);

			TextBoxRow totalusage = new TextBoxRow("totalusage", this._("MSGID_WVH_5414BA3"));
			totalusage.ExtraRightColumnText = " Gb";
			Rows.Add(totalusage);
		}

		public void LoadData(EDictionary usage)
		{
			Hashtable values = new Hashtable();
			// loads data into rows ....
			if(usage == null || usage.Keys.Count == 0)
			{
				// With a null or empty dictionary, every row key and both time-interval keys are
				// set to zero.
				values["timeintervalw3svc"] = 0;
				values["timeintervalmsftpsvc"] = 0;
				values["httpin"] = 0;
				values["httpout"] = 0;
				values["ftpin"] = 0;
				values["ftpout"] = 0;
				values["totalusage"] = 0;
				
			}
			else
			{
				// Each key becomes a form value, even keys that no row displays, and each key's
				// value is also added to the running total.
				foreach(string key in usage.Keys)
				{
				
					double usageKBytes=System.Convert.ToDouble((usage[key]).ToString());
					values[key]=(usageKBytes).ToString("F15");
					// The total starts as the first value's string and becomes a double from the
					// second key on. Both forms convert back through ToString before the next
					// addition.
					if(values["totalusage"] != null)
					{
						values["totalusage"] = System.Convert.ToDouble((values["totalusage"]).ToString()) + System.Convert.ToDouble((usage[key]).ToString());
					}
					else
					{
						double usagekb=System.Convert.ToDouble(((usage[key]).ToString()));
						values["totalusage"] = (usagekb).ToString("F15");
					}

				}
				// The two time-interval entries were summed along with the traffic values, so they
				// are taken out here, read straight from usage. Example: httpin 2, httpout 3,
				// timeintervalw3svc 10 and timeintervalmsftpsvc 5 sum to 20, leaving 5.
				values["totalusage"] = System.Convert.ToDouble((values["totalusage"]).ToString())-
					(System.Convert.ToDouble((usage["timeintervalw3svc"]).ToString()) + System.Convert.ToDouble((usage["timeintervalmsftpsvc"]).ToString()));
				{
					double tolaldata=System.Convert.ToDouble((values["totalusage"]).ToString());
					values["totalusage"] = (tolaldata).ToString("F15");
				}
			}
			SetFormProperties(values);
		}


	}
}
