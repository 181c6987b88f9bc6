/*
 * Builds a read-only overview of a mail domain's settings: a user count, one checkbox row per
 * feature switch, and a web-access URL row when web access is on. OnInit lays out the rows, and
 * LoadForm fills them by key from the same config through SetFormProperties.
 */
namespace Minonex.Services.mail 
{
	using System;
	using System.Web;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.Lib.UI.FormTable;
	using System.Collections;
	using Minonex.CP.Lib;
	
    
	public class maildomainOverviewForm : FormTable 
	{
		/// <summary>
		/// Read both when the rows are laid out and when they are filled, so the URL row and its
		/// value appear or are left out together.
		/// </summary>
		private mailVSCConfig vscconfig;

		public maildomainOverviewForm (mailVSCConfig config)
		{
			vscconfig = config;
		}

		protected override void OnInit (EventArgs e)
		{
			this.Rows.Add (new SubtitleRow (_("MSGID_MAIL_3234406")));
			
			// Labeled with the MaxUsers key, but LoadForm fills it with CurrentUsersCount.
			InfiniteNumericRow row0 = new InfiniteNumericRow ("MaxUsers", _("MSGID_MAIL_32820457"));
			row0.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add(row0);

			this.Rows.Add (new SubtitleRow (_("MSGID_MAIL_27EA78A6")));
			
			// Each checkbox row takes its icon path from the login-level data; a missing IconPath
			// entry would fail at ToString.
			CheckBoxRow row = new CheckBoxRow ("EnableMailingLists", _("MSGID_MAIL_1C17AC44"), Globals.LoginLevelData["IconPath"].ToString ());
			row.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add (row);
			
			CheckBoxRow row1 = new CheckBoxRow ("EnableDomainAliases", _("MSGID_MAIL_EFF6097"), Globals.LoginLevelData["IconPath"].ToString ());
			row1.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add (row1);

			CheckBoxRow row2 = new CheckBoxRow ("EnableDistributionLists", _("MSGID_MAIL_7726AD4"), Globals.LoginLevelData["IconPath"].ToString ());
			row2.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add (row2);

			CheckBoxRow row3 = new CheckBoxRow ("EnableSpamFilters", _("MSGID_MAIL_327D5C40"), Globals.LoginLevelData["IconPath"].ToString ());
			row3.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add (row3);



			CheckBoxRow row4 = new CheckBoxRow ("EnableUserAliases", _("MSGID_MAIL_3296818D"), Globals.LoginLevelData["IconPath"].ToString ());
			row4.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add (row4);

			CheckBoxRow row5 = new CheckBoxRow ("EnableForwards", _("MSGID_MAIL_BED574F"), Globals.LoginLevelData["IconPath"].ToString ());
			row5.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add (row5);

			CheckBoxRow row6 = new CheckBoxRow ("EnableAutoresponders", _("MSGID_MAIL_F24A155"), Globals.LoginLevelData["IconPath"].ToString ());
			row6.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add (row6);

			CheckBoxRow row7 = new CheckBoxRow ("EnableWebAccess", _("MSGID_MAIL_E3C43E6"), Globals.LoginLevelData["IconPath"].ToString ());
			row7.EditStyle = FormTableRowStyle.Normal;
			this.Rows.Add (row7);
			
			// The URL row is added only when web access is on, which matches the URL key that
			// LoadForm adds under the same condition.
			if (vscconfig.EnableWebAccess) 
			{
				TextBoxRow row8 = new TextBoxRow ("URL", _("MSGID_MAIL_34E31A17"));
				row8.EditStyle = FormTableRowStyle.Normal;
				// Encoding is off because LoadForm passes an already-built link whose parts it
				// encodes itself; encoding it again would show the markup as text.
				row8.EncodeHtml = false;
				this.Rows.Add (row8);
			}
			
			// The form only displays values, so it has no buttons.
			HasButtons = false;
		}

		/// <summary>
		/// Each key must match the name of a row built in OnInit. The url is used only when web
		/// access is on.
		/// </summary>
		public void LoadForm (string url)
		{
			SortedList s = new SortedList ();
			s.Add ("MaxUsers",vscconfig.CurrentUsersCount );
			s.Add ("EnableMailingLists", vscconfig.EnableMailingLists);
			s.Add ("EnableDomainAliases", vscconfig.EnableDomainAliases);
			s.Add ("EnableDistributionLists", vscconfig.EnableDistributionLists);
			s.Add ("EnableSpamFilters", vscconfig.EnableSpamFilters);
			s.Add ("EnableUserAliases", vscconfig.EnableUserAliases);
			s.Add ("EnableForwards", vscconfig.EnableForwards);
			s.Add ("EnableAutoresponders", vscconfig.EnableAutoresponders);
			s.Add ("EnableWebAccess", vscconfig.EnableWebAccess);
			
			if (vscconfig.EnableWebAccess) 
			{
				// The address is attribute-encoded in href and HTML-encoded in the link text, so a
				// value containing & appears as &amp; in both places.
				s.Add ("URL", "<a href=\"" + HttpUtility.HtmlAttributeEncode (url) + "\" target=new><u>" + HttpUtility.HtmlEncode (url) + "</u></a>");
			}
			
			SetFormProperties (s);
		}
	}
	
}
