/*
 * Abstract data layer for mailing lists and per-user list email IDs, plus the configured instance.
 * The static constructor creates that instance from the CSConfiguration provider named
 * CSMDataProviderName, so Instance() is ready once the type is first used. Instance(Provider)
 * builds other instances on demand and caches them by name. PopulateMailingListFromIDataReader
 * maps one reader row onto a MailingList.
 */
namespace CommunityServer.Mail.Common.Components
{
	using System;
	using System.Collections;
	using System.Data;
	using CommunityServer.Components;
	using CommunityServer.Configuration;
	
	public abstract class CSMDataProvider
	{
		public static readonly string CSMDataProviderName = "CSMDataProvider";
		internal static CSMDataProvider _instance = null;

		public abstract void CreateUpdateMailingList(MailingList list );
		public abstract Hashtable GetMailingLists(bool mergePermissions );
		public abstract int FindPostParent(int sectionID, int postID, string subject);

		/// <summary>
		/// MailingLists treats a negative result as no stored ID, then generates an ID and saves it
		/// through UpdateListUserEmailID.
		/// </summary>
		public abstract long GetListUserEmailID(int sectionID, int userID);
		public abstract void UpdateListUserEmailID(long emailID, int sectionID, int userID);
		public abstract EmailHash FindListUserEmailID(long emailID);


		static CSMDataProvider()
		{
			initialize();
		}


		public static CSMDataProvider Instance()
		{
			return _instance;
		}

		public static CSMDataProvider Instance(Provider dataProvider)
		{
			// One instance is kept per provider name and reused from CSCache; a miss creates it
			// with DataProviders.Invoke.
			CSMDataProvider instance = CSCache.Get(dataProvider.Name) as CSMDataProvider;

			if(instance == null)
			{
				instance = DataProviders.Invoke(dataProvider) as CSMDataProvider;
				CSCache.Max(dataProvider.Name, instance);
			}

			return instance;
		}

		internal static void initialize()
		{
			CSConfiguration config = CSConfiguration.GetConfig();
			Provider data = (Provider)config.Providers[CSMDataProviderName];
			// If the created object is not a CSMDataProvider, the as cast yields null and
			// Instance() then returns null.
			_instance = DataProviders.CreateInstance(data) as CSMDataProvider;
		}

		//always pass in existing list, so that security for this list will populate
		public static void PopulateMailingListFromIDataReader(IDataReader dr, ref MailingList list)
		{
			// Most columns are cast directly, so a DBNull in any of them throws
			// InvalidCastException; only ApplicationKey and EmailAddress allow null.
			list.SectionID		= (int)dr["SectionID"];
			list.ParentID		= (int)dr["ParentID"];
			list.GroupID		= (int)dr["GroupID"];
			list.DateCreated	= (DateTime)dr["DateCreated"];
			list.Description = (string)dr["Description"];
			list.Name = (string)dr["Name"];
			list.NewsgroupName	= (string)dr["NewsgroupName"];
			list.IsModerated = Convert.ToBoolean(dr["IsModerated"]);
			list.DefaultThreadDateFilter = (ThreadDateFilterMode)dr["DefaultThreadDateFilter"];
			list.IsActive = Convert.ToBoolean(dr["IsActive"]);
			list.SortOrder	= (int)dr["SortOrder"];
			list.DisplayMask = (byte[])dr["DisplayMask"];
			list.TotalPosts	= (int)dr["TotalPosts"];
			list.TotalThreads	= (int)dr["TotalThreads"];
			list.MostRecentPostAuthor	= (string)dr["MostRecentPostAuthor"];
			list.MostRecentPostSubject	= (string)dr["MostRecentPostSubject"];
			list.MostRecentPostAuthorID	= (int)dr["MostRecentPostAuthorID"];
			list.MostRecentPostID	= (int)dr["MostRecentPostID"];
			list.MostRecentThreadID	= (int)dr["MostRecentThreadID"];
			list.MostRecentThreadReplies = (int)dr["MostRecentThreadReplies"];
			list.MostRecentPostDate	= (DateTime)dr["MostRecentPostDate"];
			list.EnableAutoDelete = Convert.ToBoolean(dr["EnableAutoDelete"]);
			list.EnablePostStatistics = Convert.ToBoolean(dr["EnablePostStatistics"]);
			list.AutoDeleteThreshold = (int)dr["AutoDeleteThreshold"];
			list.EnableAnonymousPosting = Convert.ToBoolean(dr["EnableAnonymousPosting"]);
			list.ForumType = (ForumType)dr["ForumType"];
			list.NavigateUrl = (string)dr["NavigateUrl"];
			list.ApplicationKey = dr["ApplicationKey"] as string;
			// Serializer data is read from the same row, as the ForumGroup serialization type.
			SerializerData data = CommonDataProvider.PopulateSerializerDataIDataRecord(dr, SerializationType.ForumGroup);
			list.SetSerializerData(data);
			// The value is unboxed as short first, because an unboxing cast must name the stored
			// type exactly.
			list.ApplicationType = (ApplicationType)(short)dr["ApplicationType"];

			list.IsMailingList = Convert.ToBoolean(dr["IsMailingList"]);
			if(dr["EmailAddress"] != System.DBNull.Value)
			{
				// The address is stored lowercase because MailingLists keys its table by this
				// address and lowercases lookups.
				list.EmailAddress = ((string)dr["EmailAddress"]).ToLower();
			}

			if(Globals.IsNullorEmpty(list.EmailAddress))
			{
				// For example, section 12 with no address gets "12", so every list has a non-empty
				// key.
				list.EmailAddress = list.SectionID.ToString();
			}
		}
	}
}
