using System;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// The hub objects of the current request (its hub, group, page and the user's membership),
	/// read from the query string ("SectionID" or "App", "GroupID", "PostID"/"PageName") on first use.
	/// </summary>
	public class HubsContext : IApplicationContext
	{
		public static readonly ApplicationType ApplicationType = CommunityServer.Components.ApplicationType.Hub;

		private CSContext _csContext;
		private Hub _hub;
		private Group _group;
		private HubPage _page;
		private SectionMembership _membership;

		public HubsContext(CSContext csContext)
		{
			_csContext = csContext;
		}

		/// <summary>
		/// The theme of the hub being shown, once the URL rewriting has looked it up.
		/// </summary>
		public string HubTheme { get; set; }

		public Hub CurrentHub
		{
			get
			{
				if (_hub == null)
				{
					int hubID = _csContext.GetIntFromQueryString("SectionID", -1);
					if (hubID > 0)
					{
						_hub = Hubs.GetHub(hubID, true, _csContext.User.IsGroupAdministrator, true);
					}
					else
					{
						string hubKey = _csContext.QueryString["App"];
						if (!string.IsNullOrEmpty(hubKey))
							_hub = Hubs.GetHub(hubKey, true, _csContext.User.IsGroupAdministrator, true);
					}
				}
				return _hub;
			}
		}

		/// <summary>
		/// The hub group named by "GroupID", else the group of the current hub.
		/// </summary>
		public Group CurrentGroup
		{
			get
			{
				if (_group == null)
				{
					int groupID = _csContext.GetIntFromQueryString("GroupID", -1);
					if (groupID <= 0 && CurrentHub != null)
						groupID = CurrentHub.GroupID;
					if (groupID > 0)
						_group = HubGroups.GetHubGroup(groupID, true, _csContext.User.IsGroupAdministrator);
				}
				return _group;
			}
		}

		/// <summary>
		/// The page of the current hub named by "PostID" or "PageName".
		/// </summary>
		public HubPage CurrentHubPage
		{
			get
			{
				if (_page == null && CurrentHub != null)
				{
					int postID = _csContext.GetIntFromQueryString("PostID", -1);
					string pageName = _csContext.QueryString["PageName"];
					HubApplication application = ApplicationSet.Applications[ApplicationType.Hub] as HubApplication;
					if (application != null)
					{
						if (postID > 0)
							_page = application.GetPost(postID) as HubPage;
						else if (!string.IsNullOrEmpty(pageName))
							_page = application.GetPost(pageName, CurrentHub.SectionID) as HubPage;
					}
				}
				return _page;
			}
		}

		/// <summary>
		/// The current user's membership of the current hub (null for guests and non-members).
		/// </summary>
		public SectionMembership CurrentSectionMembership
		{
			get
			{
				if (_membership == null && CurrentHub != null && !_csContext.User.IsAnonymous)
				{
					foreach (SectionMembership m in CurrentHub.SectionMembership)
					{
						if (m.UserID == _csContext.User.UserID)
						{
							_membership = m;
							break;
						}
					}
				}
				return _membership;
			}
		}

		public T GetCurrent<T>() where T : class
		{
			Type type = typeof(T);
			T obj;

			if (Globals.MayBeType(typeof(HubPage), type))
			{
				obj = CurrentHubPage as T;
				if (obj != null) return obj;
			}

			if (Globals.MayBeType(typeof(Hub), type))
			{
				obj = CurrentHub as T;
				if (obj != null) return obj;
			}

			if (Globals.MayBeType(typeof(Group), type))
			{
				obj = CurrentGroup as T;
				if (obj != null) return obj;
			}

			if (Globals.MayBeType(typeof(SectionMembership), type))
			{
				obj = CurrentSectionMembership as T;
				if (obj != null) return obj;
			}

			if (CurrentHub != null && CurrentHub.GetCurrentRelated<T>(out obj))
				return obj;

			return null;
		}
	}
}
