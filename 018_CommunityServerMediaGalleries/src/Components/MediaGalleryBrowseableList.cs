/*
 * Exposes media galleries as a browsable tree of gallery groups, galleries, categories and posts.
 * Node keys are strings whose first character picks the level: "G" group, "S" gallery section, "C"
 * category and "P" post, with IDs parsed from the text after it. GetNode turns a key into a
 * container or item object, and GetPathToNode lists the keys of each level above and including the
 * node through the base class's MakeID. The hub subclass limits the tree to the gallery of the hub
 * on the current page and starts paths at the gallery instead of the group.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Web.UI;
using CommunityServer.Hubs.Components;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Controls;

namespace CommunityServer.MediaGalleries.Components
{
	public class MediaGalleryBrowseableList : ApplicationBrowseableList
	{
		public override string Name
		{
			get { return ResourceManager.GetString("media"); }
		}

		/// <summary>
		/// Builds one top-level container per gallery group, each with no gallery or category
		/// selected.
		/// </summary>
		public override List<IBrowseableListContainer> Containers
		{
			get
			{
				List<IBrowseableListContainer> containers = new List<IBrowseableListContainer>();

				List<Group> groups = MediaGalleries.GetMediaGalleryGroups(true, false, false);
				foreach (Group group in groups)
				{
					containers.Add(new MediaGalleryBrowseableContainer(group, null, null));
				}

				return containers;
			}
		}

		public override object GetNode(string listKey)
		{
			// An empty key is the root, represented by the list itself.
			if (listKey == "")
				return this;

			// Category keys have two parts split on '_': the first part after "C" is the category
			// ID, and the second part with its first character dropped is the gallery's section
			// ID.
			if (listKey.Substring(0, 1) == "C")
			{
				string[] keyParts = listKey.Split(new char[] {'_'});

				int postCategoryID = Int32.Parse(keyParts[0].Substring(1));
				int sectionID = Int32.Parse(keyParts[1].Substring(1));
				MediaGallery mg = MediaGalleries.GetMediaGallery(sectionID);
				Group group = MediaGalleries.GetMediaGalleryGroup(mg.GroupID, true, false);
				PostCategory category = PostCategories.GetCategory(postCategoryID, mg.SectionID);

				return new MediaGalleryBrowseableContainer(group, mg, category);
			}
			if (listKey.Substring(0, 1) == "S")
			{
				int sectionID = Int32.Parse(listKey.Substring(1));
				MediaGallery mg = MediaGalleries.GetMediaGallery(sectionID);
				Group group = MediaGalleries.GetMediaGalleryGroup(mg.GroupID, true, false);
				return new MediaGalleryBrowseableContainer(group, mg, null);
			}
			// For example "G3" parses to group 3 and returns a container with no gallery or
			// category.
			if (listKey.Substring(0, 1) == "G")
			{
				int groupID = Int32.Parse(listKey.Substring(1));
				Group group = MediaGalleries.GetMediaGalleryGroup(groupID, true, false);
				return new MediaGalleryBrowseableContainer(group, null, null);
			}
			// Post keys carry the post ID after "P" in the first part and a title in the second
			// part after its first character; the title is passed through, not looked up.
			if (listKey.Substring(0, 1) == "P")
			{
				string[] keyParts = listKey.Split(new char[] { '_' });

				int postID = Int32.Parse(keyParts[0].Substring(1));
				string postTitle = keyParts[1].Substring(1);

				MediaGalleryPost post = MediaGalleryPosts.GetMediaGalleryPost(postID);
				return new MediaGalleryBrowseableItem(post, postTitle);
			}
			// Any other leading character yields null.
			return null;
		}

		public override StringCollection GetPathToNode(string listKey)
		{
			StringCollection sc = new StringCollection();

			// The root has an empty path.
			if (listKey == "")
				return sc;

			// These stay null unless the key's level sets them, and the null checks below decide
			// how deep the path goes.
			int postCategoryID, sectionID;
			PostCategory pc = null;
			MediaGallery mg = null;
			Group group = null;
			MediaGalleryPost post = null;
			string[] keyParts;
			string postTitle = "";

			if (listKey.Substring(0, 1) == "C")
			{
				keyParts = listKey.Split(new char[] { '_' });

				postCategoryID = Int32.Parse(keyParts[0].Substring(1));
				sectionID = Int32.Parse(keyParts[1].Substring(1));
				mg = MediaGalleries.GetMediaGallery(sectionID);
				group = MediaGalleries.GetMediaGalleryGroup(mg.GroupID, true, false);
				pc = PostCategories.GetCategory(postCategoryID, mg.SectionID);
			}
			else if (listKey.Substring(0, 1) == "S")
			{
				sectionID = Int32.Parse(listKey.Substring(1));
				mg = MediaGalleries.GetMediaGallery(sectionID);
				group = MediaGalleries.GetMediaGalleryGroup(mg.GroupID, true, false);
			}
			else if (listKey.Substring(0, 1) == "G")
			{
				Int32 groupID = Int32.Parse(listKey.Substring(1));
				group = MediaGalleries.GetMediaGalleryGroup(groupID, true, false);
			}
			else if (listKey.Substring(0, 1) == "P")
			{
				keyParts = listKey.Split(new char[] { '_' });

				postCategoryID = Int32.Parse(keyParts[0].Substring(1));
				postTitle = keyParts[1].Substring(1);
				post = MediaGalleryPosts.GetMediaGalleryPost(postCategoryID);
				mg = MediaGalleries.GetMediaGallery(post.SectionID);
				group = MediaGalleries.GetMediaGalleryGroup(mg.GroupID, true, false);
			}

			// Entries go from the top down, with -1 marking unused levels: for "S12" in group 3
			// the path is MakeID(3,-1,-1,-1,"") followed by MakeID(3,12,-1,-1,"").
			if (group != null)
			{
				sc.Add(MakeID(group.GroupID, -1, -1, -1, ""));
				if (mg != null)
				{
					sc.Add(MakeID(group.GroupID, mg.SectionID, -1, -1, ""));
					if (pc != null)
					{
						sc.Add(MakeID(group.GroupID, mg.SectionID, pc.CategoryID, -1, ""));
					}
					// A post entry carries the title parsed from the key and no category, even if
					// the post has one.
					if (post != null)
					{
						sc.Add(MakeID(group.GroupID, mg.SectionID, -1, post.PostID, postTitle));
					}
				}
			}

			return sc;
		}

		protected override ApplicationType ApplicationType
		{
			get { return ApplicationType.MediaGallery; }
		}
	}

	/// <summary>
	/// Hub-scoped variant that shows only the media gallery attached to the hub of the current
	/// page, using hub groups instead of gallery groups.
	/// </summary>
	public class HubMediaGalleryBrowseableList : MediaGalleryBrowseableList
	{
		public override string Name
		{
            get
            {
                MediaGallery sg = GetCurrentMediaGallery();
                if (sg != null)
                    return String.Format(ResourceManager.GetString("MediaGalleries_HubBrowseableList_Name", "MediaGallery.xml"), sg.Hub.Name);
                
                // Falls back to "???" as the hub name when there is no current gallery.
                return String.Format(ResourceManager.GetString("MediaGalleries_HubBrowseableList_Name", "MediaGallery.xml"), "???");
            }
		}

		public override bool Enabled
		{
			get
			{
				// The list is turned off on pages with no accessible hub gallery, whatever the
				// base setting says.
				if (GetCurrentMediaGallery() == null)
					return false;

				return base.Enabled;
			}
		}

		/// <summary>
		/// Returns null unless there is an HTTP context whose handler is a Page, that page resolves
		/// a current hub, and the current user has Section_View on it; otherwise returns the hub's
		/// MediaGallery sub-application container.
		/// </summary>
		public static MediaGallery GetCurrentMediaGallery()
		{
			CSContext context = CSContext.Current;
			if (context.Context != null)
			{
				Page page = context.Context.Handler as Page;
				if (page != null)
				{
					Hub currentHub = MediaGalleryControlUtility.Instance().GetCurrentHub(page);

					if (currentHub != null && Permissions.ValidatePermissions(currentHub, Permission.Section_View, context.User))
						return currentHub.GetSubApplicationContainer(ApplicationType.MediaGallery, true) as MediaGallery;
				}
			}
			return null;
		}

		public override List<IBrowseableListContainer> Containers
		{
			get
			{
				List<IBrowseableListContainer> containers = new List<IBrowseableListContainer>();
				MediaGallery sg = GetCurrentMediaGallery();

				if (sg != null)
				{
					// At most one container: the current hub's group with its gallery selected.
					containers.Add(new MediaGalleryBrowseableContainer(HubGroups.GetHubGroup(sg.Hub.GroupID, true, false), sg, null));
				}

				return containers;
			}
		}

		/// <summary>
		/// Group ("G") keys are not handled here and fall through to null, since the hub list has
		/// no group level.
		/// </summary>
		public override object GetNode(string listKey)
		{
			if (listKey == "")
				return this;

			if (listKey.Substring(0, 1) == "C")
			{
				string[] keyParts = listKey.Split(new char[] { '_' });

				int postCategoryID = Int32.Parse(keyParts[0].Substring(1));
				int sectionID = Int32.Parse(keyParts[1].Substring(1));
				MediaGallery mg = MediaGalleries.GetMediaGallery(sectionID);
				Group group = HubGroups.GetHubGroup(mg.GroupID, true, false);
				PostCategory category = PostCategories.GetCategory(postCategoryID, mg.SectionID);

				return new MediaGalleryBrowseableContainer(group, mg, category);
			}
			if (listKey.Substring(0, 1) == "S")
			{
				int sectionID = Int32.Parse(listKey.Substring(1));
				MediaGallery mg = MediaGalleries.GetMediaGallery(sectionID);
				Group group = HubGroups.GetHubGroup(mg.GroupID, true, false);
				return new MediaGalleryBrowseableContainer(group, mg, null);
			}
			if (listKey.Substring(0, 1) == "P")
			{
				string[] keyParts = listKey.Split(new char[] { '_' });

				int postID = Int32.Parse(keyParts[0].Substring(1));
				string postTitle = keyParts[1].Substring(1);

				MediaGalleryPost post = MediaGalleryPosts.GetMediaGalleryPost(postID);
				return new MediaGalleryBrowseableItem(post, postTitle);
			}
			return null;
		}

		public override StringCollection GetPathToNode(string listKey)
		{
			StringCollection sc = new StringCollection();

			if (listKey == "")
				return sc;

			int postCategoryID, sectionID;
			PostCategory pc = null;
			MediaGallery mg = null;
			Group group = null;
			MediaGalleryPost post = null;
			string[] keyParts;
			string postTitle = "";

			if (listKey.Substring(0, 1) == "C")
			{
				keyParts = listKey.Split(new char[] { '_' });

				postCategoryID = Int32.Parse(keyParts[0].Substring(1));
				sectionID = Int32.Parse(keyParts[1].Substring(1));
				mg = MediaGalleries.GetMediaGallery(sectionID);
				group = HubGroups.GetHubGroup(mg.GroupID, true, false);
				pc = PostCategories.GetCategory(postCategoryID, mg.SectionID);
			}
			else if (listKey.Substring(0, 1) == "S")
			{
				sectionID = Int32.Parse(listKey.Substring(1));
				mg = MediaGalleries.GetMediaGallery(sectionID);
				group = HubGroups.GetHubGroup(mg.GroupID, true, false);
			}
			else if (listKey.Substring(0, 1) == "P")
			{
				keyParts = listKey.Split(new char[] { '_' });

				postCategoryID = Int32.Parse(keyParts[0].Substring(1));
				postTitle = keyParts[1].Substring(1);
				post = MediaGalleryPosts.GetMediaGalleryPost(postCategoryID);
				mg = MediaGalleries.GetMediaGallery(post.SectionID);
				group = HubGroups.GetHubGroup(mg.GroupID, true, false);
			}

			// Both group and gallery are required, and the path starts at the gallery level with
			// no separate group entry, so "S12" yields one entry.
			if (group != null && mg != null)
			{
				sc.Add(MakeID(group.GroupID, mg.SectionID, -1, -1, ""));
				if (pc != null)
				{
					sc.Add(MakeID(group.GroupID, mg.SectionID, pc.CategoryID, -1, ""));
				}
				if (post != null)
				{
					sc.Add(MakeID(group.GroupID, mg.SectionID, -1, post.PostID, postTitle));
				}
			}

			return sc;
		}
	}
}
