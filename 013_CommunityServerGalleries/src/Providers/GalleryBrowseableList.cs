/*
 * Exposes gallery groups, galleries, categories and pictures as a browseable tree. Nodes are
 * addressed by string keys whose first letter picks the kind of node. GetNode turns a key into a
 * container or item object, while GetPathToNode rebuilds the chain of ancestor keys with MakeID,
 * from the group down.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Providers
{
	public class GalleryBrowseableList : ApplicationBrowseableList
	{
		protected override ApplicationType ApplicationType
		{
			get {return ApplicationType.Gallery;}
		}

		public override string Name
		{
			get { return CommunityServer.Components.ResourceManager.GetString("photos"); }
		}

		/// <summary>
		/// Top level holds one container per group returned by GetGalleryGroups, each with no
		/// gallery or category set.
		/// </summary>
		public override List<IBrowseableListContainer> Containers
		{
			get
			{
				List<IBrowseableListContainer> containers = new List<IBrowseableListContainer>();

				List<Group> galleryGroups = Galleries.GetGalleryGroups(true, false, false);
				foreach(Group group in galleryGroups)
				{
					containers.Add(new GalleryBrowseableContainer(group, null, null, ""));
				}

				return containers;
			}
		}

		/// <summary>
		/// An empty key is the root and returns this list; an unknown first letter returns null.
		/// Malformed numbers make int.Parse throw.
		/// </summary>
		public override object GetNode(string listKey)
		{
			// base node, return instance
			if(listKey == "")
			{
				return this;
			}

			int id, parentId;
			PostCategory cat;
			Gallery gallery;
			GalleryPost post;
			Group group;

			string[] dataParts;
			string path;

			switch(listKey.Substring(0, 1))
			{
				case "C":	// cat
					// Each underscore part loses its first character. For example, a key shaped
					// like X12_X5_X3.7 yields category 12, gallery 5 and path "3.7".
					dataParts = listKey.Split('_');		
					id = int.Parse(dataParts[0].Substring(1));
					parentId = int.Parse(dataParts[1].Substring(1));
					path = dataParts[2].Substring(1);
					gallery = Galleries.GetGallery(parentId);
					// The category is looked up within the parent gallery's section.
					cat = PostCategories.GetCategory(id, gallery.SectionID);
					group = Galleries.GetGalleryGroup(gallery.GroupID, true, false);
					return new GalleryBrowseableContainer(group, gallery, cat, path) ;
				
				case "S":	// section
					id = int.Parse(listKey.Substring(1));
					gallery = Galleries.GetGallery(id);
					group = Galleries.GetGalleryGroup(gallery.GroupID, true, false);
					return new GalleryBrowseableContainer(group, gallery, null, "");

				case "G":	// gallery group
					id = int.Parse(listKey.Substring(1));
					group = Galleries.GetGalleryGroup(id, true, false);
					return new GalleryBrowseableContainer(group, null, null, "");

				case "P":	// picture
					// A picture key splits into the post ID and its path.
					dataParts = listKey.Split('_');
					id = int.Parse(dataParts[0].Substring(1));
					path = dataParts[1].Substring(1);
					post = GalleryPosts.GetPicture(id);
					return new GalleryBrowseableItem(post, path);
			}			

			return null;			
		}

		public override StringCollection GetPathToNode(string listKey)
		{
			StringCollection path = new StringCollection();
			if(listKey == "")
			{
				return path;
			}

			int id, parentId;
			PostCategory cat = null;
			Gallery gallery = null;
			GalleryPost post = null;
			Group group = null;
			string filepath = "";

			string[] dataParts;

			// Each case fills in whichever of group, gallery, category and post it can resolve;
			// the sections below emit them in tree order.
			switch(listKey.Substring(0, 1))
			{
				case "C":	// cat
					dataParts = listKey.Split('_');
					id = int.Parse(dataParts[0].Substring(1));
					parentId = int.Parse(dataParts[1].Substring(1));
					filepath = dataParts[2].Substring(1);
					gallery = Galleries.GetGallery(parentId);
					cat = PostCategories.GetCategory(id, gallery.SectionID);
					group = Galleries.GetGalleryGroup(gallery.GroupID, true, false);
					break;

				case "S":	// section
					id = int.Parse(listKey.Substring(1));
					gallery = Galleries.GetGallery(id);
					group = Galleries.GetGalleryGroup(gallery.GroupID, true, false);
					break;

				case "G":	// gallery group
					id = int.Parse(listKey.Substring(1));
					group = Galleries.GetGalleryGroup(id, true, false);
					break;

				case "P":	// picture
					dataParts = listKey.Split('_');
					id = int.Parse(dataParts[0].Substring(1));
					filepath = dataParts[2].Substring(1);
					post = GalleryPosts.GetPicture(id);
					// The owning gallery and group come from the post's SectionID.
					gallery = Galleries.GetGallery(post.SectionID);
					group = Galleries.GetGalleryGroup(gallery.GroupID, true, false);
					break;
			}
			
			// set gallery group in path if we have one
			if(group != null)
			{
				// The group entry carries -1 for every lower level.
				path.Add(MakeID(group.GroupID, -1, -1, -1, ""));
			}

			// set gallery in path if we have one
			if(gallery != null)
			{
				// Any case that sets gallery also sets group, so group is available here.
				path.Add(MakeID(group.GroupID, gallery.SectionID, -1, -1, ""));
			}

			// loop file path to get the ids
			if(!Globals.IsNullorEmpty(filepath))
			{
				// Each dotted segment is a category ID, emitted with the prefix of the segments
				// before it. For "3.7", it adds category 3 with path "" and then 7 with "3";
				// filepath ends as "3.7" for the entries below.
				string[] pathParts = filepath.Split('.');
				filepath = "";
				for(int i=0; i<pathParts.Length; i++)
				{
					path.Add(MakeID(group.GroupID, gallery.SectionID, int.Parse(pathParts[i]), -1, filepath));
					// add to filepath so what we send leading up to it
					if(i > 0) filepath += ".";
					filepath += pathParts[i];
				}
			}

			// set cat in path if we have one
			if(cat != null)
			{
				// The category and post entries come last and carry the full folder path.
				path.Add(MakeID(group.GroupID, gallery.SectionID, cat.CategoryID, -1, filepath));
			}

			// set post in path if we have one
			if(post != null)
			{
				path.Add(MakeID(group.GroupID, gallery.SectionID, -1, post.PostID, filepath));
			}

			return path;
		}
	}
}
