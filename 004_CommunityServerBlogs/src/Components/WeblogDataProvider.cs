/*
 * Defines the abstract data-access contract for blog content, together with static helpers that
 * turn database results into blog objects. A static constructor reads the provider entry named by
 * WeblogDataProviderName from CSConfiguration and builds the default instance, which Instance()
 * returns. Instance(Provider) builds any other provider on demand and caches it by name. The
 * public static helpers can be used by any caller: ConvertCategoriesToXML prepares a category
 * value for a database parameter, while PopulateWeblogData, PopulateWeblogPostContentFromDataRow
 * and PopulateWeblogEntryFromIDataReader copy reader or DataRow columns onto Weblog and WeblogPost
 * objects.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;

using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Common;
using Valbeto.Common.Components;

namespace CommunityServer.Blogs.Components
{
	public abstract class WeblogDataProvider
	{
		/// <summary>
		/// Key used to find the default provider's entry in the configuration's Providers
		/// collection; renaming it changes which entry CreateDefaultCommonProvider looks up.
		/// </summary>
		public static readonly string WeblogDataProviderName = "WeblogDataProvider";

		/// <summary>
		/// Assigned by the static constructor and not reassigned anywhere in this class; it stays
		/// null if the created object is not a WeblogDataProvider, because of the as cast.
		/// </summary>
		private static WeblogDataProvider _defaultInstance = null;

		/// <summary>
		/// The runtime runs this before any static member is first used, so Instance() is only
		/// reached after configuration has been read.
		/// </summary>
		static WeblogDataProvider()
		{
			CreateDefaultCommonProvider();
		}

		public abstract PostSet SearchReindexPosts(int setsize, int settingsID);
		public abstract ThreadSet SearchIndexPosts(int setsize, BlogThreadQuery query);
		public abstract WeblogPost GetWeblogPost(int postID, bool includeCategories, bool isApproved, int settingsID);
		public abstract WeblogPost GetWeblogPost(int postID, bool includeCategories, bool isApproved);
		public abstract ThreadSet GetBlogThreads(BlogThreadQuery query, int settingsID);
		public abstract ThreadSet GetBlogThreads(BlogThreadQuery query);
		public abstract PostSet GetPosts(BlogThreadQuery query);
		public abstract PostSet GetThreadsTrackedByUser(int sectionId, int userId, int settingsId);
		public abstract PostSet GetThreadsTrackedByUser(int sectionId, int userId);
		public abstract BlogPostResults AddPost(WeblogPost post, out int postId);
		public abstract BlogPostResults UpdatePost(WeblogPost post, int editedBy);
		public abstract void DeletePost(int sectionID, int postID, int userID, BlogPostType blogPostType);
		public abstract System.Collections.ArrayList GetBlogPermissions(int weblogID);
		public abstract System.Collections.ArrayList GetGroupBlogPermissions(int groupID);
		public abstract System.Collections.Generic.List<ArchiveDataItem> GetPostsByMonths(Weblog weblog);
		public abstract System.Collections.Generic.Dictionary<int, ArchiveDataItem> GetPostsByMonth(Weblog weblog, DateTime month);
		public abstract void UpdateRecentContent(int settingsId);
		public abstract void DeleteStaleSpamComments(int settingsId, int expirationDays);
		public abstract void GenerateWeblogYearMonthDayList(int settingsId);
		public abstract System.Collections.Generic.List<WeblogPost> GetBlogSpamPosts(int sectionID, PostStatus spamStatus, int pageIndex, int pageSize, out int totalRecords);
		public abstract void ReviveSpamPost(int spamPostID);
		public abstract void DeleteSpamPost(int spamPostID);
		public abstract void DeleteWeblogContactRequest(int id, int weblogId);
		public abstract int AddWeblogContactRequest(WeblogContactRequest contactRequest);
		public abstract void ApproveWeblogContactRequest(int id, int weblogId);
		public abstract WeblogContactRequest GetWeblogContactRequest(int id);
		public abstract PagedSet<WeblogContactRequest> GetWeblogContactRequests(int weblogId, int pageIndex, int pageSize);
		public abstract PagedSet<WeblogContactRequest> GetWeblogContactRequests(int weblogId, bool isModerated, int pageIndex, int pageSize);

		/// <summary>
		/// Returns the WeblogDataProvider that has been configured as the default.
		/// </summary>
		public static WeblogDataProvider Instance()
		{
			return _defaultInstance;
		}

		public static WeblogDataProvider Instance(Provider dataProvider)
		{
			// The first call for a given Name creates the provider through DataProviders.Invoke
			// and stores it with CSCache.Max, and later calls get the cached object. If the
			// created object is not a WeblogDataProvider, the as cast gives null, so each later
			// call tries to create it again.
			WeblogDataProvider _instance = CSCache.Get(dataProvider.Name) as WeblogDataProvider;
			if (_instance == null)
			{
				_instance = DataProviders.Invoke(dataProvider) as WeblogDataProvider;
				CSCache.Max(dataProvider.Name, (object)_instance);
			}
			return _instance;
		}

		private static void CreateDefaultCommonProvider()
		{
			// Retrieve configuration section
			CSConfiguration config = CSConfiguration.GetConfig();

			// Retrieve the ProviderDefinitionCollection of all the named
			// Providers. 
			Provider dp = (Provider) config.Providers[WeblogDataProviderName];

			// Call the Helper's Factory to instantiate the Provider class
			_defaultInstance = DataProviders.CreateInstance(dp) as WeblogDataProvider;
		}


		/// <summary>
		/// Converts an Array.List of Categories to XML.  The structure is:
		/// <pre>
		/// &lt;Categories>
		///		&lt;Category>Test&lt;/Category>
		///		&lt;Category>Test2&lt;/Category>
		/// &lt;/Categories>
		/// </pre>
		/// if categories are null or no categories are in the array list, DBNull.Value is returned
		/// </summary>
		public static object ConvertCategoriesToXML(string[] categories)
		{
			// Null and empty arrays both map to DBNull.Value, so the result can go straight into a
			// database parameter as NULL; the object return type lets one method return either
			// DBNull.Value or a string.
			if(categories == null || categories.Length == 0)
			{
				return DBNull.Value;
			}

			// No WriteStartDocument call is made, so the output has no XML declaration. For { "A",
			// "B" } the result is
			// <Categories><Category>A</Category><Category>B</Category></Categories>, and
			// WriteElementString escapes characters such as & in each name.
			StringWriter sw = new StringWriter();
			XmlTextWriter xw = new XmlTextWriter(sw);

			xw.WriteStartElement("Categories");
			foreach(string category in categories)
			{
				xw.WriteElementString("Category",category);
			}
			// Close writes the end tag of the still-open Categories element and flushes into the
			// StringWriter; reading sw before this would give an incomplete string.
			xw.Close();

			return sw.ToString();
					
		}

		/// <summary>
		/// Populates a weblog from an IDataReader
		/// </summary>
		public static void PopulateWeblogData(IDataReader reader, Weblog weblog)
		{
			// Fills the shared section columns first and the blog-specific columns after; the
			// reader must already be positioned on a row that has all of these column names.
			CommonDataProvider.PopulateSectionFromIDataRecord(reader, weblog);

			//MOST RECENT POST
			weblog.MostRecentPostID = DataRecordHelper.GetInt32(reader,"WeblogMostRecentPostID");
			weblog.MostRecentPostDate = DataRecordHelper.GetDateTime(reader,"WeblogMostRecentPostDate");
			weblog.MostRecentPostAuthor = DataRecordHelper.GetString(reader,"WeblogMostRecentPostAuthor");
			weblog.MostRecentPostAuthorID = DataRecordHelper.GetInt32(reader,"WeblogMostRecentPostAuthorID");
			weblog.MostRecentPostName = DataRecordHelper.GetString(reader, "WeblogMostRecentPostName", string.Empty);
			weblog.MostRecentPostSubject = DataRecordHelper.GetString(reader, "WeblogMostRecentPostSubject", string.Empty);

			//ARTICLE INFO
			weblog.MostRecentArticleID = DataRecordHelper.GetInt32(reader,"MostRecentArticleID");
			weblog.MostRecentArticleDate = DataRecordHelper.GetDateTime(reader,"MostRecentArticleDate");
			weblog.MostRecentArticleAuthor = DataRecordHelper.GetString(reader,"MostRecentArticleAuthor", string.Empty);
			weblog.MostRecentArticleAuthorID = DataRecordHelper.GetInt32(reader, "MostRecentArticleAuthorID");
			weblog.MostRecentArticleName = DataRecordHelper.GetString(reader, "MostRecentArticleName", string.Empty);
			weblog.MostRecentArticleSubject = DataRecordHelper.GetString(reader, "MostRecentArticleSubject", string.Empty);

			weblog.PostCount = DataRecordHelper.GetInt32(reader,"PostCount");
			weblog.ArticleCount = DataRecordHelper.GetInt32(reader,"ArticleCount");
			weblog.TrackbackCount = DataRecordHelper.GetInt32(reader,"TrackbackCount");
			weblog.CommentCount = DataRecordHelper.GetInt32(reader,"CommentCount");

			// DefaultLanguage is only assigned when the column is not NULL, so a NULL leaves
			// whatever value the Weblog already held; GetOrdinal also needs the column to exist in
			// the result set.
			if( !reader.IsDBNull(reader.GetOrdinal("DefaultLanguage"))){
				weblog.DefaultLanguage = DataRecordHelper.GetString(reader, "DefaultLanguage");
			}

		}

		public static WeblogPost PopulateWeblogPostContentFromDataRow(DataRow dr, DataRelation relationShip)
		{

			// Reads the same post columns as the IDataReader version, but through direct DataRow
			// casts. These throw on DBNull for the value-typed columns, while the as string reads
			// turn DBNull into null.
			WeblogPost post = new WeblogPost();

			post.SectionID = (int)dr["SectionID"];
			post.PostID = (int)dr["PostID"];
			post.Replies = (int)dr["Replies"];
			post.Views = (int)dr["TotalViews"];
			post.AggViews = (int)dr["AggViews"];
			post.ThreadID = (int)dr["ThreadID"];
			
			post.SetSubjectRaw((string)dr["Subject"]);
			post.Body = (string)dr["Body"];
			// DBNull.ToString() gives an empty string, so a NULL or blank PostAuthor falls back to
			// ThreadPostAuthor; a non-blank value is kept untrimmed.
			post.Username = dr["PostAuthor"].ToString().Trim().Length > 0 ? (string)dr["PostAuthor"] : (string)dr["ThreadPostAuthor"];
			// AuthorID and UserID are both filled from the same UserID column.
			post.AuthorID = (int)dr["UserID"];
			post.UserID = (int)dr["UserID"];
			post.PostDate = (DateTime)dr["PostDate"];
			post.ThreadDate = (DateTime)dr["ThreadDate"];
			post.IsLocked = (bool)dr["IsLocked"];
			post.FormattedBody = dr["FormattedBody"] as string;
			post.IsApproved = (bool)dr["IsApproved"];
            post.PostLevel = (int)dr["PostLevel"];
            post.ParentID = (int)dr["ParentID"];
			// The value is unboxed to int before the enum conversion, since unboxing must match
			// the stored type.
			post.PostConfig = (BlogPostConfig)(int)dr["PostConfiguration"];
            post.BlogPostType = (BlogPostType)dr["ApplicationPostType"];
			post.SpamScore = (int)dr["SpamScore"];
			post.PostStatus = (PostStatus)(int)dr["PostStatus"];
            post.UserHostAddress = dr["IPAddress"] as string;

			// A NULL or non-DateTime UserTime makes the cast throw, and the catch falls back to
			// PostDate. The reader version passes the same fallback explicitly.
			try
			{
				post.UserTime = (DateTime)dr["UserTime"];
			}
			catch
			{
				post.UserTime = post.PostDate;
			}
			
			post.Name = dr["PostName"] as string;

			post.RatingSum = (int)dr["RatingSum"];
			post.TotalRatings = (int)dr["TotalRatings"];
			post.Points = (int)dr["PostPoints"];

			
			post.PostMedia = (PostMediaType)dr["PostMedia"];
			post.PostType = (PostContentType)dr["PostType"];
			post.AttachmentFilename = dr["AttachmentFileName"] as string;

			// Unlike the reader version, this path reads the attachment whenever the filename
			// column is not NULL, even when it is empty and even for replies.
			if (post.AttachmentFilename != null)
				post.Attachment = CommonDataProvider.PopulatePostAttachmentFromIDataRow(dr);

			SerializerData sData = new SerializerData();

			// Property names and values come from two parallel text columns and are handed to the
			// post as a single SerializerData.
			sData.Keys = dr["PostPropertyNames"] as string;
			sData.Values = dr["PostPropertyValues"] as string;

			post.SetSerializerData(sData);

			// Categories come from the rows linked through the supplied DataRelation, each giving
			// its Name column; a post with no linked rows ends with an empty Categories array.
			DataRow[] drs = dr.GetChildRows(relationShip);

			if (drs != null)
			{
				post.Categories = new string[drs.Length];
				for (int index = 0; index < drs.Length; index++)
				{
					post.Categories[index] = drs[index]["Name"] as string;
				}
			}

			return post;

		}

		/// <summary>
		/// Populates the WeblogPost object from a data reader.
		/// </summary>
		public static WeblogPost PopulateWeblogEntryFromIDataReader(IDataReader reader)
		{
			// Defaults isTopLevel to false, so the attachment columns are never read through this
			// overload.
			return PopulateWeblogEntryFromIDataReader(reader, false);
		}

		/// <summary>
		/// Populates the WeblogPost object from a data reader.
		/// </summary>
		public static WeblogPost PopulateWeblogEntryFromIDataReader(IDataReader reader, bool isTopLevel)
		{
			WeblogPost post = new WeblogPost();

			post.SectionID = DataRecordHelper.GetInt32(reader,"SectionID");
			post.PostID = DataRecordHelper.GetInt32(reader,"PostID");
			post.Replies = DataRecordHelper.GetInt32(reader,"Replies");
			post.Views = DataRecordHelper.GetInt32(reader,"TotalViews");
			post.AggViews = DataRecordHelper.GetInt32(reader,"AggViews");
			post.ThreadID = DataRecordHelper.GetInt32(reader,"ThreadID");
			post.SetSubjectRaw(DataRecordHelper.GetString(reader,"Subject", string.Empty));
			post.Body = DataRecordHelper.GetString(reader,"Body", string.Empty);
			// A blank or missing PostAuthor falls back to ThreadPostAuthor. The string.Empty
			// default is used only in the check; the chosen value is read again without a default.
			post.Username = DataRecordHelper.GetString(reader, "PostAuthor", string.Empty).Trim().Length > 0 ? DataRecordHelper.GetString(reader, "PostAuthor") : DataRecordHelper.GetString(reader,"ThreadPostAuthor");
			post.AuthorID = DataRecordHelper.GetInt32(reader, "UserID");
			post.UserID = DataRecordHelper.GetInt32(reader,"UserID");
			post.PostDate = DataRecordHelper.GetDateTime(reader,"PostDate");
			post.ThreadDate = DataRecordHelper.GetDateTime(reader,"ThreadDate");
			post.IsLocked = DataRecordHelper.GetBoolean(reader,"IsLocked");
			post.IsApproved = DataRecordHelper.GetBoolean(reader,"IsApproved");
			post.FormattedBody = DataRecordHelper.GetString(reader,"FormattedBody", string.Empty);
			post.PostLevel = DataRecordHelper.GetInt32(reader,"PostLevel");
            post.ParentID = DataRecordHelper.GetInt32(reader, "ParentID");
			post.PostConfig = (BlogPostConfig)DataRecordHelper.GetInt32(reader,"PostConfiguration");
			post.BlogPostType = (BlogPostType)DataRecordHelper.GetInt32(reader, "ApplicationPostType");
			// PostDate is the fallback for a missing UserTime, so PostDate has to be set before
			// this line.
			post.UserTime = DataRecordHelper.GetDateTime(reader,"UserTime",post.PostDate);
			post.Name = DataRecordHelper.GetString(reader,"PostName", string.Empty);

			post.RatingSum = DataRecordHelper.GetInt32(reader,"RatingSum");
			post.TotalRatings = DataRecordHelper.GetInt32(reader,"TotalRatings");
			post.Points = DataRecordHelper.GetInt32(reader,"PostPoints");
			post.PostMedia = (PostMediaType)DataRecordHelper.GetInt32(reader,"PostMedia");
			post.PostType = (PostContentType)DataRecordHelper.GetInt32(reader,"PostType");

			post.SpamScore = DataRecordHelper.GetInt32(reader, "SpamScore");
			post.PostStatus = (PostStatus) DataRecordHelper.GetInt32(reader, "PostStatus");
			post.UserHostAddress = DataRecordHelper.GetString(reader, "IPAddress", string.Empty);

			// Attachment data is read only for top-level posts whose filename is non-empty;
			// otherwise Attachment keeps the WeblogPost default.
			if(isTopLevel)
			{
				post.AttachmentFilename = DataRecordHelper.GetString(reader,"AttachmentFileName", null);

				if (!string.IsNullOrEmpty(post.AttachmentFilename))
				{
					post.Attachment = CommonDataProvider.PopulatePostAttachmentFromIDataRecord(reader);
				}
			}

			// Unlike the DataRow version, the property columns are read here by a shared
			// CommonDataProvider helper.
			SerializerData sData = CommonDataProvider.PopulateSerializerDataIDataRecord(reader);
			post.SetSerializerData(sData);
			return post;
		}

	}
}
