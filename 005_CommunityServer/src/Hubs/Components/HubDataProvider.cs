/*
 * Defines the abstract data layer for hubs: hub sections, hub pages and hub contact requests. A
 * default instance is built once, when the type first loads, from the configured provider named
 * "HubDataProvider". Other provider instances are created on demand and cached by provider name.
 * Two static helpers turn a query result into a HubPage. One reads a DataRow together with a
 * relation to its category rows; the other reads an IDataReader and leaves attachments and
 * extended properties to CommonDataProvider helpers. Both keep the same column names and the same
 * author fallback rule.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Common;
using Valbeto.Common.Components;

namespace CommunityServer.Hubs.Components
{
	public abstract class HubDataProvider
	{
        /// <summary>
        /// Key used to find this provider's entry in the configuration's Providers collection.
        /// </summary>
        public static readonly string HubDataProviderName = "HubDataProvider";

        #region HubDataProvider methods and static Instance() accessor

		/// <summary>
		/// Set once by the static constructor and returned as-is by Instance(). It is null when the
		/// created object is not a HubDataProvider, because the `as` cast gives null.
		/// </summary>
		private static HubDataProvider _defaultInstance = null;
        public abstract Dictionary<string, Section> GetHubs();
        public abstract void CreateHubPage(HubPage page);
        public abstract void UpdateHubPage(HubPage page, int userID);
        public abstract void DeleteHubPage(int hubID, int threadID);
        public abstract HubPage GetHubPage(int postID, int userID);
        public abstract ThreadSet GetHubPages(HubThreadQuery query);
        public abstract void DeleteHubContactRequest(int id, int hubId);
        public abstract int AddHubContactRequest(HubContactRequest contactRequest);
        public abstract void ApproveHubContactRequest(int id, int hubId);
        public abstract HubContactRequest GetHubContactRequest(int id);
        public abstract PagedSet<HubContactRequest> GetHubContactRequests(int hubId, int pageIndex, int pageSize);
        public abstract PagedSet<HubContactRequest> GetHubContactRequests(int hubId, bool isModerated, int pageIndex, int pageSize);

        // static constructor sets up the singleton instance of the HubDataProvider
		static HubDataProvider()
		{
			CreateDefaultCommonProvider();
		}
		
		public static HubDataProvider Instance()
		{
			return _defaultInstance;
		}

		public static HubDataProvider Instance(Provider dataProvider)
		{
            // The cache is checked first, keyed by the provider's name. On a miss the provider is
            // created through DataProviders.Invoke and stored in the cache under the same name.
            HubDataProvider ds = CSCache.Get(dataProvider.Name) as HubDataProvider;
			if(null == ds)
			{
			    ds = DataProviders.Invoke(dataProvider) as HubDataProvider;
				CSCache.Max(dataProvider.Name, ds);
			}
			return ds;
		}

		private static void CreateDefaultCommonProvider()
		{
			CSConfiguration config = CSConfiguration.GetConfig();
			// Reads the provider entry by key and casts it to Provider without a null check.
			Provider provider = (Provider)config.Providers[HubDataProviderName];
            _defaultInstance = DataProviders.CreateInstance(provider) as HubDataProvider;
		}
		#endregion

        #region Hub Page/Contact Data Population

        /// <summary>
        /// Builds a HubPage from one DataRow. Integer, date and boolean columns use direct casts,
        /// so those columns must not be DBNull. Columns read with `as string` give null when
        /// DBNull.
        /// </summary>
        public static HubPage PopulateHubPageContentFromDataRow(DataRow dr, DataRelation relationShip)
        {
            HubPage c = new HubPage();

            c.SectionID = (int)dr["SectionID"];
            c.PostID = (int)dr["PostID"];
            c.Replies = (int)dr["Replies"];
            c.Views = (int)dr["TotalViews"];
            c.ThreadID = (int)dr["ThreadID"];
            c.SetSubjectRaw((string)dr["Subject"]);
            c.Body = (string)dr["Body"];
            //if the Username is Empty, defeault to Thread's Post Author
            c.Username = dr["PostAuthor"].ToString().Trim().Length > 0 ? (string)dr["PostAuthor"] : (string)dr["ThreadPostAuthor"];
            c.UserID = (int)dr["UserID"];
            c.PostDate = (DateTime)dr["PostDate"];
            c.ThreadDate = (DateTime)dr["ThreadDate"];
            c.IsLocked = (bool)dr["IsLocked"];
            c.FormattedBody = dr["FormattedBody"] as string;
            c.IsApproved = (bool)dr["IsApproved"];
            c.PostLevel = (int)dr["PostLevel"];
            c.ParentID = (int)dr["ParentID"];
            c.SpamScore = (int)dr["SpamScore"];
            c.PostStatus = (PostStatus)((int)dr["PostStatus"]);
            c.UserHostAddress = dr["IPAddress"] as string;
            c.UserTime = (DateTime)dr["UserTime"];

            c.Name = dr["PostName"] as string;

            c.RatingSum = (int)dr["RatingSum"];
            c.TotalRatings = (int)dr["TotalRatings"];
            c.Points = (int)dr["PostPoints"];

            c.PostMedia = (PostMediaType)(dr["PostMedia"]);
            c.PostType = (PostContentType)(dr["PostType"]);

            c.AttachmentFilename = dr["AttachmentFileName"] as string;
            // Attachment data is filled in only when the row has an attachment file name.
            if (c.AttachmentFilename != null)
                c.Attachment = CommonDataProvider.PopulatePostAttachmentFromIDataRow(dr);

            // Properties
            SerializerData properties = new SerializerData();
            // The property names and values are passed as the two raw strings, and
            // SetSerializerData is left to interpret them.
            properties.Keys = dr["PostPropertyNames"] as string;
            properties.Values = dr["PostPropertyValues"] as string;
            c.SetSerializerData(properties);

            // Load the categories
            DataRow[] catRows = dr.GetChildRows(relationShip);
            if (catRows != null)
            {
                c.Categories = new string[catRows.Length];
                for (int i = 0; i < catRows.Length; i++)
                    c.Categories[i] = catRows[i]["Name"] as string;
            }

            return c;
        }

        /// <summary>
        /// Builds a HubPage from the reader's current record using DataRecordHelper. Where a
        /// default is given, the helper is handed an empty string, null, or SqlDateTime.MinValue to
        /// use in place of a missing value.
        /// </summary>
        public static HubPage PopulateHubPageFromIDataReader(IDataReader reader)
        {

            HubPage c = new HubPage();

            c.SectionID = DataRecordHelper.GetInt32(reader, "SectionID");
            c.PostID = DataRecordHelper.GetInt32(reader, "PostID");
            c.Replies = DataRecordHelper.GetInt32(reader, "Replies");
            c.Views = DataRecordHelper.GetInt32(reader, "TotalViews");
            c.ThreadID = DataRecordHelper.GetInt32(reader, "ThreadID");
            c.SetSubjectRaw(DataRecordHelper.GetString(reader, "Subject", string.Empty));
            c.Body = DataRecordHelper.GetString(reader, "Body", string.Empty);
            //if the Username is Empty, defeault to Thread's Post Author
            c.Username = DataRecordHelper.GetString(reader, "PostAuthor", string.Empty).Trim().Length > 0 ? DataRecordHelper.GetString(reader, "PostAuthor") : DataRecordHelper.GetString(reader, "ThreadPostAuthor", string.Empty);
            c.UserID = DataRecordHelper.GetInt32(reader, "UserID");
            c.PostDate = DataRecordHelper.GetDateTime(reader, "PostDate");
            c.ThreadDate = DataRecordHelper.GetDateTime(reader, "ThreadDate");
            c.IsLocked = DataRecordHelper.GetBoolean(reader, "IsLocked");
            c.IsApproved = DataRecordHelper.GetBoolean(reader, "IsApproved");
            c.FormattedBody = DataRecordHelper.GetString(reader, "FormattedBody", string.Empty);
            c.PostLevel = DataRecordHelper.GetInt32(reader, "PostLevel");
            c.ParentID = DataRecordHelper.GetInt32(reader, "ParentID");
            c.UserTime = DataRecordHelper.GetDateTime(reader, "UserTime", SqlDateTime.MinValue.Value);
            c.Name = DataRecordHelper.GetString(reader, "PostName", string.Empty);
            c.RatingSum = DataRecordHelper.GetInt32(reader, "RatingSum");
            c.TotalRatings = DataRecordHelper.GetInt32(reader, "TotalRatings");
            c.Points = DataRecordHelper.GetInt32(reader, "PostPoints");
            c.PostMedia = (PostMediaType)DataRecordHelper.GetInt32(reader, "PostMedia");
            c.PostType = (PostContentType)DataRecordHelper.GetInt32(reader, "PostType");

            // Null is the default here, not an empty string, so the attachment check below is
            // skipped when there is no file name.
            c.AttachmentFilename = DataRecordHelper.GetString(reader, "AttachmentFileName", null);

            if (c.AttachmentFilename != null)
                c.Attachment = CommonDataProvider.PopulatePostAttachmentFromIDataRecord(reader);

            c.SpamScore = DataRecordHelper.GetInt32(reader, "SpamScore");
            c.PostStatus = (PostStatus)DataRecordHelper.GetInt32(reader, "PostStatus");

            c.UserHostAddress = DataRecordHelper.GetString(reader, "IPAddress", string.Empty);

            // Unlike the DataRow version, the properties are read by a shared helper with the Post
            // serialization type.
            SerializerData properties = CommonDataProvider.PopulateSerializerDataIDataRecord(reader, SerializationType.Post);
            c.SetSerializerData(properties);

            return c;
        }

        #endregion
    }
}
