/*
 * Implements the attachment, search, counter, site settings, content, referral, smiley and
 * statistics members of the common provider on the shared helpers ExecuteNonQuery, ExecuteList,
 * ExecuteSingle and CreateUpdateDelete. Most methods are one stored procedure call built from
 * Param values, plus a lambda or populate method that turns each row into an object. Every helper
 * call opens and closes its own connection, and output parameters are read only after the helper
 * returns. Most calls add the current site's @SettingsID; methods given a settings ID, or an
 * object carrying one, pass that instead. Queued counters are written one call per entry, and
 * LoadSiteStatistics reads its reader directly because it walks three result sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Web.UI;
using CommunityServer.Components;
using Valbeto.Common;

namespace CommunityServer.Data
{
	/// <summary>
	/// Attachments, search, counters, site settings and statistics, and the site's lists (ranks,
	/// redirects, content parts, referrals, smilies).
	/// </summary>
	public partial class SqlCommonDataProvider : CommonDataProvider
	{
		#region Attachments

		/// <summary>
		/// Reads the attachment's details without its stored bytes.
		/// </summary>
		public override PostAttachment GetPostAttachment(int postID)
		{
			return GetPostAttachment(postID, false);
		}

		/// <summary>
		/// The post's attachment (null when none); includeContent also reads the stored bytes.
		/// </summary>
		public override PostAttachment GetPostAttachment(int postID, bool includeContent)
		{
			// includeContent goes both to the procedure and to the mapper; ExecuteSingle returns
			// null when there is no row.
			return ExecuteSingle("cs_PostAttachment_Get", dr => PopulateAttachment(dr, includeContent),
				Param("@PostID", SqlDbType.Int, postID),
				Param("@IncludeContent", SqlDbType.Bit, includeContent),
				SettingsIDParameter());
		}

		private static PostAttachment PopulateAttachment(IDataRecord dr, bool includeContent)
		{
			PostAttachment attachment = PopulatePostAttachmentFromIDataRecord(dr);
			// Bytes are wrapped only when they were requested and the Content column is not null;
			// otherwise Content stays as PopulatePostAttachmentFromIDataRecord left it.
			if (includeContent && !dr.IsDBNull(dr.GetOrdinal("Content")))
				attachment.Content = new MemoryStream((byte[])dr["Content"]);
			return attachment;
		}

		/// <summary>
		/// The attachment's bytes when it carries them (none for remote or file-stored ones).
		/// </summary>
		private static object AttachmentContent(PostAttachment attachment)
		{
			// Uses the attachment's in-memory Content first; failing that, a local attachment is
			// opened for reading, and a remote one with no Content yields null, which Param sends
			// as DBNull.
			Stream stream = attachment.Content ?? (attachment.IsRemote ? null : attachment.OpenReadStream());
			if (stream == null)
				return null;
			using (MemoryStream buffer = new MemoryStream())
			{
				// Rewinding makes a stream that was already read copy in full; a stream that
				// cannot seek is copied from its current position.
				if (stream.CanSeek)
					stream.Position = 0;
				stream.CopyTo(buffer);
				return buffer.ToArray();
			}
		}

		/// <summary>
		/// The extra parameters (the post ID or the temporary ID) come first, followed by the
		/// common fields and the settings ID.
		/// </summary>
		private SqlParameter[] AttachmentParameters(PostAttachment attachment, params SqlParameter[] more)
		{
			List<SqlParameter> parameters = new List<SqlParameter>(more);
			parameters.Add(Param("@SectionID", SqlDbType.Int, attachment.SectionID));
			parameters.Add(Param("@UserID", SqlDbType.Int, attachment.UserID));
			parameters.Add(Param("@FileName", SqlDbType.NVarChar, attachment.FileName));
			parameters.Add(Param("@FriendlyFileName", SqlDbType.NVarChar, attachment.FriendlyFileName));
			parameters.Add(Param("@ContentType", SqlDbType.NVarChar, attachment.ContentType));
			parameters.Add(Param("@ContentSize", SqlDbType.Int, (int)attachment.Length));
			parameters.Add(Param("@IsRemote", SqlDbType.Bit, attachment.IsRemote));
			parameters.Add(Param("@Height", SqlDbType.Int, attachment.Height));
			parameters.Add(Param("@Width", SqlDbType.Int, attachment.Width));
			parameters.Add(Param("@Content", SqlDbType.Image, AttachmentContent(attachment)));
			parameters.Add(SettingsIDParameter());
			return parameters.ToArray();
		}

		/// <summary>
		/// Sets PostID on the attachment object itself; a SectionID or UserID of 0 or less is taken
		/// from the post (attachment section 0 and post section 12 store 12).
		/// </summary>
		public override void AddPostAttachment(Post post, PostAttachment attachment)
		{
			attachment.PostID = post.PostID;
			if (attachment.SectionID <= 0)
				attachment.SectionID = post.SectionID;
			if (attachment.UserID <= 0)
				attachment.UserID = post.UserID;
			ExecuteNonQuery("cs_PostAttachment_Add", AttachmentParameters(attachment, Param("@PostID", SqlDbType.Int, post.PostID)));
		}

		public override void UpdatePostAttachment(PostAttachment attachment)
		{
			// Unlike the add, this keys the row by the attachment's own PostID.
			ExecuteNonQuery("cs_PostAttachment_Update", AttachmentParameters(attachment, Param("@PostID", SqlDbType.Int, attachment.PostID)));
		}

		public override void DeletePostAttachment(int postID)
		{
			ExecuteNonQuery("cs_PostAttachment_Delete", Param("@PostID", SqlDbType.Int, postID), SettingsIDParameter());
		}

		/// <summary>
		/// Deletes the attachments of the section's posts; returns those posts' IDs.
		/// </summary>
		public override int[] DeletePostAttachmentsForSection(int sectionID)
		{
			// One post ID per deleted row; none gives an empty array.
			return ExecuteList("cs_PostAttachments_DeleteBySection", dr => DataRecordHelper.GetInt32(dr, "PostID"),
				Param("@SectionID", SqlDbType.Int, sectionID), SettingsIDParameter()).ToArray();
		}

		public override void AddTemporaryPostAttachment(Guid temporaryID, PostAttachment attachment)
		{
			// Stored under a GUID instead of a post until ToggleTemporaryPostAttachment attaches
			// or drops it.
			ExecuteNonQuery("cs_PostAttachment_Temp_Add", AttachmentParameters(attachment, Param("@TemporaryID", SqlDbType.UniqueIdentifier, temporaryID)));
		}

		public override PostAttachment GetTemporaryPostAttachment(Guid temporaryID, int sectionID, int userID)
		{
			// Always reads the bytes, since a temporary attachment is later copied as a whole.
			return ExecuteSingle("cs_PostAttachment_Temp_Get", dr => PopulateAttachment(dr, true),
				Param("@TemporaryID", SqlDbType.UniqueIdentifier, temporaryID),
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@UserID", SqlDbType.Int, userID),
				SettingsIDParameter());
		}

		/// <summary>
		/// Moves the temporary attachment to the post (under the name and size given) and returns
		/// it as stored; deleteTempOnly only drops the temporary one.
		/// </summary>
		public override PostAttachment ToggleTemporaryPostAttachment(Guid temporaryID, string name, int postID, int sectionID, int userID, int height, int width, bool deleteTempOnly)
		{
			// The row returned is mapped without its bytes; null when the procedure returns no
			// row.
			return ExecuteSingle("cs_PostAttachment_Temp_Toggle", dr => PopulateAttachment(dr, false),
				Param("@TemporaryID", SqlDbType.UniqueIdentifier, temporaryID),
				Param("@FriendlyFileName", SqlDbType.NVarChar, name),
				Param("@PostID", SqlDbType.Int, postID),
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@UserID", SqlDbType.Int, userID),
				Param("@Height", SqlDbType.Int, height),
				Param("@Width", SqlDbType.Int, width),
				Param("@DeleteTempOnly", SqlDbType.Bit, deleteTempOnly),
				SettingsIDParameter());
		}

		#endregion

		#region Posts, search and counters

		/// <summary>
		/// Keeps a copy of a deleted post in cs_posts_deleted_archive (the recycle bin).
		/// </summary>
		public override void AuditDeletedPostContent(Post post)
		{
			// Uses the post's own SettingsID, so the copy is archived under the post's site even
			// when another site is current.
			ExecuteNonQuery("cs_Post_AuditDeleted",
				Param("@PostID", SqlDbType.Int, post.PostID),
				Param("@ThreadID", SqlDbType.Int, post.ThreadID),
				Param("@SectionID", SqlDbType.Int, post.SectionID),
				Param("@UserID", SqlDbType.Int, post.UserID),
				Param("@Subject", SqlDbType.NVarChar, post.Subject),
				Param("@Body", SqlDbType.NText, post.Body),
				Param("@PostDate", SqlDbType.DateTime, post.PostDate),
				SettingsIDParameter(post.SettingsID));
		}

		public override void UpdatePostIndexStatus(int settingsID, int[] postIDs, PostSearchStatus status)
		{
			// The IDs travel as strings in one XML list; @IsIndexed is true only for Indexed, and
			// any other status marks them not indexed.
			ExecuteNonQuery("cs_Posts_UpdateIndexStatus",
				Param("@PostIDs", SqlDbType.NText, ListToXml(Array.ConvertAll(postIDs, id => id.ToString()))),
				Param("@IsIndexed", SqlDbType.Bit, status == PostSearchStatus.Indexed),
				SettingsIDParameter(settingsID));
		}

		/// <summary>
		/// The words the search index leaves out, keyed by the hash of the lower-cased word as the
		/// indexer looks them up.
		/// </summary>
		public override Hashtable GetSearchIgnoreWords(int settingsID)
		{
			// Words equal when lower-cased share a key, so only one of them is kept.
			Hashtable words = new Hashtable();
			foreach (string word in ExecuteList("cs_SearchIgnoreWords_Get", dr => DataRecordHelper.GetString(dr, "Word"), SettingsIDParameter(settingsID)))
				words[word.ToLower().GetHashCode()] = word;
			return words;
		}

		/// <summary>
		/// Stores the post's indexed words (Name, Weight and Location of each) in one call.
		/// </summary>
		public override void InsertIntoSearchBarrel(Hashtable words, Post post, int settingsID)
		{
			// Each word is one w element: h is its key, n its escaped Name, r its Weight in
			// invariant culture (0.5 stays "0.5" under a comma-decimal culture), l its Location.
			// DataBinder.Eval reads these by name, so any object with those properties works.
			StringBuilder xml = new StringBuilder("<xml>");
			foreach (DictionaryEntry entry in words)
			{
				xml.AppendFormat("<w h=\"{0}\" n=\"{1}\" r=\"{2}\" l=\"{3}\" />", entry.Key,
					System.Security.SecurityElement.Escape(Convert.ToString(DataBinder.Eval(entry.Value, "Name"))),
					Convert.ToDouble(DataBinder.Eval(entry.Value, "Weight")).ToString(System.Globalization.CultureInfo.InvariantCulture),
					Convert.ToInt32(DataBinder.Eval(entry.Value, "Location")));
			}
			xml.Append("</xml>");

			// All of the post's words go to the procedure in one XML document and one call.
			ExecuteNonQuery("cs_SearchBarrel_Insert",
				Param("@PostID", SqlDbType.Int, post.PostID),
				Param("@ThreadID", SqlDbType.Int, post.ThreadID),
				Param("@SectionID", SqlDbType.Int, post.SectionID),
				Param("@Words", SqlDbType.NText, xml.ToString()),
				SettingsIDParameter(settingsID));
		}

		/// <summary>
		/// Adds the queued view counts (PostID to View) to the posts and threads.
		/// </summary>
		public override void SaveViewList(Hashtable views)
		{
			// One procedure call per queued View; the Hashtable keys themselves are not sent.
			foreach (View view in views.Values)
			{
				ExecuteNonQuery("cs_Views_Add",
					Param("@PostID", SqlDbType.Int, view.PostID),
					Param("@WebCount", SqlDbType.Int, view.WebCount),
					Param("@WebThreadCount", SqlDbType.Int, view.WebThreadCount),
					Param("@AggCount", SqlDbType.Int, view.AggCount),
					SettingsIDParameter());
			}
		}

		/// <summary>
		/// Adds the queued page hits per address (IP to Visitor).
		/// </summary>
		public override void SaveVisitorsList(Hashtable visitors)
		{
			// One call per Visitor; only the address and its hit count are sent.
			foreach (Visitor visitor in visitors.Values)
			{
				ExecuteNonQuery("cs_Visitors_Add",
					Param("@IPAddress", SqlDbType.NVarChar, visitor.IPAddy),
					Param("@PageHitCount", SqlDbType.Int, visitor.PageHitCount),
					SettingsIDParameter());
			}
		}

		#endregion

		#region Ranks, redirects and short urls

		public override ArrayList GetRanks(int settingsID)
		{
			// Null minimum or maximum counts become 0, and SettingsID comes from the argument, not
			// from the row.
			return new ArrayList(ExecuteList("cs_Ranks_Get", dr =>
				{
					Rank rank = new Rank();
					rank.RankId = DataRecordHelper.GetInt32(dr, "RankID");
					rank.RankName = DataRecordHelper.GetString(dr, "RankName", string.Empty);
					rank.PostingCountMinimum = DataRecordHelper.GetInt32(dr, "PostingCountMin", 0);
					rank.PostingCountMaximum = DataRecordHelper.GetInt32(dr, "PostingCountMax", 0);
					rank.RankIconUrl = DataRecordHelper.GetString(dr, "RankIconUrl", string.Empty);
					rank.SettingsID = settingsID;
					return rank;
				}, SettingsIDParameter(settingsID)));
		}

		public override int CreateUpdateDeleteRank(Rank rank, DataProviderAction action)
		{
			// CreateUpdateDelete returns the rank ID, the new one when the action is create.
			return CreateUpdateDelete("cs_Rank_CreateUpdateDelete", "@RankID", rank.RankId, action,
				Param("@RankName", SqlDbType.NVarChar, rank.RankName),
				Param("@PostingCountMin", SqlDbType.Int, rank.PostingCountMinimum),
				Param("@PostingCountMax", SqlDbType.Int, rank.PostingCountMaximum),
				Param("@RankIconUrl", SqlDbType.NVarChar, rank.RankIconUrl));
		}

		private static UrlRedirect PopulateUrlRedirect(IDataRecord dr)
		{
			// A null impressions count reads as 0.
			return new UrlRedirect(DataRecordHelper.GetInt32(dr, "UrlID"), DataRecordHelper.GetString(dr, "Url", string.Empty),
				DataRecordHelper.GetString(dr, "Description", string.Empty), DataRecordHelper.GetInt32(dr, "Impressions", 0));
		}

		public override ArrayList GetUrlRedirects()
		{
			return new ArrayList(ExecuteList("cs_UrlRedirects_Get", PopulateUrlRedirect, SettingsIDParameter()));
		}

		public override UrlRedirect GetUrlRedirect(int urlRedirectID)
		{
			// Returns null when no redirect has that ID.
			return ExecuteSingle("cs_UrlRedirect_Get", PopulateUrlRedirect, Param("@UrlID", SqlDbType.Int, urlRedirectID), SettingsIDParameter());
		}

		public override int CreateUpdateDeleteUrlRedirect(UrlRedirect urlRedirect, DataProviderAction action)
		{
			return CreateUpdateDelete("cs_UrlRedirect_CreateUpdateDelete", "@UrlID", urlRedirect.ID, action,
				Param("@Url", SqlDbType.NVarChar, urlRedirect.Url),
				Param("@Description", SqlDbType.NVarChar, urlRedirect.Description));
		}

		/// <summary>
		/// The address of a short url; counts the impression. Null when the ID is unknown.
		/// </summary>
		public override string LookupURL(long urlID)
		{
			SqlParameter url = Output("@Url", SqlDbType.NVarChar);
			// An output NVarChar needs a size, or the returned address cannot be received; 2048
			// characters is the longest it can return.
			url.Size = 2048;
			ExecuteNonQuery("cs_UrlRedirect_Lookup", Param("@UrlID", SqlDbType.BigInt, urlID), url, SettingsIDParameter());
			// A DBNull output is not a string, so an unknown ID gives null.
			return url.Value as string;
		}

		#endregion

		#region Application configuration and site settings

		public override string GetApplicationConfigurationSettings(ApplicationType applicationType, int settingsID)
		{
			SqlParameter settings = Output("@Settings", SqlDbType.NText);
			// Size -1 lets the NText output carry any length.
			settings.Size = -1;
			ExecuteNonQuery("cs_ApplicationConfigurationSettings_Get",
				Param("@ApplicationType", SqlDbType.SmallInt, (int)applicationType), settings, SettingsIDParameter(settingsID));
			return settings.Value as string;
		}

		public override void UpdateApplicationConfigurationSettings(ApplicationType applicationType, string settings, int settingsID)
		{
			ExecuteNonQuery("cs_ApplicationConfigurationSettings_Update",
				Param("@ApplicationType", SqlDbType.SmallInt, (int)applicationType),
				Param("@Settings", SqlDbType.NText, settings),
				SettingsIDParameter(settingsID));
		}

		/// <summary>
		/// The settings are stored as their XML serialization; the columns beside it hold what the
		/// serialization leaves out.
		/// </summary>
		private static SiteSettings PopulateSiteSettings(IDataRecord dr)
		{
			// A null or empty XML column yields a new SiteSettings with its defaults. The columns
			// then set the ID, application name, domain and key, and a null SettingsKey becomes
			// Guid.Empty.
			string xml = DataRecordHelper.GetString(dr, "SettingsXML", null);
			SiteSettings settings = Globals.IsNullorEmpty(xml) ? new SiteSettings() : (SiteSettings)Serializer.ConvertToObject(xml, typeof(SiteSettings));
			settings.SettingsID = DataRecordHelper.GetInt32(dr, "SettingsID");
			settings.ApplicationName = DataRecordHelper.GetString(dr, "ApplicationName", null);
			settings.SiteDomain = DataRecordHelper.GetString(dr, "SiteUrl", null);
			settings.PublicSiteKey = DataRecordHelper.GetGuid(dr, "SettingsKey", Guid.Empty);
			return settings;
		}

		public override SiteSettings LoadSiteSettings(string applicationName)
		{
			// The lookup is by name, with -1 sent in place of a settings ID.
			return ExecuteSingle("cs_SiteSettings_Get", PopulateSiteSettings,
				Param("@ApplicationName", SqlDbType.NVarChar, applicationName), Param("@SettingsID", SqlDbType.Int, -1));
		}

		public override SiteSettings LoadSiteSettings(int settingsID)
		{
			// The lookup is by ID, with a null name.
			return ExecuteSingle("cs_SiteSettings_Get", PopulateSiteSettings,
				Param("@ApplicationName", SqlDbType.NVarChar, null), SettingsIDParameter(settingsID));
		}

		public override void SaveSiteSettings(SiteSettings settings)
		{
			// The whole object is stored as serialized XML, and its name and domain are also sent
			// as separate columns.
			ExecuteNonQuery("cs_SiteSettings_Save",
				Param("@ApplicationName", SqlDbType.NVarChar, settings.ApplicationName),
				Param("@SiteUrl", SqlDbType.NVarChar, settings.SiteDomain),
				Param("@SettingsXML", SqlDbType.NText, Serializer.ConvertToString(settings)),
				SettingsIDParameter(settings.SettingsID));
		}

		public override int[] GetSettingIDs()
		{
			// Sends no settings ID, so the result covers every site.
			return ExecuteList("cs_SiteSettings_GetSettingIDs", dr => DataRecordHelper.GetInt32(dr, "SettingsID")).ToArray();
		}

		#endregion

		#region Content parts

		private static Content PopulateContent(IDataRecord dr)
		{
			// Missing text columns become empty strings, a missing date becomes DateTime.MinValue
			// and a missing Hidden flag becomes false.
			return new Content(DataRecordHelper.GetInt32(dr, "ContentID"), DataRecordHelper.GetString(dr, "Name", string.Empty),
				DataRecordHelper.GetString(dr, "Title", string.Empty), DataRecordHelper.GetString(dr, "Body", string.Empty),
				DataRecordHelper.GetString(dr, "FormattedBody", string.Empty), DataRecordHelper.GetDateTime(dr, "LastModified", DateTime.MinValue),
				DataRecordHelper.GetBoolean(dr, "Hidden", false));
		}

		public override Content GetContent(int contentID)
		{
			// The ID lookup sends a null name; the name lookup below sends -1 as the ID.
			return ExecuteSingle("cs_Content_Get", PopulateContent,
				Param("@ContentID", SqlDbType.Int, contentID), Param("@Name", SqlDbType.NVarChar, null), SettingsIDParameter());
		}

		public override Content GetContent(string name)
		{
			return ExecuteSingle("cs_Content_Get", PopulateContent,
				Param("@ContentID", SqlDbType.Int, -1), Param("@Name", SqlDbType.NVarChar, name), SettingsIDParameter());
		}

		public override List<Content> GetAllContent()
		{
			return ExecuteList("cs_Contents_Get", PopulateContent, SettingsIDParameter());
		}

		/// <summary>
		/// The caller supplies the ID parameter, so one list serves create (an output) and update
		/// (an input).
		/// </summary>
		private SqlParameter[] ContentParameters(Content content, SqlParameter contentID)
		{
			return new SqlParameter[] {
				contentID,
				Param("@Name", SqlDbType.NVarChar, content.Name),
				Param("@Title", SqlDbType.NVarChar, content.Title),
				Param("@Body", SqlDbType.NText, content.Body),
				Param("@FormattedBody", SqlDbType.NText, content.FormattedBody),
				Param("@Hidden", SqlDbType.Bit, content.Hidden),
				SettingsIDParameter() };
		}

		public override int CreateContent(Content content)
		{
			SqlParameter contentID = Output("@ContentID", SqlDbType.Int);
			ExecuteNonQuery("cs_Content_Create", ContentParameters(content, contentID));
			// The new ID is read after the call returns and stored on the content before it is
			// returned.
			content.ID = (int)contentID.Value;
			return content.ID;
		}

		public override void UpdateContent(Content content)
		{
			ExecuteNonQuery("cs_Content_Update", ContentParameters(content, Param("@ContentID", SqlDbType.Int, content.ID)));
		}

		#endregion

		#region Referrals and smilies

		/// <summary>
		/// Adds the queued referrals (hits and last date) to the stored ones.
		/// </summary>
		public override void SaveReferralList(Hashtable referrals)
		{
			// One call per queued referral, each under its own SettingsID.
			foreach (Referral referral in referrals.Values)
			{
				ExecuteNonQuery("cs_Referrals_Add",
					Param("@SectionID", SqlDbType.Int, referral.SectionID),
					Param("@PostID", SqlDbType.Int, referral.PostID),
					Param("@Title", SqlDbType.NVarChar, referral.Title),
					Param("@Url", SqlDbType.NVarChar, referral.Url),
					Param("@Hits", SqlDbType.Int, referral.Hits),
					Param("@LastDate", SqlDbType.DateTime, referral.LastDate),
					SettingsIDParameter(referral.SettingsID));
			}
		}

		/// <summary>
		/// One page of the referrals matching the filter's set values (ReferralID, SectionID,
		/// PostID; 0 or less: any).
		/// </summary>
		public override ReferralSet GetReferrals(Referral filter, int pageIndex, int pageSize)
		{
			// The total count comes back as an output parameter and is read after ExecuteList has
			// closed the reader.
			SqlParameter total = Output("@TotalRecords", SqlDbType.Int);
			ReferralSet set = new ReferralSet();
			set.PageIndex = pageIndex;
			set.PageSize = pageSize;
			set.Referrals.AddRange(ExecuteList("cs_Referrals_Get", dr =>
				{
					Referral referral = new Referral();
					referral.ReferralID = DataRecordHelper.GetInt32(dr, "ReferralID");
					referral.SettingsID = DataRecordHelper.GetInt32(dr, "SettingsID", 0);
					referral.SectionID = DataRecordHelper.GetInt32(dr, "SectionID", 0);
					referral.PostID = DataRecordHelper.GetInt32(dr, "PostID", 0);
					referral.Title = DataRecordHelper.GetString(dr, "Title", string.Empty);
					referral.Url = DataRecordHelper.GetString(dr, "Url", string.Empty);
					referral.Hits = DataRecordHelper.GetInt32(dr, "Hits", 0);
					referral.LastDate = DataRecordHelper.GetDateTime(dr, "LastDate", DateTime.MinValue);
					return referral;
				},
				Param("@ReferralID", SqlDbType.Int, filter.ReferralID),
				Param("@SectionID", SqlDbType.Int, filter.SectionID),
				Param("@PostID", SqlDbType.Int, filter.PostID),
				Param("@PageIndex", SqlDbType.Int, pageIndex),
				Param("@PageSize", SqlDbType.Int, pageSize),
				total,
				SettingsIDParameter()));
			// When the procedure leaves the total unset, the count of rows on this page stands in
			// (20 rows give 20).
			set.TotalRecords = total.Value is int ? (int)total.Value : set.Referrals.Count;
			return set;
		}

		public override ArrayList GetSmilies()
		{
			// Missing text columns become empty strings, and a missing BracketSafe flag becomes
			// false.
			return new ArrayList(ExecuteList("cs_Smilies_Get", dr => new Smiley(DataRecordHelper.GetInt32(dr, "SmileyID"),
				DataRecordHelper.GetString(dr, "SmileyCode", string.Empty), DataRecordHelper.GetString(dr, "SmileyUrl", string.Empty),
				DataRecordHelper.GetString(dr, "SmileyText", string.Empty), DataRecordHelper.GetBoolean(dr, "BracketSafe", false)),
				SettingsIDParameter()));
		}

		public override int CreateUpdateDeleteSmiley(Smiley smiley, DataProviderAction action)
		{
			// Returns the smiley ID, the new one when the action is create.
			return CreateUpdateDelete("cs_Smiley_CreateUpdateDelete", "@SmileyID", smiley.SmileyId, action,
				Param("@SmileyCode", SqlDbType.NVarChar, smiley.SmileyCode),
				Param("@SmileyUrl", SqlDbType.NVarChar, smiley.SmileyUrl),
				Param("@SmileyText", SqlDbType.NVarChar, smiley.SmileyText),
				Param("@BracketSafe", SqlDbType.Bit, smiley.BracketSafe));
		}

		#endregion

		#region Site statistics

		/// <summary>
		/// The last calculated statistics (null before the first calculation), then the active
		/// users and the active moderators.
		/// </summary>
		public override SiteStatistics LoadSiteStatistics(int settingsID)
		{
			// A raw reader is used here because the statistics, active users and active moderators
			// arrive as three result sets of one call.
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = CreateSprocCommand("cs_SiteStatistics_Get", conn);
				cmd.Parameters.Add(SettingsIDParameter(settingsID));
				conn.Open();
				using (SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					// No first row means no statistics have been calculated for that site yet.
					if (!dr.Read())
						return null;

					SiteStatistics statistics = new SiteStatistics();
					statistics.SettingsID = settingsID;
					statistics.TotalUsers = DataRecordHelper.GetInt32(dr, "TotalUsers", 0);
					statistics.TotalAnonymousUsers = DataRecordHelper.GetInt32(dr, "TotalAnonymousUsers", 0);
					statistics.TotalThreads = DataRecordHelper.GetInt32(dr, "TotalThreads", 0);
					statistics.TotalPosts = DataRecordHelper.GetInt32(dr, "TotalPosts", 0);
					statistics.TotalModerators = DataRecordHelper.GetInt32(dr, "TotalModerators", 0);
					statistics.TotalModeratedPosts = DataRecordHelper.GetInt32(dr, "TotalModeratedPosts", 0);
					statistics.NewThreadsInPast24Hours = DataRecordHelper.GetInt32(dr, "NewThreadsInPast24Hours", 0);
					statistics.NewPostsInPast24Hours = DataRecordHelper.GetInt32(dr, "NewPostsInPast24Hours", 0);
					statistics.NewUsersInPast24Hours = DataRecordHelper.GetInt32(dr, "NewUsersInPast24Hours", 0);
					statistics.MostViewsPostID = DataRecordHelper.GetInt32(dr, "MostViewsPostID", 0);
					statistics.MostViewsPostSubject = DataRecordHelper.GetString(dr, "MostViewsPostSubject", string.Empty);
					statistics.MostActivePostID = DataRecordHelper.GetInt32(dr, "MostActivePostID", 0);
					statistics.MostActivePostSubject = DataRecordHelper.GetString(dr, "MostActivePostSubject", string.Empty);
					statistics.MostReadPostID = DataRecordHelper.GetInt32(dr, "MostReadPostID", 0);
					statistics.MostReadPostSubject = DataRecordHelper.GetString(dr, "MostReadPostSubject", string.Empty);
					statistics.MostActiveUserID = DataRecordHelper.GetInt32(dr, "MostActiveUserID", 0);
					statistics.MostActiveUser = DataRecordHelper.GetString(dr, "MostActiveUser", string.Empty);
					statistics.NewestUserID = DataRecordHelper.GetInt32(dr, "NewestUserID", 0);
					statistics.NewestUser = DataRecordHelper.GetString(dr, "NewestUser", string.Empty);
					statistics.DateCreated = DataRecordHelper.GetDateTime(dr, "DateCreated", DateTime.MinValue);

					// Both lists are always created, so a missing result set leaves an empty list
					// rather than null.
					statistics.ActiveUsers = new List<User>();
					if (dr.NextResult())
						while (dr.Read())
							statistics.ActiveUsers.Add(cs_PopulateUserFromIDataReader(dr));
					statistics.ActiveModerators = new List<User>();
					if (dr.NextResult())
						while (dr.Read())
							statistics.ActiveModerators.Add(cs_PopulateUserFromIDataReader(dr));
					return statistics;
				}
			}
		}

		/// <summary>
		/// Recalculates the statistics of every site; the "previous" figures look back the given
		/// number of hours.
		/// </summary>
		public override void CalculateSiteStatistics(int hoursInPreviousMonths)
		{
			// Sends no settings ID; the hours go to @Hours.
			ExecuteNonQuery("cs_SiteStatistics_Calculate", Param("@Hours", SqlDbType.Int, hoursInPreviousMonths));
		}

		#endregion
	}
}
