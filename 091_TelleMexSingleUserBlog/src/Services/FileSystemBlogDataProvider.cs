/*
 * Stores and serves the blog's posts, comments and categories as XML files. Index documents hold
 * post metadata, category records and the links between posts, categories and comments, while each
 * post's body and comments live in per-post files, all read and written through FileHelper. Each
 * read method checks HttpRuntime.Cache under a string key first, and only on a miss parses the
 * XML, builds objects with Fill and stores the result through CacheHelper.Insert. Write methods
 * load a document, change nodes (Persist writes an object into a node), save it back and then
 * clear the cache keys whose contents changed. Keys for post queries include the current owner
 * flag from SecurityHelper, so owners and public readers get separate cached results, and the post
 * lists build each entry by calling LoadPost.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Web;
using System.Web.Caching;
using TelleMex.SingleUserBlog.Common;
using TelleMex.SingleUserBlog.Services;

namespace TelleMex.SingleUserBlog.Services
{
    /// <summary>
    /// Methods here expect an active HTTP request, because every cache miss writes to
    /// HttpContext.Current.Trace.
    /// </summary>
    public class FileSystemBlogDataProvider : BlogDataProvider
    {
        public override bool Authenticate(string username, string password
                                         )

        {
            // Succeeds only when both values equal the configured single user's values in Globals,
            // compared with string ==, which is ordinal and case-sensitive.
            if (password == Globals.UserPassword && username == Globals.UserLoginName)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// A comment is stored in two places: the global comments index, which maps commentId to
        /// postId, and the per-post comments file. The index is read first because it is the only
        /// place the postId can be found, so an id that is not indexed deletes nothing and raises
        /// no error.
        /// </summary>
        public override void DeleteFeedback(string feedbackId)
        {
            // check to see if is blog owner
            // if not throw an exception
            if (SecurityHelper.CurrentUserIsBlogOwner == false)
                throw new ApplicationException("You do not have permission to delete this feedback item.");

            //read the blog index
            XmlDocument doc = FileHelper.GetPostCommentsIndex(Globals.BlogIndexDataFolderPath);

            //find the data
            XmlNode node = doc.DocumentElement.SelectSingleNode("PostComment[@commentId=" + XPathLiteral(feedbackId) + "]");
            if (node != null)
            {
                // postId names the per-post comments file that is edited next and the per-post
                // list cache that is cleared at the end.
                string postId = node.Attributes["postId"].Value;
                doc.DocumentElement.RemoveChild(node);
                FileHelper.SavePostCommentsIndex(Globals.BlogIndexDataFolderPath, doc);

                // Load Comments from PostId
                XmlDocument postDoc = FileHelper.GetPostComments(Globals.BlogPostDataFolderPath, postId);
                XmlNode postCommentNode = postDoc.DocumentElement.SelectSingleNode("Comment[@id=" + XPathLiteral(feedbackId) + "]");
                // A comment missing from the post file is tolerated: the index entry is still
                // removed and both caches are still cleared.
                if (postCommentNode != null)
                {
                    postDoc.DocumentElement.RemoveChild(postCommentNode);
                    FileHelper.SavePostComments(Globals.BlogPostDataFolderPath, postId, postDoc);
                }

                //invalid any per entry data caches
                string cacheKey = "FeedbackItem_" + feedbackId;
                // Both the single-item key used by LoadFeedback and the per-post list key used by
                // ListFeedbackByPost are cleared, otherwise either could still return the deleted
                // comment.
                CacheHelper.InvalidateCache(cacheKey);

                //also invalidate any collection caches that contain this entry
                //update the category feedback cache for this post
                cacheKey = "FeedbackItemsByPost_" + postId;
                CacheHelper.InvalidateCache(cacheKey);
            }
        }

        /// <summary>
        /// Uses the cached item whenever one is present.
        /// </summary>
        public override FeedbackItem LoadFeedback(string feedbackItemId)
        {
            return LoadFeedback(feedbackItemId, false);
        }

        /// <summary>
        /// Finds the comment by way of its post: the index gives the postId, ListFeedbackByPost
        /// loads every comment of that post, and a linear scan picks the one whose Id matches. When
        /// nothing was cached and the id is absent from the index or from the post's comments, null
        /// is returned and nothing is cached, so each such lookup reads the index again.
        /// </summary>
        public override FeedbackItem LoadFeedback(string feedbackItemId, bool forceRefresh)
        {
            string cacheKey = "FeedbackItem_" + feedbackItemId;
            FeedbackItem item = HttpRuntime.Cache[cacheKey] as FeedbackItem;

            // forceRefresh skips the cached item, but ListFeedbackByPost below can still answer
            // from its own per-post cache.
            if (item == null || forceRefresh)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for LoadFeedback");
                XmlDocument doc = FileHelper.GetPostCommentsIndex(Globals.BlogIndexDataFolderPath);
                XmlNode node = doc.DocumentElement.SelectSingleNode("PostComment[@commentId=" + XPathLiteral(feedbackItemId) + "]");
                if (node != null)
                {
                    string postId = node.Attributes["postId"].Value;

                    FeedbackItemCollection feedbackItems = ListFeedbackByPost(postId);
                    for (int i = 0; i < feedbackItems.Count; i++)
                    {
                        if (feedbackItems[i].Id == feedbackItemId)
                        {
                            item = feedbackItems[i];
                            // Only a match is cached, under the same key that DeleteFeedback
                            // clears.
                            CacheHelper.Insert(cacheKey, item);
                            break;
                        }
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Builds the list from every Comment child of the post's comments file, in file order,
        /// which is the order SaveFeedback appended them. The collection object is cached, so
        /// callers get the same instance until SaveFeedback or DeleteFeedback clears the key.
        /// </summary>
        public override FeedbackItemCollection ListFeedbackByPost(string postId)
        {
            string cacheKey = "FeedbackItemsByPost_" + postId.ToString();
            FeedbackItemCollection feedbackItems = HttpRuntime.Cache[cacheKey] as FeedbackItemCollection;

            if (feedbackItems == null)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for ListFeedbackByPost");

                feedbackItems = new FeedbackItemCollection();

                // read the post data index
                XmlDocument doc = FileHelper.GetPostComments(Globals.BlogPostDataFolderPath, postId);

                // A post with no comments yields an empty collection, which is cached like any
                // other result.
                XmlNodeList nodes = doc.DocumentElement.SelectNodes("Comment");

                for (int i = 0; i < nodes.Count; i++)
                {
                    FeedbackItem feedbackItem = new FeedbackItem();
                    feedbackItem.Fill(nodes[i]);
                    feedbackItems.Add(feedbackItem);
                }

                CacheHelper.Insert(cacheKey, feedbackItems);
            }

            return feedbackItems;
        }

        public override void SaveFeedback(FeedbackItem item)
        {
            // A null or empty Id marks a new comment: it gets a fresh GUID and both dates set to
            // the current time in the blog's configured time zone. Items that already have an Id
            // keep the dates they carry.
            if (item.Id == null || item.Id.ToString() == string.Empty)
            {
                item.Id = Guid.NewGuid().ToString();
                TimeZoneInformation tzInfo = TimeZoneInformation.FromName(BlogConfigurationSettings.TimeZoneName);
                DateTime now = tzInfo.CurrentDateTime;
                item.DateCreated = now;
                item.DateModified = now;
            }

            //attach to post
            XmlDocument doc = FileHelper.GetPostComments(Globals.BlogPostDataFolderPath, item.PostId);
            // Each call appends a new Comment node to the post file and, below, a new PostComment
            // entry to the index; no existing node is looked up or replaced.
            XmlElement node = doc.CreateElement("Comment");
            item.Persist(node);
            doc.DocumentElement.AppendChild(node);
            FileHelper.SavePostComments(Globals.BlogPostDataFolderPath, item.PostId, doc);

            //add to index
            doc = FileHelper.GetPostCommentsIndex(Globals.BlogIndexDataFolderPath);
            // The index entry holds only the two ids, which is all DeleteFeedback and LoadFeedback
            // need to go from a comment to its post.
            node = doc.CreateElement("PostComment");
            XmlAttribute attrib = doc.CreateAttribute("postId");
            attrib.Value = item.PostId;
            node.Attributes.Append(attrib);
            attrib = doc.CreateAttribute("commentId");
            attrib.Value = item.Id;
            node.Attributes.Append(attrib);

            doc.DocumentElement.AppendChild(node);
            FileHelper.SavePostCommentsIndex(Globals.BlogIndexDataFolderPath, doc);

            //update the feedback cache for this post
            string cacheKey = "FeedbackItemsByPost_" + item.PostId;
            // Clearing the per-post list makes the next ListFeedbackByPost reread the file with
            // the new comment included.
            CacheHelper.InvalidateCache(cacheKey);
        }

        /// <summary>
        /// Removes the post's index entry, its stored body through FileHelper.DeletePost, and every
        /// PostCategory link that points at it, in that order, saving each document as it goes.
        /// Nothing happens if the id is not in the index.
        /// </summary>
        public override void DeletePost(string postId)
        {
            // check to see if is blog owner
            // if not throw an exception
            if (SecurityHelper.CurrentUserIsBlogOwner == false)
                throw new ApplicationException("You do not have permission to delete this post item.");


            //read the blog index
            XmlDocument doc = FileHelper.GetDataIndex(Globals.BlogIndexDataFolderPath);

            //find the data
            XmlNode node = doc.DocumentElement.SelectSingleNode("Post[@id=" + XPathLiteral(postId) + "]");
            if (node != null)
            {
                doc.DocumentElement.RemoveChild(node);
                FileHelper.SaveIndex(Globals.BlogIndexDataFolderPath, doc);
                FileHelper.DeletePost(Globals.BlogPostDataFolderPath, postId);

                doc = FileHelper.GetPostCategories(Globals.BlogIndexDataFolderPath);
                // Every link for the post is removed so that category listings built from this
                // document no longer reach it.
                XmlNodeList nodes = doc.DocumentElement.SelectNodes("PostCategory[@postId=" + XPathLiteral(postId) + "]");
                for (int i = 0; i < nodes.Count; i++)
                {
                    doc.DocumentElement.RemoveChild(nodes[i]);
                }
                FileHelper.SavePostCategories(Globals.BlogIndexDataFolderPath, doc);

                //invalid any per post data caches
                string cacheKey = "Post_" + postId;
                // LoadPost and ListPostsByAll key their entries by owner status ("_True"/"_False").
                CacheHelper.InvalidateCache(cacheKey + "_True");
                CacheHelper.InvalidateCache(cacheKey + "_False");

                //also invalidate any collection caches
                cacheKey = "PostsByAll";
                // PostsByAll entries exist once per owner flag, so both variants are cleared.
                CacheHelper.InvalidateCache(cacheKey + "_True");
                CacheHelper.InvalidateCache(cacheKey + "_False");
            }
        }

        public override Post LoadPost(string postId)
        {
            return LoadPost(postId, false);
        }

        /// <summary>
        /// The view check runs before the cache is read, so a cached entry is never returned to a
        /// user who fails SecurityHelper.UserCanViewPost; such users get null.
        /// </summary>
        public override Post LoadPost(string postId, bool forceRefresh)
        {
            // check to see if user canView this post
            // if not return null
            if (SecurityHelper.UserCanViewPost(postId) == false)
                return null;

            //by default the cacheKey includes the value for IsBlogOwner (posts that aren't published will be filtered from the results).
            //The cache key will be different for users who are public readers vs. the blog owner based on the SecurityHelper.CurrentUserIsBlogOwner parameter.
            string isBlogOwnerString = SecurityHelper.CurrentUserIsBlogOwner.ToString();
            // For postId "abc" an owner gets key "Post_abc_True" and a public reader gets
            // "Post_abc_False", because bool.ToString yields "True" or "False".
            string cacheKey = "Post_" + postId + "_" + isBlogOwnerString;

            Post post = HttpRuntime.Cache[cacheKey] as Post;

            // forceRefresh skips the cached Post and rebuilds it from the files, replacing the
            // cache entry when the id is found.
            if (post == null || forceRefresh)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for LoadPost");

                //read the blog index
                XmlDocument doc = FileHelper.GetDataIndex(Globals.BlogIndexDataFolderPath);

                XmlNode node = doc.DocumentElement.SelectSingleNode("Post[@id=" + XPathLiteral(postId.ToString()) + "]");
                // Unknown ids return null and nothing is cached for them.
                if (node != null)
                {
                    post = new Post();
                    post.Fill(node);

                    // The index node holds only metadata; the body comes from the separate post
                    // data file and the comment count from the post's comments file, both read on
                    // every cache miss.
                    post.Description = FileHelper.GetPostData(Globals.BlogPostDataFolderPath, postId);
                    post.CommentCount = GetCommentCountByPost(postId);

                    CacheHelper.Insert(cacheKey, post);
                }

            }
            return post;
        }

        /// <summary>
        /// -1 means no limit; any count of zero or less has the same effect.
        /// </summary>
        public override PostCollection ListPostsByCategory(string categoryId)
        {
            return ListPostsByCategory(categoryId, -1);
        }

        public override PostCollection ListPostsByCategory(string categoryId, int countOfPosts)
        {
            //by default the cacheKey includes the value for IsBlogOwner (posts that aren't published will be filtered from the results).
            //The cache key will be different for users who are public readers vs. the blog owner based on the SecurityHelper.CurrentUserIsBlogOwner parameter.
            string isBlogOwnerString = SecurityHelper.CurrentUserIsBlogOwner.ToString();
            // With owner flag True, category "c1" and limit 5 the key is
            // "PostsByCategory_True_c1_5"; without a positive limit the suffix is left off, so
            // every unlimited request for that category shares "PostsByCategory_True_c1".
            string cacheKey = "PostsByCategory_" + isBlogOwnerString + "_" + categoryId;
            if (countOfPosts > 0)
                cacheKey = cacheKey + "_" + countOfPosts.ToString();

            PostCollection posts = HttpRuntime.Cache[cacheKey] as PostCollection;

            if (posts == null)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for ListPostsByCategory");

                posts = new PostCollection();

                //read the blog index
                XmlDocument doc = FileHelper.GetPostCategories(Globals.BlogIndexDataFolderPath);

                XmlNodeList nodes = doc.DocumentElement.SelectNodes("PostCategory[@categoryId=" + XPathLiteral(categoryId.ToString()) + "]");
                // Links are walked in the order they appear in the post-categories document, and
                // posts the user may not view are skipped without counting toward the limit.
                for (int i = 0; i < nodes.Count; i++)
                {
                    string postId = nodes[i].Attributes["postId"].Value;
                    if (SecurityHelper.UserCanViewPost(postId))
                    {
                        // Each post comes through LoadPost, so its body and comment count are read
                        // from, or stored into, the per-post cache.
                        Post post = LoadPost(postId);
                        posts.Add(post);
                    }

                    //stop once the requested number of posts is reached
                    if (countOfPosts > 0 && posts.Count >= countOfPosts)
                    {
                        break;
                    }
                }

                CacheHelper.Insert(cacheKey, posts);
            }

            return posts;
        }

        /// <summary>
        /// Scans every Post in the index, parses its dateCreated attribute with DateTime.Parse
        /// using the current culture, and keeps the posts whose year and month both equal the
        /// arguments. The result follows index order, in which SavePost places each newly added
        /// post first.
        /// </summary>
        public override PostCollection ListPostsByMonth(int year, int month)
        {
            //by default the cacheKey includes the value for IsBlogOwner (posts that aren't published will be filtered from the results).
            //The cache key will be different for users who are public readers vs. the blog owner based on the SecurityHelper.CurrentUserIsBlogOwner parameter.
            string isBlogOwnerString = SecurityHelper.CurrentUserIsBlogOwner.ToString();
            string cacheKey = "PostsByMonth_" + isBlogOwnerString + "_" + year.ToString() + "_" + month.ToString();

            PostCollection posts = HttpRuntime.Cache[cacheKey] as PostCollection;

            if (posts == null)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for ListPostsByMonth");

                posts = new PostCollection();

                //read the blog index
                XmlDocument doc = FileHelper.GetDataIndex(Globals.BlogIndexDataFolderPath);

                XmlNodeList nodes = doc.DocumentElement.SelectNodes("Post");
                for (int i = 0; i < nodes.Count; i++)
                {
                    string postId = nodes[i].Attributes["id"].Value;

                    if (SecurityHelper.UserCanViewPost(postId))
                    {
                        DateTime postDate = DateTime.Parse(nodes[i].Attributes["dateCreated"].Value);
                        // CompareTo(...) == 0 is plain equality here, so month must be 1 to 12 for
                        // any post to match.
                        if (postDate.Year.CompareTo(year) == 0 && postDate.Month.CompareTo(month) == 0)
                        {
                            Post post = LoadPost(postId);
                            posts.Add(post);
                        }
                    }
                }

                CacheHelper.Insert(cacheKey, posts);
            }

            return posts;
        }

        /// <summary>
        /// Rather than caching one count per month, a miss counts every viewable post by year and
        /// month and caches the whole table under a key that depends only on the owner flag, so
        /// later calls for any month are dictionary lookups.
        /// </summary>
        public override int GetCountOfPostsByMonth(int year, int month)
        {
            // The stopwatch only feeds the numbered Trace.Warn checkpoints: (0) after the cache
            // lookup, (1) after the index read, (2) after the counting loop and (3) at the end.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            string isBlogOwnerString = SecurityHelper.CurrentUserIsBlogOwner.ToString();
            string cacheKey = "CountOfPostsByMonth_" + isBlogOwnerString.ToString();

            Dictionary<string, int> postCounts = HttpRuntime.Cache[cacheKey] as Dictionary<string, int>;

            HttpContext context = HttpContext.Current;
            context.Trace.Warn(string.Format("GetCountOfPostsByMonth (0) - {0} milliseconds", sw.ElapsedMilliseconds));

            if (postCounts == null)
            {
                context.Trace.Write("DAL", "Fetching data for GetCountOfPostsByMonth");

                XmlDocument doc = FileHelper.GetDataIndex(Globals.BlogIndexDataFolderPath);

                XmlNodeList nodes = doc.DocumentElement.SelectNodes("Post");

                postCounts = new Dictionary<string, int>();

                context.Trace.Warn(string.Format("GetCountOfPostsByMonth (1) - {0} milliseconds", sw.ElapsedMilliseconds));

                for (int i = 0; i < nodes.Count; i++)
                {
                    string postId = nodes[i].Attributes["id"].Value;

                    if (SecurityHelper.UserCanViewPost(postId))
                    {
                        DateTime postDate = DateTime.Parse(nodes[i].Attributes["dateCreated"].Value);
                        // Neither part is zero-padded: a post from month 3 of year Y counts under
                        // "Y_3", which matches searchKey below because it is built the same way.
                        string key = postDate.Year.ToString() + "_" + postDate.Month.ToString();

                        int count = 0;
                        // The first post of a month starts its count at 1 and each later one adds
                        // 1.
                        if (postCounts.ContainsKey(key))
                        {
                            count = postCounts[key];
                            count++;
                        }
                        else
                        {
                            count = 1;
                        }
                        postCounts[key] = count;
                    }
                }

                context.Trace.Warn(string.Format("GetCountOfPostsByMonth (2) - {0} milliseconds", sw.ElapsedMilliseconds));

                CacheHelper.Insert(cacheKey, postCounts);
            }

            context.Trace.Warn(string.Format("GetCountOfPostsByMonth (3) - {0} milliseconds", sw.ElapsedMilliseconds));

            sw.Stop();

            //get post count for month
            string searchKey = year.ToString() + "_" + month.ToString();
            // Months with no viewable posts have no key in the table and report 0.
            return postCounts.ContainsKey(searchKey)
                       ? postCounts[searchKey]
                       : 0;
        }

        /// <summary>
        /// Returns the smallest dateCreated among the posts the user can view, cached per owner
        /// flag.
        /// </summary>
        public override DateTime GetEarliestPostDate()
        {
            //by default the cacheKey includes the value for IsBlogOwner (posts that aren't published will be filtered from the results).
            string isBlogOwnerString = SecurityHelper.CurrentUserIsBlogOwner.ToString();
            string cacheKey = "EarliestPostDate_" + isBlogOwnerString.ToString();

            // This value is replaced on both paths below.
            DateTime date = DateTime.Now;

            object cachedDate = HttpRuntime.Cache[cacheKey];
            if (cachedDate == null)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for GetEarliestPostDate");

                //read the blog index
                XmlDocument doc = FileHelper.GetDataIndex(Globals.BlogIndexDataFolderPath);

                XmlNodeList nodes = doc.DocumentElement.SelectNodes("Post");
                // The search starts one day past the current local time, so if no viewable post is
                // dated earlier than that, including when there are none at all, this start value
                // is returned and cached.
                date = DateTime.Now.AddDays(1);
                for (int i = 0; i < nodes.Count; i++)
                {
                    string postId = nodes[i].Attributes["id"].Value;
                    if (SecurityHelper.UserCanViewPost(postId))
                    {
                        DateTime postDate = DateTime.Parse(nodes[i].Attributes["dateCreated"].Value);
                        // Only strictly earlier dates replace the running minimum.
                        if (postDate.CompareTo(date) < 0)
                        {
                            date = postDate;
                        }
                    }
                }

                CacheHelper.Insert(cacheKey, date);
            }
            else
            {
                // The cache holds the DateTime boxed, which is why this method tests the raw
                // object for null instead of using as like the others, since as cannot target a
                // non-nullable value type.
                date = (DateTime)cachedDate;
            }
            return date;
        }

        /// <summary>
        /// Relies on index order: SavePost inserts each new post at the front, so the first entries
        /// are the most recently added ones.
        /// </summary>
        public override PostCollection ListPostsByLatest(int countOfPosts)
        {
            //by default the cacheKey includes the value for IsBlogOwner (posts that aren't published will be filtered from the results).
            //The cache key will be different for users who are public readers vs. the blog owner based on the SecurityHelper.CurrentUserIsBlogOwner parameter.
            string isBlogOwnerString = SecurityHelper.CurrentUserIsBlogOwner.ToString();
            string cacheKey = "PostsByLatest_" + isBlogOwnerString.ToString() + "_" + countOfPosts.ToString();

            PostCollection posts = HttpRuntime.Cache[cacheKey] as PostCollection;

            if (posts == null)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for ListPostsByLatest");

                posts = new PostCollection();

                //read the blog index
                XmlDocument doc = FileHelper.GetDataIndex(Globals.BlogIndexDataFolderPath);

                //count
                XmlNodeList nodes = doc.DocumentElement.SelectNodes("Post");
                // The limit caps how many index entries are examined, not how many posts come
                // back: with countOfPosts 5 and one of the first five hidden from the user, four
                // posts are returned. A count of zero or less examines nothing and returns an
                // empty list.
                int count = countOfPosts > nodes.Count ? nodes.Count : countOfPosts;

                for (int i = 0; i < count; i++)
                {
                    string postId = nodes[i].Attributes["id"].Value;
                    if (SecurityHelper.UserCanViewPost(postId))
                    {
                        Post post = LoadPost(postId);
                        posts.Add(post);
                    }
                }

                context.Trace.Write("DAL", String.Format("Caching data for ListPostsByLatest: {0} :: {1}", cacheKey, posts.Count));

                CacheHelper.Insert(cacheKey, posts);
            }

            return posts;
        }

        public override PostCollection ListPostsByAll()
        {
            //by default the cacheKey includes the value for IsBlogOwner (posts that aren't published will be filtered from the results).
            //The cache key will be different for users who are public readers vs. the blog owner based on the SecurityHelper.CurrentUserIsBlogOwner parameter.
            string isBlogOwnerString = SecurityHelper.CurrentUserIsBlogOwner.ToString();
            string cacheKey = "PostsByAll_" + isBlogOwnerString.ToString();

            //look in the cache
            PostCollection posts = HttpRuntime.Cache[cacheKey] as PostCollection;

            //if there isn't any data in the cache
            if (posts == null)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for ListPostsByAll");

                posts = new PostCollection();

                //read the blog index
                XmlDocument doc = FileHelper.GetDataIndex(Globals.BlogIndexDataFolderPath);

                XmlNodeList nodes = doc.DocumentElement.SelectNodes("Post");
                for (int i = 0; i < nodes.Count; i++)
                {
                    string postId = nodes[i].Attributes["id"].Value;

                    // The view check is repeated here so that posts the user may not see are left
                    // out rather than added as null results from LoadPost.
                    if (SecurityHelper.UserCanViewPost(postId))
                    {
                        Post post = LoadPost(postId);
                        posts.Add(post);
                    }
                }

                CacheHelper.Insert(cacheKey, posts);
            }

            return posts;
        }

        /// <summary>
        /// The feed is the same list, under the same cache entry, as ListPostsByLatest for this
        /// count and owner flag.
        /// </summary>
        public override System.Collections.IList ListPostByRssFeed(int countOfPosts)
        {
            return ListPostsByLatest(countOfPosts);
        }

        /// <summary>
        /// Counts every child node of the comments document's root, not only Comment elements; a
        /// null document or an empty root gives 0. LoadPost calls this on each rebuild, reading the
        /// file rather than the feedback cache.
        /// </summary>
        int GetCommentCountByPost(string postId)
        {
            XmlDocument postDoc = FileHelper.GetPostComments(Globals.BlogPostDataFolderPath, postId);
            if (postDoc != null && postDoc.DocumentElement.ChildNodes.Count > 0)
                return postDoc.DocumentElement.ChildNodes.Count;
            else
                return 0;
        }

        /// <summary>
        /// Creates or updates a post: metadata goes into a Post node of the index, the body
        /// (Description) into a separate file named by the id, and the post is then read back
        /// through LoadPost.
        /// </summary>
        public override Post SavePost(Post item)
        {
            // check to see if is blog owner
            // if not throw an exception
            if (SecurityHelper.CurrentUserIsBlogOwner == false)
                throw new ApplicationException("You do not have permission to save post entries.");

            // The current time is taken in the blog's configured time zone and is used both for a
            // new post's DateCreated and for a missing DateModified.
            TimeZoneInformation tzInfo = TimeZoneInformation.FromName(BlogConfigurationSettings.TimeZoneName);
            DateTime now = tzInfo.CurrentDateTime;

            bool newPost = false;
            // A null or empty Id marks a new post that gets a GUID and DateCreated; a post with an
            // Id keeps its DateCreated.
            if (item.Id == null || item.Id.ToString() == string.Empty)
            {
                item.Id = Guid.NewGuid().ToString();
                // Only set date created for new posts
                item.DateCreated = now;
                newPost = true;
            }
            // DateModified is filled only when the caller left it at DateTime.MinValue; any value
            // the caller set is kept.
            if (item.DateModified == DateTime.MinValue)
                item.DateModified = now;

            //read the blog index
            XmlDocument doc = FileHelper.GetDataIndex(Globals.BlogIndexDataFolderPath);

            //Try to find the post
            XmlNode node = doc.DocumentElement.SelectSingleNode("Post[@id=" + XPathLiteral(item.Id) + "]");

            // If it's an edit then its not new
            bool isNewPost = newPost || (node == null);

            // If we haven't found the post create a new node
            if (isNewPost)
            {
                // This also covers an Id that was supplied but is not in the index, which is then
                // stored as a new post under that Id.
                node = doc.CreateElement("Post");
            }

            //store the data to the xml node
            item.Persist(node);

            if (isNewPost)
            {
                // New nodes go in front of the first child so the index keeps the most recently
                // added post first, which ListPostsByLatest depends on; an empty index simply gets
                // the node appended.
                if (doc.DocumentElement.ChildNodes.Count > 0)
                {
                    XmlNode poss = doc.DocumentElement.ChildNodes[0];
                    doc.DocumentElement.InsertBefore(node, poss);
                }
                else
                {
                    doc.DocumentElement.AppendChild(node);
                }
            }

            FileHelper.SaveIndex(Globals.BlogIndexDataFolderPath, doc);
            FileHelper.WritePost(Globals.BlogPostDataFolderPath, item.Id, item.Description);

            // Reading back through LoadPost applies the same view check and, on a cache miss,
            // fills the body and comment count from the files just written.
            return LoadPost(item.Id);
        }

        /// <summary>
        /// Replaces the post's category links rather than merging them: existing PostCategory
        /// entries for the post are removed, then one entry is appended per element of categoryIds.
        /// An empty array leaves the post with no categories, and a repeated id in the array
        /// produces repeated links.
        /// </summary>
        public override void SavePostCategories(string postId, string[] categoryIds)
        {
            // check to see if is blog owner
            // if not throw an exception
            if (SecurityHelper.CurrentUserIsBlogOwner == false)
                throw new ApplicationException("You do not have permission to save save post categories.");

            //read the blog index
            XmlDocument doc = FileHelper.GetPostCategories(Globals.BlogIndexDataFolderPath);

            //find the data
            XmlNodeList nodes = doc.DocumentElement.SelectNodes("PostCategory[@postId=" + XPathLiteral(postId.ToString()) + "]");
            for (int i = 0; i < nodes.Count; i++)
            {
                doc.DocumentElement.RemoveChild(nodes[i]);
            }

            for (int i = 0; i < categoryIds.Length; i++)
            {
                XmlElement node = doc.CreateElement("PostCategory");
                XmlAttribute attrib = doc.CreateAttribute("postId");
                attrib.Value = postId;
                node.Attributes.Append(attrib);

                attrib = doc.CreateAttribute("categoryId");
                attrib.Value = categoryIds[i];
                node.Attributes.Append(attrib);

                //append node
                doc.DocumentElement.AppendChild(node);
            }

            FileHelper.SavePostCategories(Globals.BlogIndexDataFolderPath, doc);

            //update the category cache for this post
            string cacheKey = "CategoriesByPost_" + postId;
            // Clears the list that ListCategoriesByPost caches for this post, so its next call
            // rereads the links.
            CacheHelper.InvalidateCache(cacheKey);
        }

        /// <summary>
        /// Removes the category record and then every post link that refers to it; if the id is not
        /// found, links are left untouched.
        /// </summary>
        public override void DeleteCategory(string categoryId)
        {
            // check to see if is blog owner
            // if not throw an exception
            if (SecurityHelper.CurrentUserIsBlogOwner == false)
                throw new ApplicationException("You do not have permission to delete categories.");

            //read the category index
            XmlDocument doc = FileHelper.GetCategories(Globals.BlogIndexDataFolderPath);

            //find the data
            XmlNode node = doc.DocumentElement.SelectSingleNode("Category[@id=" + XPathLiteral(categoryId.ToString()) + "]");
            if (node != null)
            {
                //delete category
                doc.DocumentElement.RemoveChild(node);
                FileHelper.SaveCategories(Globals.BlogIndexDataFolderPath, doc);

                //read the blog index to remove post category dependencies
                doc = FileHelper.GetPostCategories(Globals.BlogIndexDataFolderPath);

                //find the data
                XmlNodeList nodes = doc.DocumentElement.SelectNodes("PostCategory[@categoryId=" + XPathLiteral(categoryId.ToString()) + "]");
                for (int i = 0; i < nodes.Count; i++)
                {
                    doc.DocumentElement.RemoveChild(nodes[i]);
                }
                FileHelper.SavePostCategories(Globals.BlogIndexDataFolderPath, doc);

                //invalid any data caches
                string cacheKey = "CategoryList";
                // CategoryList is the key under which ListCategories caches its result.
                CacheHelper.InvalidateCache(cacheKey);
            }
        }

        public override Category LoadCategory(string categoryId)
        {
            return LoadCategory(categoryId, false);
        }

        /// <summary>
        /// The key carries no owner flag, so all users share one cached Category per id; unknown
        /// ids return null and are not cached.
        /// </summary>
        public override Category LoadCategory(string categoryId, bool forceRefresh)
        {
            string cacheKey = "Category_" + categoryId.ToString();
            Category category = HttpRuntime.Cache[cacheKey] as Category;

            if (category == null || forceRefresh)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for LoadCategory");

                //read the blog index
                XmlDocument doc = FileHelper.GetCategories(Globals.BlogIndexDataFolderPath);

                XmlNode node = doc.DocumentElement.SelectSingleNode("Category[@id=" + XPathLiteral(categoryId.ToString()) + "]");
                if (node != null)
                {
                    category = new Category();
                    category.Fill(node);
                    CacheHelper.Insert(cacheKey, category);
                }

            }
            return category;
        }

        /// <summary>
        /// Returns every Category node in document order, cached until SaveCategory or
        /// DeleteCategory clears the key.
        /// </summary>
        public override CategoryCollection ListCategories()
        {
            string cacheKey = "CategoryList";
            CategoryCollection categories = HttpRuntime.Cache[cacheKey] as CategoryCollection;

            if (categories == null)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for ListCategories");

                categories = new CategoryCollection();

                //read the data index
                XmlDocument doc = FileHelper.GetCategories(Globals.BlogIndexDataFolderPath);

                XmlNodeList nodes = doc.DocumentElement.SelectNodes("Category");
                for (int i = 0; i < nodes.Count; i++)
                {
                    Category category = new Category();
                    category.Fill(nodes[i]);
                    categories.Add(category);
                }

                CacheHelper.Insert(cacheKey, categories);
            }

            return categories;
        }

        /// <summary>
        /// Resolves each link through LoadCategory, skipping links with an empty categoryId and ids
        /// that no longer name a category, so dangling links drop out of the result.
        /// </summary>
        public override CategoryCollection ListCategoriesByPost(string postId)
        {
            string cacheKey = "CategoriesByPost_" + postId.ToString();
            CategoryCollection categories = HttpRuntime.Cache[cacheKey] as CategoryCollection;

            if (categories == null)
            {
                HttpContext context = HttpContext.Current;
                context.Trace.Write("DAL", "Fetching data for ListCategoriesByPost");

                categories = new CategoryCollection();

                //read the blog index
                XmlDocument doc = FileHelper.GetPostCategories(Globals.BlogIndexDataFolderPath);

                XmlNodeList nodes = doc.DocumentElement.SelectNodes("PostCategory[@postId=" + XPathLiteral(postId.ToString()) + "]");
                for (int i = 0; i < nodes.Count; i++)
                {
                    string categoryId = nodes[i].Attributes["categoryId"].Value;
                    if (!String.IsNullOrEmpty(categoryId))
                    {
                        Category category = LoadCategory(categoryId);
                        if (category != null)
                            categories.Add(category);
                    }
                }

                CacheHelper.Insert(cacheKey, categories);
            }

            return categories;
        }

        /// <summary>
        /// Follows the same steps as SavePost: a null or empty Id gets a GUID and DateCreated,
        /// DateModified is filled only when unset, and the record is written into its node with
        /// Persist.
        /// </summary>
        public override Category SaveCategory(Category item)
        {
            bool newPost = false;
            TimeZoneInformation tzInfo = TimeZoneInformation.FromName(BlogConfigurationSettings.TimeZoneName);
            DateTime now = tzInfo.CurrentDateTime;
            if (item.Id == null || item.Id.ToString() == string.Empty)
            {
                item.Id = Guid.NewGuid().ToString();
                // Only set date created for new posts
                item.DateCreated = now;
                newPost = true;
            }
            if (item.DateModified == DateTime.MinValue)
                item.DateModified = now;

            //read the blog index
            XmlDocument doc = FileHelper.GetCategories(Globals.BlogIndexDataFolderPath);

            //Try to find the post
            XmlNode node = doc.DocumentElement.SelectSingleNode("Category[@id=" + XPathLiteral(item.Id) + "]");

            // If it's an edit then its not new
            bool isNewPost = newPost || (node == null);

            // If we haven't found the post create a new node
            if (isNewPost)
            {
                node = doc.CreateElement("Category");
            }

            //store the data to the xml node
            item.Persist(node);
            // AppendChild runs for new and existing nodes alike; a node already in the document is
            // first removed from its old place, so an edited category moves to the end of the
            // list.
            doc.DocumentElement.AppendChild(node);

            FileHelper.SaveCategories(Globals.BlogIndexDataFolderPath, doc);

            //invalid any data caches
            string cacheKey = "CategoryList";
            // Clearing the list cache makes ListCategories pick up the change on its next call.
            CacheHelper.InvalidateCache(cacheKey);

            return LoadCategory(item.Id);
        }

        /// <summary>
        /// Quotes a value for the XPath 1.0 predicates above, which have no escape sequences inside
        /// string literals: single quotes when the value has none, otherwise double quotes when it
        /// has none of those, otherwise a concat of pieces. Null becomes the empty literal ''.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
                value = string.Empty;
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            // For a'b"c the result is concat('a',"'",'b"c'): each apostrophe closes the
            // single-quoted piece, is emitted alone in double quotes, and a new single-quoted
            // piece begins.
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
