/*
 * Runs site searches against the word-hash barrel table. Search parses the query text into OR and
 * AND terms, SearchText turns them and the query's filters into one T-SQL batch, and
 * GetSearchResults passes that batch to the cs_SearchBarrel_Search procedure with paging values.
 * It then reads back result rows, a total count and a duration. The static items table, filled
 * once from the CommunityServer/SearchBarrel configuration section, is shared by both steps: it
 * supplies the BarrelItem that formats each returned row and the applications whose sections
 * SearchText gathers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Configuration;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using Valbeto.Common;
using System.Xml;

namespace CommunityServer.Components.SearchBarrel
{
  public class SearchBarrelProvider : SearchProvider 
	{
    /// <summary>
    /// Keyed by ApplicationType with one BarrelItem per key; a later config entry for the same type
    /// replaces the earlier one. It is written only in the static constructor and only read
    /// afterwards.
    /// </summary>
    private static readonly Hashtable items = new Hashtable();

    private readonly string connectionString = string.Empty;
    private readonly string databaseOwner = string.Empty;

    /// <summary>
    /// Both values are read once per instance; the owner prefixes the stored procedure name in
    /// GetSearchResults.
    /// </summary>
    public SearchBarrelProvider() : base() 
		{
      this.connectionString = Valbeto.Common.Components.DataProvider.GetConnectionString();
      this.databaseOwner = Valbeto.Common.Components.DataProvider.GetDatabaseOwner();
    }

    public override SearchResultSet Search( SearchQuery query )
		{
			SearchBarrelCriteria bar	= new SearchBarrelCriteria();
			bar.Query				= query;
      // The parsed Or and And arrays hold the values that SearchText compares against the barrel's
      // WordHash column.
      bar.Terms = SearchTerms.GetSearchTerms(query.QueryText);
			return GetSearchResults(bar);
    }

    /// <summary>
    /// Runs once before the class is first used. Comment nodes and children not named add are
    /// skipped. An add whose type attribute does not resolve throws with the type name, which fails
    /// type initialization, so every later use of the class throws as well. Resolved types that are
    /// not BarrelItem are created and then dropped, because the as cast yields null.
    /// </summary>
    static SearchBarrelProvider()
    {
      XmlNode config = CSConfiguration.GetConfig().GetConfigSection("CommunityServer/SearchBarrel");

      foreach (XmlNode child in config.ChildNodes)
      {
        if (child.NodeType == XmlNodeType.Comment) continue;

        if (child.Name == "add")
        {
          string typeName = child.Attributes["type"].Value;

          Type type = Type.GetType(typeName);
          if (type == null)
          {
            throw new Exception(typeName);
          }

          BarrelItem item = Activator.CreateInstance(Type.GetType(typeName)) as BarrelItem;
          if (item != null)
          {
            items[item.ApplicationType] = item;
          }
        }

      }
    }

    private SearchResultSet GetSearchResults(SearchBarrelCriteria barrelCriteria)
    {
      CSContext context			= CSContext.Current;
      SearchResultSet searchResults       = new SearchResultSet();

      string searchSQL            = string.Empty;
      
      searchSQL                   = SearchText(barrelCriteria, context.SettingsID);

      using (SqlConnection connection = new SqlConnection(this.connectionString))
      {
        SqlCommand sqlCommand = new SqlCommand(this.databaseOwner + ".cs_SearchBarrel_Search", connection);
        sqlCommand.CommandType = CommandType.StoredProcedure;

        sqlCommand.Parameters.Add("@SearchSQL", SqlDbType.NText).Value		= searchSQL;
        sqlCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value		= barrelCriteria.Query.PageIndex;
        sqlCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value			= barrelCriteria.Query.PageSize;
        sqlCommand.Parameters.Add("@SettingsID", SqlDbType.Int).Value		= context.SettingsID;
        
        
        connection.Open();

        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
      {
        
        while ( sqlDataReader.Read() )
        {
          IndexPost post        = new IndexPost();
          
          // String columns use as, so DBNull becomes null, while the int and DateTime casts throw
          // on DBNull.
          post.Name             = sqlDataReader["PostName"] as string;
          post.GroupID           = (int)sqlDataReader["GroupID"];
          post.ApplicationKey   = sqlDataReader["ApplicationKey"] as string;
          // The column must arrive as a boxed short: it is unboxed to short first and only then
          // widened to int for the enum cast, and any other boxed type throws.
          post.ApplicationType  = (ApplicationType)(int)(short)sqlDataReader["ApplicationType"];
          post.Body             = sqlDataReader["FormattedBody"] as string;
          post.PostDate         = (DateTime)sqlDataReader["PostDate"];
          post.SectionID        = (int)sqlDataReader["SectionID"];
          post.SettingsID       = (int)sqlDataReader["SettingsID"];
          post.ThreadID         = (int)sqlDataReader["ThreadID"];
          post.Title            = sqlDataReader["Subject"] as string;
          post.UserName         = sqlDataReader["PostAuthor"] as string;
          post.PostType         = (PostContentType)(int)sqlDataReader["PostType"];
          post.PostID           = (int)sqlDataReader["PostID"];
          post.SectionName      = sqlDataReader["SectionName"] as string;
          post.HubSectionID     = (int)sqlDataReader["HubSectionID"];

          // Rows whose application type has no registered BarrelItem are still added, just
          // unformatted.
          BarrelItem item = items[post.ApplicationType] as BarrelItem;
          if (item != null)
          {
            item.Format(post);
          }

          searchResults.Posts.Add( post );
        }

        if ( sqlDataReader.NextResult() )
        {
          sqlDataReader.Read();
          // Convert.ToInt32 accepts whatever numeric type the count column comes back as.
          searchResults.TotalRecords = Convert.ToInt32( sqlDataReader[0] );
        }

        if ( sqlDataReader.NextResult() )
        {
          sqlDataReader.Read();
          DateTime dt = (DateTime)sqlDataReader["Duration"];
          // Only the first two fractional-second digits of Duration are read as an integer and
          // divided by 1000.0, so whole seconds do not enter SearchDuration.
          int milli = Convert.ToInt32(dt.ToString("ff"));
          searchResults.SearchDuration = milli/1000.0;
        }

        sqlDataReader.Close();
      }
        
        connection.Close();
      } 

      return searchResults;
    }


    /// <summary>
    /// Writes one i element per item inside nodeName, using each item's ToString. For example, IDs
    /// 3 and 7 under SectionIDs give
    /// &lt;SectionIDs&gt;&lt;i&gt;3&lt;/i&gt;&lt;i&gt;7&lt;/i&gt;&lt;/SectionIDs&gt;. A null or
    /// empty collection writes nothing, so the matching OPENXML insert finds no rows and its table
    /// variable stays empty.
    /// </summary>
    private static void AppendICollectionAsXml(StringBuilder sb, ICollection c, string nodeName)
    {
      if (c != null && c.Count > 0)
      {
        sb.Append("<").Append(nodeName).Append(">");
        foreach (object o in c)
        {
          //Technically this should be properly serialized, but these kinds of values are not going to contain "<",
          //and they're only used internally.
          sb.Append("<i>").Append(o).Append("</i>");
        }
        sb.Append("</").Append(nodeName).Append(">");
      }
    }
    
    private static string SearchText(SearchBarrelCriteria bar, int settingsID)
    {
      bool isORSearch               = false;
      bool includePublicHubContent  = false;

      #region Local Variables
			ArrayList includeSectionIDs		= new ArrayList();
			ArrayList includeTagSectionIDs = new ArrayList();
      ArrayList selects = new ArrayList();
      #endregion

      // Slots: {0} summed barrel weights, {1} barrel aliases each ending in a comma before
      // cs_Posts, {2} criteria, {5} settings ID, {7} excluded application types, {8} date range,
      // {9} ORDER BY, {10} the preamble that declares and fills the table variables, {11} the hub
      // restriction. {6} is never assigned and formats empty.
      string tableTSQL = "{10} "
				+" SELECT DISTINCT P.PostID, P.SectionID, Weight = ({0}), P.PostDate "
          +" FROM {1} cs_Posts P, cs_Sections F " 
        +" WHERE {2} "
				+" AND P.IsIndexed = 1 "
				+" AND F.SectionID = P.SectionID "
				+" AND P.SettingsID = {5} {11} "
				+" {7} "
				+" AND F.IsSearchable = 1 "
				+" AND P.IsApproved = 1 {6} {8} "
				+" ORDER BY {9}";

      string[] formatList = new string[12];

			StringBuilder criteria = new StringBuilder();

      // All OR terms share alias B0 in one parenthesised group; Or values 11 and 22 give
      // (B0.WordHash = 11 OR B0.WordHash = 22).
      if (bar.Terms.Or != null && bar.Terms.Or.Length > 0)
      {
        isORSearch = true;
        criteria.Append("(");
        for (int i = 0; i < bar.Terms.Or.Length; ++i)
        {
          string sqlOrCriteria = "B0.WordHash = {0}";
					criteria.Append(String.Format(sqlOrCriteria, bar.Terms.Or[i]));
					if (i + 1 < bar.Terms.Or.Length)
						criteria.Append(" OR ");
					else
						criteria.Append(") ");
        }
      }

			if (bar.Terms.And != null && bar.Terms.And.Length > 0)
      {
				if (criteria.Length > 0)
				{
					criteria.Append(" AND ");
				}

				// Each AND term gets its own barrel alias, so a post must contain every such word.
				// Numbering starts at B1 when the OR group already holds B0; with an OR group and
				// And values 5 and 6 this appends B1.WordHash = 5 AND B2.WordHash = 6.
				for (int i = 0; i < bar.Terms.And.Length; ++i)
				{
					string sqlAndCriteria = "B{0}";

					if (isORSearch)
					{
						criteria.Append(String.Format(sqlAndCriteria, i + 1));
						criteria.Append(".WordHash = ");
						criteria.Append(bar.Terms.And[i]);
					}
					else
					{
						criteria.Append(String.Format(sqlAndCriteria, i));
						criteria.Append(".WordHash = ");
						criteria.Append(bar.Terms.And[i]);
					}

					if (i + 1 < bar.Terms.And.Length)
						criteria.Append(" AND ");
				}
      }


      // Each requested application that is enabled and legacy contributes sections in one of three
      // ways. A hub query queues an insert of that hub's sections. An aggregate-public-only
      // application adds its public sections. Any other application adds the sections returned for
      // View | Read. includePublicHubContent is still false here, so SectionsViaPermissions adds
      // no hub sections.
      if ( bar.Query.ApplicationTypes != null && bar.Query.ApplicationTypes.Length > 0)
      {
        ArrayList sections = new ArrayList();

        //Get all sections that are searchable.
        foreach (ApplicationType at in bar.Query.ApplicationTypes)
        {
					CSApplicationData appData		= ApplicationSet.Applications[at];
					ILegacyApplication legacyApp	= appData as ILegacyApplication;

					if (appData != null && appData.Enabled && legacyApp != null)
          {
						if (bar.Query.HubSectionID > 0)
						{
							selects.Add(AddSectionIDsViaSql("@sectionIDs", appData.ApplicationType, bar.Query.HubSectionID));
						}
						else if (legacyApp.AggPublicOnly)
						{
							sections.AddRange(SectionsViaIsPublic(appData.ApplicationType));
						}
						else
						{
							sections.AddRange(SectionsViaPermissions(appData.ApplicationType, includePublicHubContent));
						}
          }
        }

        //Include all sections that are in the list.
        for (int i = 0; i < sections.Count; i++)
        {
					// Duplicates are skipped so each ID appears once in the XML, matching the
					// primary key on @sectionIDs.
					int sID = ((Section)sections[i]).SectionID;

					if(!includeSectionIDs.Contains(sID))
					{
						includeSectionIDs.Add(sID);
					}
        }
      }

			// For groups 4 and 9 this builds (F.GroupID IN (4,9) ), with the final parenthesis
			// appended after the gathering below. Sections are gathered for every registered
			// BarrelItem application, not the query's application types. Permission-derived
			// sections are kept only when their GroupID is in the list; inserts queued in selects
			// are not filtered by group.
			if (bar.Query.GroupsToSearch != null && bar.Query.GroupsToSearch.Length > 0)
			{
				if (criteria.Length > 0)
				{
					criteria.Append(" AND ");
				}

				//Fill the string builder with valid tokens
				criteria.Append("(");
				criteria.Append("F.GroupID IN (");
				criteria.Append(bar.Query.GroupsToSearch[0]);

				ArrayList groups = new ArrayList();
				groups.Add(bar.Query.GroupsToSearch[0]);

				for (int i = 1; i < bar.Query.GroupsToSearch.Length; ++i)
				{
					criteria.Append(",");
					criteria.Append(bar.Query.GroupsToSearch[i]);
					groups.Add(bar.Query.GroupsToSearch[i]);
				}
				criteria.Append(") ");



				ArrayList sections = new ArrayList();

				//Get all sections that are searchable.
				foreach (BarrelItem b in items.Values)
				{
					CSApplicationData appData		= ApplicationSet.Applications[b.ApplicationType];
					ILegacyApplication legacyApp	= appData as ILegacyApplication;

					if (appData != null && appData.Enabled && legacyApp != null)
					{
						if (bar.Query.HubSectionID > 0)
						{
							selects.Add(AddSectionIDsViaSql("@sectionIDs", appData.ApplicationType, bar.Query.HubSectionID));
						}
						else if (legacyApp.AggPublicOnly)
						{
							selects.Add(AddSectionIDsViaSql("@sectionIDs", appData.ApplicationType, includePublicHubContent));
						}
						else
						{
							//Only include the hub sections if the groups contain this particular group.
							sections.AddRange(SectionsViaPermissions(appData.ApplicationType, includePublicHubContent));
						}
					}
				}

				//Include all sections that are in the list.
				for (int i = 0; i < sections.Count; i++)
				{
					if (groups.Contains(((Section)sections[i]).GroupID))
					{
						int sID = ((Section)sections[i]).SectionID;

						if (!includeSectionIDs.Contains(sID))
						{
							includeSectionIDs.Add(sID);
						}
					}
				}

				criteria.Append(")");

			}
			
			// Explicitly requested section IDs are added as given, skipping ones already listed.
			if (bar.Query.SectionsToSearch != null && bar.Query.SectionsToSearch.Length > 0)
      {
				for (int i = 0; i < bar.Query.SectionsToSearch.Length; i++)
				{
					int sID = bar.Query.SectionsToSearch[i];

					if (!includeSectionIDs.Contains(sID))
					{
						includeSectionIDs.Add(sID);
					}
				}
			}


      // When no earlier filter produced a section ID, every registered application contributes
      // sections. includePublicHubContent is assigned only in this loop, true when the query has
      // no hub, and it governs the tag block and the hub restriction below. It stays false when
      // earlier filters supplied sections or no BarrelItem is registered.
      if (includeSectionIDs.Count == 0)
      {
				ArrayList sections = new ArrayList();

				//Get all sections that are searchable.
				foreach (BarrelItem b in items.Values)
				{
					CSApplicationData appData		= ApplicationSet.Applications[b.ApplicationType];
					ILegacyApplication legacyApp	= appData as ILegacyApplication;

					//Specify whether we want to grab the public Hubs or that app's particular section (ex: blogs, forums, etc.)
					includePublicHubContent = bar.Query.HubSectionID == 0;

					if (appData != null && appData.Enabled && legacyApp != null)
          {
						if (bar.Query.HubSectionID > 0)
						{
							selects.Add(AddSectionIDsViaSql("@sectionIDs", appData.ApplicationType, bar.Query.HubSectionID));
						}
						else if (legacyApp.AggPublicOnly && appData.ApplicationType != ApplicationType.Page) //Exempt All Pages search.
						{
							// Page is kept out of this branch, so for a non-hub query its sections
							// come from SectionsViaPermissions, which adds public hubs when hub
							// pages are enabled.
							selects.Add(AddSectionIDsViaSql("@sectionIDs", appData.ApplicationType, includePublicHubContent));
						}
						else
						{
							sections.AddRange(SectionsViaPermissions(appData.ApplicationType, includePublicHubContent));
						}
          }
        }

        //Include all sections that are in the list.
				for (int i = 0; i < sections.Count; i++)
				{
					int sID = ((Section)sections[i]).SectionID;

					if (!includeSectionIDs.Contains(sID))
					{
						includeSectionIDs.Add(sID);
					}
				}
      }

			// Added only when the in-memory list is non-empty; the table it reads also receives
			// rows from any inserts queued in selects.
			if (includeSectionIDs.Count > 0)
			{
				if (criteria.Length > 0)
				{
					criteria.Append(" AND ");
				}

				criteria.Append(" P.SectionID IN ( select px.SectionID FROM @sectionIDs px ) ");
      }
			
			if (bar.Query.HasTags)
      {
				//Turn all our tags into an in() delimitated by commas.
				StringBuilder tagsCommaSeparated = new StringBuilder();
				// Each tag becomes a Unicode literal with single quotes doubled, so tags a and b's
				// give N'a',N'b''s'.
				foreach (string tag in bar.Query.Tags)
				{
					if (tagsCommaSeparated.Length > 0)
						tagsCommaSeparated.Append(",");
					tagsCommaSeparated.Append("N'");
					tagsCommaSeparated.Append(tag.Replace("'", "''"));
					tagsCommaSeparated.Append("'");
				}
				
				// Tag-eligible sections go to @tagSectionIDs, chosen by the same three-way rule as
				// above but kept apart from the section filter.
				ArrayList sections = new ArrayList();
				//Get all sections that are tag searchable.
				foreach (BarrelItem b in items.Values)
				{
					CSApplicationData appData		= ApplicationSet.Applications[b.ApplicationType];
					ILegacyApplication legacyApp	= appData as ILegacyApplication;

					if (appData != null && appData.Enabled && legacyApp != null)
          {
						if (bar.Query.HubSectionID > 0)
						{
							selects.Add(AddSectionIDsViaSql("@tagSectionIDs", appData.ApplicationType, bar.Query.HubSectionID));
						}
						else if (legacyApp.AggPublicOnly)
						{
							selects.Add(AddSectionIDsViaSql("@tagSectionIDs", appData.ApplicationType, includePublicHubContent));
						}
						else
						{
							sections.AddRange(SectionsViaPermissions(appData.ApplicationType, includePublicHubContent));
						}
          }
        }

				//Include all sections that are in the list.
				for (int i = 0; i < sections.Count; i++)
				{
					int sID = ((Section)sections[i]).SectionID;

					if (!includeTagSectionIDs.Contains(sID))
					{
						includeTagSectionIDs.Add(sID);
					}
				}

				//Only checking And search for tags.
				if (!bar.Query.LogicallyOrTags)
				{
					// AND mode: a post qualifies only when its count of matching enabled tag rows
					// in this site and the tag sections equals the number of requested tags, so
					// three tags need three matches.
					if (criteria.Length > 0)
					{
						criteria.Append(" AND ");
					}

					//If tag exactly matches post tag - get them - then match counts together to total posts.
					criteria.Append(" P.PostID in (select tP.PostID from cs_Post_Categories tC inner join cs_Posts_InCategories tPiC on tPiC.CategoryID = tC.CategoryID inner join cs_Posts tP on tPiC.PostID = tP.PostID where tC.IsEnabled = 1 and tC.Name in (");
					criteria.Append(tagsCommaSeparated.ToString());
					criteria.Append(") and tC.SettingsID = ");
          criteria.Append(settingsID.ToString());
          criteria.Append("	and tP.SettingsID = ");
          criteria.Append(settingsID.ToString());
					criteria.Append(" and (tC.SectionID IN ( select tsx.SectionID from @tagSectionIDs tsx )");
					criteria.Append(") group by tP.PostID, tP.PostDate having count(*) = ");
					criteria.Append(bar.Query.Tags.Length);
					criteria.Append(")");
				}
				else
				{
					// OR mode: any one enabled matching tag in the tag sections is enough; this
					// subquery has no cs_Posts join, so only the category's SettingsID is checked.
					if (criteria.Length > 0)
					{
						criteria.Append(" AND ");
					}
					//If tag matches in_set of post tags...
					criteria.Append(" P.PostID in (select tPiC.PostID from cs_Post_Categories tC inner join cs_Posts_InCategories tPiC on tPiC.CategoryID = tC.CategoryID where tC.Name in (");
					criteria.Append(tagsCommaSeparated.ToString());
					criteria.Append(") and tC.SettingsID = ");
          criteria.Append(settingsID.ToString());
          criteria.Append(" and tC.SectionID IN ( select tsx.SectionID from @tagSectionIDs tsx )");
					criteria.Append(" and tC.IsEnabled = 1 ) ");
				}
			}

      // Numeric user IDs from the query are combined with IDs looked up from user names.
      ArrayList userIds;

      if (bar.Query.UsersToSearch != null)
      {
        userIds = new ArrayList(bar.Query.UsersToSearch);
      }
      else
      {
        userIds = new ArrayList();
      }

      //Specific user's filter on posts.
      if ( bar.Query.UserNamesToSearch != null && bar.Query.UserNamesToSearch.Length > 0 )
      {
        for (int i = 0; i < bar.Query.UserNamesToSearch.Length; ++i)
        {
          // Names are trimmed of spaces only. Any exception from the lookup or from reading UserID
          // is swallowed, so an unresolved name adds no ID.
          try
          {
            CommunityServer.Components.User u = CommunityServer.Components.Users.FindUserByUsername(bar.Query.UserNamesToSearch[i].TrimStart(' ').TrimEnd(' '));
            userIds.Add(u.UserID);
          }
          catch
          {
          }
        }      
      }

      // Users 12 and 40 give P.UserID IN (12,40).
      if ( userIds.Count > 0)
      {
				if (criteria.Length > 0)
				{
					criteria.Append(" AND ");
				}

				criteria.Append(" P.UserID IN (");

        for (int i = 0; i < userIds.Count; ++i)
        {
					criteria.Append((int)userIds[i]);

					if (i + 1 < userIds.Count)
						criteria.Append(",");
        }
				criteria.Append(")");
      }

			// There is one barrel alias per AND term plus one for the whole OR group. With an OR
			// group and two AND terms, count is 3, giving Weight = B0.Weight + B1.Weight +
			// B2.Weight and FROM cs_SearchBarrel B0, cs_SearchBarrel B1, cs_SearchBarrel B2,
			// cs_Posts P. Each alias also gets a Bi.PostID = P.PostID join.
			int count = 0;

			if (bar.Terms.And != null)
				count = bar.Terms.And.Length;

			if (isORSearch)
				count++;

      if (count > 0)
      {
        for (int i = 0; i < count; i++)
        {
          string sqlScore = "B{0}";

          formatList[0] += String.Format(sqlScore, i) + ".Weight";
          formatList[1] += "cs_SearchBarrel " + String.Format(sqlScore, i) + ", ";

					if (criteria.Length > 0)
					{
						criteria.Append(" AND ");
					}

					criteria.Append(
						String.Format(sqlScore, i) + ".PostID = P.PostID "
						);
          if (i + 1 < count)
          {
            formatList[0] += " + ";
          }
        }
      }
      else
      {
        // With no search terms, no barrel table is joined and every matching post gets weight 0.
        formatList[0] = "0";
        formatList[1] = "";
      }

      formatList[5] = settingsID.ToString();

      if ( bar.Query.HasDate )
      {
				// Adding one day to EndDate lets through posts from any time on the end date, up
				// to the following midnight.
				formatList[8] = string.Format(
					" AND (P.PostDate >= '{0}' AND P.PostDate <= '{1}') ", 
					GetSafeSqlDateTimeFormat(bar.Query.StartDate), 
					GetSafeSqlDateTimeFormat(bar.Query.EndDate.AddDays(1)));
      }

      // CreationDateAscending orders by B0.PostID, which exists only when at least one search term
      // produced alias B0.
      switch(bar.Query.SortBy)
			{
				case SearchSort.CreationDateAscending:
          formatList[9] = " B0.PostID ASC";
          break;
				case SearchSort.LastUpdatedDateOldestFirst:
          formatList[9] = " P.PostDate ASC";
          break;
				case SearchSort.LastUpdatedDateMostRecentFirst:
          formatList[9] = " P.PostDate DESC";
          break;
        default:
					formatList[9] = " Weight DESC, PostDate DESC";
          break;
      }

			StringBuilder inClauses = new StringBuilder();

			inClauses.Append("<xml>");
			AppendICollectionAsXml(inClauses, includeSectionIDs, "SectionIDs");
			AppendICollectionAsXml(inClauses, includeTagSectionIDs, "TagSectionIDs");
			inClauses.Append("</xml>");
			// The preamble declares both table variables, loads the XML built above with
			// sp_xml_preparedocument, copies each i value into its table through OPENXML and
			// releases the document handle. The inserts in selects are appended after it, so they
			// run once the tables exist.
			formatList[10] = 
@"
DECLARE @iXml int
DECLARE @sectionIDs table (SectionID int not null primary key)
DECLARE @tagSectionIDs table (SectionID int not null primary key)

EXECUTE [master].[dbo].[sp_xml_preparedocument] @iXml OUTPUT, N'" + inClauses + @"'

set nocount on

insert into @sectionIDs
SELECT a.SectionID FROM
    OPENXML(@iXml, '/xml/SectionIDs/i', 2)
WITH ( SectionID int '.' ) AS a

insert into @tagSectionIDs
SELECT a.SectionID FROM
    OPENXML(@iXml, '/xml/TagSectionIDs/i', 2)
WITH ( SectionID int '.' ) AS a

set nocount off

EXECUTE [master].[dbo].[sp_xml_removedocument] @iXml";
			
			foreach (string select in selects)
			{
				formatList[10] += "\r\n" + select + "\r\n";
			}

			// Empty criteria become 1=1 so the WHERE clause stays valid ahead of the fixed AND
			// conditions.
			if (criteria.Length > 0)
				formatList[2] = criteria.ToString();
			else
        formatList[2] = " 1=1 ";


			//If we're pulling up a Hub application, search it.
			if (!includePublicHubContent)
			{
				// Without public hub content, posts are limited to sections whose HubSectionID
				// equals the query's, which is 0 for a non-hub query. For a hub query, application
				// types the hub configuration reports as disabled, plus Page when hub pages are
				// off, are excluded by numeric value.
				formatList[11] = String.Format(" AND F.HubSectionID = {0} ", bar.Query.HubSectionID);
				if (bar.Query.HubSectionID > 0)
				{
					List<string> enabledApps = new List<string>();

					foreach (int appType in Enum.GetValues(typeof(ApplicationType)))
					{
						if (CommunityServer.Hubs.Components.HubConfiguration.Instance().IsSubApplicationDisabled((ApplicationType)appType))
						{
							enabledApps.Add(appType.ToString());
						}
					}

					int globalPageAppType = (int)ApplicationType.Page;

					if ((!CommunityServer.Hubs.Components.HubConfiguration.Instance().EnablePages)
						&& !enabledApps.Contains(globalPageAppType.ToString())
						)
					{
						enabledApps.Add(globalPageAppType.ToString());
          }

					if (enabledApps.Count > 0)
					{
						formatList[7] = String.Format(" and F.ApplicationType not in ({0}) ", String.Join(",", enabledApps.ToArray()));
            }
				}
			}

			return String.Format(tableTSQL, formatList);
    }

		/// <summary>
		/// Returns an insert that copies matching section IDs into tableName; the left outer join
		/// with the null check skips IDs already present, keeping the table's primary key intact.
		/// Both variants need public, searchable, active sections of the type. With
		/// includePublicHubContent false only sections with HubSectionID 0 qualify; with true, hub
		/// sections qualify too.
		/// </summary>
		private static string AddSectionIDsViaSql(string tableName, ApplicationType type, bool includePublicHubContent)
		{
			string globalSectionSql = "insert into {0} select s.SectionID from cs_Sections s left outer join {0} a on s.SectionID = a.SectionID " +
																" where a.SectionID is null and s.HubSectionID = 0 and s.IsPublic = 1 and s.ApplicationType = {1} and s.IsSearchable = 1 and s.IsActive = 1";

			string typeSectionSql = "insert into {0} select s.SectionID from cs_Sections s left outer join {0} a on s.SectionID = a.SectionID " +
																" where a.SectionID is null and s.IsPublic = 1 and s.ApplicationType = {1} and s.IsSearchable = 1 and s.IsActive = 1";

			return
				includePublicHubContent ?
				String.Format(typeSectionSql, tableName, (int)type)
				:
				String.Format(globalSectionSql, tableName, (int)type);
		}

		/// <summary>
		/// Hub variant: takes the searchable, active sections of the type inside the given hub,
		/// with no IsPublic condition.
		/// </summary>
		private static string AddSectionIDsViaSql(string tableName, ApplicationType type, int hubSectionID)
		{
			string hubSectionSql = "insert into {0} select s.SectionID from cs_Sections s left outer join {0} a on s.SectionID = a.SectionID " +
																" where a.SectionID is null and s.HubSectionID = {2} and s.ApplicationType = {1} and s.IsSearchable = 1 and s.IsActive = 1";

			return String.Format(hubSectionSql, tableName, (int)type, hubSectionID);
		}

		// Create a DateTime format that will always work by using
		// a really simple universal format.
		private static string GetSafeSqlDateTimeFormat(DateTime date)
		{
			// SortableDateTimePattern is the same in every culture, so CurrentCulture does not
			// change the output.
			return date.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.SortableDateTimePattern);
		}

		/// <summary>
		/// Starts from the legacy application's sections filtered by View | Read, except for Page,
		/// which gets none here. When includePublicHubContent is true and the sub-application is
		/// not disabled, it adds from each active public hub either the hub itself (Page, only with
		/// hub pages enabled) or the hub's container section for this application, if there is one.
		/// </summary>
		private static List<Section> SectionsViaPermissions(ApplicationType at, bool includePublicHubContent)
		{
			CSApplicationData appData		= ApplicationSet.Applications[at];
			ILegacyApplication legacyApp	= appData as ILegacyApplication;

			List<Section> sections			= new List<Section>();

			if (at != ApplicationType.Page && legacyApp != null)
			{
				sections.AddRange(legacyApp.Sections(Permission.View | Permission.Read));
			}

			if (includePublicHubContent && !Hubs.Components.HubConfiguration.Instance().IsSubApplicationDisabled(at))
			{
				foreach (CommunityServer.Hubs.Components.Hub hub in Hubs.Components.Hubs.GetHubs(true, false, false).Items)
				{
					if (hub.IsActive && hub.IsPublic)
					{
						switch (at)
						{
							case ApplicationType.Page:
								if (CommunityServer.Hubs.Components.HubConfiguration.Instance().EnablePages)
								{
									sections.Add(hub);
								}
								break;
							default:
								Section section = hub.GetSubApplicationContainer(at, true) as Section;
								if (section != null)
								{
									sections.Add(section);
								}
								break;							
						}
					}
				}
			}

			return sections;
		}

		/// <summary>
		/// Non-Page legacy applications supply all their sections; Page or a non-legacy type
		/// supplies the active public hubs instead. Only entries whose IsPublic is true are
		/// returned.
		/// </summary>
		private static List<Section> SectionsViaIsPublic(ApplicationType at)
		{
			CSApplicationData appData			= ApplicationSet.Applications[at];
			ILegacyApplication legacyApp	= appData as ILegacyApplication;

			List<Section> section					= new List<Section>();
			List<Section> publicSections	= new List<Section>();

			if (at != ApplicationType.Page && legacyApp != null)
			{
				section.AddRange(legacyApp.Sections());
			}
			else
			{
				foreach (CommunityServer.Hubs.Components.Hub hub in Hubs.Components.Hubs.GetHubs(true, false, false).Items)
				{
					if (hub.IsActive && hub.IsPublic)
					{
						section.Add(hub);
					}
				}
			}

			foreach(Section s in section)
			{
				if (s.IsPublic)
				{
					publicSections.Add(s);
				}
			}

			return publicSections;
		}
  }

  /// <summary>
  /// Carries the query together with its parsed terms from Search into GetSearchResults and
  /// SearchText.
  /// </summary>
  internal class SearchBarrelCriteria
  {
		public SearchQuery Query;
		public SearchTerms Terms;
	}
}
