using System;
using System.Text;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// This class is a simple struct used for querying groups them from the database.  
	/// Generally, the GroupView struct is used to retreive groups and their customizable information.
	/// </summary>
	public class SectionQuery
	{
		/// <summary>
		/// Enables you query a specified group
		/// </summary>
		[CacheKey("GID", Default = -1)]
		public int GroupID = -1;

		/// <summary>
		/// Enables you query a specific section instead of a list of groups
		/// </summary>
		[CacheKey("SID", Default = -1)]
		public int SectionID = -1;

		/// <summary>
		/// Enables you query the children(sections) of a specific section.
		/// </summary>
		[CacheKey("PSID", Default = -1)]
		public int ParentSectionID = -1;

		/// <summary>
		/// Filter out Pages that are not Active
		/// </summary>
		[CacheKey("ONLYACTIVE", Default=true)]
		public bool RequireSectionIsActive = true;

		/// <summary>
		/// What is the application key for the apps that we want to get sections for
		/// </summary>
		[CacheKey("AKEY", Default = null)]
		public string ApplicationKey;

		/// <summary>
		/// What is the application type identifier for the apps that we want to get sections for
		/// This must match the ApplicationType property on the DataProvider
		/// </summary>
		private ApplicationType applicaitonType = ApplicationType.Unknown;

		/// <summary>
		/// The cache key records the application type under "AT"; since the default is Unknown, a
		/// query left at Unknown adds nothing to the key.
		/// </summary>
		[CacheKey("AT", Default = ApplicationType.Unknown)]
		public virtual ApplicationType ApplicationType
		{
			get
			{
				return applicaitonType;
			}
			set
			{
				applicaitonType = value;
			}
		}

		/// <summary>
		/// Get only community aggregated sectionw
		/// </summary>
		[CacheKey("AGGONLY", Default=false)]
		public bool IsCommunityAggregatedOnly;

		/// <summary>
		/// Specify the number of groups you would like
		/// </summary>
		[CacheKey("PS")]
		public int PageSize = 20;

		/// <summary>
		/// Specify the page of groups you would like
		/// </summary>
		[CacheKey("PI")]
		public int PageIndex;

		/// <summary>
		/// The direction to sort the group list in
		/// </summary>
		[CacheKey("SO", Default=SortOrder.Ascending)]
		public SortOrder SortOrder;

		/// <summary>
		/// The column to sort the group list by
		/// </summary>
		[CacheKey("SSB", Default= SectionSortBy.SortOrder)]
		public SectionSortBy SectionSortBy;

		/// <summary>
		/// In SQL 2005, we need to know if we want all that data back...
		/// </summary>
		[CacheKey("PAGEINDEX", Default = false)]
		public bool IncludePageIndex = false;

		/// <summary>
		/// No features will get all paged results.
		/// We need to handle things in the database, specifically forums.
		/// </summary>
		[CacheKey("FPO", Default=false)]
		public bool FirstPageOnly = false;

		/// <summary>
		/// In SQL 2005, how do you know if you're getting paged data back???
		/// </summary>
		[CacheKey("ISAGG", Default = false)]
		public bool IsAggregate = false;

		#region These properties are used for the search crawl/indexing only.

		/// <summary>
		/// For search crawls.
		/// </summary>
		[CacheKey("SEARCHABLE", Default = false)]
		public bool OnlySearchable = false;

		/// <summary>
		/// For search crawls.
		/// </summary>
		[CacheKey(false)]
		public List<int> FilterBySectionList;

		/// <summary>
		/// Section IDs joined by commas, so that each filtered list gives a distinct cache key.
		/// Example: a list of 3, 7 and 12 gives "3,7,12". An empty or null list gives "", which
		/// matches the default and adds nothing.
		/// </summary>
		[CacheKey("PLUS", Default ="")]
		public string FilterKey
		{
			get
			{
				if (HasFilterBySectionList)
				{
					string[] strPlus = new string[FilterBySectionList.Count];
					for (int i = 0; i < FilterBySectionList.Count; i++)
					{
						strPlus[i] = FilterBySectionList[i].ToString();
					}
					return String.Join(",", strPlus);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// For search crawls.
		/// </summary>
		[CacheKey(false)]
		public List<int> ExcludeSectionList;
		/// <summary>
		/// Works like FilterKey for excluded sections. A list of 5 and 9 gives "5,9".
		/// </summary>
		[CacheKey("MINUS", Default = "")]
		public string ExcludeKey
		{
			get
			{
				if (HasExcludeSectionList)
				{
					string[] strMinus = new string[ExcludeSectionList.Count];
					for (int i = 0; i < ExcludeSectionList.Count; i++)
					{
						strMinus[i] = ExcludeSectionList[i].ToString();
					}
					return String.Join(",", strMinus);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Membership types appear as their integer values, so the key does not change if an enum
		/// member is renamed.
		/// </summary>
		[CacheKey("MT", Default = "")]
		public string SectionMembershipTypeKey
		{
			get
			{
				if (HasSectionMembershipType)
				{
					string[] membershipTypeStrings = new string [this.SectionMembershipType.Count];
					for (int i = 0; i < this.SectionMembershipType.Count; i++)
						membershipTypeStrings[i] = ((int)this.SectionMembershipType[i]).ToString();
					return String.Join(",", membershipTypeStrings);
				}
				return string.Empty;
			}
		}


		/// <summary>
		/// For search crawls.
		/// </summary>
		[CacheKey(false)]
		public int TotalRecords = 0;

		/// <summary>
		/// caching override - default to missing and have logic in the retrieve sections method instead of needing to calculate this on every request
		/// </summary>
		[CacheKey("LANG", Default = "")]
		public string FilterLanguageKeys
		{
			// This is worked out from the current user on every read. Two users with different
			// excluded languages therefore get different cache keys for the same query.
			get
			{
				CSContext csContext = CSContext.Current;
				if (!IgnoreLanguageFilter && csContext.SiteSettings.EnableSectionLocalization && csContext.User.FilterLanguageKeysToExclude.Length > 0)
					return string.Join(",", csContext.User.FilterLanguageKeysToExclude);
				else
					return string.Empty;
			}
		}
		
		/// <summary>
		/// caching override - default to missing and have logic in the retrieve sections method instead of needing to calculate this on every request
		/// </summary>
		[CacheKey("ROLES", Default = "")]
		public string RoleSet
		{
			// The role key is part of the cache key, so results filtered by permission are never
			// shared between role sets. It is empty when permissions are ignored or only public
			// sections are asked for.
			get
			{
				CSContext csContext = CSContext.Current;
				if (!IgnorePermissions && !OnlyPublic)
					return csContext.User.RoleKey;
				else
					return string.Empty;
			}
		}
		
		
		/// <summary>
		/// Only values above zero count as a hub section, while other IDs use -1 as their unset
		/// value.
		/// </summary>
		[CacheKey("HID", Default = 0)]
		public int HubSectionID = 0;

		/// <summary>
		/// Should we include any groups that belong to subsequent sub-groups?  
		/// </summary>
		[CacheKey("ISGS", Default = false)]
		public bool IncludeSubGroupSections = false;

		/// <summary>
		/// Is is a name search not
		/// </summary>
		[CacheKey("NAME", Default = -1)]
		public string SectionNamePattern;

		[CacheKey(false)]
		public bool HasFilterBySectionList
		{
			get
			{
				return FilterBySectionList != null && FilterBySectionList.Count > 0;
			}
		}

		[CacheKey(false)]
		public bool HasExcludeSectionList
		{
			get
			{
				return ExcludeSectionList != null && ExcludeSectionList.Count > 0;
			}
		}

		/// <summary>
		/// Is this an aggregate request:
		///		Sections only,
		///		Section Groups Only, or
		///		a specific set of pages
		/// </summary>
		[CacheKey(false)]
		public bool IsForumHubQuery = false;

		/// <summary>
		/// Is this an aggregate request for search reindex postsections only?
		/// </summary>
		
		[CacheKey("SRP", Default = false)]
		public bool IsSearchReindexPostQuery = false;

		#endregion

		[CacheKey("IGNOREPERM", Default = false)]
		public bool IgnorePermissions
		{
			// Administrators always bypass permissions, whatever was set. So the IGNOREPERM key
			// part, and through it RoleSet, depends on who is asking.
			get
			{
				if (IsAdministrator())
					return true;
				else
					return ignorePermissions;
			}
			set { ignorePermissions = value; }
		}
		private bool ignorePermissions = false;

		[CacheKey(false)]
		public bool IgnoreLanguageFilter
		{
			get { return ignoreLanguageFilter; }
			set
			{
				ignoreLanguageFilter = value;
			}
		}
		private bool ignoreLanguageFilter = false;
		
		/// <summary>
		/// Given the context of the user making the request, can we get this?
		/// </summary>
		protected bool IsAdministrator()
		{
			// With no application type, site administrator status decides. Otherwise the
			// application named by the type decides.
			if (this.ApplicationType == CommunityServer.Components.ApplicationType.Unknown)
				return CSContext.Current.User.IsAdministrator;
			
			return ApplicationSet.Applications[this.ApplicationType].IsApplicationAdministrator();
		}
		
		/// <summary>
		/// Does it simply represent all the public groups?
		/// </summary>
		protected object onlyPublic;
		[CacheKey("PUBLIC", Default = false)]
		public virtual bool OnlyPublic
		{
			// Null means the value was never set explicitly. It then falls back to the
			// application's AggPublicOnly setting, or false for Unknown or non-legacy
			// applications.
			get
			{
				if (onlyPublic != null)
					return (bool)onlyPublic;

				if (applicaitonType != ApplicationType.Unknown)
				{
					ILegacyApplication application = ApplicationSet.Applications[this.ApplicationType] as
						ILegacyApplication;
					if (application != null)
					{
						return application.AggPublicOnly;
					}
				}
				return false;
			}
			set { onlyPublic = value; }
		}

		[CacheKey("PERM", Default = Permission.View)]
		public Permission Permission = Permission.View;

		[CacheKey(false)]
		public bool FilterByGroup
		{
			get { return GroupID > -1; }
		}

		[CacheKey(false)]
		public bool FilterByParentSection
		{
			get { return ParentSectionID > -1; }
		}


		[CacheKey(false)]
		public bool HasSectionID
		{
			get { return SectionID > -1; }
		}

		[CacheKey(false)]
		public bool HasApplicationKey
		{
			get
			{
				return ApplicationKey != null && ApplicationKey.Length > 0;
			}
		}

		[CacheKey(false)]
		public bool IsCacheable = true;

		/// <summary>
		/// Filter sections by membership type.
		/// </summary>
		[CacheKey(false)]
		public List<SectionMembershipType> SectionMembershipType = new List<SectionMembershipType>();

		[CacheKey("SMID", Default=-1)]
		public int SectionMemberID = -1;

		[CacheKey(false)]
		public bool HasSectionMemberUserID
		{
			get { return SectionMemberID > -1; }
		}

		[CacheKey("EP")]
		public CacheableNameValueCollection ExtendedParameters = new CacheableNameValueCollection();

		[CacheKey(false)]
		public bool HasHubSectionID
		{
			get
			{
				return this.HubSectionID > 0;
			}
		}

		[CacheKey(false)]
		public bool HasSectionMembershipType
		{
			get
			{
				return this.SectionMembershipType != null && this.SectionMembershipType.Count > 0;
			}
		}

		[CacheKey(false)]
		public bool HasSectionNamePattern
		{
			get { return SectionNamePattern != null; }
		}

		public SectionQuery()
		{
		}

		/// <summary>
		/// Gets the cache key for this SectionQuery.
		/// </summary>
		public virtual string Key(int settingsID, ApplicationType appType)
		{
			return CacheKey.GetCacheKey(this, settingsID, appType);
		}

		/// <summary>
		/// Turns a simple pattern into a SQL LIKE pattern. Any literal % is removed first. A "^"
		/// makes the result start with %, a "$" makes it end with %, and "*" becomes %. With no
		/// wildcard left, the text is wrapped in % on both sides. Examples: "abc" gives "%abc%" and
		/// "a*c" gives "a%c".
		/// </summary>
		public static string RegexToLike(string text)
		{
			text = text.Replace("%", string.Empty);
			if (text.Contains("^"))
				text = string.Format("%{0}", text.Replace("^", string.Empty));
			if (text.Contains("$"))
				text = string.Format("{0}%", text.Replace("$", string.Empty));
			text = text.Replace("*", "%");
			if (!text.Contains("%"))
				text = string.Format("%{0}%", text);
			
			return text;
		}
	}

	#region Custom NameValueCollection.

	public class CacheableNameValueCollection : System.Collections.Specialized.NameValueCollection
	{
		/// <summary>
		/// Flattens the pairs into "key:value-key:value" for use in the cache key. The order
		/// follows the order in which keys were added.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder query = new System.Text.StringBuilder();
			foreach (string key in this.Keys)
			{
				if (query.Length > 0)
				{
					query.Append("-");
				}
				query.Append(key);
				query.Append(":");
				query.Append(this[key]);
			}

			return query.ToString();
		}
	}

	#endregion
}
