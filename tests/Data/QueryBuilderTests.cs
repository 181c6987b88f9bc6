/*
 * Tests that the query builders turn query objects into SQL text. Each test checks fragments of
 * the exact string, so the builders' spacing matters. xUnit creates a new instance for every test,
 * so the constructor gives each test a fresh empty CSContext and Dispose unloads it. Every builder
 * therefore sees SettingsID -1 and no site. Several builders take a flag that builds the count
 * form of a query, which keeps the filters but ends without an order by.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Data;
using CommunityServer.Hubs.Components;
using Xunit;

namespace Tests.Data
{
    /// <summary>
    /// The SQL the data providers hand to SQL Server, built outside a site on an empty context
    /// (its SettingsID is -1).
    /// </summary>
    public class QueryBuilderTests : IDisposable
    {
        public QueryBuilderTests()
        {
            CSContext.CreateEmptyContext();
        }

        public void Dispose()
        {
            CSContext.Unload();
        }

        [Fact]
        public void SectionQuerySelectsListedSectionsJoinsMembersAndSorts()
        {
            SectionQuery query = new SectionQuery();
            query.IgnoreLanguageFilter = true;
            query.FilterBySectionList = new List<int> { 3, 7 };
            query.ExcludeSectionList = new List<int> { 9 };
            query.SectionNamePattern = "O'Neil%";
            query.SectionSortBy = SectionSortBy.TotalMembers;
            query.SortOrder = SortOrder.Ascending;

            string sql = new SectionQueryBuilder(query, "dbo").BuildQuery();

            // The listed and excluded section IDs are sent as one XML string literal. The where
            // clause then filters through @sectionIDs and @excludeSectionIDs instead of inlining
            // the numbers.
            Assert.Contains("N'<xml><SectionIDs><i>3</i><i>7</i></SectionIDs><ExcludeSectionIDs><i>9</i></ExcludeSectionIDs></xml>'", sql);
            // Sorting by member count adds the grouped join on cs_SectionMembers that supplies
            // secM.TotalMembers.
            Assert.Contains("Select S.SectionID FROM dbo.cs_Sections S  LEFT OUTER JOIN (SELECT x.SectionID, count(x.UserID) as TotalMembers FROM dbo.cs_SectionMembers x GROUP BY x.SectionID) secM on secM.SectionID = S.SectionID ", sql);
            Assert.Contains(" where  S.SettingsID = -1  and S.SectionID in ( select sx.SectionID from @sectionIDs sx )  and S.SectionID not in ( select sx.SectionID from @excludeSectionIDs sx ) ", sql);
            // The single quote in O'Neil is doubled so the pattern stays a valid string literal,
            // and % stays a LIKE wildcard.
            Assert.Contains(" and S.Name LIKE 'O''Neil%' ", sql);
            Assert.EndsWith(" Order by secM.TotalMembers asc ", sql);
        }

        [Fact]
        public void HubThreadQueryKeepsUncategorizedPagesAndLeavesTheCountUnsorted()
        {
            HubThreadQuery query = new HubThreadQuery();
            query.IgnorePermissions = true;
            query.SectionID = 5;
            query.UncategorizedOnly = true;
            query.SortBy = HubPageSortBy.Views;
            query.SortOrder = SortOrder.Ascending;

            string sql = new HubThreadQueryBuilder(query, "dbo").BuildQuery();
            // Passing true as the third argument builds the count form of the same query.
            string count = new HubThreadQueryBuilder(query, "dbo", true).BuildQuery();

            Assert.Contains("select P.PostID from dbo.cs_Posts P join dbo.cs_Sections S on S.SectionID = P.SectionID  join dbo.cs_Threads T on T.ThreadID = P.ThreadID  left join dbo.cs_Posts_InCategories PC on PC.PostID = P.PostID  where S.SettingsID = -1  and P.SectionID = 5 ", sql);
            // Even with IgnorePermissions set, the query keeps only approved posts dated no later
            // than now and limits them to one application type value.
            Assert.Contains(" and P.IsApproved = 1  and P.PostDate <= getdate()  and S.ApplicationType = 11 ", sql);
            // UncategorizedOnly becomes a left join on categories plus "having count = 0". The
            // sort column T.TotalViews has to appear in the group by for SQL Server to accept the
            // order by.
            Assert.EndsWith(" group by P.PostID, T.TotalViews having count(PC.CategoryID) = 0 order by T.TotalViews asc", sql);
            // The count form keeps the having clause but drops the order by.
            Assert.EndsWith(" having count(PC.CategoryID) = 0", count);
            // A single SectionID is inlined into the where clause, and the @sectionIDs table is
            // not used.
            Assert.DoesNotContain("@sectionIDs", sql);
        }

        [Fact]
        public void BlogMonthQueryTakesTheWholeMonthAndTheRequiredOptions()
        {
            BlogThreadQuery query = BlogThreadQuery.CreateNewAggregateQuery();
            query.IgnorePermissions = true;
            query.BlogThreadType = BlogThreadType.Month;
            // March 15 selects all of March: from the first of the month up to, but not including,
            // April 1.
            query.DateFilter = new DateTime(2010, 3, 15);
            query.PublishedFilter = BlogPostPublishedFilter.All;

            string sql = new BlogThreadQueryBuilder(query, "dbo").BuildQuery();

            Assert.Contains(" and P.PostDate >= '2010-03-01' and P.PostDate < '2010-04-01' ", sql);
            // With PublishedFilter.All, the IsApproved condition is dropped entirely.
            Assert.DoesNotContain("IsApproved", sql);
            Assert.Contains(" and S.ApplicationType = 1  and P.ApplicationPostType & 1 <> 0  and P.PostConfiguration & 1 = 1 ", sql);
            // No sort is set on this query, yet the month query orders by PostDate descending.
            Assert.EndsWith(" order by P.PostDate desc", sql);
        }

        [Fact]
        public void ForumQueryJoinsThreadsOnlyForTheThreadSorts()
        {
            CommunityServer.Discussions.Components.ForumThreadQuery query = new CommunityServer.Discussions.Components.ForumThreadQuery();
            query.IgnorePermissions = true;
            query.SortBy = SortThreadsBy.TotalReplies;

            string sql = new CommunityServer.SqlDataProvider.ForumThreadQueryBuilder(query, "dbo").BuildQuery();

            // Sorting by TotalReplies needs the threads table, so the builder adds a right join on
            // cs_Threads.
            Assert.Contains("on S.SectionID = P.SectionID  right join dbo.cs_Threads t on (P.ThreadID = T.ThreadID)  where ", sql);
            Assert.Contains(" and S.ApplicationType = 0 ", sql);
            Assert.EndsWith(" order by T.TotalReplies desc", sql);
            query.SortBy = SortThreadsBy.Subject;
            // A Subject sort needs no thread columns, so the threads table is left out of the SQL
            // entirely.
            Assert.DoesNotContain("cs_Threads", new CommunityServer.SqlDataProvider.ForumThreadQueryBuilder(query, "dbo").BuildQuery());
        }

        [Fact]
        public void MemberQueryQuotesNamesAndCountsWithoutSorting()
        {
            UserQuery query = new UserQuery();
            query.Usernames = new[] { "o'neil", "ann" };
            query.SortBy = SortUsersBy.Posts;
            query.Order = SortOrder.Descending;

            string sql = SqlGenerator.BuildMemberQuery(query, "dbo");
            string count = SqlGenerator.BuildMemberQuery(query, "dbo", true);

            Assert.Contains(" SELECT P.UserID From dbo.cs_vw_Users_FullUser P  where SettingsID = -1  and UserAccountStatus = 1 ", sql);
            Assert.Contains(" and EnableDisplayInMemberList = 1 ", sql);
            Assert.Contains(" and UserName LIKE @SearchText ", sql);
            // Each name becomes an N-prefixed literal with its quotes doubled. The name list sits
            // alongside the LIKE @SearchText condition.
            Assert.Contains(" and UserName in (N'o''neil',N'ann') ", sql);
            Assert.EndsWith(" ORDER BY  TotalPosts  DESC ", sql);
            Assert.Contains(" SELECT @recordCount = count(*) from ( SELECT 1 From dbo.cs_vw_Users_FullUser P ", count);
            // The count form wraps the filtered select in a subquery, stores count(*) in
            // @recordCount, and ends without an ORDER BY.
            Assert.EndsWith(" ) as countQuery (counter) ", count);
        }
    }
}
