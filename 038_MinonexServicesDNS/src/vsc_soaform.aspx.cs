/*
 * Form for a zone's SOA values that converts between an SOARecord and the form's property list and
 * checks the values when reading them back. OnInit adds one row per field and hides the serial
 * number in edit mode. mapFromSOARecord and mapToSOARecord use the same keys as the row names.
 * Every check failure is raised as DNSGenericException, which the editing page shows as an error.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.WVH;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// Form for a zone's SOA record
	/// </summary>
	public class SOAForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			NumericRow snr = new NumericRow("SerialNumber", _("MSGID_DNS_38A77C88"));
			snr.Unit = Units.None;
			// The serial is hidden while editing, yet mapToSOARecord still reads it from the
			// properties.
			snr.EditStyle = FormTableRowStyle.HIDDEN;
			this.Rows.Add(snr);
			this.Rows.Add(new TextBoxRow("AdminEmail", _("MSGID_DNS_54847C6")));
			// Refresh and retry are entered in minutes, expire in days and the minimum TTL in
			// seconds, and the limits in mapToSOARecord apply to these units.
			NumericRow ri = new NumericRow("RefreshInterval", _("MSGID_DNS_2D3F5313"));
			ri.Unit = Units.Minute;
			this.Rows.Add(ri);
			NumericRow rti = new NumericRow("RetryInterval", _("MSGID_DNS_1875BF51"));
			rti.Unit = Units.Minute;
			this.Rows.Add(rti);
			NumericRow ei = new NumericRow("ExpireInterval", _("MSGID_DNS_CE0E1C5"));
			ei.Unit = Units.Day;
			this.Rows.Add(ei);
			NumericRow mttl = new NumericRow("MinimumTTL", _("MSGID_DNS_2E616E77"));
			mttl.Unit = Units.Second;
			this.Rows.Add(mttl);
		}
		
		public void LoadForm(SOARecord info)
		{
			System.Collections.SortedList prop = this.mapFromSOARecord(info);
			this.SetFormProperties(prop);
		}

		public System.Collections.SortedList mapFromSOARecord(SOARecord info)
		{
			System.Collections.SortedList prop = new System.Collections.SortedList();

			prop["SerialNumber"] = info.SerialNumber;
			prop["AdminEmail"] = info.AdminEmail;
			prop["RefreshInterval"] = info.RefreshInterval;
			prop["RetryInterval"] = info.RetryInterval;
			prop["ExpireInterval"] = info.ExpireInterval;
			prop["MinimumTTL"] = info.MinimumTTL;
			
			return prop;
		}

		public SOARecord mapToSOARecord()
		{
			System.Collections.IDictionary prop = this.GetFormProperties();

			return this.mapToSOARecord(prop);
		}

		public SOARecord mapToSOARecord(System.Collections.IDictionary prop)
		{
			SOARecord info = new SOARecord();

			info.SerialNumber = Convert.ToInt32(prop["SerialNumber"]);
			info.AdminEmail = (String)prop["AdminEmail"];

			// The responsible-person value is checked as a dotted name: it may not start or end
			// with a period, and no label may exceed 63 characters, the DNS label limit. For
			// example, "admin.example.com" passes, and ".admin" fails.
			if (((String)prop["AdminEmail"]).StartsWith(".")||((String)prop["AdminEmail"]).EndsWith("."))
			{
				throw new DNSGenericException("Responsible person cannot start or end with period(.)");	
			}
			String[] a = ((String)prop["AdminEmail"]).Split('.');
			foreach (String b in a)
			{
				if (b.Length > 63)
				{
					throw new DNSGenericException("Responsible person cannot have more than 63 characters between two periods(.)");	
				}
			}
			// Each catch turns both the range error and a failed conversion (non-numeric text, or
			// a value outside Int32) into the same message.
			try
			{
				if (Convert.ToInt32(prop["RefreshInterval"]) > 71582759)
				{
					throw new DNSGenericException("Refresh Interval cannot be greater than 71582759");	
				}
				info.RefreshInterval = Convert.ToInt32(prop["RefreshInterval"]);
			}
			catch
			{
				throw new DNSGenericException("Refresh Interval cannot be greater than 71582759");	
			}
			try
			{
				if (Convert.ToInt32(prop["RetryInterval"]) > 71582759)
				{
					throw new DNSGenericException("Retry Interval cannot be greater than 71582759");	
				}
				info.RetryInterval = Convert.ToInt32(prop["RetryInterval"]);
			}
			catch
			{
				throw new DNSGenericException("Retry Interval cannot be greater than 71582759");	
			}
			try
			{
				if (Convert.ToInt32(prop["ExpireInterval"]) > 49710)
				{
					throw new DNSGenericException("Expire Interval cannot be greater than 49710");	
				}
				info.ExpireInterval = Convert.ToInt32(prop["ExpireInterval"]);	
			}
			catch
			{
				throw new DNSGenericException("Expire Interval cannot be greater than 49710");	
			}
			try
			{
				// The TTL is converted as Int64 so that values up to 4294967295, the unsigned
				// 32-bit maximum, can be compared without overflowing Int32.
				if (Convert.ToInt64(prop["MinimumTTL"]) > 4294967295)
				{
					throw new DNSGenericException("Minimum time to live should be 0-4294967295 number");	
				}
				info.MinimumTTL = Convert.ToInt64(prop["MinimumTTL"]);	
			}
			catch
			{
				throw new DNSGenericException("Minimum time to live should be 0-4294967295 number");	
			}
			return info;
		}
		
	}
}
