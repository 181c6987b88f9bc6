/*
 * A read-only form of a site. The constructor adds name and contact rows and one row for each
 * service in the array it is given. LoadForm fills those rows from the SiteInfo, matching each
 * service by "service" plus its integer id, and then appends a section for the site's own
 * settings.
 */
namespace Minonex.CP.siteadmin
{
	using System.Collections;
	using Minonex.WVH;
	using Minonex.Lib.WVH;
	using Minonex.Lib.UI.FormTable;

	/// <summary>A site's configuration at a glance: its names and contact, its services (on or off) and its own settings.</summary>
	public class SiteSummaryOverviewForm : FormTable
	{
		public SiteSummaryOverviewForm(VirtualServiceInfo[] services)
		{
			Mode = FormTableMode.View;
			HasButtons = false;
			Rows.Add(new TextBoxRow("name", _("MSGID_137")));
			Rows.Add(new TextBoxRow("displayname", _("MSGID_1146")));
			Rows.Add(new TextBoxRow("contact_name", _("MSGID_1035")));
			Rows.Add(new TextBoxRow("contact_email", _("MSGID_584")));
			Rows.Add(new TextBoxRow("contact_phone", _("MSGID_943")));
			// A null or empty array adds neither the services subtitle nor any service rows.
			if (services != null && services.Length > 0)
			{
				Rows.Add(new SubtitleRow(_("MSGID_23")));
				foreach (VirtualServiceInfo service in services)
					Rows.Add(new TextBoxRow("service" + service.ServiceID.ID, _(service.VirtualService.ServiceDisplayName)));
			}
		}

		public void LoadForm(SiteInfo site, EDictionary settings)
		{
			Hashtable values = new Hashtable();
			values["name"] = site.Site.Name;
			values["displayname"] = site.Site.DisplayName;
			values["contact_name"] = site.Site.ContactName;
			values["contact_email"] = site.Site.ContactEmail;
			values["contact_phone"] = site.Site.ContactPhone;
			// Each service shows On or Off, translated, from its current status.
			if (site.Services != null)
				foreach (VirtualServiceInfo service in site.Services)
					values["service" + service.ServiceID.ID] = _(service.VirtualService.CurrentStatus ? "On" : "Off");
			SetFormProperties(values);
			// Setting rows are added while loading, so they come after the services; null or empty
			// settings add no section.
			if (settings != null && settings.Count > 0)
			{
				Rows.Add(new SubtitleRow(_("Settings")));
				Hashtable settingValues = new Hashtable();
				// Each setting gets a row "setting:KEY" labelled with its translated key and shows
				// its value as text; for example, key quota with value 100 gives row
				// "setting:quota" showing "100".
				foreach (DictionaryEntry e in (Hashtable)settings)
				{
					Rows.Add(new TextBoxRow("setting:" + e.Key, Key(e.Key)));
					settingValues["setting:" + e.Key] = System.Convert.ToString(e.Value);
				}
				// A second call passes only the setting values, for the rows just added.
				SetFormProperties(settingValues);
			}
		}

		private string Key(object key)
		{
			return _(System.Convert.ToString(key));
		}
	}
}
