/*
 * Builds a T-SQL batch, as a string, that selects section IDs from cs_Sections to match a
 * SectionQuery. BuildQuery drives the work: it sets the isolation level, may emit setup SQL that
 * loads include and exclude ID lists from an XML literal into table variables, then writes the
 * SELECT with its joins, the WHERE clauses from ApplySectionFilter and the ORDER BY from
 * ApplySort. The builder sb and the flag hasSectionIDList are shared state: GetSectionIDXml sets
 * the flag during setup and BuildQuery passes it on to the filter, so setup has to run before the
 * WHERE is written. sb is created once in the constructor and not cleared, so its text carries
 * over between calls.
 */
using System;
using System.Text;
using CommunityServer.Components;

namespace CommunityServer.Data
{
    public class SectionQueryBuilder
    {
        private SectionQuery query;
        protected string databaseOwner;
        protected StringBuilder sb;
        protected bool hasSectionIDList;

        public SectionQueryBuilder(SectionQuery query, string databaseOwner)
        {
            this.query = query;
            this.databaseOwner = databaseOwner;
            sb = new StringBuilder();
        }

        public string BuildQuery()
        {
            // Read uncommitted lets the select read rows without waiting on writers' locks, at the
            // cost of possibly seeing uncommitted data.
            sb.Append("SET Transaction Isolation Level Read UNCOMMITTED\n");

            // Setup SQL is written only when FilterBySectionList is true, which is never the case
            // when a SectionID or ApplicationKey is set.
            if (FilterBySectionList(query))
            {
                ApplySqlXmlSetupSql();
            }

            sb.Append("Select ");

            // Without FirstPageOnly no row limit is written and every matching ID is returned.
            if (query.FirstPageOnly)
                sb.AppendFormat(" top {0}", query.PageSize);

            sb.AppendFormat("S.SectionID FROM {0}.cs_Sections S ", databaseOwner);


            // The derived table secM supplies the count that ApplySort orders by; the outer join
            // keeps sections with no members, whose TotalMembers is NULL.
            if (query.SectionSortBy == SectionSortBy.TotalMembers)
            {
                sb
                    .AppendFormat(" LEFT OUTER JOIN (SELECT x.SectionID, count(x.UserID) as TotalMembers FROM {0}.cs_SectionMembers x GROUP BY x.SectionID) secM on secM.SectionID = S.SectionID ",
                                  databaseOwner);
            }

            // SM is an inner join, so when no UserID narrows it, a section appears once for each
            // member row that passes the membership filter.
            if (query.HasSectionMembershipType || query.HasSectionMemberUserID)
            {
                sb.AppendFormat(" JOIN {0}.cs_SectionMembers SM on S.SectionID = SM.SectionID ", databaseOwner);
            }

            // This join has to exist because ApplySectionFilter refers to G.GroupID and
            // G.ParentGroupID in exactly this case.
            if (query.IncludeSubGroupSections && query.FilterByGroup)
            {
                sb.AppendFormat(" JOIN {0}.cs_Groups G on S.GroupID = G.GroupID ", databaseOwner);
            }

            // Subclasses append extra joins here, before the WHERE keyword.
            AddAditionalTables();

            sb.Append(" where ");

            // The SettingsID condition comes first so that every clause added after it can begin
            // with "and".
            sb.AppendFormat(" S.SettingsID = {0} ", ProviderHelper.Instance().GetSettingsID());

            ApplySectionFilter("S", query, sb, hasSectionIDList);

            ApplySort();
            return sb.ToString();
        }

        /// <summary>
        /// Writes the XML literal and, when there is an include or exclude list, the T-SQL that
        /// parses it. Example: ExcludeSectionList {4, 9} and no include list gives
        /// &lt;xml&gt;&lt;ExcludeSectionIDs&gt;&lt;i&gt;4&lt;/i&gt;&lt;i&gt;9&lt;/i&gt;&lt;/ExcludeSectionIDs&gt;&lt;/xml&gt;.
        /// If there are no lists, nothing is added to sb.
        /// </summary>
        protected virtual void ApplySqlXmlSetupSql()
        {
            //xml doc for section ids
            var xmlbuilder = new StringBuilder();

            xmlbuilder.Append("<xml>");
            if (query.HasFilterBySectionList || !query.IgnorePermissions)
            {
                GetSectionIDXml(xmlbuilder);
            }

            if (query.HasExcludeSectionList)
            {
                GetExcludeSectionIDXml(xmlbuilder);
            }

            xmlbuilder.Append("</xml>");
            // hasSectionIDList has already been set by GetSectionIDXml above, so it tells whether
            // an include list made it into the XML.
            if (query.HasExcludeSectionList || hasSectionIDList)
            {
                // The XML is embedded as an N'...' literal, and it holds only integer IDs.
                // sp_xml_preparedocument returns a handle in @iXml, and the handle is released
                // again by sp_xml_removedocument at the end.
                sb
                   .Append("DECLARE @iXml int\n")
                   .Append("DECLARE @sectionIDs table (SectionID int not null primary key)\n")
                   .Append("DECLARE @excludeSectionIDs table (SectionID int not null primary key)\n")
                   .Append("EXECUTE [master].[dbo].[sp_xml_preparedocument] @iXml OUTPUT, ")
                   .Append("N'")
                   .Append(xmlbuilder.ToString())
                   .Append("'")
                   .Append("\n")
                   .Append("set nocount on\n");

                // If the XML has no SectionIDs element this insert adds zero rows. The primary key
                // on the table variable means a duplicate ID in a list makes the insert fail.
                if (query.HasFilterBySectionList || !query.IgnorePermissions)
                {
                    sb
                        .Append("insert into @sectionIDs ")
                        .Append("SELECT a.SectionID FROM ")
                        .Append("OPENXML(@iXml, '/xml/SectionIDs/i', 2) ")
                        .Append("WITH ( SectionID int '.' ) AS a\n");
                }

                if (query.HasExcludeSectionList)
                {
                    sb
                        .Append("insert into @excludeSectionIDs ")
                        .Append("SELECT a.SectionID FROM ")
                        .Append("OPENXML(@iXml, '/xml/ExcludeSectionIDs/i', 2) ")
                        .Append("WITH ( SectionID int '.' ) AS a\n");
                }

                sb
                  .Append("set nocount off\n")
                  .Append("EXECUTE [master].[dbo].[sp_xml_removedocument] @iXml\n")
                  .Append("\n");
            }

        }

        /// <summary>
        /// Writes the include list. Example: FilterBySectionList [7] with query.SectionID 7 is
        /// dropped, no XML is written and the flag stays false. The permission case that calls this
        /// does not add anything by itself.
        /// </summary>
        protected virtual void GetSectionIDXml(StringBuilder sbuilder)
        {

            System.Collections.Generic.List<int> sectioinIDs = null;

            if (query.HasFilterBySectionList)
            {
                sectioinIDs = query.FilterBySectionList;
            }

            // remove a sectionID list matching only 1 sectionID, because it is covered by the normal sectionID filter
            if (sectioinIDs != null && sectioinIDs.Count == 1 && sectioinIDs[0] == query.SectionID) {
                sectioinIDs = null;
            }
            
            if (sectioinIDs != null)
            {
                // BuildQuery later passes this flag to ApplySectionFilter, so it controls whether
                // the "in @sectionIDs" clause appears.
                hasSectionIDList = true;
                sbuilder.Append("<SectionIDs>");

                foreach (var id in sectioinIDs)
                {
                    sbuilder.Append("<i>")
                            .Append(id)
                            .Append("</i>");
                }

                sbuilder.Append("</SectionIDs>");
            }
        }

        /// <summary>
        /// Writes one &lt;i&gt; element for each ID in ExcludeSectionList, under ExcludeSectionIDs,
        /// which the exclude OPENXML path reads.
        /// </summary>
        protected virtual void GetExcludeSectionIDXml(StringBuilder sbuilder)
        {
            if(!query.HasExcludeSectionList) //only for the excludeSectionlist not permission list
                return;

            sbuilder.Append("<ExcludeSectionIDs>");

            foreach (var id in query.ExcludeSectionList)
            {
                sbuilder.Append("<i>")
                        .Append(id)
                        .Append("</i>");
            }

            sbuilder.Append("</ExcludeSectionIDs>");
        }

        /// <summary>
        /// Empty by default. Text appended here lands straight after the earlier joins, so it
        /// should start with a space.
        /// </summary>
        protected virtual void AddAditionalTables()
        {
        }

        /// <summary>
        /// Static so that other builders can reuse it. Every clause starts with "and", so a
        /// condition must already follow WHERE. Only the first clauses use tableName; the later
        /// ones name S, G and SM directly, so the caller's FROM must provide those aliases.
        /// </summary>
        public static void ApplySectionFilter(string tableName, SectionQuery query, StringBuilder sb, bool hasSectionIDList)
        {
            // apply sectionID filter
            if (query.HasSectionID)
                sb.AppendFormat(" and {0}.SectionID = {1} ", tableName, query.SectionID);

            // These clauses refer to the table variables, so they are written under the same
            // FilterBySectionList test that governs the setup SQL.
            if (FilterBySectionList(query))
            {
                if (hasSectionIDList)
                {
                    sb.AppendFormat(" and {0}.SectionID in ( select sx.SectionID from @sectionIDs sx ) ", tableName);
                }

                // apply the list of sections to exclude here
                if (query.HasExcludeSectionList)
                    sb.AppendFormat(" and {0}.SectionID not in ( select sx.SectionID from @excludeSectionIDs sx ) ", tableName);
            }

            // apply the public sections only filter
            if (query.OnlyPublic && !query.IgnorePermissions && !query.HasSectionID && !query.HasApplicationKey && !query.HasHubSectionID)
                sb.AppendFormat(" and {0}.IsPublic = 1  ", tableName);

            // apply the applicationType filter
            if ((query.ApplicationType) != ApplicationType.UnsetOrAll)
                sb.AppendFormat(" and {0}.ApplicationType = {1}  ", tableName, (int)query.ApplicationType);

            // apply the section name filter
            if (query.HasSectionNamePattern)
                sb.AppendFormat(" and {0}.Name LIKE '{1}'  ", tableName, CleanSQLString(query.SectionNamePattern));

            // Restricts the result to the direct children of ParentSectionID.
            if (query.FilterByParentSection)
                sb.AppendFormat(" and S.ParentID = {0} ", query.ParentSectionID);

            // apply the language filter
            if (!query.IgnoreLanguageFilter && query.FilterLanguageKeys.Length > 0)
                sb.AppendFormat(" and S.DefaultLanguage not in ('{0}') ", CleanSQLString(query.FilterLanguageKeys).Replace(",", "','"));

            // apply the only active filter
            if (query.RequireSectionIsActive)
                sb.Append(" and S.IsActive = 1 ");

            // apply the OnlySearchable sections filter
            if (query.OnlySearchable)
                sb.Append(" and S.IsSearchable = 1 ");

            // apply the application key filter
            if (!Globals.IsNullorEmpty(query.ApplicationKey))
                sb.AppendFormat(" and S.ApplicationKey = '{0}' ", CleanSQLString(query.ApplicationKey));

            // apply the community aggregated sections filter
            if (query.IsCommunityAggregatedOnly)
                sb.Append(" and S.IsCommunityAggregated = 1 ");

            // With GroupID 5 and subgroups included, a section matches if it is in group 5 or in
            // any group whose ParentGroupID is 5.
            if (query.FilterByGroup && !query.IncludeSubGroupSections)
            {
                sb.AppendFormat("and S.GroupID = {0} ", query.GroupID);
            }
            else if (query.FilterByGroup && query.IncludeSubGroupSections)
            {
                sb.AppendFormat("and (G.GroupID = {0} or G.ParentGroupID = {0}) ", query.GroupID);
            }
            if (query.HasSectionMembershipType)
            {
                // A single type is compared with "="; for several types, SectionMembershipTypeKey
                // is inserted as-is into IN.
                if (query.SectionMembershipType.Count == 1)
                {
                    sb.AppendFormat("and SM.MembershipType = {0} ", (int)query.SectionMembershipType[0]);
                }
                else
                {
                    sb.AppendFormat(" and SM.MembershipType in ({0}) ", query.SectionMembershipTypeKey);
                }
            }
            if (query.HasSectionMemberUserID)
            {
                sb.AppendFormat(" and SM.UserID = {0} ", query.SectionMemberID);
            }
            // Search-reindex queries skip the hub filter. Otherwise it is applied when a hub is
            // set, or when the application type is not Unknown and neither a SectionID nor an
            // ApplicationKey is given.
            if (!query.IsSearchReindexPostQuery)
            {
                if (query.HasHubSectionID || (query.ApplicationType != ApplicationType.Unknown && !query.HasSectionID && !query.HasApplicationKey))
                {
                    sb.AppendFormat(" AND S.HubSectionID = {0} ", query.HubSectionID);
                }
            }
        }

        /// <summary>
        /// True when the query either ignores permissions or asks only for public sections.
        /// </summary>
        public static bool BypassUserSectionPermission(SectionQuery sectionQuery)
        {
            return sectionQuery.IgnorePermissions || sectionQuery.OnlyPublic;
        }

        /// <summary>
        /// Example: a query with a SectionID returns false even if it has lists. Otherwise it
        /// returns true if there is an include list or an exclude list, or if permissions are not
        /// bypassed.
        /// </summary>
        public static bool FilterBySectionList(SectionQuery sectionQuery)
        {
            // if a specific sectionID is being queried, just use the sectionID filter, not the xml list.

            if (sectionQuery.HasSectionID || sectionQuery.HasApplicationKey)
                return false;

            // else apply the specificly defined filtering list, or the query is not ignoreing section permissions or there is a list to exclude

            return sectionQuery.HasFilterBySectionList || !BypassUserSectionPermission(sectionQuery) || sectionQuery.HasExcludeSectionList;
        }

        /// <summary>
        /// Doubles each single quote so that the value can sit inside a quoted SQL literal. A null
        /// input throws, since Replace is called on it.
        /// </summary>
        public static string CleanSQLString(string input)
        {
            return input.Replace("'", "''");
        }

        /// <summary>
        /// Rank sorts by TotalPosts, and any value not listed sorts by Name. Only TotalMembers
        /// relies on the secM join from BuildQuery.
        /// </summary>
        protected virtual void ApplySort()
        {
            switch (query.SectionSortBy)
            {
                case SectionSortBy.MostRecentPostDate:
                    sb.Append(" Order by S.MostRecentPostDate");
                    break;
                case SectionSortBy.Name:
                    sb.Append(" Order by S.Name");
                    break;
                case SectionSortBy.TotalPosts:
                    sb.Append(" Order by S.TotalPosts");
                    break;
                case SectionSortBy.SortOrder:
                    sb.Append(" Order by S.SortOrder");
                    break;
                case SectionSortBy.TotalThreads:
                    sb.Append(" Order by S.TotalThreads");
                    break;
                case SectionSortBy.CreateDate:
                    sb.Append(" Order by S.DateCreated");
                    break;
                case SectionSortBy.Rank:
                    sb.Append(" Order by S.TotalPosts");
                    break;
                case SectionSortBy.TotalMembers:
                    sb.Append(" Order by secM.TotalMembers");
                    break;
                default:
                    sb.Append(" Order by S.Name");
                    break;
            }


            // Every SortOrder other than Ascending produces a descending sort.
            if (query.SortOrder == SortOrder.Ascending)
                sb.Append(" asc ");
            else
                sb.Append(" desc ");
        }

    }
}
