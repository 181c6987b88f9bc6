/*
 * Builds and caches the RSS feed of a file gallery folder, optionally sorted by download count and
 * filtered by tags. ProcessFeed reads the Downloads and andTags query values and the context's
 * tags into fields, then hands control to the base class. CacheKey and BuildFeed both read those
 * fields, so each sort and tag combination gets its own cached feed. BuildFeed runs a descending
 * entry query, collects the results, and picks the tag-aware writer whenever tags are present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// Provides the RSS feed of a file gallery.
	/// </summary>
	public class FileGalleryRssHandler : BaseFileGallerySyndicationHandler
	{
		protected bool SortByDownloads = false;

		protected string[] Tags;
		protected bool AndTags;
		
		#region Constructor

		public FileGalleryRssHandler() {}
		// end constructor

		#endregion

		#region Properties
		// Return a UID to identify this particular feed.
		protected override string CacheKey
		{
			// Example: section 7, sorted by downloads, with tags a and b and AndTags false, gives
			// "Folder:7:Rss:Downloads:Tagsa,b:AndTags:False".
			get { return "Folder:" + CurrentSection.SectionID.ToString() + ":Rss" + (SortByDownloads ? ":Downloads" : string.Empty) + (Tags != null ? ":Tags" + String.Join(",", Tags) + ":AndTags:" + this.AndTags.ToString() : String.Empty); }
		}
		#endregion

		protected override void ProcessFeed()
		{
			this.SortByDownloads = Globals.SafeBool(Context.Request.QueryString["Downloads"], false);

			CSContext csContext = CSContext.Current;

			if(csContext.Tags != null)
			{
				this.Tags = csContext.Tags;

				if(Context.Request.QueryString["andTags"] != null)
				{
					double result = 0;
					// andTags is parsed as an integer. Any non-zero value such as "1" means all
					// tags must match, and "0" means any tag. An unparsable value leaves AndTags
					// false.
					if(double.TryParse(Context.Request.QueryString["andTags"], NumberStyles.Integer, null, out result))
					{
						this.AndTags = Convert.ToBoolean((int)result);
					}
				}
			}

			base.ProcessFeed ();
		}

		protected override CachedFeed BuildFeed()
		{
			BaseRssWriter rss = null;
			DateTime dateTime = DateTime.Now;
			
			FileGalleryThreadQuery query = new FileGalleryThreadQuery();

			query.CategoryID = CSContext.Current.CategoryID;
			query.PageSize = FileGalleryConfig.RssDefaultThreadsPerFeed;

			if(SortByDownloads)
			{
				query.SortBy = EntriesSortBy.Downloads;
			}
			else
			{
				query.SortBy = EntriesSortBy.PostDate;
			}

			if(this.Tags != null)
			{
				query.Tags = this.Tags;

				// Tags are matched with OR unless andTags asked for AND.
				query.LogicallyOrTags = !this.AndTags;
			}
			query.SortOrder = SortOrder.Descending;

			query.SectionID = this.CurrentFolder.SectionID;

			ICollection entries = Entries.GetEntries(query).Threads;
	
			List<Post> entriesList = new List<Post>();
			foreach(Post entry in entries)
			{
				entriesList.Add(entry);
			}
			// The first entry's post date becomes the feed date; this is the newest entry when
			// sorting by post date. An empty result uses the current time.
			dateTime = entriesList.Count > 0 ? ((Entry)entriesList[0]).PostDate : DateTime.Now;

			if(this.Tags != null)
			{
				rss = new FileGalleryTagRssWriter(entriesList, this.CurrentFolder, this.BaseUrl, this.Tags);
			}
			else
			{
				rss = new FileGalleryRssWriter(entriesList, this.CurrentFolder, this.BaseUrl);
			}
		
			// The writer's XML is cached with the feed date.
			return new CachedFeed(dateTime, null, rss.GetXml());
		}

	}		// end class
}
