/*
 * Creates a blog for a newly created user when automatic blog creation is enabled. Init hooks the
 * application's post-user-update event. The handler ignores null users and non-create events,
 * derives an application key from the username, and gives up if the key is empty or already taken.
 * The blog's group is the configured default, else the first group returned, and no blog is made
 * if neither is positive.
 */
using System.Collections.Generic;
using System.Xml;

using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	public class AutoBlogCreate : ICSModule
	{
		public AutoBlogCreate()
		{
		}

		public void Init (CSApplication csa, XmlNode node)
		{
			csa.PostUserUpdate += new CSUserEventHandler (csa_PostUserUpdate);
		}

		private void csa_PostUserUpdate(User user, CSEventArgs e)
		{
			if (user != null && e.State == ObjectState.Create)
			{
				WeblogConfiguration config = WeblogConfiguration.Instance();

				if (config.EnableAutoCreate)
				{
					string applicationKey;
					Globals.ValidateApplicationKey(user.Username, out applicationKey);
					if (Globals.IsNullorEmpty(applicationKey))
					{
						return;
					}
					if (Weblogs.Exists(applicationKey))
					{
						return;
					}

					Weblog weblog = new Weblog();
					weblog.ApplicationKey = applicationKey;
					int groupID = config.DefaultGroupID;
					if (groupID <= 0)
					{
						List<Group> groups = WeblogGroups.GetWeblogGroups(true, false, false);
						if (groups.Count > 0)
						{
							groupID = groups[0].GroupID;
						}
					}
					if (groupID <= 0)
					{
						return;
					}
					weblog.GroupID = groupID;
					weblog.Name = user.Username;
					weblog.IsActive = true;
					weblog.SettingsID = CSContext.Current.SiteSettings.SettingsID;
					weblog.ApplicationType = ApplicationType.Weblog;

					weblog.AddOwner(user.Username);
					weblog.IsSearchable = true;
					weblog.EnableAggBugs = true;
					weblog.IsCommunityAggregated = true;

					// Add returns the new blog's section ID, which is stored back on the weblog;
					// the user's profile blog URL is set only if it is empty.
					weblog.SectionID = Weblogs.Add(weblog);
					if (Globals.IsNullorEmpty(user.Profile.WebLog))
					{
						user.Profile.WebLog = Globals.FullPath(weblog.Url);
					}

					if (config.CreateBlogDirectories)
					{
					    Weblogs.CreateBlogDirectory(weblog);
					}
				}
			}
		}
	}
}
