/*
 * Imports a BlogML XML document into an existing Community Server weblog, found by its application
 * key. LoadBlog can first delete the blog's categories and its posts and articles, removing each
 * post's comments and trackbacks before the post itself. It then deserializes the XML and copies
 * blog settings. It creates categories, then adds posts, each followed by its comments, trackbacks
 * and first attachment, and finally adds the new counts to the blog's totals. The comment and
 * trackback counters are instance state, filled while posts load and read by UpdateStats.
 */
namespace CommunityServer.BlogML.CommunityServer.BlogML
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;

	using global::BlogML;
	using global::BlogML.Xml;
	using global::CommunityServer;
	using global::CommunityServer.Blogs.Components;
	using global::CommunityServer.Components;

	public class Reader
	{
		/// <summary>
		/// Target weblog; every created or deleted item uses its SectionID, and its counters size
		/// the delete queries.
		/// </summary>
		private Weblog _Blog;
		private string _SitePath;
		/// <summary>
		/// Counts comments added by LoadComments; the constructor sets it to zero and only
		/// LoadComments increases it, so a second LoadBlog on the same instance starts from the
		/// earlier total.
		/// </summary>
		private int _BlogCommentCount;
		private int _BlogTrackBackCount;

		public Reader(string ApplicationKey)
		{
			_BlogCommentCount = 0;
			_BlogTrackBackCount = 0;
			// The Reader is bound to one weblog for its whole life; the key is looked up once
			// here.
			_Blog = Weblogs.GetWeblog(ApplicationKey);
		}

		/// <summary>
		/// Order matters: categories are created before posts because LoadPosts resolves post
		/// category references through the map ReadCategories returns, and UpdateStats needs the
		/// counters LoadPosts fills.
		/// </summary>
		public void LoadBlog(string XML, bool ClearOldItems)
		{
			if (ClearOldItems)
				this.Clear();

			BlogMLBlog blog = new BlogMLBlog();

			try
			{
				blog = BlogMLSerializer.Deserialize(new System.IO.StringReader(XML));
			}
			catch (Exception ex)
			{
				// Any deserialization failure, malformed XML included, is replaced by a general
				// Exception with a fixed message and no inner exception.
				throw new Exception("Couldn't load your BlogML file. Maybe it is wellformedness");
			}

			this.LoadBlogProperties(blog);
			Hashtable categoryHash = this.ReadCategories(blog);
			this.LoadPosts(blog, categoryHash);
			this.UpdateStats(blog);
		}

		/// <summary>
		/// Categories are deleted first, then posts with their comments and trackbacks.
		/// </summary>
		private void Clear()
		{
			this.ClearCategories();
			this.ClearPosts();
		}

		private void ClearCategories()
		{
			List<PostCategory> categories =
				PostCategories.GetCategories(_Blog.SectionID, true);

			foreach (PostCategory c in categories)
			{
				c.IsEnabled = true;
				PostCategories.DeleteCategory(c.CategoryID, c.SectionID);
			}
		}

		private void ClearPosts()
		{
			BlogThreadQuery query;
			ThreadSet items = new ThreadSet();

			query = new BlogThreadQuery();
			query.SectionID = _Blog.SectionID;
			// One page sized to the blog's stored post plus article totals is meant to return
			// every thread at once, e.g. 40 posts and 5 articles give a page size of 45.
			query.PageSize = _Blog.PostCount + _Blog.ArticleCount;
			query.BlogPostType = BlogPostType.Normal | BlogPostType.Article;
			items = WeblogPosts.GetBlogThreads(query);

			WeblogPost threadToDelete;
			foreach (Post p in items.Threads)
			{
				threadToDelete = new WeblogPost();

				threadToDelete = WeblogPosts.GetPost(
				                        p.PostID,
				                        true,
				                        p.IsApproved,
				                        false);

				// Comments and trackbacks are removed before the post that owns them is deleted.
				this.ClearPostComments(threadToDelete);
				this.ClearPostTrackBacks(threadToDelete);

				WeblogPosts.Delete(
				                 threadToDelete,
				                 CSContext.Current.UserID);
			}
		}

		private void ClearPostComments(WeblogPost Post)
		{
			BlogThreadQuery query;
			ThreadSet items = new ThreadSet();

			query = new BlogThreadQuery();
			query.SectionID = _Blog.SectionID;
			// Page size comes from the whole blog's comment total, which covers any single post's
			// comments as long as that total is current.
			query.PageSize = _Blog.CommentCount;
			query.BlogPostType = BlogPostType.Comment;
			query.ParentID = Post.PostID;
			items = WeblogPosts.GetBlogThreads(query);

			foreach (Post p in items.Threads)
			{
				WeblogPost threadToDelete =
				        WeblogPosts.GetPost(
				                p.PostID,
				                true,
				                p.IsApproved,
				                false);

				WeblogPosts.Delete(
				                 threadToDelete,
				                 CSContext.Current.UserID);
			}
		}

		private void ClearPostTrackBacks(WeblogPost Post)
		{
			BlogThreadQuery query;
			ThreadSet items = new ThreadSet();

			query = new BlogThreadQuery();
			query.SectionID = _Blog.SectionID;
			query.PageSize = _Blog.TrackbackCount;
			query.BlogPostType = BlogPostType.TrackBack;
			query.ParentID = Post.PostID;
			items = WeblogPosts.GetBlogThreads(query);

			foreach (Post p in items.Threads)
			{
				WeblogPost threadToDelete =
				        WeblogPosts.GetPost(
				                p.PostID,
				                true,
				                p.IsApproved,
				                false);

				WeblogPosts.Delete(
				                 threadToDelete,
				                 CSContext.Current.UserID);
			}
		}

		private void LoadBlogProperties(BlogMLBlog Blog)
		{
			BlogMLBlog.ExtendedPropertiesCollection extendedProperties = Blog.ExtendedProperties;

			foreach (Pair<string, string> c in extendedProperties)
				this.CheckAndGetProperty(c);
		}

		/// <summary>
		/// Only the comment moderation and trackback sending keys change the blog; other keys are
		/// ignored, but Weblogs.Update still runs once per property.
		/// </summary>
		private void CheckAndGetProperty(Pair<string, string> ExtendedProperty)
		{
			switch (ExtendedProperty.Key)
			{
				case BlogMLBlogExtendedProperties.CommentModeration:
					_Blog.ModerationTypeDefault =
						this.GetCommentModerationType(ExtendedProperty.Value);
					break;

				case BlogMLBlogExtendedProperties.EnableSendingTrackbacks:
					_Blog.EnableTrackbacksDefault =
						this.GetSendTrackbackType(ExtendedProperty.Value);
					break;
			}

			Weblogs.Update(_Blog);
		}

		private CommentModerationType GetCommentModerationType(string strModerationType)
		{
			// The value must be a numeric string, or Convert.ToInt16 throws; numbers matching none
			// of the three cases map to None.
			switch ((CommentModerationTypes)Convert.ToInt16(strModerationType))
			{
				case CommentModerationTypes.ModerateAll:
					return CommentModerationType.Always;

				case CommentModerationTypes.ModerateAnonymous:
					return CommentModerationType.AnonymousUsers;

				case CommentModerationTypes.ModerateNone:
					return CommentModerationType.Never;

				default:
					return CommentModerationType.None;
			}
		}

		private Boolean GetSendTrackbackType(string strSendTrackbackType)
		{
			// Only SendEveryTime turns trackbacks on; DoNotSend and any unmatched number give
			// false.
			switch ((SendTrackbackTypes)Convert.ToInt16(strSendTrackbackType))
			{
				case SendTrackbackTypes.DoNotSend:
					return false;

				case SendTrackbackTypes.SendEveryTime:
					return true;

				default:
					return false;
			}
		}

		private Hashtable ReadCategories(BlogMLBlog Blog)
		{
			Hashtable categoryHash = new Hashtable();

			foreach (BlogMLCategory c in Blog.Categories)
			{
				// Every imported category is top level (ParentID 0), and its enabled flag follows
				// the BlogML approved flag.
				PostCategory category = new PostCategory
				{
					DateCreated = c.DateCreated,
					Description = c.Description,
					IsEnabled = c.Approved,
					Name = c.Title,
					ParentID = 0,
					SectionID = _Blog.SectionID
				};

				try
				{
					PostCategories.CreateCategory(category);
				}
				catch (Exception ex)
				{
					// A failure while saving stops the import with a fixed message; categories
					// already created stay in place.
					throw new ArgumentException("Error when tried to add categories to database");
				}

				// Maps BlogML category ID to title, because posts are later linked to categories
				// by name; a repeated ID makes Hashtable.Add throw.
				categoryHash.Add(c.ID, c.Title);
			}

			return categoryHash;
		}

		private void LoadPosts(BlogMLBlog Blog, Hashtable CategoryHash)
		{
			string authorName = null;
			int authorId = 0;
			DateTime mostRecentDate = new DateTime();
			string mostRecentPostName = null;
			string mostRecentPostSubject = null;

			foreach (BlogMLPost p in Blog.Posts)
			{
				// Post types other than Normal and Article leave the new post's type at its
				// default.
				WeblogPost newPost = new WeblogPost
				{
					Body = p.Content.UncodedText
				};

				if (p.PostType == BlogPostTypes.Normal)
					newPost.BlogPostType = BlogPostType.Normal;
				else if (p.PostType == BlogPostTypes.Article)
					newPost.BlogPostType = BlogPostType.Article;
				newPost.Subject = p.Title;
				newPost.ThreadDate = p.DateCreated;
				newPost.UserTime = p.DateCreated;
				newPost.PostDate = p.DateCreated;
				newPost.UserTime = p.DateCreated;
				newPost.SectionID = _Blog.SectionID;
				newPost.Views = Convert.ToInt32(p.Views);
				// EverPublished records the BlogML approved flag as "True" or "False", while
				// IsApproved below is always set to true.
				newPost.SetExtendedAttribute("EverPublished", Convert.ToString(p.Approved));
				newPost.IndexInThread = -1;
				newPost.IsApproved = true;
				newPost.IsAggregated = true;
				newPost.IsLocked = false;
				newPost.IsAggregated = true;
				newPost.IsCommunityAggregated = true;
				newPost.PostLevel = 1;
				newPost.PostType = PostContentType.Html;

				if (p.Categories.Count > 0)
				{
					// The array is one longer than the reference list, so its last slot stays
					// null, e.g. two references give [title1, title2, null]; a reference missing
					// from the map becomes an empty string.
					string[] categories = new string[p.Categories.Count + 1];
					for (int i = 0; i <= p.Categories.Count - 1; i++)
						categories[i] = Convert.ToString(CategoryHash[p.Categories[i].Ref]);

					newPost.Categories = categories;
				}

				WeblogPosts.Add(newPost);

				// Values are read back after Add and overwritten on each pass, so the blog's most
				// recent post fields end up describing the last post in document order, not the
				// latest date; with no posts they stay null, 0 and DateTime.MinValue.
				authorName = newPost.Username;
				authorId = newPost.AuthorID;
				mostRecentDate = newPost.PostDate;
				mostRecentPostName = newPost.Name;
				mostRecentPostSubject = newPost.Subject;

				// Children are added after WeblogPosts.Add so they can use the saved post's PostID
				// and ThreadID as their parent and thread.
				this.LoadComments(newPost, p);
				this.LoadTrackBacks(newPost, p);
				this.LoadAttachments(newPost, p);
			}

			_Blog.MostRecentPostAuthor = authorName;
			_Blog.MostRecentPostAuthorID = authorId;
			_Blog.MostRecentPostDate = mostRecentDate;
			_Blog.MostRecentPostName = mostRecentPostName;
			_Blog.MostRecentPostSubject = mostRecentPostSubject;
		}

		private void LoadComments(Post NewPost, BlogMLPost Post)
		{
			if (Post.Comments.Count > 0)
			{
				foreach (BlogMLComment c in Post.Comments)
				{
					WeblogPost newComment = new WeblogPost
					{
						Body = c.Content.UncodedText
					};

					newComment.BlogPostType = BlogPostType.Comment;
					newComment.Subject = c.Title;
					newComment.ThreadDate = c.DateCreated;
					newComment.UserTime = c.DateCreated;
					newComment.PostDate = c.DateCreated;
					newComment.UserTime = c.DateCreated;
					newComment.SectionID = _Blog.SectionID;
					newComment.SetExtendedAttribute("EverPublished", Convert.ToString(true));
					newComment.SetExtendedAttribute("TitleUrl", c.UserUrl);
					newComment.SetExtendedAttribute("SubmittedUserName", c.UserName);
					newComment.IsApproved = c.Approved;
					newComment.ParentID = NewPost.PostID;
					newComment.ThreadID = NewPost.ThreadID;
					newComment.PostLevel = 2;
					newComment.PostType = PostContentType.Html;

					// Every imported comment is added under a fixed user ID 2101 named
					// "Anonymous"; the commenter's own name and URL are kept only in the
					// SubmittedUserName and TitleUrl attributes.
					User u = new User();
					u.UserID = 2101;
					u.Username = "Anonymous";

					WeblogPosts.Add(newComment, u);

					_BlogCommentCount = _BlogCommentCount + 1;
				}
			}
		}

		private void LoadTrackBacks(Post NewPost, BlogMLPost Post)
		{
			// Trackbacks are stored as plain text, with the title as both body and subject and the
			// source link in TitleUrl.
			if (Post.Trackbacks.Count > 0)
			{
				foreach (BlogMLTrackback t in Post.Trackbacks)
				{
					WeblogPost newTrackBack = new WeblogPost
					{
						Body = t.Title
					};

					newTrackBack.BlogPostType = BlogPostType.TrackBack;
					newTrackBack.Subject = t.Title;
					newTrackBack.ThreadDate = t.DateCreated;
					newTrackBack.UserTime = t.DateCreated;
					newTrackBack.PostDate = t.DateCreated;
					newTrackBack.UserTime = t.DateCreated;
					newTrackBack.SectionID = _Blog.SectionID;
					newTrackBack.SetExtendedAttribute("EverPublished", Convert.ToString(true));
					newTrackBack.SetExtendedAttribute("TitleUrl", t.Url);
					newTrackBack.SetExtendedAttribute("trackbackName", "TrackBack");
					newTrackBack.IsApproved = t.Approved;
					newTrackBack.ParentID = NewPost.PostID;
					newTrackBack.ThreadID = NewPost.ThreadID;
					newTrackBack.PostLevel = 2;
					newTrackBack.PostType = PostContentType.Text;

					User u = new User();
					u.UserID = 2101;
					u.Username = "Anonymous";

					WeblogPosts.Add(newTrackBack, u);

					_BlogTrackBackCount = _BlogTrackBackCount + 1;
				}
			}
		}

		private void LoadAttachments(Post NewPost, BlogMLPost Post)
		{
			if (Post.Attachments.Count > 0)
			{
				PostAttachment post_attach;
				CommonDataProvider cda = CommonDataProvider.Instance();

				post_attach = new PostAttachment();

				// Only the first attachment is imported. A non-embedded one keeps its full URL as
				// the file name and is flagged remote with a one-byte zero stream as content. An
				// embedded one gets the file name part of its URL and its bytes from Data.
				if (Post.Attachments[0].Embedded == false)
				{
					post_attach.FileName = Post.Attachments[0].Url;

					post_attach.Content = null;
					byte[] content = new byte[1];
					post_attach.Content = this.GetStream(content);

					post_attach.IsRemote = true;
					post_attach.ContentType = Post.Attachments[0].MimeType;
				}
				else
				{
					post_attach.FileName = Path.GetFileName(Post.Attachments[0].Url);
					post_attach.Content = this.GetStream(Post.Attachments[0].Data);
					post_attach.IsRemote = false;
					post_attach.ContentType = Post.Attachments[0].MimeType;
				}

				cda.AddPostAttachment(NewPost, post_attach);
			}
		}

		private void UpdateStats(BlogMLBlog Blog)
		{
			// Adds every BlogML post to PostCount, articles included, on top of the blog's
			// existing totals.
			_Blog.PostCount = _Blog.PostCount + Blog.Posts.Count;
			_Blog.CommentCount = _Blog.CommentCount + _BlogCommentCount;
			_Blog.TrackbackCount = _Blog.TrackbackCount + _BlogTrackBackCount;
		}

		private Stream GetStream(byte[] Content)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			stream.Write(Content, 0, Content.Length);
			// Rewinds the stream so readers start at the first byte instead of at the end just
			// written.
			stream.Position = 0;
			return stream;
		}
	}
}
