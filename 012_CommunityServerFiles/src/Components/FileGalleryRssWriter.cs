using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// The feed of a folder: one item per entry, linking to the entry's page, with its file as
	/// enclosure and its tags as categories.
	/// </summary>
	public class FileGalleryRssWriter : BaseRssWriter
	{
		public FileGalleryRssWriter(List<Post> posts, Folder folder, string baseUrl)
			: base(posts, folder, baseUrl)
		{
		}

		protected Folder CurrentFolder
		{
			get { return this.CurrentSection as Folder; }
		}

		protected override void PostBody(Post p)
		{
			WriteElementString("description", p.FormattedBody);
		}

		/// <summary>A remote file keeps its own address; a stored one is downloaded from the entry.</summary>
		protected override string EnclosureUrl(PostAttachment pa)
		{
			if (pa.IsRemote)
				return pa.FileName;
			return FormatUrl(FileGalleryUrls.Instance().Download(CurrentFolder.ApplicationKey, pa.PostID));
		}

		protected override string BuildLink(Post p)
		{
			return FileGalleryUrls.Instance().ViewEntry(CurrentFolder.ApplicationKey, p.PostID);
		}

		protected override void WriteItem(Post p)
		{
			base.WriteItem(p);
			Entry entry = p as Entry;
			if (entry != null && entry.HasCategories)
			{
				foreach (PostCategory pc in Entries.GetEntryCategories(entry))
				{
					WriteStartElement("category");
					WriteAttributeString("domain", FormatUrl(FileGalleryUrls.Instance().TagsBrowser(CurrentFolder.ApplicationKey, new string[] { pc.Name })));
					WriteString(pc.Name);
					WriteEndElement();
				}
			}
		}

		protected override void WriteChannel()
		{
			base.BuildChannel(FileGalleryUrls.Instance().ViewFolder(CurrentFolder.ApplicationKey), CurrentFolder.Description, CurrentFolder.DefaultLanguage);
		}
	}
}
