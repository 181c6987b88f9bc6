/*
 * Standard RSS writer for a media gallery, optionally scoped to one category. A given category is
 * appended to the channel title, and WriteItem then skips its extra category pass. Categories are
 * written as RSS category elements whose domain is the gallery's tag-browser URL for that name.
 * The channel uses the gallery's home URL, description and default language.
 */
using System.Collections.Generic;
using CommunityServer.Components;


namespace CommunityServer.MediaGalleries.Components
{
  public class MediaGalleryRssWriter : BaseMediaGalleryRssWriter
  {
	protected PostCategory Category;

	public MediaGalleryRssWriter(List<Post> posts, MediaGallery mediaGallery, string baseUrl)
	  : base(posts, mediaGallery, baseUrl)
	{
	  this.Category = null;
	}

	public MediaGalleryRssWriter(List<Post> posts, MediaGallery mediaGallery, string baseUrl, PostCategory category)
	  : base(posts, mediaGallery, baseUrl)
	{
	  this.Category = category;
	}

	protected override string Title
	{
	  get
	  {
		// With a category, the title gets " : " plus its name; for example, base title Photos and
		// category Cats give Photos : Cats.
		if(this.Category != null)
		  return base.Title + " : " + this.Category.Name;
		else
		  return base.Title;
	  }
	}

	protected override string EnclosureUrl(PostAttachment pa)
	{
	  // This replaces the base enclosure logic, so every attachment's Url is turned into a full
	  // path whether it is remote or not.
	  return Globals.FullPath(pa.Url);
	}

	protected override string BuildLink(Post p)
	{
	  return MediaGalleryUrls.Instance().ViewMediaGalleryPost(this.CurrentSection.ApplicationKey, p.PostID);
	}

	protected override void WriteItem(Post p)
	{
	  base.WriteItem(p);

	  if(this.Category == null)
		this.AddCategoriesToWriter(p);
	}

	protected override void AddCategoriesToWriter(Post p)
	{
	  MediaGalleryPost mgp = p as MediaGalleryPost;

	// HasCategories is checked first, so posts without categories skip the lookup. A null or empty
	// list writes nothing.
	if (mgp != null && mgp.HasCategories)
	  {
		List<PostCategory> cats = MediaGalleryPosts.GetMediaGalleryPostCategories(mgp);
		if (cats != null && cats.Count > 0)
		{ 
		  foreach(PostCategory pc in cats)
		  {
			  WriteStartElement("category");
			  // The domain attribute is the absolute tag-browser URL for this single category
			  // name.
			  WriteAttributeString("domain", FormatUrl(MediaGalleryUrls.Instance().TagsBrowser(this.CurrentMediaGallery.ApplicationKey, new string[] { pc.Name })));
			  WriteString(pc.Name);
			  WriteEndElement();
		  }  
		}
	  }
	}

	protected override void WriteChannel()
	{
	  base.BuildChannel(
		MediaGalleryUrls.Instance().ViewMediaGallery(CurrentSection.ApplicationKey),
		CurrentMediaGallery.Description,
		CurrentMediaGallery.DefaultLanguage);
	}

	protected override string GetUserName(Post p)
	{
	  MediaGalleryPost post = p as MediaGalleryPost;
	  if(post == null)
		return base.GetUserName(p);
	  else
		return Globals.HtmlDecode(post.DisplayName);
	}
  }
}
