/*
 * Stores and reads section text tokens, tag lists and theme configuration data in SQL Server, each
 * through a stored procedure whose name is prefixed with databaseOwner. The token and theme
 * methods each get a connection from GetSqlConnection, bind their parameters plus a settings ID
 * parameter, and run one procedure. Every tag lookup ends in the private GetTags, which sends up
 * to three filters: an XML list of section IDs, a SQL SELECT string naming sections, and an XML
 * list of tag names. Legacy applications flagged AggPublicOnly feed only the SELECT string, and
 * the others feed only the XML list, so the two filters split the taggable applications between
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;

using CommunityServer;

using CommunityServer.Blogs.Components;


using CommunityServer.Components;

using CommunityServer.Configuration;

using CommunityServer.Files.Components;
using CommunityServer.Galleries.Components;
using CommunityServer.Hubs.Components;




using Valbeto.Common;
using Valbeto.Components;

namespace CommunityServer.Data
{
	public partial class SqlCommonDataProvider : CommonDataProvider
	{

		#region CommunityServer.Components.CommonDataProvider Members

		/// <summary>
		/// Builds one TextToken per row returned for the section under the given settings ID, and
		/// returns an empty list when there are no rows. SectionID is copied from the argument
		/// rather than read from the row, and only Link is given string.Empty as its fallback.
		/// </summary>
		public override ArrayList GetTokens(int sectionid, int settingsID)
		{
			ArrayList tokens = new ArrayList();
			using (SqlConnection conn = GetSqlConnection())
			{
				using (SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_SectionTokens_Get", conn))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionid;
					cmd.Parameters.Add(SettingsIDParameter(settingsID));

					conn.Open();

					// CommandBehavior.CloseConnection makes disposing the reader close the
					// connection too. The later conn.Close and the using block's Dispose both
					// accept a connection that is already closed.
					using (SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
					{
						TextToken tt = null;
						while(dr.Read())
						{
							tt = new TextToken();
							tt.Link = DataRecordHelper.GetString(dr, "Link", string.Empty);
							tt.Text = DataRecordHelper.GetString(dr, "Text");
							tt.Token = DataRecordHelper.GetString(dr, "Token");
							tt.TokenID = DataRecordHelper.GetInt32(dr, "TokenID");
							tt.SectionID = sectionid;
							tokens.Add(tt);
						}
					}
				}
				conn.Close();
			}
			return tokens;
		}

		public override int AddToken(TextToken token)
		{
			using(SqlConnection conn = GetSqlConnection())
			{
				using(SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_SectionTokens_Add", conn))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					SqlParameter sp = new SqlParameter("@TokenID", SqlDbType.Int, 4);
					sp.Direction = ParameterDirection.Output;
					cmd.Parameters.Add(sp);

					// The declared sizes 50, 255 and 500 must match the procedure's parameter
					// definitions. UpdateToken repeats the same sizes.
					cmd.Parameters.Add("@Token", SqlDbType.NVarChar, 50).Value = token.Token;
					cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = token.SectionID;
					cmd.Parameters.Add("@Link", SqlDbType.NVarChar, 255).Value = token.Link;
					cmd.Parameters.Add("@Text", SqlDbType.NVarChar, 500).Value = token.Text;
					cmd.Parameters.Add(SettingsIDParameter());

					conn.Open();
					cmd.ExecuteNonQuery();
					conn.Close();

					// The output value can only be read after ExecuteNonQuery has run. The
					// unboxing cast throws if the procedure leaves it as DBNull.
					return (int)cmd.Parameters["@TokenID"].Value;
				}
			}
		}

		/// <summary>
		/// Sends TokenID and SectionID together with the new Token, Link and Text values. It
		/// returns nothing, so a caller can't tell whether any row was changed.
		/// </summary>
		public override void UpdateToken(TextToken token)
		{
			using(SqlConnection conn = GetSqlConnection())
			{
				using(SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_SectionTokens_Update", conn))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.Parameters.Add("@Token", SqlDbType.NVarChar, 50).Value = token.Token;
					cmd.Parameters.Add("@TokenID", SqlDbType.Int).Value = token.TokenID;
					cmd.Parameters.Add("@Link", SqlDbType.NVarChar, 255).Value = token.Link;
					cmd.Parameters.Add("@Text", SqlDbType.NVarChar, 500).Value = token.Text;
					cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = token.SectionID;
					cmd.Parameters.Add(SettingsIDParameter());

					conn.Open();
					cmd.ExecuteNonQuery();
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Only TokenID, SectionID and the settings ID are sent; the token's text fields play no
		/// part in the delete.
		/// </summary>
		public override void DeleteToken(TextToken token)
		{
			using(SqlConnection conn = GetSqlConnection())
			{
				using(SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_SectionTokens_Delete", conn))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					cmd.Parameters.Add("@TokenID", SqlDbType.Int).Value = token.TokenID;
					cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = token.SectionID;
					cmd.Parameters.Add(SettingsIDParameter());

					conn.Open();
					cmd.ExecuteNonQuery();
					conn.Close();
				}
			}
		}
		#endregion

		#region Helpers

		#region SQL Data Provider

		/// <summary>
		/// For the all-taggable value, this calls itself once for each enabled application that
		/// supports tags and joins the pieces with UNION, so two such applications give "Q1 UNION
		/// Q2". When none qualify, nothing is appended to the builder. For a single type, legacy
		/// applications flagged AggPublicOnly use the public-only query and all others use the
		/// explicit ID list.
		/// </summary>
		protected string GetSectionQuerySQL(ApplicationType applicationType, int hubSectionID)
		{
			// ApplicationType and ScopeAggregatorType are different enums, so the two are compared
			// as ints.
			if((int)applicationType == (int)ScopeAggregatorType.AllTaggableApplications) {
				StringBuilder xmlSections = new StringBuilder();
				foreach(CSApplicationData appType in ApplicationSet.Applications) {
					if(appType.Enabled && appType.SupportsTags) {
						if(xmlSections.Length > 0) xmlSections.Append(" UNION ");
						xmlSections.Append(GetSectionQuerySQL(appType.ApplicationType, hubSectionID));
					}
				}
				return xmlSections.ToString();
			} else{
				ILegacyApplication appType = ApplicationSet.Applications[applicationType] as ILegacyApplication;
				if(appType != null && appType.AggPublicOnly) {
					return GetSectionQuerySQLNew(applicationType, hubSectionID);
				} else {
					return GetSectionQuerySQLOld(applicationType, hubSectionID);
				}
			}
		}

		/// <summary>
		/// Lists the legacy application's sections inline as an IN list. For example, sections 3, 7
		/// and 9 with hub 0 give "SectionID IN (3,7,9) and IsActive = 1 and HubSectionID = 0". The
		/// application type appears only inside a SQL comment.
		/// </summary>
		protected string GetSectionQuerySQLOld(ApplicationType applicationType, int hubSectionID)
		{
			StringBuilder q = new StringBuilder();
			ArrayList sections = new ArrayList();

			q.Append("SELECT SectionID from cs_Sections WHERE SectionID IN (");

			if((int)applicationType == (int)ScopeAggregatorType.AllTaggableApplications) {
				foreach(CSApplicationData appType in ApplicationSet.Applications) {
					ILegacyApplication la = appType as ILegacyApplication;
					if(la != null && appType.Enabled && appType.SupportsTags) {
						sections.AddRange(la.Sections());
					}
				}
			} else {
				CSApplicationData appType = ApplicationSet.Applications[applicationType];
				ILegacyApplication la = appType as ILegacyApplication;
				if(la != null && appType.Enabled && appType.SupportsTags) {
					sections.AddRange(la.Sections());
				}
			}

			if(sections.Count > 0)
			{
				for(int i = 0; i < sections.Count; i++)
				{
					q.Append(((Section)sections[i]).SectionID.ToString());
					if(i + 1 < sections.Count) q.Append(",");
				}
			}
			else
			{
				// With no sections the clause becomes IN (null). A comparison with NULL is never
				// true, so the query returns no rows.
				q.Append("null");
			}
			// The format indexes are swapped on purpose: {1} is hubSectionID in the filter, and
			// {0} only labels the comment.
			q.AppendFormat(") and IsActive = 1 and HubSectionID = {1} /* ApplicationType = {0} */ ", applicationType, hubSectionID);
			return q.ToString();
		}

		protected string GetSectionQuerySQLNew(ApplicationType applicationType, int hubSectionID)
		{
			// The "1={2}" clause acts as a switch: it reads 1=1 when the application supports tags
			// and 1=0 otherwise, which empties the result.
			const string query = "SELECT SectionID from cs_Sections where IsPublic = 1 and IsActive = 1 and SettingsID = {0} and ApplicationType = {1} and 1={2} and HubSectionID = {3}";

			int tagRelevance = (ApplicationSet.Applications[applicationType] != null && ApplicationSet.Applications[applicationType].SupportsTags) ? 1 : 0;

			return string.Format(query, GetSettingsID(), (int)applicationType, tagRelevance, hubSectionID);
		}

		/// <summary>
		/// Collects the sections of type at that the current user may view, then adds each active
		/// public hub's container for that type when hub content is asked for and the
		/// sub-application is not disabled. ApplicationType.Page is excluded in both branches, so
		/// it always yields an empty list.
		/// </summary>
		private static List<Section> SectionsViaPermissions(ApplicationType at, bool includePublicHubContent)
		{
			CSApplicationData cs = ApplicationSet.Applications[at];
			ILegacyApplication legacy = cs as ILegacyApplication;
			List<Section> sectionsToTag = new List<Section>();
			if(at != ApplicationType.Page && legacy != null) sectionsToTag.AddRange(legacy.Sections(Permission.View));
			if(includePublicHubContent && !Hubs.Components.HubConfiguration.Instance().IsSubApplicationDisabled(at))
			{
				foreach (Hub hub in Hubs.Components.Hubs.GetHubs(true, false, false).Items)
				{
					if(hub.IsActive && hub.IsPublic && at != ApplicationType.Page)
					{
						Section s = hub.GetSubApplicationContainer(at, true) as Section;
						if(s != null) sectionsToTag.Add(s);
					}
				}
			}
			return sectionsToTag;
		}

		/// <summary>
		/// Gathers the sections of taggable legacy applications that are not AggPublicOnly and
		/// turns their IDs into XML. The result is DBNull.Value when no section qualifies.
		/// </summary>
		protected object GetSectionXML(ApplicationType applicationType, bool includePublicHubContent)
		{
			ArrayList sections = new ArrayList();
			if((int)applicationType == (int)ScopeAggregatorType.AllTaggableApplications) {
				foreach(CSApplicationData appType in ApplicationSet.Applications) {
					ILegacyApplication la = appType as ILegacyApplication;
					if(la != null && appType.Enabled && appType.SupportsTags && !la.AggPublicOnly) {
						sections.AddRange(SectionsViaPermissions(appType.ApplicationType, includePublicHubContent));
					}
				}
			} else{
				CSApplicationData appType = ApplicationSet.Applications[applicationType];
				ILegacyApplication la = appType as ILegacyApplication;
				if(la != null && appType.Enabled && appType.SupportsTags && !la.AggPublicOnly) {
					sections.AddRange(SectionsViaPermissions(appType.ApplicationType, includePublicHubContent));
				}
			}

			ArrayList sectionIDs = new ArrayList();

			if(sections.Count > 0)
			{
				for(int i = 0; i < sections.Count; i++)
				{
					sectionIDs.Add(((Section)sections[i]).SectionID);
				}
			}

			// ToArray(typeof(int)) unboxes the ArrayList's boxed ints into the int[] that
			// ConvertSectionIDsToXML expects.
			return ConvertSectionIDsToXML((int[])sectionIDs.ToArray(typeof(int)));
		}

		protected object GetSectionXMLForSection(int sectionID)
		{
			return GetSectionXMLForSections(new int[] { sectionID });
		}

		/// <summary>
		/// Unlike GetSectionXML, this always returns the string form of the conversion, so a null
		/// or empty array reaches the procedure as a string rather than as DBNull.
		/// </summary>
		protected object GetSectionXMLForSections(int[] sectionIDs)
		{
			return ConvertSectionIDsToXML(sectionIDs).ToString();
		}

		/// <summary>
		/// Takes every section of the enabled, taggable legacy applications that are not
		/// AggPublicOnly, then keeps only those whose GroupID appears in groupIDs. Sections here
		/// come from Sections() with no permission argument, unlike SectionsViaPermissions.
		/// </summary>
		protected object GetSectionXMLForGroups(int[] groupIDs)
		{
			ArrayList sections = new ArrayList();

			foreach(CSApplicationData appType in ApplicationSet.Applications) {
				ILegacyApplication la = appType as ILegacyApplication;
				if(la != null && appType.Enabled && appType.SupportsTags && !la.AggPublicOnly) {
					sections.AddRange(la.Sections());
				}
			}

			for(int i = 0; i < sections.Count; i++)
			{
				if(!ContainsID(groupIDs, ((Section)sections[i]).GroupID))
				{
					// RemoveAt moves the next item into slot i, and i-- cancels the loop's
					// increment so that item is still checked. For example, in [A,B] with A
					// removed, B moves to index 0 and is tested next.
					sections.RemoveAt(i);
					i--;
				}
			}

			ArrayList sectionIDs = new ArrayList();

			if(sections.Count > 0)
			{
				for(int i = 0; i < sections.Count; i++)
				{
					sectionIDs.Add(((Section)sections[i]).SectionID);
				}
			}

			return ConvertSectionIDsToXML((int[])sectionIDs.ToArray(typeof(int)));
		}

		/// <summary>
		/// Linear scan that returns false for an empty array; a null array throws when Length is
		/// read.
		/// </summary>
		private static bool ContainsID(int[] list, int id)
		{
			if(list.Length > 0) {
				for(int i = 0; i < list.Length; i++) {
					if(list[i] == id) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Null or empty input returns DBNull.Value, so the procedure receives SQL NULL. Otherwise
		/// IDs 3 and 7 produce
		/// "&lt;xml&gt;&lt;SectionIDs&gt;&lt;i&gt;3&lt;/i&gt;&lt;i&gt;7&lt;/i&gt;&lt;/SectionIDs&gt;&lt;/xml&gt;",
		/// with no XML declaration because WriteStartDocument is never called.
		/// </summary>
		private static object ConvertSectionIDsToXML(int[] sectionIDs)
		{
			if(sectionIDs == null || sectionIDs.Length == 0) {
				return System.DBNull.Value;
			}

			StringWriter writer = new StringWriter();
			using(XmlTextWriter xmlWriter = new XmlTextWriter(writer)) {
				xmlWriter.WriteStartElement("xml");
				xmlWriter.WriteStartElement("SectionIDs");
				foreach(int i in sectionIDs) xmlWriter.WriteElementString("i", i.ToString());
				xmlWriter.WriteEndElement();
				// Close flushes the writer and closes the still-open xml element, so the text must
				// be read from the StringWriter only after this line.
				xmlWriter.Close();
			}
			return writer.ToString();
		}

		#endregion

		#region SQL Helper

		public override List<Tag> GetTags()
		{
			return GetTags(GetSettingsID());
		}

		/// <summary>
		/// The all-application overloads pass true, so sections inside public hubs are counted in
		/// both the XML and the SQL filter. Overloads without a settingsID argument use
		/// GetSettingsID.
		/// </summary>
		public override List<Tag> GetTags(int settingsID)
		{
			return GetTags(GetSectionXML(ApplicationType.AllTaggableApplications, true), GetPublicSections(ApplicationType.AllTaggableApplications, true), null, settingsID);
		}

		public override List<Tag> GetTags(string[] tags)
		{
			return GetTags(tags, GetSettingsID());
		}

		public override List<Tag> GetTags(string[] tags, int settingsID)
		{
			return GetTags(GetSectionXML(ApplicationType.AllTaggableApplications, true), GetPublicSections(ApplicationType.AllTaggableApplications, true), ConvertCategoriesToXML(tags), settingsID);
		}

		public override List<Tag> GetTags(ApplicationType applicationType)
		{
			return GetTags(applicationType, GetSettingsID());
		}

		/// <summary>
		/// A single application type passes false, which leaves hub sections out of both filters.
		/// </summary>
		public override List<Tag> GetTags(ApplicationType applicationType, int settingsID)
		{
			return GetTags(GetSectionXML(applicationType, false), GetPublicSections(applicationType, false), null, settingsID);
		}

		public override List<Tag> GetTags(ApplicationType applicationType, string[] tags)
		{
			return GetTags(applicationType, tags, GetSettingsID());
		}

		public override List<Tag> GetTags(ApplicationType applicationType, string[] tags, int settingsID)
		{
			return GetTags(GetSectionXML(applicationType, false), GetPublicSections(applicationType, false), ConvertCategoriesToXML(tags), settingsID);
		}

		/// <summary>
		/// Filters only by the caller's section IDs: no public-section SQL is sent.
		/// </summary>
		public override List<Tag> GetTagsBySections(int[] sectionIDs)
		{
			return GetTags(GetSectionXMLForSections(sectionIDs), null, null, GetSettingsID());
		}

		public override List<Tag> GetTagsBySections(int[] sectionIDs, int settingsID)
		{
			return GetTags(GetSectionXMLForSections(sectionIDs), null, null, settingsID);
		}

		public override List<Tag> GetTagsBySections(int[] sectionIDs, string[] tags)
		{
			return GetTags(GetSectionXMLForSections(sectionIDs), null, ConvertCategoriesToXML(tags), GetSettingsID());
		}

		public override List<Tag> GetTagsBySections(int[] sectionIDs, string[] tags, int settingsID)
		{
			return GetTags(GetSectionXMLForSections(sectionIDs), null, ConvertCategoriesToXML(tags), settingsID);
		}

		/// <summary>
		/// Combines the group-filtered section XML with the public sections of the same groups, for
		/// the AggPublicOnly applications.
		/// </summary>
		public override List<Tag> GetTagsByGroups(int[] groupIDs)
		{
			return GetTags(GetSectionXMLForGroups(groupIDs), GetPublicSections(groupIDs), null, GetSettingsID());
		}

		public override List<Tag> GetTagsByGroups(int[] groupIDs, int settingsID)
		{
			return GetTags(GetSectionXMLForGroups(groupIDs), GetPublicSections(groupIDs), null, settingsID);
		}

		public override List<Tag> GetTagsByGroups(int[] groupIDs, string[] tags)
		{
			return GetTags(GetSectionXMLForGroups(groupIDs), GetPublicSections(groupIDs), ConvertCategoriesToXML(tags), GetSettingsID());
		}

		public override List<Tag> GetTagsByGroups(int[] groupIDs, string[] tags, int settingsID)
		{
			return GetTags(GetSectionXMLForGroups(groupIDs), GetPublicSections(groupIDs), ConvertCategoriesToXML(tags), settingsID);
		}

		public override List<Tag> GetTagsByHub(int hubSectionID, string[] tags)
		{
			// Hub lookups send no section XML; the hub's SELECT covers every application type in
			// that hub.
			return GetTags(null, GetHubSections(ApplicationType.AllTaggableApplications, hubSectionID), ConvertCategoriesToXML(tags), GetSettingsID());
		}

		public override List<Tag> GetTagsByHub(int hubSectionID, string[] tags, int settingsID)
		{
			return GetTags(null, GetHubSections(ApplicationType.AllTaggableApplications, hubSectionID), ConvertCategoriesToXML(tags), settingsID);
		}

		public override List<Tag> GetTagsByHub(int hubSectionID)
		{
			return GetTags(null, GetHubSections(ApplicationType.AllTaggableApplications, hubSectionID), null, GetSettingsID());
		}

		public override List<Tag> GetTagsByHub(int hubSectionID, int settingsID)
		{
			return GetTags(null, GetHubSections(ApplicationType.AllTaggableApplications, hubSectionID), null, settingsID);
		}

		/// <summary>
		/// Collects the integer type codes of the AggPublicOnly applications and returns null when
		/// there are none. One code gives "ApplicationType = n", several give "in (a,b)". Without
		/// hub content, "HubSectionID = 0" keeps only sections outside hubs.
		/// </summary>
		private object GetPublicSections(ApplicationType applicationType, bool includePublicHubContent)
		{
			List<string> appTypeBuilder = new List<string>();

			if((int)applicationType == (int)ScopeAggregatorType.AllTaggableApplications) {
				foreach(CSApplicationData appType in ApplicationSet.Applications) {
					ILegacyApplication la = appType as ILegacyApplication;
					if(la != null && appType.Enabled && appType.SupportsTags && la.AggPublicOnly) {
						appTypeBuilder.Add(((int)appType.ApplicationType).ToString());
					}
				}
			} else{
				CSApplicationData appType = ApplicationSet.Applications[applicationType];
				ILegacyApplication la = appType as ILegacyApplication;
				if(la != null && appType.Enabled && appType.SupportsTags && la.AggPublicOnly) {
					appTypeBuilder.Add(((int)appType.ApplicationType).ToString());
				}
			}

			if(appTypeBuilder.Count == 0)
			{
				return null;
			}

			string appTypes = string.Join(",", appTypeBuilder.ToArray());

			if(!includePublicHubContent)
			{
				if(appTypeBuilder.Count == 1) {
					return string.Format("SELECT S.SectionID FROM cs_Sections S WHERE S.IsPublic = 1 AND S.SettingsID = {0} AND S.ApplicationType = {1} AND S.HubSectionID = 0", GetSettingsID(), appTypeBuilder[0]);
				} else {
					return string.Format("SELECT S.SectionID FROM cs_Sections S WHERE S.IsPublic = 1 AND S.SettingsID = {0} AND S.ApplicationType in ({1}) AND S.HubSectionID = 0", GetSettingsID(), appTypes);
				}
			}

			if(appTypeBuilder.Count == 1) {
				return string.Format("SELECT S.SectionID FROM cs_Sections S WHERE S.IsPublic = 1 AND S.SettingsID = {0} AND S.ApplicationType = {1}", GetSettingsID(), appTypeBuilder[0]);
			} else {
				return string.Format("SELECT S.SectionID FROM cs_Sections S WHERE S.IsPublic = 1 AND S.SettingsID = {0} AND S.ApplicationType in ({1})", GetSettingsID(), appTypes);
			}
		}

		/// <summary>
		/// Returns a SELECT over all sections of the current settings that belong to the given hub.
		/// Outside the all-taggable case it also filters by application type.
		/// </summary>
		private object GetHubSections(ApplicationType applicationType, int hubSectionID)
		{
			if((int)applicationType == (int)ScopeAggregatorType.AllTaggableApplications)
			{
				return string.Format("SELECT S.SectionID FROM cs_Sections S WHERE S.SettingsID = {0} AND S.HubSectionID = {1}", GetSettingsID(), hubSectionID);
			}
			else
			{
				return string.Format("SELECT S.SectionID FROM cs_Sections S WHERE S.SettingsID = {0} AND S.ApplicationType = {1} AND S.HubSectionID = {2}", GetSettingsID(), applicationType, hubSectionID);
			}
		}

		/// <summary>
		/// Narrows the non-hub public-section query to the given groups. For example, groups {4}
		/// add "AND GroupID = 4" and groups {4,5} add "AND GroupID IN (4,5)". The result is null
		/// when no AggPublicOnly application exists or groupIDs is empty, and a null array throws.
		/// </summary>
		private object GetPublicSections(int[] groupIDs)
		{
			object sections = GetPublicSections(ApplicationType.AllTaggableApplications, false);

			if(sections == null || groupIDs.Length == 0)
			{
				return null;
			}

			if(groupIDs.Length == 1)
			{
				return string.Format("{0} AND GroupID = {1}", sections, groupIDs[0]);
			}
			else
			{
				return string.Format("{0} AND GroupID IN ({1})", sections, string.Join(",", Array.ConvertAll<int, string>(groupIDs, delegate(int id) { return id.ToString(); })));
			}
		}

		/// <summary>
		/// The same group narrowing applied to the hub query. That query is always a string, so
		/// null comes back only when groupIDs is empty.
		/// </summary>
		private object GetHubSections(int[] groupIDs, int hubSectionID)
		{
			object sections = GetHubSections(ApplicationType.AllTaggableApplications, hubSectionID);

			if(sections == null || groupIDs.Length == 0)
			{
				return null;
			}

			if(groupIDs.Length == 1)
			{
				return string.Format("{0} AND GroupID = {1}", sections, groupIDs[0]);
			}
			else
			{
				return string.Format("{0} AND GroupID IN ({1})", sections, string.Join(",", Array.ConvertAll<int, string>(groupIDs, delegate(int id) { return id.ToString(); })));
			}
		}

		/// <summary>
		/// Runs cs_Tags_Get with the section XML, the SQL filter and the tag-name XML, and builds
		/// one Tag per row with PopulateTagFromIDataReader. It returns an empty list when no rows
		/// match.
		/// </summary>
		private List<Tag> GetTags(object sectionXML, object sqlPopulate, object tagXml, int settingsID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Tags_Get", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				List<Tag> tags = new List<Tag>();

				cmd.Parameters.Add("@SectionXML", SqlDbType.NText).Value = sectionXML;
				// The tag-name XML is capped at 4000 characters as NVarChar, while the other two
				// filters are NText.
				cmd.Parameters.Add("@CategoryList", SqlDbType.NVarChar, 4000).Value = tagXml;
				cmd.Parameters.Add("@sqlPopulate", SqlDbType.NText).Value = sqlPopulate;
				cmd.Parameters.Add(SettingsIDParameter(settingsID));

				conn.Open();
				using (SqlDataReader dr = cmd.ExecuteReader())
				{
					while(dr.Read())
						tags.Add(PopulateTagFromIDataReader(dr));
					dr.Close();
				}
				conn.Close();

				return tags;
			}
		}

		#endregion
		#endregion

		#region Themes

		/// <summary>
		/// Updates the theme configuration data.
		/// </summary>
		/// <param name="themeConfigurationData">The theme configuration data to update.</param>
		public override void UpdateThemeConfigurationData(ThemeConfigurationData themeConfigurationData)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_ThemeConfigurationData_Update", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@ThemeName", SqlDbType.NVarChar, 255).Value = themeConfigurationData.ThemeName;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = themeConfigurationData.SectionID;
				cmd.Parameters.Add(SettingsIDParameter());
				// The preview's temp ID is bound only for preview data; otherwise the parameter is
				// left off entirely.
				if(themeConfigurationData.IsPreview) cmd.Parameters.Add("@ThemeConfigurationDataTempID", SqlDbType.UniqueIdentifier).Value = themeConfigurationData.PreviewID;

				// Property names and values go as two NText strings taken from the serializer
				// data, the same shape that GetThemeConfigurationData reads back through
				// PopulateSerializerDataIDataRecord.
				SerializerData sd = themeConfigurationData.GetSerializerData();
				cmd.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = sd.Keys;
				cmd.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = sd.Values;

				conn.Open();

				cmd.ExecuteNonQuery();

				conn.Close();
			}
		}

		/// <summary>
		/// Gets the ThemeConfigurationData data in the underlying datasouce and returns it in the populated data object.
		/// </summary>
		public override void GetThemeConfigurationData( ThemeConfigurationData themeConfigurationData )
		{
			using( SqlConnection conn = GetSqlConnection() )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_ThemeConfigurationData_Get", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@ThemeName", SqlDbType.NVarChar, 255).Value = themeConfigurationData.ThemeName;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = themeConfigurationData.SectionID;
				cmd.Parameters.Add(SettingsIDParameter());

				if(themeConfigurationData.IsPreview) cmd.Parameters.Add("@ThemeConfigurationDataTempID", SqlDbType.UniqueIdentifier).Value = themeConfigurationData.PreviewID;

				conn.Open();

				using( SqlDataReader dr = cmd.ExecuteReader() )
				{
					// Only the first row is used. When there is none, the object keeps whatever
					// serializer data it already held.
					if(dr.Read())
					{
						SerializerData sd = PopulateSerializerDataIDataRecord(dr, SerializationType.ThemeConfigurationData);
						themeConfigurationData.SetSerializerData(sd);
					}

					dr.Close();
				}
				conn.Close();
			}
		}

		/// <summary>
		/// Deletes the ThemeConfigurationData of the named theme.
		/// </summary>
		/// <param name="themeName">The name of the theme whose configuration data is deleted.</param>
		public override void DeleteThemeConfigurationData(string themeName)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_ThemeConfigurationData_Delete", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@ThemeName", SqlDbType.NVarChar, 255).Value = themeName;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();

			}
		}

		/// <summary>
		/// Deletes by section only. The name-based overload sends only the theme name, and each
		/// overload passes just the keys it has to the same procedure.
		/// </summary>
		public override void DeleteThemeConfigurationData(int sectionID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_ThemeConfigurationData_Delete", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionID;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();

			}
		}

		public override void DeleteThemeConfigurationData(string themeName, int sectionID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_ThemeConfigurationData_Delete", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@ThemeName", SqlDbType.NVarChar, 255).Value = themeName;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionID;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();

			}
		}

		/// <summary>
		/// Adds the preview temp ID to the name and section, for deleting one preview's data.
		/// </summary>
		public override void DeleteThemeConfigurationData(string themeName, int sectionID, Guid previewID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_ThemeConfigurationData_Delete", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@ThemeName", SqlDbType.NVarChar, 255).Value = themeName;
				cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionID;
				cmd.Parameters.Add("@ThemeConfigurationDataTempID", SqlDbType.UniqueIdentifier).Value = previewID;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();

			}
		}

		/// <summary>
		/// Passes the age threshold in hours and the settings ID to the procedure that expires
		/// temporary preview rows.
		/// </summary>
		public override void ExpirePreviewThemeConfigurationData(int hoursOld)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_ThemeConfigurationData_ExpireTemp", conn);
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@HoursOld", SqlDbType.Int).Value = hoursOld;
				cmd.Parameters.Add(SettingsIDParameter());

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		#endregion
	}
}
