/*
 * Renders a centred banner when cached license usage counts exceed the licensed limits, or, for
 * administrators only, when the license expires within 14 days. UsageType selects which counts are
 * compared, and any other value, including the empty default, checks all of them. Usage comes from
 * the licensing library and is cached, so the same counts are reused across requests until the
 * cache entry expires. Administrators see a message that links to license management; other users
 * see a generic notice.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using Valbeto.Registration;

namespace CommunityServer.ControlPanel.Controls
{
	public class LicenseCheck : System.Web.UI.Control
	{
		/// <summary>
		/// Placeholder {0} is the message text, {1} the CSS class and {2} extra inline style
		/// appended after the centring rule.
		/// </summary>
		static string format = "<div class=\"{1}\" style=\"text-align: center;{2}\">{0}</div>";

		public string CssClass
		{
			get
			{
			    object cssClass = ViewState["CssClass"];
				if (cssClass != null)
					return (string)cssClass;

			    // With nothing stored in ViewState, the class is chosen per request: the error
			    // style for administrators and the warning style for everyone else.
			    return CSContext.Current.User.IsAdministrator ? "CommonLicenseMessageError" : "CommonLicenseMessageWarning";
			}
			set
			{
				ViewState["CssClass"] = value;
			}
		}

		public string Style
		{
			get
			{
				object style = ViewState["Style"];
				if (style != null)
					return (string)style;
				return "";
			}
			set
			{
				ViewState["Style"] = value;
			}
		}

		public string UsageType
		{
			get
			{
				object usageType = ViewState["UsageType"];
				if (usageType != null)
					return (string)usageType;
				return "";
			}
			set
			{
				ViewState["UsageType"] = value;
			}
		}

		/// <summary>
		/// The usage dictionary is cached under LicenseUsage for ten MinuteFactor units, so renders
		/// in that window share one licensing lookup and may show counts that are up to that old.
		/// </summary>
		IDictionary<string, int> GetUsage()
		{
			IDictionary<string, int> dict = CSCache.Get("LicenseUsage") as IDictionary<string, int>;
			if (dict == null)
			{
				dict = Valbeto.Registration.Licensing.GetLicenseUsage();
				CSCache.Insert("LicenseUsage", dict, CSCache.MinuteFactor * 10);
			}

			return dict;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Child output is written first, so the banner appears after it.
			base.Render (writer);

			IDictionary<string, int> usage = GetUsage();
			bool exceeded = false;
			switch (UsageType)
			{
				case "Forums":
					// Each test requires the key to be present, so a count missing from the usage
					// dictionary never counts as exceeded.
					if (usage.ContainsKey("NumberOfForums") && usage["NumberOfForums"] > Valbeto.Registration.Licensing.CommunityServer.NumberOfForums)
						exceeded = true;
					// Forum and blog pages also check mail gateway addresses against the gateway's
					// own limit.
					if (usage.ContainsKey("NumberOfAddresses") && usage["NumberOfAddresses"] > Valbeto.Registration.Licensing.MailGateway.MaxEmailAddresses)
						exceeded = true;
					break;
				case "Blogs":
					if (usage.ContainsKey("NumberOfBlogs") && usage["NumberOfBlogs"] > Valbeto.Registration.Licensing.CommunityServer.NumberOfBlogs)
						exceeded = true;
					if (usage.ContainsKey("NumberOfAddresses") && usage["NumberOfAddresses"] > Valbeto.Registration.Licensing.MailGateway.MaxEmailAddresses)
						exceeded = true;
					break;
				case "Galleries":
					if (usage.ContainsKey("NumberOfGalleries") && usage["NumberOfGalleries"] > Valbeto.Registration.Licensing.CommunityServer.NumberOfGalleries)
						exceeded = true;
					break;
				case "Hub":
					if (usage.ContainsKey("NumberOfGroups") && usage["NumberOfGroups"] > Valbeto.Registration.Licensing.CommunityServer.NumberOfGroups)
						exceeded = true;
					break;
				case "Mirrors":
					if (usage.ContainsKey("NumberOfContentMirrors") && usage["NumberOfContentMirrors"] > Valbeto.Registration.Licensing.CommunityServer.NumberOfContentMirrors)
						exceeded = true;
					break;
				// Covers the empty default and any unrecognised UsageType, checking every limit
				// the other cases check.
				default:
					if (usage.ContainsKey("NumberOfBlogs") && usage["NumberOfBlogs"] > Valbeto.Registration.Licensing.CommunityServer.NumberOfBlogs)
						exceeded = true;
					if (usage.ContainsKey("NumberOfForums") && usage["NumberOfForums"] > Valbeto.Registration.Licensing.CommunityServer.NumberOfForums)
						exceeded = true;
					if (usage.ContainsKey("NumberOfGalleries") && usage["NumberOfGalleries"] > Valbeto.Registration.Licensing.CommunityServer.NumberOfGalleries)
						exceeded = true;
					if (usage.ContainsKey("NumberOfGroups") && usage["NumberOfGroups"] > Valbeto.Registration.Licensing.CommunityServer.NumberOfGroups)
						exceeded = true;
					if (usage.ContainsKey("NumberOfContentMirrors") && usage["NumberOfContentMirrors"] > Valbeto.Registration.Licensing.CommunityServer.NumberOfContentMirrors)
						exceeded = true;
					if (usage.ContainsKey("NumberOfAddresses") && usage["NumberOfAddresses"] > Valbeto.Registration.Licensing.MailGateway.MaxEmailAddresses)
						exceeded = true;
					// User seats are compared only when the Evolution license is active.
					if (usage.ContainsKey("NumberOfUsers") && Valbeto.Registration.Licensing.Evolution.IsLicensed && usage["NumberOfUsers"] > Valbeto.Registration.Licensing.Evolution.NumberOfSeats)
						exceeded = true;
					break;
			}

			if (exceeded)
			{
				if (CSContext.Current.User.IsAdministrator)
				{
					// The admin message is formatted with the manage-licenses URL as its argument.
					writer.Write(format, string.Format(ResourceManager.GetString("CP_LicenseUsage_Admin", "ControlPanelResources.xml"), SiteUrls.Instance().ControlPanel_Tools_ManageLicenses), CssClass, Style);
				}
				else
				{
					writer.Write(format, ResourceManager.GetString("CP_LicenseUsage_NonAdmin", "ControlPanelResources.xml"), CssClass, Style);
				}
			}
			else if (Valbeto.Registration.Licensing.CommunityServer.HasExpiration && CSContext.Current.User.IsAdministrator)
			{
				//check to see if we are within 14 days of expiration
				TimeSpan ts = Valbeto.Registration.Licensing.CommunityServer.Expires.Subtract(DateTime.Now);
				// TimeSpan.Days truncates, so 14 days and 23 hours gives 14 and the notice is
				// shown, while 15 days does not.
				if(ts.Days<=14)
				{
					// Under one day, hours are shown instead; for example, 5 h 30 min gives "5
					// hour(s)". This notice always uses the warning class and ignores CssClass.
					if (ts < TimeSpan.FromDays(1))
						writer.Write(format, string.Format(ResourceManager.GetString("CP_LicenseUsage_Expiring", "ControlPanelResources.xml"), ts.Hours, "hour(s)"), "CommonLicenseMessageWarning", Style);
					else
						writer.Write(format, string.Format(ResourceManager.GetString("CP_LicenseUsage_Expiring", "ControlPanelResources.xml"), ts.Days, "day(s)"), "CommonLicenseMessageWarning", Style);
				}
			}
		}
	}
}
