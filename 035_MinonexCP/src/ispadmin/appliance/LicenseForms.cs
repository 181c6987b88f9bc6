using System;
using System.Collections;
using Minonex.WVH;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>The panel's licence as the engine reports it: the installation, the dates, the grace period and the add-ons.</summary>
	public class ViewLicenseForm : FormTable
	{
		public ViewLicenseForm()
		{
			Mode = FormTableMode.View;
			Rows.Add(new TextBoxRow("version", _("MSGID_1C2AC7B")));
			Rows.Add(new TextBoxRow("host", _("MSGID_681")));
			Rows.Add(new TextBoxRow("ip", _("MSGID_669")));
			Rows.Add(new TextBoxRow("mac", _("MAC address")));
			Rows.Add(new TextBoxRow("activation", _("activation date")));
			Rows.Add(new TextBoxRow("expiry", _("expiry date")));
			Rows.Add(new TextBoxRow("grace", _("grace period")));
		}

		public void LoadData(License license)
		{
			Hashtable values = new Hashtable();
			values["version"] = license.ProductVersion;
			values["host"] = license.HostName;
			values["ip"] = license.IPAddress;
			values["mac"] = license.MACAddress;
			values["activation"] = license.ActivationDate;
			values["expiry"] = license.ExpiryDate;
			values["grace"] = license.IsGracePeriod ? GracePeriodInfo.DaysLeft(license).ToString() : "";
			SetFormProperties(values);
		}
	}

	/// <summary>
	/// The notice a login in the licence's grace period gets: the days left; its buttons raise "continue"
	/// (into the panel) and "licensekey" (to enter the licence key).
	/// </summary>
	public class GracePeriodInfo : FormTable
	{
		public GracePeriodInfo()
		{
			Mode = FormTableMode.View;
			Rows.Add(new TextBoxRow("daysleft", _("days left in the grace period")));
			AddButton("continue", _("Continue"), false);
			AddButton("licensekey", _("Enter the license key"), false);
		}

		/// <summary>Days from now to the end of the grace period (ActivationDate + GracePeriod days); 0 once it is over.</summary>
		public static int DaysLeft(License license)
		{
			DateTime start;
			if (!DateTime.TryParse(license.ActivationDate, out start))
				return 0;
			return Math.Max(0, (int)Math.Ceiling((start.AddDays(license.GracePeriod) - DateTime.Now).TotalDays));
		}

		public void LoadData()
		{
			License license = ConnectionManager.CurrentProvEngine().GetLicenseInformation();
			Hashtable values = new Hashtable();
			values["daysleft"] = DaysLeft(license).ToString();
			SetFormProperties(values);
		}
	}
}
