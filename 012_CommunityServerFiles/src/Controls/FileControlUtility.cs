using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Files.Components;
using Group = CommunityServer.Components.Group;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// Finds the file gallery's folder, entry, comment or group for a control by walking its data
	/// containers outward, then falling back to the page.
	/// </summary>
	public class FileControlUtility : CSControlUtility
	{
		private static readonly FileControlUtility _fileControlUtility = new FileControlUtility();

		protected FileControlUtility()
		{
		}

		public static FileControlUtility Instance()
		{
			return _fileControlUtility;
		}

		/// <summary>The nearest entry; a search result of the file gallery is loaded as its entry.</summary>
		public virtual Entry GetCurrentEntry(Control currentControl)
		{
			DataContainer container = GetParentDataContainer(currentControl);
			while (container != null)
			{
				if (container.Get<Entry>() != null)
					return container.Get<Entry>();
				IndexPost indexPost = container.Get<IndexPost>();
				if (indexPost != null && indexPost.ApplicationType == ApplicationType.FileGallery)
					return Entries.GetEntry(indexPost.PostID);
				container = GetParentDataContainer(container.Control);
			}
			return GetPageContext(currentControl.Page).GetCurrent<Post>() as Entry;
		}

		public virtual EntryComment GetCurrentEntryComment(Control currentControl)
		{
			return GetCurrent<EntryComment>(currentControl);
		}

		/// <summary>
		/// The nearest folder, or the folder of the nearest entry, comment or tag; else the page's
		/// section when it is a folder.
		/// </summary>
		public virtual Folder GetCurrentFolder(Control currentControl)
		{
			DataContainer container = GetParentDataContainer(currentControl);
			while (container != null)
			{
				if (container.Get<Folder>() != null)
					return container.Get<Folder>();
				Post post = (Post)container.Get<Entry>() ?? container.Get<EntryComment>();
				if (post != null)
					return post.Section as Folder ?? Folders.GetFolder(post.SectionID);
				PostCategory category = container.Get<PostCategory>();
				if (category != null)
					return Folders.GetFolder(category.SectionID);
				container = GetParentDataContainer(container.Control);
			}
			return GetPageContext(currentControl.Page).GetCurrent<Section>() as Folder;
		}

		/// <summary>The nearest file gallery group, or the group of the nearest folder.</summary>
		public override Group GetCurrentGroup(Control currentControl)
		{
			DataContainer container = GetParentDataContainer(currentControl);
			while (container != null)
			{
				Group group = container.Get<Group>();
				if (group != null && group.ApplicationType == ApplicationType.FileGallery)
					return group;
				Folder folder = container.Get<Folder>();
				if (folder != null)
					return Folders.GetFolderGroup(folder.GroupID, true, false);
				container = GetParentDataContainer(container.Control);
			}
			Group pageGroup = GetPageContext(currentControl.Page).GetCurrent<Group>();
			return pageGroup != null && pageGroup.ApplicationType == ApplicationType.FileGallery ? pageGroup : null;
		}
	}
}
