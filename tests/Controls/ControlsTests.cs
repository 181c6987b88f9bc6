/*
 * Exercises display controls outside a page: condition sets over link properties, and the pager,
 * tag cloud and bread crumb rendered to strings. It also covers round trip and filtering helpers
 * for member search, group lists and ratings. Small helpers build a Title comparison, join
 * comparisons under one operator and render a control through an HtmlTextWriter. Each test binds
 * or filters its data first and then inspects the markup or the returned list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web.UI;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Controls;
using Xunit;

namespace Tests.Controls
{
    public class ControlsTests
    {
        /// <summary>
        /// Builds a condition that holds when the link's Title property equals the given text.
        /// </summary>
        private static LinkPropertyValueComparison TitleIs(string title, Link link)
        {
            LinkPropertyValueComparison comparison = new LinkPropertyValueComparison();
            comparison.DataSource = link;
            comparison.ComparisonProperty = "Title";
            comparison.Operator = ComparisonConditionOperator.EqualTo;
            comparison.ComparisonValue = title;
            return comparison;
        }

        /// <summary>
        /// Adds the conditions as child controls of a Conditions set and reads Result, so the set's
        /// operator alone decides how the children combine.
        /// </summary>
        private static bool Evaluate(ConditionsOperator op, params LinkPropertyValueComparison[] conditions)
        {
            Conditions set = new Conditions();
            set.Operator = op;
            foreach (LinkPropertyValueComparison condition in conditions)
                set.Controls.Add(condition);
            return set.Result;
        }

        [Fact]
        public void DisplayConditionsJoinTheirConditionsByTheOperator()
        {
            Link link = new Link { Title = "Home" };
            LinkPropertyValueComparison yes = TitleIs("Home", link);
            LinkPropertyValueComparison no = TitleIs("Away", link);

            // And needs every child true: true with true passes, and true with false fails.
            Assert.True(Evaluate(ConditionsOperator.And, yes, TitleIs("Home", link)));
            Assert.False(Evaluate(ConditionsOperator.And, TitleIs("Home", link), no));
            Assert.True(Evaluate(ConditionsOperator.Or, TitleIs("Away", link), TitleIs("Home", link)));
            // ExclusiveOr of two true conditions is false, while true with false is true.
            Assert.False(Evaluate(ConditionsOperator.ExclusiveOr, TitleIs("Home", link), TitleIs("Home", link)));
            Assert.True(Evaluate(ConditionsOperator.ExclusiveOr, TitleIs("Home", link), TitleIs("Away", link)));
            // Not over a single false condition gives true.
            Assert.True(Evaluate(ConditionsOperator.Not, TitleIs("Away", link)));
        }

        [Fact]
        public void ConditionSetWithoutConditionsShows()
        {
            // An empty set yields true, so content guarded by no conditions stays shown.
            Assert.True(new Conditions().Result);
        }

        private static string Render(Control control)
        {
            using (StringWriter sw = new StringWriter())
            using (HtmlTextWriter writer = new HtmlTextWriter(sw))
            {
                // The markup is read from the StringWriter before the using blocks dispose both
                // writers.
                control.RenderControl(writer);
                return sw.ToString();
            }
        }

        [Fact]
        public void PagerLinksEveryPageAroundTheCurrentOne()
        {
            Pager pager = new Pager();
            pager.PageSize = 10;
            // 35 records at 10 per page give 4 pages, the last holding 5.
            pager.TotalRecords = 35;
            // PageIndex is zero based, so index 1 is shown as page 2, while the link query strings
            // use one-based page numbers.
            pager.PageIndex = 1;
            pager.DataBind();
            string html = Render(pager);

            Assert.Equal(4, pager.TotalPages);
            Assert.Contains("href=\"?PageIndex=1\"", html);   // first and previous: page 1
            Assert.Contains("<span class=\"CurrentPage\">2</span>", html);
            Assert.Contains("href=\"?PageIndex=3\"", html);
            Assert.Contains("href=\"?PageIndex=4\"", html);
            // No link goes past the last page.
            Assert.DoesNotContain("PageIndex=5", html);
        }

        [Fact]
        public void PagerOfASinglePageShowsNoLinks()
        {
            Pager pager = new Pager();
            pager.PageSize = 10;
            pager.TotalRecords = 7;
            pager.DataBind();

            // 7 records fit in one page of 10, so no paging links are written at all.
            Assert.DoesNotContain("PageIndex", Render(pager));
        }

        [Fact]
        public void TagCloudShowsTheMostUsedTagsInNameOrder()
        {
            TagCloud cloud = new TagCloud();
            cloud.IgnoreFilterTags = true;
            // With Nothing each tag is written as a span rather than a link, which is what the
            // assertions match.
            cloud.LinkTagsTo = TagCloudLinkTo.Nothing;
            // Only the two most used tags, zebra (9) and mango (4), survive; apple (1) is dropped.
            cloud.MaximumNumberOfTags = 2;
            // Classes follow usage rank: zebra, the most used, gets Big and mango gets Small, even
            // though mango is listed first by name.
            cloud.TagCssClasses = "Big,Small";
            cloud.DataSource = new List<ITag> { new Tag("zebra", 9), new Tag("apple", 1), new Tag("mango", 4) };
            cloud.DataBind();
            string html = Render(cloud);

            Assert.DoesNotContain("apple", html);
            Assert.True(html.IndexOf("mango") < html.IndexOf("zebra"));
            Assert.Contains("<span class=\"Big\">zebra</span>", html);
            Assert.Contains("<span class=\"Small\">mango</span>", html);
        }

        [Fact]
        public void BreadCrumbListsItsCrumbsAsLinksBetweenSeparators()
        {
            TagBreadCrumb crumbs = new TagBreadCrumb();
            crumbs.Separator = " / ";
            // The last crumb is written as plain text, so its URL must not appear.
            crumbs.LinkLastCrumb = false;
            crumbs.DataSource = new List<CSLink> { new CSLink("Home", "/default.aspx"), new CSLink("Tags", "/tags/default.aspx"), new CSLink("news", "/tags/news/default.aspx") };
            crumbs.DataBind();
            string html = Render(crumbs);

            // The separator follows each linked crumb, including the one before the last crumb.
            Assert.Contains("<a href=\"/default.aspx\">Home</a> / <a href=\"/tags/default.aspx\">Tags</a> / ", html);
            Assert.Contains("news", html);
            Assert.DoesNotContain("/tags/news/default.aspx", html);
        }

        [Fact]
        public void ListWithoutItemsShowsItsNoneTemplateOnly()
        {
            TagBreadCrumb crumbs = new TagBreadCrumb();
            crumbs.DataSource = new List<CSLink>();
            crumbs.HeaderTemplate = new LiteralTemplate("[header]");
            crumbs.NoneTemplate = new LiteralTemplate("nothing here");
            // With an empty data source only NoneTemplate is rendered and the header template is
            // skipped.
            crumbs.DataBind();
            string html = Render(crumbs);

            Assert.Contains("nothing here", html);
            Assert.DoesNotContain("[header]", html);
        }

        /// <summary>
        /// Minimal ITemplate that adds fixed text as a literal, so the markup shows which templates
        /// were instantiated.
        /// </summary>
        private class LiteralTemplate : ITemplate
        {
            private readonly string _text;
            public LiteralTemplate(string text) { _text = text; }
            public void InstantiateIn(Control container) { container.Controls.Add(new LiteralControl(_text)); }
        }

        [Fact]
        public void MemberSearchSurvivesItsBookmarkableUrl()
        {
            CommunityServer.Components.UserQuery query = new CommunityServer.Components.UserQuery();
            // Sets text, flags, status, a date filter and sort order, so every one of these must
            // survive the round trip for the keys to match.
            query.SearchText = "jo*";
            query.SearchEmail = true;
            query.SearchUsername = false;
            query.Status = UserAccountStatus.Banned;
            query.JoinedDate = new DateTime(2007, 5, 1);
            query.JoinedDateComparer = QueryDateComparison.LessThan;
            query.SortBy = SortUsersBy.Posts;
            query.Order = SortOrder.Descending;

            // Serializes the query to a query string, parses it into name/value pairs as a request
            // would, then rebuilds a query from them.
            NameValueCollection qs = System.Web.HttpUtility.ParseQueryString(CommunityServer.Components.UserQuery.UserSearchQueryString(query));
            CommunityServer.Components.UserQuery back = CommunityServer.Components.UserQuery.GetUserQueryFromQueryString(qs);

            Assert.Equal(query.Key, back.Key);
        }

        [Fact]
        public void GroupListShowsOnePageOfTheApplicationsTopGroupsByName()
        {
            // Three top-level Hub groups (Zoo, Art, Music), one Hub child of Art, and one Forum
            // group.
            List<Group> groups = new List<Group>
            {
                new Group("Zoo") { GroupID = 1, ApplicationType = ApplicationType.Hub },
                new Group("Art") { GroupID = 2, ApplicationType = ApplicationType.Hub },
                new Group("Sub") { GroupID = 3, ApplicationType = ApplicationType.Hub, ParentGroupID = 2 },
                new Group("Forum") { GroupID = 4, ApplicationType = ApplicationType.Forum },
                new Group("Music") { GroupID = 5, ApplicationType = ApplicationType.Hub }
            };
            // Top-level Hub groups are Zoo, Art and Music; sorted by name ascending they are Art,
            // Music, Zoo, and page 0 of size 2 takes the first two.
            CommunityServer.Components.GroupQuery query = new CommunityServer.Components.GroupQuery
            {
                ApplicationType = ApplicationType.Hub, IncludeOnlyTopLevelGroups = true,
                SortBy = GroupSortBy.Name, SortOrder = SortOrder.Ascending, PageSize = 2, PageIndex = 0
            };
            // Receives the count before paging, 3, not the page length.
            int total = 0;
            List<Group> page = Groups.Filter(groups, query, ref total);

            Assert.Equal(3, total);
            Assert.Equal(new[] { "Art", "Music" }, page.ConvertAll(g => g.Name).ToArray());
        }

        [Fact]
        public void DirectoryLookUpsFailWithoutTheLdapPackage()
        {
            // The lookup is expected to raise CSException instead of returning names.
            Assert.Throws<CSException>(() => Ldap.GetFriendlyUserNames("jo*"));
        }

        [Fact]
        public void RatingsArePagedAfterFilteringByItem()
        {
            List<Rating> ratings = new List<Rating>();
            // Five post ratings for item 7 with values 0 to 4; the item 8 rating added next must
            // be filtered out.
            for (int i = 0; i < 5; i++)
                ratings.Add(new Rating { RatingType = RatingType.Post, ItemID = 7, Value = i });
            ratings.Add(new Rating { RatingType = RatingType.Post, ItemID = 8, Value = 5 });

            // Zero-based page 2 of size 2 skips four ratings and leaves only the one with value 4.
            CommunityServer.Components.RatingQuery query = new CommunityServer.Components.RatingQuery { RatingType = RatingType.Post, ItemID = 7, PageSize = 2, PageIndex = 2 };
            int total;
            List<Rating> page = Ratings.Filter(ratings, query, out total);

            // total counts the ratings that match the filter, 5, before paging.
            Assert.Equal(5, total);
            Assert.Single(page);
            Assert.Equal(4, page[0].Value);
        }
    }
}
