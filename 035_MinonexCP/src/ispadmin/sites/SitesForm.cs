/*
 * Shows an organization's names and contact details as text rows and fills them from a SiteInfo;
 * the short name row appears only when short names are in use.
 */
using System.Collections;
using Minonex.WVH;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.sites
{
	/// <summary>An organization's data (names and contact), as its overview and the add wizard's summary show it.</summary>
	public class SitesForm : FormTable
	{
		public SitesForm()
		{
			Rows.Add(new TextBoxRow("displayname", _("MSGID_1146")));
			Rows.Add(new TextBoxRow("name", _("MSGID_137")));
			if (Globals.HasShortName)
				Rows.Add(new TextBoxRow("shortname", _("MSGID_1A2BEF42")));
			Rows.Add(new TextBoxRow("contact_name", _("MSGID_1035")));
			Rows.Add(new TextBoxRow("contact_email", _("MSGID_584")));
			Rows.Add(new TextBoxRow("contact_phone", _("MSGID_943")));
		}

		public void LoadForm(SiteInfo info)
		{
			Hashtable values = new Hashtable();
			// Keys match the row names added in the constructor. The short name is set even when
			// no short name row was added.
			values["displayname"] = info.Site.DisplayName;
			values["name"] = info.Site.Name;
			values["shortname"] = info.Site.ShortName;
			values["contact_name"] = info.Site.ContactName;
			values["contact_email"] = info.Site.ContactEmail;
			values["contact_phone"] = info.Site.ContactPhone;
			SetFormProperties(values);
		}
	}
}
