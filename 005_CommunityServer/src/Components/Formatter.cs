using System;
using System.Text;
using System.Text.RegularExpressions;

namespace CommunityServer.Components
{
	/// <summary>
	/// Text formatting helpers for display.
	/// </summary>
	public sealed class Formatter
	{
		private static readonly Regex tagRegex = new Regex("<[^>]*>", RegexOptions.Compiled | RegexOptions.Singleline);
		private static readonly Regex blockRegex = new Regex("<(script|style)[^>]*>.*?</\\1\\s*>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
		private static readonly Regex spaceRegex = new Regex("\\s+", RegexOptions.Compiled);

		private Formatter()
		{
		}

		/// <summary>
		/// The text without markup (scripts and styles with their content), white space collapsed.
		/// </summary>
		public static string RemoveHtml(string html)
		{
			if (html == null)
				return string.Empty;
			string text = blockRegex.Replace(html, " ");
			text = tagRegex.Replace(text, " ");
			return spaceRegex.Replace(text, " ").Trim();
		}

		/// <summary>
		/// As RemoveHtml, cut to at most maxLength characters (at the last word boundary when there is
		/// one); a maxLength of 0 or less does not cut.
		/// </summary>
		public static string RemoveHtml(string html, int maxLength)
		{
			string text = RemoveHtml(html);
			if (maxLength <= 0 || text.Length <= maxLength)
				return text;

			string cut = text.Substring(0, maxLength);
			int space = cut.LastIndexOf(' ');
			return space > 0 ? cut.Substring(0, space) : cut;
		}

		/// <summary>
		/// The text cut to at most length characters, ending in "..." when it was cut.
		/// </summary>
		public static string MaxLength(string text, int length)
		{
			if (text == null || length <= 0 || text.Length <= length)
				return text;
			if (length <= 3)
				return text.Substring(0, length);
			return text.Substring(0, length - 3) + "...";
		}

		/// <summary>
		/// As MaxLength, for titles: the cut is measured on the text without markup.
		/// </summary>
		public static string CheckStringLength(string text, int length)
		{
			return MaxLength(RemoveHtml(text), length);
		}

		/// <summary>
		/// A byte count as B, KB, MB or GB with one decimal for the larger units.
		/// </summary>
		public static string FormatDataSize(long bytes)
		{
			if (bytes < 1024)
				return bytes.ToString() + " B";
			double size = bytes / 1024.0;
			if (size < 1024)
				return size.ToString("0.0") + " KB";
			size /= 1024;
			if (size < 1024)
				return size.ToString("0.0") + " MB";
			return (size / 1024).ToString("0.0") + " GB";
		}

		public static string FormatNumber(int number)
		{
			return number.ToString("N0");
		}

		/// <summary>
		/// With up to two decimals (e.g. a rating average).
		/// </summary>
		public static string FormatNumber(double number)
		{
			return number.ToString("#,##0.##");
		}

		/// <summary>
		/// "Yes" or "No" in the user's language.
		/// </summary>
		public static string FormatBoolean(bool value)
		{
			string text = ResourceManager.GetString(value ? "Yes" : "No");
			return Globals.IsNullorEmpty(text) ? (value ? "Yes" : "No") : text;
		}

		/// <summary>
		/// The image of the emoticon with the id (see Smilies), or an empty string when there is none.
		/// </summary>
		public static string GetEmotionMarkup(int emoticonID)
		{
			if (emoticonID <= 0)
				return string.Empty;
			Smiley smiley = Smilies.GetSmiley(emoticonID);
			if (smiley == null)
				return string.Empty;
			return string.Format("<img src=\"{0}/{1}\" alt=\"{2}\" title=\"{2}\" border=\"0\" />", Globals.ApplicationPath, Globals.HtmlEncode(smiley.SmileyUrl), Globals.HtmlEncode(smiley.SmileyText));
		}

		/// <summary>
		/// Makes the site-relative links and images of the text (href="/..." and src="/...")
		/// absolute with the host path (e.g. "http://example.com").
		/// </summary>
		public static string ConvertLocalUrls(string text, string hostPath)
		{
			if (Globals.IsNullorEmpty(text))
				return text;
			hostPath = (hostPath ?? string.Empty).TrimEnd('/');
			text = CSRegex.ConvertLocalHrefRegex().Replace(text, "href=\"" + hostPath + "/");
			return CSRegex.ConvertLocalSrcRegex().Replace(text, "src=\"" + hostPath + "/");
		}

		/// <summary>
		/// IRC style "/me" lines of a formatted body (after "&gt;" or at a line start) become
		/// "* username ..." in an IrcMe span.
		/// </summary>
		public static string FormatIrcCommands(string formattedBody, string username)
		{
			if (Globals.IsNullorEmpty(formattedBody))
				return formattedBody;

			string name = Globals.HtmlEncode(username);
			formattedBody = CSRegex.FormatIRC01Regex().Replace(formattedBody, delegate(Match m)
			{
				string opening = m.Groups[1].Value.Substring(0, m.Groups[1].Value.Length - 3);
				return opening + "<span class=\"IrcMe\">* " + name + m.Groups[2].Value + "</span>" + m.Groups[3].Value;
			});
			return CSRegex.FormatIRC02Regex().Replace(formattedBody, delegate(Match m)
			{
				return "\n<span class=\"IrcMe\">* " + name + m.Groups[2].Value + "</span>" + m.Groups[3].Value;
			});
		}

		public static string FormatDate(DateTime date, bool showTime)
		{
			return FormatDate(date, showTime, true);
		}

		/// <summary>
		/// The date in the user's date format (else the site's), with the site's time format when
		/// showTime; with convertToUserTime it is first moved into the user's time zone (pass false
		/// for values that already are user time).
		/// </summary>
		public static string FormatDate(DateTime date, bool showTime, bool convertToUserTime)
		{
			CSContext context = CSContext.Current;
			User user = context.User;
			if (convertToUserTime && user != null)
				date = user.GetTimezone(date);

			string format = (user != null && !Globals.IsNullorEmpty(user.Profile.DateFormat)) ? user.Profile.DateFormat : context.SiteSettings.DateFormat;
			if (showTime)
				format += " " + context.SiteSettings.TimeFormat;
			return date.ToString(format);
		}

		/// <summary>
		/// The time of day in the site's time format, in the user's time zone.
		/// </summary>
		public static string FormatTime(DateTime date)
		{
			CSContext context = CSContext.Current;
			if (context.User != null)
				date = context.User.GetTimezone(date);
			return date.ToString(context.SiteSettings.TimeFormat);
		}

		/// <summary>
		/// Edit notes as they are shown: the text encoded, line breaks kept.
		/// </summary>
		public static string EditNotes(string notes)
		{
			if (notes == null)
				return string.Empty;
			return Globals.HtmlEncode(notes).Replace("\r\n", "\n").Replace("\n", "<br />");
		}

		/// <summary>
		/// The post's points when the site shows them to the current user (point system on and
		/// PointsPostDisplayLevel: everyone, or administrators and moderators); else empty.
		/// ignorePermissions shows them whatever the settings.
		/// </summary>
		public static string PostPoints(Post post, bool ignorePermissions)
		{
			if (!ignorePermissions)
			{
				CSContext context = CSContext.Current;
				SiteSettings settings = context.SiteSettings;
				if (!settings.EnablePointSystem || !IsShown(settings.PointsPostDisplayLevel, context.User))
					return string.Empty;
			}
			return post.Points.ToString();
		}

		/// <summary>
		/// The address the post was made from when the site shows it (DisplayPostIP, and to
		/// administrators and moderators only when DisplayPostIPAdminsModeratorsOnly); else empty.
		/// </summary>
		public static string PostIPAddress(Post post, bool ignorePermissions)
		{
			if (!ignorePermissions)
			{
				CSContext context = CSContext.Current;
				SiteSettings settings = context.SiteSettings;
				if (!settings.DisplayPostIP)
					return string.Empty;
				if (settings.DisplayPostIPAdminsModeratorsOnly && !IsShown(DisplayLevel.AdministratorsAndModerators, context.User))
					return string.Empty;
			}
			return post.UserHostAddress ?? string.Empty;
		}

		private static bool IsShown(DisplayLevel level, User user)
		{
			switch (level)
			{
				case DisplayLevel.Everyone:
					return true;
				case DisplayLevel.AdministratorsAndModerators:
					return user != null && (user.IsAdministrator || user.IsModerator);
				default:
					return false;
			}
		}

		/// <summary>
		/// The rank whose post count range holds totalPosts: its icon (asPicture, when it has one)
		/// or its name; empty when no rank fits.
		/// </summary>
		public static string FormatUserRank(int totalPosts, bool asPicture, System.Collections.ArrayList ranks)
		{
			if (ranks == null)
				return string.Empty;

			foreach (Rank rank in ranks)
			{
				if (totalPosts < rank.PostingCountMinimum || totalPosts > rank.PostingCountMaximum)
					continue;

				if (asPicture && !Globals.IsNullorEmpty(rank.RankIconUrl))
					return string.Format("<img src=\"{0}\" alt=\"{1}\" title=\"{1}\" border=\"0\" />", Globals.HtmlEncode(Globals.GetApplicationEscapedUrl(rank.RankIconUrl)), Globals.HtmlEncode(rank.RankName));
				return Globals.HtmlEncode(rank.RankName);
			}
			return string.Empty;
		}

		public static string SafeFeedback(string text, bool encode)
		{
			return SafeFeedback(text, encode, true);
		}

		/// <summary>
		/// Feedback (comments and other short member text) made safe to show: with encode the text
		/// is taken as plain text (markup encoded, line breaks kept); with linkUrls the web
		/// addresses in it (CSRegex.SafeFeedbackRegex) become links marked nofollow, outside tags
		/// and existing links.
		/// </summary>
		public static string SafeFeedback(string text, bool encode, bool linkUrls)
		{
			if (Globals.IsNullorEmpty(text))
				return text;

			if (encode)
				text = Globals.HtmlEncode(text).Replace("\r\n", "\n").Replace("\n", "<br />");

			if (!linkUrls)
				return text;

			StringBuilder sb = new StringBuilder();
			bool inLink = false;
			int position = 0;
			foreach (Match tag in tagRegex.Matches(text))
			{
				sb.Append(LinkUrls(text.Substring(position, tag.Index - position), inLink));
				string name = tag.Value.TrimStart('<').TrimStart();
				if (name.StartsWith("a ", StringComparison.OrdinalIgnoreCase) || name.StartsWith("a>", StringComparison.OrdinalIgnoreCase))
					inLink = true;
				else if (name.StartsWith("/a", StringComparison.OrdinalIgnoreCase))
					inLink = false;
				sb.Append(tag.Value);
				position = tag.Index + tag.Length;
			}
			sb.Append(LinkUrls(text.Substring(position), inLink));
			return sb.ToString();
		}

		private static string LinkUrls(string text, bool inLink)
		{
			if (inLink || text.Length == 0)
				return text;
			return CSRegex.SafeFeedbackRegex().Replace(text, "<a href=\"$0\" rel=\"nofollow\" target=\"_blank\">$0</a>");
		}

		/// <summary>
		/// How long ago the date was ("5 minutes ago", "3 hours ago", "2 days ago"), from the
		/// resources AgoDate_Seconds/Minutes/Hours/Days (a {0} for the number) when the language
		/// has them; past a month the date itself (FormatDate).
		/// </summary>
		public static string FormatAgoDate(DateTime date)
		{
			TimeSpan ago = DateTime.Now - date;
			if (ago.TotalDays >= 31)
				return FormatDate(date, false);

			string key, fallback;
			int value;
			if (ago.TotalMinutes < 1)
			{
				key = "AgoDate_Seconds"; fallback = "{0} seconds ago"; value = Math.Max(0, (int)ago.TotalSeconds);
			}
			else if (ago.TotalHours < 1)
			{
				key = "AgoDate_Minutes"; fallback = "{0} minutes ago"; value = (int)ago.TotalMinutes;
			}
			else if (ago.TotalDays < 1)
			{
				key = "AgoDate_Hours"; fallback = "{0} hours ago"; value = (int)ago.TotalHours;
			}
			else
			{
				key = "AgoDate_Days"; fallback = "{0} days ago"; value = (int)ago.TotalDays;
			}

			string format = ResourceManager.GetString(key);
			return string.Format(Globals.IsNullorEmpty(format) ? fallback : format, value);
		}
	}
}
