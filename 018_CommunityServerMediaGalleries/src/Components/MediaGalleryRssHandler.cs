/*
 * Serves a media gallery's RSS feed. The base handler resolves the current gallery on first use,
 * checking read permission, and loads the gallery configuration lazily to derive the cache time.
 * MediaGalleryRssHandler reads the request options in ProcessFeed: sort by downloads, tags, and
 * AND or OR tag matching. CacheKey and BuildFeed read those fields, so ProcessFeed sets them
 * before handing off to the base implementation. BuildFeed queries the gallery's threads and
 * chooses a tag writer or a plain writer to produce the XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CommunityServer.Components;


namespace CommunityServer.MediaGalleries.Components
{
	public abstract class BaseMediaGallerySyndicationHandler : BaseSyndicationHandler
	{
		private MediaGallery _mediaGallery;
		public virtual MediaGallery CurrentMediaGallery
		{
			get
			{
				// The gallery is resolved and access-checked only on first read. Later reads
				// return the cached gallery without repeating the check.
				if (this._mediaGallery == null)
				{
					CSContext csContext = CSContext.Current;
					this._mediaGallery = csContext.GetCurrent<MediaGallery>();
					Permissions.AccessCheck(this._mediaGallery, CommunityServer.Components.Permission.Gallery_ReadForums, csContext.User);
				}
				return _mediaGallery;
			}
		}

		public override IViewableContent ContentForSyndication
		{
			get
			{
				return this.CurrentMediaGallery;
			}
		}

		private MediaGalleryConfiguration _mediaGalleryConfig;
		protected MediaGalleryConfiguration MediaGalleryConfig
		{
			get
			{
				if (this._mediaGalleryConfig == null)
					this._mediaGalleryConfig = MediaGalleryConfiguration.GetConfig();

				return this._mediaGalleryConfig;
			}
		}

		protected override int CacheTime
		{
			// The configured RSS cache window, in seconds, is passed through
			// CSCache.SecondFactorCalculate to give the cache time.
			get { return CSCache.SecondFactorCalculate(MediaGalleryConfig.RssCacheWindowInSeconds); }
		}

		protected override string BaseUrl
		{
			get { return Globals.HostPath(this.Context.Request.Url); }
		}
	}

  public class MediaGalleryRssHandler : BaseMediaGallerySyndicationHandler
  {
	protected bool SortByDownloads;
	protected string[] Tags;
	protected bool AndTags;


	protected override string CacheKey
    {
      get
	  {
		// Every option that changes the output is added to the key. For example, section 5 sorted
		// by downloads, read by an administrator, with tags a and b and AndTags false, gives
		// MediaGallery:5:Rss:Downloads:IsAdministrator:True:Tagsa,b:AndTags:False.
		string key = string.Format("MediaGallery:{0}:Rss", CurrentMediaGallery.SectionID);

		if(SortByDownloads)
		  key += ":Downloads";

		// Administrators and other users get separate cache entries because this flag is part of
		// the key.
		bool isAdministrator = ApplicationSet.Applications[ApplicationType.Gallery].IsApplicationAdministrator()	;
		key += ":IsAdministrator:" + isAdministrator;

		if(Tags != null)
		  key += string.Format(":Tags{0}:AndTags:{1}", string.Join(",", Tags), AndTags);

		return key;
	  }
    }

	protected override void ProcessFeed()
	{
	  // A missing or unparseable Downloads value means false.
	  SortByDownloads = Globals.SafeBool(Context.Request.QueryString["Downloads"], false);

	  CSContext context = CSContext.Current;
	  if(context.Tags != null)
	  {
		Tags = context.Tags;
		// andTags only counts when tags are present. The value must parse as an integer, and any
		// nonzero number turns AND matching on: "1" gives true and "0" gives false. Text that does
		// not parse leaves AndTags false.
		if(Context.Request.QueryString["andTags"] != null)
		{
		  double d = 0;
		  if(double.TryParse(Context.Request.QueryString["andTags"], NumberStyles.Integer, null, out d))
			this.AndTags = Convert.ToBoolean((int)d);
		}
	  }

	  base.ProcessFeed();
	}

    protected override CachedFeed BuildFeed()
    {
      BaseRssWriter writer = null;
      DateTime last = DateTime.Now;

	  MediaGalleryThreadQuery query = new MediaGalleryThreadQuery();
	  // When CategoryID is absent from the query string, -1 is used.
	  query.CategoryID = CSContext.Current.GetIntFromQueryString("CategoryID", -1);
	  query.PageSize = this.MediaGalleryConfig.RssDefaultThreadsPerFeed;

	  if(SortByDownloads)
		query.SortBy = MediaGalleryPostSortBy.Downloads;
	  else
		query.SortBy = MediaGalleryPostSortBy.PostDate;

	  if(Tags != null)
	  {
		query.Tags = Tags;
		// Tags are matched with OR unless andTags turned AND matching on.
		query.LogicallyOrTags = !AndTags;
	  }

	  query.SortOrder = SortOrder.Descending;
	  query.SectionID = CurrentMediaGallery.SectionID;

	  List<Post> posts = new List<Post>();
	  foreach(Post post in MediaGalleryPosts.GetMediaGalleryPosts(query).Threads)
		posts.Add(post);

	  // Results are sorted descending, so the first post's date becomes the feed's date; under
	  // PostDate sorting that is the newest post. An empty result uses the current time.
	  if(posts.Count > 0)
		last = ((MediaGalleryPost)posts[0]).PostDate;
	  else
		last = DateTime.Now;

	  if(Tags != null)
		writer = new MediaGalleryTagRssWriter(posts, CurrentMediaGallery, BaseUrl, Tags);
	  else
		writer = new MediaGalleryRssWriter(posts, CurrentMediaGallery, BaseUrl);

      return new CachedFeed(last, null, writer.GetXml());
    }
  }
}
