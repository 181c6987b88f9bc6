/*
 * Declares the abstract data layer for media galleries and supplies the shared mapping helpers
 * that turn database rows into gallery, post, download and metadata objects. A single default
 * provider is built from configuration when the class is first used, and more providers can be
 * created on demand and cached by name. Concrete providers implement the abstract operations and
 * call the static populate helpers to fill objects from readers or data rows. Image metadata makes
 * a round trip: ConvertMetadataToXML flattens it into key, type and value entries, and
 * PopulateMetadataFromIDataRecord with ReadMetadataValue rebuilds typed values from rows carrying
 * those same three parts.
 */
using System;
using System.Data;
using System.Collections;
using CommunityServer.Components;
using CommunityServer.Configuration;
using System.Xml;
using System.IO;
using Valbeto.CommunityServer.MetadataExtractor;
using Tag = Valbeto.CommunityServer.MetadataExtractor.Tag;
using System.Collections.Generic;
using Valbeto.CommunityServer.MetadataExtractor.Lang;
using Valbeto.CommunityServer.MetadataExtractor.Jpeg;

namespace CommunityServer.MediaGalleries.Components
{
	/// <summary>
	/// Summary description for MediaGalleryDataProvider.
	/// </summary>
	public abstract class MediaGalleryDataProvider
	{
		#region Default Instance

		/// <summary>
		/// Key looked up in the configured Providers collection to find the settings for the
		/// default provider.
		/// </summary>
		public static readonly string MediaGalleryDataProviderName = "MediaGalleryDataProvider";
		/// <summary>
		/// Set once by the static constructor and then only read through Instance().
		/// </summary>
		static private MediaGalleryDataProvider _defaultInstance = null;

		// static constructor
		static MediaGalleryDataProvider()
		{
			// Runs once, before any static member is used, so Instance() never has to create the
			// provider lazily.
			CreateDefaultCommonProvider();
			
		}

		/// <summary>
		/// Returns the provider built from configuration; no creation or locking happens here.
		/// </summary>
		public static MediaGalleryDataProvider Instance()
		{
			return _defaultInstance; 
		}
		/// <summary>
		/// Builds a provider from explicit settings instead of the configured default, reusing a
		/// cached instance when one is stored under the provider's name.
		/// </summary>
		public static MediaGalleryDataProvider Instance(Valbeto.Common.Components.Provider dataProvider)
		{
			MediaGalleryDataProvider instance = CSCache.Get(dataProvider.Name) as MediaGalleryDataProvider;
			if (instance == null)
			{
				// On a cache miss the provider is created from its settings and then stored under
				// the same name, so later calls with that provider skip creation.
				instance = DataProviders.Invoke(dataProvider) as MediaGalleryDataProvider;
				CSCache.Max(dataProvider.Name, instance);
			}
			return instance;
		}

		private static void CreateDefaultCommonProvider()
		{
			CSConfiguration cfg = CSConfiguration.GetConfig();
			// The cast assumes the configuration entry exists and is a Provider; the result feeds
			// straight into DataProviders.CreateInstance.
			Valbeto.Common.Components.Provider providerSettings = (Valbeto.Common.Components.Provider)cfg.Providers[MediaGalleryDataProviderName];

			_defaultInstance = DataProviders.CreateInstance(providerSettings) as MediaGalleryDataProvider;
		}

        #endregion

        public abstract int GetRandomSectionID();
        public abstract void UpdateMediaGalleryPostCategories(int sectionID, int postID, string[] categoryList);
        public abstract List<PostCategory> GetMediaGalleryPostCategories(int postID);
        public abstract void CreateMediaGalleryPost(MediaGalleryPost post);
        public abstract void UpdateMediaGalleryPost(MediaGalleryPost post, int editedByUserID);
        public abstract void DeleteMediaGalleryPost(int sectionID, int threadID);
        public abstract void DeletePost(int postID, int userID);
        public abstract void UpdateMetadata(int postID, Valbeto.CommunityServer.MetadataExtractor.Metadata metadata);
        public abstract Valbeto.CommunityServer.MetadataExtractor.Metadata GetMetadata(int postID);
        public abstract ThreadSet GetMediaGalleryPosts(MediaGalleryThreadQuery query);
        public abstract MediaGalleryPost GetMediaGalleryPost(int postID, int userID);
        public abstract int GetRandomPostID(int sectionID, int categoryID);
        public abstract UserDownloadSet GetUserDownloads(int postID, DateTime beginDate, DateTime endDate, int pageIndex, int pageSize);
        public abstract ArrayList GetMediaGalleryPermissions(int id);
        public abstract ArrayList GetGroupMediaGalleryPermissions(int groupID);
        public abstract bool ApprovePost(int postID, int userIDApprovedBy);
        public abstract PostSet SearchReindexPosts(int setsize, int settingsID);
        public abstract ThreadSet SearchIndexPosts(int setsize, MediaGalleryThreadQuery query);
        public abstract void LogDownload(int postID, int userID);
        public abstract int GetNextPostID(int postID);
        public abstract int GetPreviousPostID(int postID);
        public abstract List<Section> GetMediaGalleriesToModerate(int userID);
        public abstract PostSet GetMediaGalleryPostsToModerate(int sectionID, int pageIndex, int pageSize,  int sortBy, int sortOrder, int userID, bool returnRecordCount);



        /// <summary>
        /// Copies one download-summary row into an existing UserDownload; the user fields come from
        /// the shared user mapper and the counts come from columns of the same row.
        /// </summary>
        public static void PopulateUserDownloadFromIDataReader(IDataReader dr, ref UserDownload ud)
        {
            ud.User = CommonDataProvider.cs_PopulateUserFromIDataReader(dr);
            ud.LatestDownloadDate = Valbeto.Common.DataRecordHelper.GetDateTime(dr, "LatestDownloadDate");
            ud.TotalDownloads = Valbeto.Common.DataRecordHelper.GetInt32(dr, "TotalDownloads");
            ud.PostID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "PostID");
        }


        /// <summary>
        /// Maps one reader row onto an existing MediaGallery, so the reader must already be
        /// positioned on a row holding every column named below.
        /// </summary>
        public static void PopulateMediaGalleryFromIDataReader(IDataReader dr, ref MediaGallery mediaGallery)
            {
			mediaGallery.SectionID											= Valbeto.Common.DataRecordHelper.GetInt32(dr,   "SectionID");
			mediaGallery.ParentID											= Valbeto.Common.DataRecordHelper.GetInt32(dr,   "ParentID");
			mediaGallery.GroupID											= Valbeto.Common.DataRecordHelper.GetInt32(dr,   "GroupID");
			mediaGallery.DateCreated										= Valbeto.Common.DataRecordHelper.GetDateTime(dr,"DateCreated");
			mediaGallery.Description										= Valbeto.Common.DataRecordHelper.GetString(dr,  "Description", string.Empty);
			mediaGallery.Name												= Valbeto.Common.DataRecordHelper.GetString(dr,  "Name", string.Empty);
			mediaGallery.NewsgroupName									    = Valbeto.Common.DataRecordHelper.GetString(dr,  "NewsgroupName", string.Empty);
			// The flag columns are read as 16-bit integers and converted, so any nonzero value
			// becomes true.
			mediaGallery.IsModerated										= System.Convert.ToBoolean(Valbeto.Common.DataRecordHelper.GetInt16(dr, "IsModerated"));
			// The DaysToView column is stored as the gallery's default thread date filter mode by
			// a plain cast, with no range check.
			mediaGallery.DefaultThreadDateFilter							= (ThreadDateFilterMode)Valbeto.Common.DataRecordHelper.GetInt32(dr, "DaysToView");
			mediaGallery.IsActive										    = System.Convert.ToBoolean(Valbeto.Common.DataRecordHelper.GetInt16(dr, "IsActive"));
			mediaGallery.IsSearchable									    = System.Convert.ToBoolean(Valbeto.Common.DataRecordHelper.GetInt16(dr, "IsSearchable"));
			
			mediaGallery.SortOrder										    = Valbeto.Common.DataRecordHelper.GetInt32(dr,    "SortOrder");
			mediaGallery.DisplayMask									    = Valbeto.Common.DataRecordHelper.GetByteArray(dr,"DisplayMask");
			
			mediaGallery.TotalPosts										    = Valbeto.Common.DataRecordHelper.GetInt32(dr, "TotalPosts");
			mediaGallery.TotalThreads										= Valbeto.Common.DataRecordHelper.GetInt32(dr, "TotalThreads");
			mediaGallery.MostRecentPostAuthor							    = Valbeto.Common.DataRecordHelper.GetString(dr,"MostRecentPostAuthor",string.Empty);
			mediaGallery.MostRecentPostSubject						        = Valbeto.Common.DataRecordHelper.GetString(dr,"MostRecentPostSubject",string.Empty);
			mediaGallery.MostRecentPostAuthorID						        = Valbeto.Common.DataRecordHelper.GetInt32(dr, "MostRecentPostAuthorID");
			
			mediaGallery.MostRecentPostID								    = Valbeto.Common.DataRecordHelper.GetInt32(dr, "MostRecentPostId");
			mediaGallery.MostRecentThreadID							        = Valbeto.Common.DataRecordHelper.GetInt32(dr, "MostRecentThreadId");
			mediaGallery.MostRecentThreadReplies						= Valbeto.Common.DataRecordHelper.GetInt32(dr, "MostRecentThreadReplies");
			mediaGallery.MostRecentPostDate							    = Valbeto.Common.DataRecordHelper.GetDateTime(dr, "MostRecentPostDate");
			mediaGallery.EnablePostStatistics									= System.Convert.ToBoolean(Valbeto.Common.DataRecordHelper.GetInt16(dr, "EnablePostStatistics"));
			mediaGallery.EnableAnonymousPosting								= System.Convert.ToBoolean(Valbeto.Common.DataRecordHelper.GetInt16(dr, "EnableAnonymousPosting"));
			mediaGallery.ForumType											= (ForumType)Valbeto.Common.DataRecordHelper.GetInt32(dr, "ForumType");

            mediaGallery.NavigateUrl = Valbeto.Common.DataRecordHelper.GetString(dr, "Url", string.Empty);
            mediaGallery.DefaultLanguage = Valbeto.Common.DataRecordHelper.GetString(dr, "DefaultLanguage", string.Empty);
            mediaGallery.IsCommunityAggregated = Valbeto.Common.DataRecordHelper.GetBoolean(dr, "IsCommunityAggregated");
            mediaGallery.ApplicationKey = Valbeto.Common.DataRecordHelper.GetString(dr, "ApplicationKey", string.Empty);

            // Extended attributes are stored as serialized section data and attached through the
            // ExtendedAttributes interface instead of being mapped column by column.
            SerializerData serializerData = CommonDataProvider.PopulateSerializerDataIDataRecord(dr, SerializationType.ExtendedAttributesSection);
            ((ExtendedAttributes)mediaGallery).SetSerializerData(serializerData);
            mediaGallery.ApplicationType = (ApplicationType)Valbeto.Common.DataRecordHelper.GetInt16(dr, "ApplicationType");
            // Passes 0 as the fallback value for PostsToModerate, unlike most columns above.
            mediaGallery.PostsToModerate = Valbeto.Common.DataRecordHelper.GetInt32(dr, "PostsToModerate", 0);
            
            // A null IsPublic leaves IsPublic at its current value and clears HasIsPublic, so
            // callers can tell "not stored" apart from false.
            if (!dr.IsDBNull(dr.GetOrdinal("IsPublic")))
            {
                mediaGallery.IsPublic = Valbeto.Common.DataRecordHelper.GetBoolean(dr, "IsPublic");
            }
            else
            {
                mediaGallery.HasIsPublic = false;
            }

            }
        
        /// <summary>
        /// Builds a post from a DataRow, using direct casts for most columns, so each cast column
        /// must be present and not DBNull, or the cast throws. The flags choose which extra column
        /// groups must exist in the row, and the relation supplies the category rows.
        /// </summary>
        public static MediaGalleryPost PopulateMediaGalleryPostFromIDataRow(System.Data.DataRow dr, System.Data.DataRelation relationShip, bool populateThreadSet, bool populatePost, bool populateAttachmentMetaData, bool populateDownloads)
        {
            MediaGalleryPost post = new MediaGalleryPost();
            post.SectionID = (int)dr["SectionID"];
            post.PostID = (int)dr["PostID"];
            post.SetSubjectRaw((string)dr["Subject"]);
            post.FormattedBody = (string)dr["FormattedBody"];
            post.Body = (string)dr["Body"];
            post.PostDate = (DateTime)dr["PostDate"];
            post.ThreadDate = (DateTime)dr["ThreadDate"];
            post.ThreadID = Convert.ToInt32(dr["ThreadID"]);
            post.Username = (string)dr["PostAuthor"];
            post.IsApproved = Convert.ToBoolean(dr["IsApproved"]);
            post.IsLocked = (bool)dr["IsLocked"];
            post.Views = (int)dr["TotalViews"];
            post.AuthorID = (int)dr["UserID"];
            post.UserID = (int)dr["UserID"];
            post.RatingSum = (int)dr["RatingSum"];
            post.TotalRatings = (int)dr["TotalRatings"];
            post.StickyDate = (DateTime)dr["StickyDate"];
            post.IsSticky = (bool)dr["IsSticky"];
            post.SortOrder = (int)dr["SortOrder"];
            post.SettingsID = (int)dr["SettingsID"];
            post.Points = (int)dr["PostPoints"];
            post.MediaGalleryPostType = (MediaGalleryPostType)dr["ApplicationPostType"];
            post.ParentID = (int)dr["ParentID"];
            post.PostType = (PostContentType)dr["PostType"];
            post.PostMedia = (PostMediaType)dr["PostMedia"];
            // Downloads is read only when requested and stored; a DBNull value leaves the post's
            // default untouched.
            if (populateDownloads && dr["Downloads"] != DBNull.Value)
            {
                post.Downloads = (int)dr["Downloads"];
            }

            SerializerData serializerData = CommonDataProvider.PopulateSerializerDataFromDataRow(dr, SerializationType.ExtendedAttributesPost);
            ((ExtendedAttributes)post).SetSerializerData(serializerData);


            // Thread-level columns; if populatePost is also true, Replies, SortOrder and
            // EmoticonID are overwritten below by the post-level values because that block runs
            // later.
            if (populateThreadSet)
            {
                post.Replies = (int)dr["TotalReplies"];
                post.MostRecentPostID = (int)dr["MostRecentPostID"];
                post.MostRecentPostAuthor = (string)dr["MostRecentPostAuthor"];
                post.MostRecentPostAuthorID = (int)dr["MostRecentPostAuthorID"];
                post.Status = (ThreadStatus)dr["ThreadStatus"];
                post.EmoticonID = (int)dr["ThreadEmoticonID"];
            }
            if (populatePost)
            {
                post.Replies = (int)dr["Replies"];
                post.PostLevel = Convert.ToInt32(dr["PostLevel"]);
                post.SortOrder = Convert.ToInt32(dr["SortOrder"]);
                post.UserHostAddress = (string)dr["IPAddress"];
                post.EmoticonID = (int)dr["EmoticonID"];
            }
            // The 'as' cast turns DBNull into null, and a null file name skips attachment mapping
            // entirely.
            post.AttachmentFilename = dr["AttachmentFilename"] as string;
            if (post.AttachmentFilename != null)
            {
                if (populateAttachmentMetaData)
                {
                    post.Attachment = CommonDataProvider.PopulatePostAttachmentFromIDataRow(dr);
                }
            }
            // Category names come from rows linked by the given relation; with no child rows the
            // post's Categories are left unset. For example, two child rows named "a" and "b" give
            // Categories = {"a","b"}.
            DataRow[] childRows = dr.GetChildRows(relationShip);
            if (childRows != null && childRows.Length > 0)
            {
                post.Categories = new string[childRows.Length];

                for (int i = 0; i < childRows.Length; i++)
                {
                    post.Categories[i] = childRows[i]["Name"] as string;
                }
            }
            return post;
        }

        /// <summary>
        /// Reader-based counterpart of the DataRow version that goes through DataRecordHelper, so
        /// text columns default to empty strings and Downloads to 0. Categories are not filled here
        /// because a single reader row has no child rows.
        /// </summary>
        public static MediaGalleryPost PopulateMediaGalleryPostFromIDataReader(IDataReader dr, bool populateThreadSet, bool populatePost, bool populateAttachmentMetaData, bool populateDownloads)
        {
            MediaGalleryPost post = new MediaGalleryPost();
            post.SectionID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "SectionID");
            post.PostID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "PostID");
            post.ParentID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "ParentID");
            post.SetSubjectRaw(Valbeto.Common.DataRecordHelper.GetString(dr, "Subject", string.Empty));
            post.FormattedBody = Valbeto.Common.DataRecordHelper.GetString(dr, "FormattedBody", string.Empty);
            post.Body = Valbeto.Common.DataRecordHelper.GetString(dr, "Body", string.Empty);
            post.PostDate = Valbeto.Common.DataRecordHelper.GetDateTime(dr, "PostDate");
            post.ThreadDate = Valbeto.Common.DataRecordHelper.GetDateTime(dr, "ThreadDate");
            post.ThreadID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "ThreadID");
            post.Username = Valbeto.Common.DataRecordHelper.GetString(dr, "PostAuthor", string.Empty);
            post.IsApproved = Valbeto.Common.DataRecordHelper.GetBoolean(dr, "IsApproved");
            post.IsLocked = Valbeto.Common.DataRecordHelper.GetBoolean(dr, "IsLocked");
            post.Views = Valbeto.Common.DataRecordHelper.GetInt32(dr, "TotalViews");
            post.AuthorID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "UserID");
            post.UserID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "UserID");
            post.RatingSum = Valbeto.Common.DataRecordHelper.GetInt32(dr, "RatingSum");
            post.TotalRatings = Valbeto.Common.DataRecordHelper.GetInt32(dr, "TotalRatings");
            post.StickyDate = Valbeto.Common.DataRecordHelper.GetDateTime(dr, "StickyDate");
            post.IsSticky = Valbeto.Common.DataRecordHelper.GetBoolean(dr, "IsSticky");
            post.SortOrder = Valbeto.Common.DataRecordHelper.GetInt32(dr, "SortOrder");
            // SettingsID falls back to 0, unlike most integer columns here.
            post.SettingsID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "SettingsID", 0);
            post.Points = Valbeto.Common.DataRecordHelper.GetInt32(dr, "PostPoints");
            post.MediaGalleryPostType = (MediaGalleryPostType)Valbeto.Common.DataRecordHelper.GetInt32(dr, "ApplicationPostType");
            post.PostType = (PostContentType)Valbeto.Common.DataRecordHelper.GetInt32(dr, "PostType");
            post.PostMedia = (PostMediaType)Valbeto.Common.DataRecordHelper.GetInt32(dr, "PostMedia");
            if (populateDownloads)
            {
                post.Downloads = Valbeto.Common.DataRecordHelper.GetInt32(dr, "Downloads", 0);
            }

            SerializerData serializerData = CommonDataProvider.PopulateSerializerDataIDataRecord(dr, SerializationType.ExtendedAttributesPost);
            ((ExtendedAttributes)post).SetSerializerData(serializerData);


            // Same precedence as the DataRow version: when both flags are set, the post-level
            // Replies, SortOrder and EmoticonID win.
            if (populateThreadSet)
            {
                post.Replies = Valbeto.Common.DataRecordHelper.GetInt32(dr, "TotalReplies");
                post.MostRecentPostID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "MostRecentPostID");
                post.MostRecentPostAuthor = Valbeto.Common.DataRecordHelper.GetString(dr, "MostRecentPostAuthor", string.Empty);
                post.MostRecentPostAuthorID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "MostRecentPostAuthorID");
                post.Status = (ThreadStatus)Valbeto.Common.DataRecordHelper.GetInt32(dr, "ThreadStatus");
                post.EmoticonID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "ThreadEmoticonID");
            }
            if (populatePost)
            {
                post.Replies = Valbeto.Common.DataRecordHelper.GetInt32(dr, "Replies");
                post.PostLevel = Valbeto.Common.DataRecordHelper.GetInt32(dr, "PostLevel");
                post.SortOrder = Valbeto.Common.DataRecordHelper.GetInt32(dr, "SortOrder");
                post.UserHostAddress = Valbeto.Common.DataRecordHelper.GetString(dr, "IPAddress", string.Empty);
                post.EmoticonID = Valbeto.Common.DataRecordHelper.GetInt32(dr, "EmoticonID");
            }
            // Defaults to an empty string, so the IsNullOrEmpty check below is what decides
            // whether an attachment exists.
            post.AttachmentFilename = Valbeto.Common.DataRecordHelper.GetString(dr, "AttachmentFilename", string.Empty);
            if (!string.IsNullOrEmpty(post.AttachmentFilename))
            {
                if (populateAttachmentMetaData)
                {
                    post.Attachment = CommonDataProvider.PopulatePostAttachmentFromIDataRecord(dr);
                }
            }

            return post;
        }


        /// <summary>
        /// Adds one metadata value from a row whose MetaKey has the form "&lt;directory type full
        /// name&gt;:&lt;tag number&gt;", the same form ConvertMetadataToXML writes. Any failure,
        /// such as a bad tag number, an unknown type or a conversion error, is swallowed, and the
        /// row is skipped.
        /// </summary>
        public static void PopulateMetadataFromIDataRecord(IDataRecord dr, Valbeto.CommunityServer.MetadataExtractor.Metadata metadata)
        {
            try
            {
                string key = Valbeto.Common.DataRecordHelper.GetString(dr, "MetaKey");
                // Keys without a colon cannot name a directory and tag, so the row is ignored.
                if (key.IndexOf(":") == -1)
                    return;

                string type = key.Substring(0, key.IndexOf(":"));
                int tag = int.Parse(key.Substring(key.IndexOf(":") + 1));

                // The directory type name is qualified with the metadata library's assembly,
                // because Type.GetType with a bare name only searches the calling assembly and the
                // core library.
                Type directoryType = Type.GetType(type + ", " + typeof(Valbeto.CommunityServer.MetadataExtractor.Metadata).Assembly.FullName);
                Valbeto.CommunityServer.MetadataExtractor.Directory directory = metadata.GetDirectory(directoryType);
                // A null result, such as an empty value or a skipped legacy type, means nothing is
                // written to the directory.
                object objVal = ReadMetadataValue(Valbeto.Common.DataRecordHelper.GetString(dr, "MetaType"), Valbeto.Common.DataRecordHelper.GetString(dr, "MetaValue"));
                if (objVal != null)
                {
                    directory.SetObject(tag, objVal);
                }
            }
            catch { }
        }

        /// <summary>
        /// Turns a stored type name and text value back into an object; it recurses once per
        /// element for array types. It returns null for an empty value and for any type name
        /// containing "JpegComp", and it throws when the type cannot be resolved or the text does
        /// not convert.
        /// </summary>
        private static object ReadMetadataValue(string type, string val)
        {
            //backwards compatible with thumbnail metadata data
            if (type.IndexOf("JpegComp") != -1)
                return null;

            // Empty values yield null, so array elements with empty text keep the element type's
            // default.
            if (CommunityServer.Components.Globals.IsNullorEmpty(val))
                return null;

            
            object objVal;
            
            // Array branch: for example, type "System.Int32[]" with value "1,2,3," has the
            // trailing comma trimmed and splits into three parts, creating an int[3] filled with
            // 1, 2 and 3.
            if (type.EndsWith("[]"))
            {
                string arrType = type.Replace("[]", "");
                if (val.EndsWith(","))
                {
                    val = val.Substring(0, val.Length-1);
                }
                string[] arrVals = val.Split(',');

                // Rational arrays live in the metadata library's assembly, so the name is
                // qualified before lookup, as done for directory types above.
                if (type.EndsWith("Rational[]"))
                {
                    type += ", " + typeof(Valbeto.CommunityServer.MetadataExtractor.Metadata).Assembly.FullName;
                }
                
                Type t = Type.GetType(type);
                // An array type's constructor takes the element count, so invoking it with
                // arrVals.Length creates an array of that size.
                System.Reflection.ConstructorInfo[] i = t.GetConstructors();

                objVal = i[0].Invoke(new object[]{arrVals.Length});
                for (int n = 0; n < arrVals.Length; n++)
                {
                    object o = ReadMetadataValue(arrType, arrVals[n]);
                    if (o != null)
                    {
                        ((Array)objVal).SetValue(o, n);
                    }
                }
            }
            else if (type.EndsWith("Rational"))
            {
                // Rational values are rebuilt from their stored text by the Rational string
                // constructor.
                objVal = new Rational(val);
            }
            else if (type.EndsWith("JpegComponent"))
            {
                string[] comps =  val.Split(',');
                objVal = new JpegComponent(int.Parse(comps[0]), int.Parse(comps[1]), int.Parse(comps[2]));
            }
            else
            {
                // Other values are converted from text to the named type, for example "72" with
                // "System.Int32" gives the integer 72; Type.GetType only finds core-library types
                // by bare name here.
                objVal = Convert.ChangeType(val, Type.GetType(type));
            }

            return objVal;
        }

        /// <summary>
        /// Packs category names into an XML string for a database parameter, returning DBNull when
        /// there are none. For example, {"a","b"} gives
        /// &lt;Categories&gt;&lt;Category&gt;a&lt;/Category&gt;&lt;Category&gt;b&lt;/Category&gt;&lt;/Categories&gt;.
        /// </summary>
        public static object ConvertCategoriesToXML(string[] Categories)
        {
            if (Categories == null || Categories.Length == 0)
                return DBNull.Value;

            StringWriter strWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(strWriter);
            writer.WriteStartElement("Categories");

            foreach (string val in Categories)
            {
                writer.WriteElementString("Category", val);
            }

            // Closing the writer also ends the still-open Categories element before the text is
            // read back.
            writer.Close();

            return strWriter.ToString();
        }

        /// <summary>
        /// Serializes every named tag of every directory into one XML string of entry elements,
        /// each holding key, type and value attributes. Tags named "Unknown" and raw byte arrays
        /// are left out. Returns DBNull when there is no metadata or no directory.
        /// </summary>
        public static object ConvertMetadataToXML(Valbeto.CommunityServer.MetadataExtractor.Metadata metadata)
        {
            if (metadata == null || metadata.GetDirectoryCount() == 0)
                return DBNull.Value;

            StringWriter strWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(strWriter);
            writer.WriteStartElement("entries");



            foreach (Valbeto.CommunityServer.MetadataExtractor.Directory dir in metadata.DirectoryList)
            {                
                IEnumerator iter = dir.GetTagIterator();
                while (iter.MoveNext())
                {
                    Tag tag = (Tag)iter.Current;
                    if (tag.GetTagName().IndexOf("Unknown") >= 0)
                        continue;

                    int tagType = tag.GetTagType();
                    object val = dir.GetObject(tagType);
                    
                    if (val is byte[])
                    {
                        continue;
                    }
                    writer.WriteStartElement("entry");
                    // The key is the directory's full type name, a colon and the tag number, which
                    // PopulateMetadataFromIDataRecord splits again at the first colon.
                    writer.WriteAttributeString("key", dir.GetType().FullName + ":" + tagType);
                    // The value's runtime type name is stored so ReadMetadataValue can pick the
                    // matching conversion when reading back.
                    writer.WriteAttributeString("type", val.GetType().FullName);
                    writer.WriteAttributeString("value", ConvertMetadataValue(val));
                    writer.WriteEndElement();
                }
            }

            writer.Close();

            return strWriter.ToString();
        }

        /// <summary>
        /// Produces the text form read back by ReadMetadataValue: dates as yyyy-MM-dd HH:mm:ss,
        /// arrays as comma-separated elements, and anything else through Convert.ToString.
        /// </summary>
        private static string ConvertMetadataValue(object obj)
        {
            if (obj is DateTime)
            {
                return ((DateTime)obj).ToString("yyyy-MM-dd HH:mm:ss");
            }
           
            if (obj is Array)
            {
                Array val = (Array)obj;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Writes every element but the last followed by a comma, then appends the last
                // one, so {1,2,3} becomes "1,2,3" with no trailing comma.
                for (int i = 0; i < val.Length-1; i++)
                {
                    sb.AppendFormat("{0},", val.GetValue(i));
                }
                sb.Append(val.GetValue(val.Length-1));
                return sb.ToString();
            }

            return Convert.ToString(obj);
        }
    }
}
