/*
 * Maps blog groups between the platform's Group objects and their web-service serialized forms.
 * Every GetBlogGroupInfo overload funnels into the group-id version. That version stamps an id and
 * endpoint onto an object the caller supplies, so a richer serialized subclass can be filled by
 * passing one in. GetBlogGroup adds name and description on top, and GetBlogGroups does that for
 * each group the lookup returns. PopulateGroupFromBlogGroup copies the other way, from a
 * serialized group onto a Group.
 */
namespace CommunityServer.WebServices.Services.Blogs
{
	using System.Collections.Generic;
	using System.Web;
	using System.Web.SessionState;
	using System.Xml.XPath;
	using CommunityServer.Blogs.Components;
	using CommunityServer.Components;
	using CommunityServer.WebServices;

	public class BlogGroups
	{
		/// <summary>
		/// Only static members are declared, so the private constructor keeps the class from being
		/// instantiated.
		/// </summary>
		private BlogGroups()
		{
		}

		public static CommunityServer.WebServices.Serialization.Blogs.BlogGroupInfoSerialized GetBlogGroupInfo (Group csGroup)
		{
			return GetBlogGroupInfo(csGroup, new CommunityServer.WebServices.Serialization.Blogs.BlogGroupInfoSerialized());
		}

		public static CommunityServer.WebServices.Serialization.Blogs.BlogGroupInfoSerialized GetBlogGroupInfo (Weblog csWeblog)
		{
			return GetBlogGroupInfo(csWeblog, new CommunityServer.WebServices.Serialization.Blogs.BlogGroupInfoSerialized());
		}

		public static CommunityServer.WebServices.Serialization.Blogs.BlogGroupInfoSerialized GetBlogGroupInfo(Weblog csWeblog, Serialization.Blogs.BlogGroupInfoSerialized info)
		{
			return GetBlogGroupInfo(csWeblog.GroupID, info);
		}

		public static CommunityServer.WebServices.Serialization.Blogs.BlogGroupInfoSerialized GetBlogGroupInfo(Group csGroup, Serialization.Blogs.BlogGroupInfoSerialized info)
		{
			return GetBlogGroupInfo(csGroup.GroupID, info);
		}

		/// <summary>
		/// The passed info object is filled in place and returned, so the caller gets back its own
		/// instance, possibly a subclass, with Id set and an Endpoint built from the current site
		/// URL and passed through Globals.FullPath.
		/// </summary>
		public static CommunityServer.WebServices.Serialization.Blogs.BlogGroupInfoSerialized GetBlogGroupInfo(int groupId, Serialization.Blogs.BlogGroupInfoSerialized info)
		{
			Serialization.Common.ServiceUrls urls = new CommunityServer.WebServices.Serialization.Common.ServiceUrls(CSContext.Current.FullSiteUrl);
			info.Id = groupId;
			info.Endpoint = Globals.FullPath(urls.BlogGroupUrl(groupId));

			return info;
		}

		public static CommunityServer.WebServices.Serialization.Blogs.BlogGroupSerialized GetBlogGroup (Group csGroup)
		{
			// Passing a BlogGroupSerialized as the info object is what lets this cast succeed: the
			// same instance comes back from GetBlogGroupInfo with Id and Endpoint already set.
			CommunityServer.WebServices.Serialization.Blogs.BlogGroupSerialized wsGroup = (CommunityServer.WebServices.Serialization.Blogs.BlogGroupSerialized)GetBlogGroupInfo(csGroup, new CommunityServer.WebServices.Serialization.Blogs.BlogGroupSerialized());
			wsGroup.Description = csGroup.Description;
			wsGroup.Name = csGroup.Name;
			return wsGroup;
		}

		public static CommunityServer.WebServices.Serialization.Blogs.BlogGroupSerialized GetBlogGroup (int id)
		{
			// Any exception is swallowed and null returned; a null group from the lookup also ends
			// here, since reading its GroupID throws.
			try
			{
				Group csGroup = WeblogGroups.GetWeblogGroup (id, true, CSContext.Current.User.IsBlogAdministrator);
				return GetBlogGroup(csGroup);
			}
			catch
			{
			}
			return null;
		}

		public static CommunityServer.WebServices.Serialization.Blogs.BlogGroupListSerialized GetBlogGroups ()
		{
			List<Group> groups = WeblogGroups.GetWeblogGroups (true, CSContext.Current.User.IsBlogAdministrator, false);
			CommunityServer.WebServices.Serialization.Blogs.BlogGroupListSerialized wsGroups = new CommunityServer.WebServices.Serialization.Blogs.BlogGroupListSerialized();
			foreach(Group blogGroup in groups)
			{
				wsGroups.Add(GetBlogGroup (blogGroup));
			}
			return wsGroups;
		}


		/// <summary>
		/// Only name, id and description are copied, the application type is forced to BlogGroup
		/// whatever it was, and the same Group instance is returned.
		/// </summary>
		public static Group PopulateGroupFromBlogGroup (Group csGroup, CommunityServer.WebServices.Serialization.Blogs.BlogGroupSerialized blogGroup)
		{
			csGroup.Name = blogGroup.Name;
			csGroup.GroupID = blogGroup.Id;
			csGroup.ApplicationType = ApplicationType.BlogGroup;
			csGroup.Description = blogGroup.Description;
			return csGroup;
		}

	}
}
