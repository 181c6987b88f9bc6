/*
 * Shared RSS writer for media gallery feeds that fills in the gallery parts of the base writer. It
 * writes each item's formatted body as its description, builds links from the gallery's
 * application key and the post ID, and names authors by display name. After the base item output,
 * it calls the subclass's AddCategoriesToWriter for each item.
 */
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
  public abstract class BaseMediaGalleryRssWriter : BaseRssWriter
  {
	public BaseMediaGalleryRssWriter(List<Post> posts, Section s, string baseUrl)
	  : base(posts, s, baseUrl)
	{
	}

	protected abstract void AddCategoriesToWriter(Post p);

	protected override void PostBody(Post p)
	{
		WriteElementString("description", p.FormattedBody);
	}

	protected override string EnclosureUrl(PostAttachment pa)
	{
	  // Remote attachments use their stored file name as the URL, while local ones pass their Url
	  // through FormatUrl.
	  if(pa.IsRemote)
		return pa.FileName;
	  else
		return this.FormatUrl(pa.Url);
	}

	protected MediaGallery CurrentMediaGallery
	{
	  // The writer's section is cast here, so a section of any other type yields null.
	  get { return this.CurrentSection as MediaGallery; }
	}

	protected override string BuildLink(Post p)
	{
	  return MediaGalleryUrls.Instance().ViewMediaGalleryPost(CurrentMediaGallery.ApplicationKey, p.PostID);
	}

	protected override void WriteItem(Post p)
	{
	  base.WriteItem(p);
	  AddCategoriesToWriter(p);
	}

	protected override string GetUserName(Post p)
	{
	  // Gallery posts report their DisplayName HTML-decoded, and any other post falls back to the
	  // base writer's name.
	  MediaGalleryPost post = p as MediaGalleryPost;
	  if(post == null)
		return base.GetUserName(p);
	  else
		return Globals.HtmlDecode(post.DisplayName);
	}
  }
}
