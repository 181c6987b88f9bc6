/*
 * Exercises the REST layer of the blogs web services on hand-built HttpContexts: mapping a URL to
 * a service method, reading the caller from request headers, and reading a request body through
 * the services serializer. Request turns a URL into the RequestInfo that a service's ParseRequest
 * expects, with any headers set on a real HttpRequest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using CommunityServer.Components;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Common.Rest;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Blogs;
using CommunityServer.WebServices.Services.Common.Rest;
using Xunit;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

namespace Tests.WebServices
{
    public class RestTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and Dispose
        /// after it, leaving no HttpContext or platform context behind.
        /// </summary>
        public RestTests()
        {
            HttpContext.Current = null;
            CSContext.CreateEmptyContext();
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            CSContext.Unload();
        }

        // A request as RequestHelper.GetInfo hands it on: the path after the handler, split at '/'.
        private static RequestInfo Request(string url, RequestType type, params string[] headers)
        {
            HttpRequest request = new HttpRequest("", url, "");
            HttpContext.Current = new HttpContext(request, new HttpResponse(new StringWriter()));
            if (headers.Length > 0)
            {
                // HttpRequest.Headers is read-only; clearing the non-public IsReadOnly flag of its
                // base collection through reflection lets the test add headers. The params are
                // read as name, value pairs, so an odd count runs past the end of the array.
                PropertyInfo readOnly = typeof(System.Collections.Specialized.NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance);
                readOnly.SetValue(request.Headers, false, null);
                for (int i = 0; i < headers.Length; i += 2)
                    request.Headers.Add(headers[i], headers[i + 1]);
            }
            // 6 is the length of ".ashx/". For
            // ".../blogs.ashx/blogs/3/posts/12?pagesize=5&ids=1,2" the path is cut at '?' and
            // split into blogs, 3, posts, 12.
            string path = url.Substring(url.IndexOf(".ashx/") + 6);
            int query = path.IndexOf('?');
            RequestInfo ri = new RequestInfo();
            ri.Context = HttpContext.Current;
            ri.RequestType = type;
            ri.Parameters = new List<string>((query < 0 ? path : path.Substring(0, query)).ToLower().Split('/'));
            return ri;
        }

        /// <summary>
        /// A handler with a single GET route "posts". The test never calls its method and uses it
        /// only so that ParseRequest runs and fills in ri.User.
        /// </summary>
        private class Probe : RequestHandler
        {
            [RestMethod("posts", RequestType.Get, true)]
            public ResourceResponse PostsGet(RequestInfo ri) { return null; }
        }

        [Fact]
        public void ServiceUrlRoutesBackToTheServiceMethodWithItsIdsAndQuery()
        {
            CSBlogsService service = new CSBlogsService();
            string url = new ServiceUrls("http://127.0.0.1/").BlogPostUrl(3, 12);
            // Blog id 3 and post id 12 become path segments after api/blogs.ashx.
            Assert.Equal("http://127.0.0.1/api/blogs.ashx/blogs/3/posts/12", url);

            RequestInfo ri = Request(url + "?pagesize=5&ids=1,2", RequestType.Get);
            MethodInfo method;
            Assert.True(service.ParseRequest(ri, out method));
            Assert.Equal("PostGet", method.Name);
            // The segments before "posts" are the preconditions. The post id and the query follow
            // as options, with '&' turned into ';'.
            Assert.Equal(new[] { "blogs", "3" }, ri.PreConditions);
            Assert.Equal(new[] { "12", "pagesize=5;ids=1,2" }, ri.QueryOptions);
            Assert.True(BlogPostSerialized.HasId(ri.QueryOptions));

            BlogPostQuerySerialized query = new BlogPostQuerySerialized(ri.QueryOptions);
            // pagesize=5 gives PageSize 5, and ids=1,2 gives the ids 1 and 2.
            Assert.Equal(5, query.PageSize);
            Assert.Equal(new[] { 1, 2 }, query.Ids);

            // a known name with a verb it does not serve: routed (no help page) but no method (405)
            ri = Request("http://127.0.0.1/api/blogs.ashx/settings", RequestType.Delete);
            Assert.True(service.ParseRequest(ri, out method));
            Assert.Null(method);
        }

        [Fact]
        public void UserTokenGivesApiKeyAndUserNameOrAnUnauthenticatedCaller()
        {
            // The token decodes to "k1:jo:x". The text before the first colon is the API key, and
            // everything after it, colon included, is the user name.
            string token = Convert.ToBase64String(Encoding.UTF8.GetBytes("k1:jo:x"));
            RequestInfo ri = Request("http://127.0.0.1/api/blogs.ashx/posts", RequestType.Get, "Rest-User-Token", token, "Rest-Impersonate-User", "ann");
            MethodInfo method;
            new Probe().ParseRequest(ri, out method);
            ImpersonatedApiKeyServiceUser user = Assert.IsType<ImpersonatedApiKeyServiceUser>(ri.User);
            Assert.Equal("k1", user.ApiKey);
            Assert.Equal("jo:x", user.Username);
            Assert.Equal("ann", user.ImpersonatedUsername);
            // Parsing alone marks the request as needing authentication but leaves it
            // unauthenticated.
            Assert.True(ri.RequiresAuthentication);
            Assert.False(ri.IsAuthenticated);

            // A token that is not base64 gives a plain-text user with an empty name instead of an
            // exception.
            ri = Request("http://127.0.0.1/api/blogs.ashx/posts", RequestType.Get, "Rest-User-Token", "not base64");
            new Probe().ParseRequest(ri, out method);
            Assert.IsType<PlainTextServiceUser>(ri.User);
            Assert.Equal("", ri.User.Username);
            Assert.False(ri.IsAuthenticated);
        }

        [Fact]
        public void PostBodyRoundTripsThroughTheServicesSerializer()
        {
            BlogPostSerialized post = new BlogPostSerialized { Id = 12, Title = "Hello", Keywords = new[] { "a", "b" } };
            post.UserInfo = new UserInfoSerialized { Id = 7, Name = "jo" };
            post.Settings = new BlogPostSettingsSerialized { EnableComments = false, FeedbackNotification = CommunityServer.WebServices.Blogs.FeedbackNotificationType.Summary };
            MemoryStream body = new MemoryStream();
            new XmlSerializer(post.GetType()).Serialize(body, post);
            // Rewound so that TryConvertToObject reads the document from its start.
            body.Position = 0;

            object read;
            Assert.True(Serializer.TryConvertToObject(body, typeof(BlogPostSerialized), out read));
            BlogPostSerialized copy = Assert.IsType<BlogPostSerialized>(read);
            Assert.Equal(12, copy.Id);
            Assert.Equal("Hello", copy.Title);
            Assert.Equal(new[] { "a", "b" }, copy.Keywords);
            Assert.Equal("jo", copy.UserInfo.Name);
            Assert.False(copy.Settings.EnableComments.Value);
            // EnableRatings was never set, so the nullable stays null after the round trip, while
            // EnableComments comes back as the value false.
            Assert.Null(copy.Settings.EnableRatings);
            Assert.Equal(CommunityServer.WebServices.Blogs.FeedbackNotificationType.Summary, copy.Settings.FeedbackNotification);

            // A body of another shape, here a Blog root, is refused with false.
            Assert.False(Serializer.TryConvertToObject(new MemoryStream(Encoding.UTF8.GetBytes("<Blog><Id>1</Id></Blog>")), typeof(BlogPostSerialized), out read));
        }
    }
}
