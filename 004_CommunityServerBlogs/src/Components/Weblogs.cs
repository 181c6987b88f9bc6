using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Finding, adding and updating blogs: sections of the Weblog application, loaded through the
	/// platform's section queries (Sections.GetSections: cached per query and site).
	/// </summary>
	public static class Weblogs
	{
		#region Add / update

		public static int Add(Weblog weblog)
		{
			weblog.ApplicationType = ApplicationType.Weblog;
			int id = Sections.AddSection(weblog);
			Sections.RemoveSectionQueryResultsFromCache(ApplicationType.Weblog);
			return id;
		}

		public static void Update(Weblog weblog)
		{
			Sections.UpdateSection(weblog);
			ExpireCache(weblog);
		}

		public static void Delete(Weblog weblog)
		{
			Sections.DeleteSection(weblog);
			ExpireCache(weblog);
		}

		/// <summary>
		/// Drops the cached copy of the blog and the cached blog lists.
		/// </summary>
		public static void ExpireCache(Weblog weblog)
		{
			Sections.RemoveSectionFromCache(weblog);
			Sections.RemoveSectionQueryResultsFromCache(ApplicationType.Weblog);
		}

		/// <summary>
		/// Makes a folder named after the blog's key in the site root with a default.aspx that sends
		/// visitors on to the blog, so /key/ works on servers that map only real folders.
		/// </summary>
		public static void CreateBlogDirectory(Weblog weblog)
		{
			string folder = System.Web.Hosting.HostingEnvironment.MapPath("~/" + weblog.ApplicationKey);
			if (!Directory.Exists(folder))
				Directory.CreateDirectory(folder);

			string page = Path.Combine(folder, "default.aspx");
			if (!File.Exists(page))
				File.WriteAllText(page, string.Format("<%@ Page Language=\"C#\" %><% Response.Redirect(\"{0}\"); %>", weblog.Url));
		}

		/// <summary>Job entry (RecentContentJob): refreshes the recent-content lists of a site.</summary>
		public static void UpdateRecentContent(int settingsID)
		{
			WeblogDataProvider.Instance().UpdateRecentContent(settingsID);
		}

		#endregion

		#region Lists

		public static PagedSet<Weblog> GetWeblogs(SectionQuery query, CSContext csContext, bool cacheable, bool flush)
		{
			query.ApplicationType = ApplicationType.Weblog;
			SectionSet sections = Sections.GetSections(query, csContext, cacheable, flush);
			return new PagedSet<Weblog>(query.PageIndex, query.PageSize, sections.TotalRecords, sections.SectionList);
		}

		/// <summary>The permission to write in a blog (the control panel's blog pages require it).</summary>
		public const Permission PermissionWriteID = Permission.Post;

		/// <summary>The blogs of the group, as GetWeblogs gives them.</summary>
		public static List<Section> GetWeblogsByGroupID(int groupID, bool cacheable, bool ignorePermissions, bool flush)
		{
			List<Section> sections = new List<Section>();
			foreach (Weblog weblog in GetWeblogs(cacheable, ignorePermissions, flush).Items)
			{
				if (weblog.GroupID == groupID)
					sections.Add(weblog);
			}
			return sections;
		}

		/// <summary>All blogs of the site (one page); those the current user may view unless ignorePermissions.</summary>
		public static PagedSet<Weblog> GetWeblogs(bool cacheable, bool ignorePermissions, bool flush)
		{
			SectionQuery query = new SectionQuery();
			query.PageIndex = 0;
			query.PageSize = int.MaxValue;
			query.IgnorePermissions = ignorePermissions;
			query.RequireSectionIsActive = !ignorePermissions;
			return GetWeblogs(query, CSContext.Current, cacheable, flush);
		}

		/// <summary>The blogs on which the user holds the permission, in their order.</summary>
		public static Collection<Weblog> FilterByAccessControl(Collection<Weblog> weblogs, Permission permission, User user)
		{
			Collection<Weblog> filtered = new Collection<Weblog>();
			foreach (Weblog weblog in weblogs)
			{
				if (Permissions.ValidatePermissions(weblog, permission, user))
					filtered.Add(weblog);
			}
			return filtered;
		}

		#endregion

		#region One blog

		public static Weblog GetWeblog(int sectionID)
		{
			return GetWeblog(sectionID, true);
		}

		public static Weblog GetWeblog(int sectionID, bool cacheable)
		{
			return GetWeblog(sectionID, cacheable, false);
		}

		public static Weblog GetWeblog(int sectionID, bool cacheable, bool ignorePermissions)
		{
			return GetWeblog(sectionID, cacheable, ignorePermissions, false);
		}

		/// <summary>
		/// The blog with the id; when it is not found (or not visible) and allowNullReturn is false,
		/// an anonymous web user is sent to the login page, anyone else gets SectionNotFound.
		/// </summary>
		public static Weblog GetWeblog(int sectionID, bool cacheable, bool ignorePermissions, bool allowNullReturn)
		{
			SectionQuery query = SingleQuery(ignorePermissions);
			query.SectionID = sectionID;
			return Find(query, cacheable, allowNullReturn, sectionID.ToString());
		}

		public static Weblog GetWeblog(string applicationKey)
		{
			return GetWeblog(applicationKey, true);
		}

		public static Weblog GetWeblog(string applicationKey, bool cacheable)
		{
			return GetWeblog(applicationKey, cacheable, false);
		}

		public static Weblog GetWeblog(string applicationKey, bool cacheable, bool ignorePermissions)
		{
			return GetWeblog(applicationKey, cacheable, ignorePermissions, false);
		}

		public static Weblog GetWeblog(string applicationKey, bool cacheable, bool ignorePermissions, bool allowNullReturn)
		{
			if (Globals.IsNullorEmpty(applicationKey))
				return Find(null, cacheable, allowNullReturn, applicationKey);
			SectionQuery query = SingleQuery(ignorePermissions);
			query.ApplicationKey = applicationKey;
			return Find(query, cacheable, allowNullReturn, applicationKey);
		}

		public static bool Exists(string applicationKey)
		{
			return Exists(applicationKey, -1);
		}

		/// <summary>Whether another blog (not currentSectionID; -1 = none) already uses the key.</summary>
		public static bool Exists(string applicationKey, int currentSectionID)
		{
			Weblog weblog = GetWeblog(applicationKey, false, true, true);
			return weblog != null && weblog.SectionID != currentSectionID;
		}

		private static SectionQuery SingleQuery(bool ignorePermissions)
		{
			SectionQuery query = new SectionQuery();
			query.PageIndex = 0;
			query.PageSize = 1;
			query.IgnorePermissions = ignorePermissions;
			query.IgnoreLanguageFilter = true;
			query.RequireSectionIsActive = false;
			return query;
		}

		private static Weblog Find(SectionQuery query, bool cacheable, bool allowNullReturn, string what)
		{
			CSContext csContext = CSContext.Current;
			if (query != null)
			{
				PagedSet<Weblog> found = GetWeblogs(query, csContext, cacheable, false);
				if (found.Items.Count > 0)
					return found.Items[0];
			}

			if (!allowNullReturn)
			{
				if (csContext.User != null && csContext.User.IsAnonymous && csContext.Context != null)
				{
					csContext.Context.Response.Redirect(SiteUrls.Instance().Login, true);
					return null;
				}
				throw new CSException(CSExceptionType.SectionNotFound, "Weblog not found: " + what);
			}
			return null;
		}

		#endregion
	}
}
