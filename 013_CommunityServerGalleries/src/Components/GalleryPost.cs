/*
 * Represents one gallery item, such as a picture, or a post attached to a picture, on top of the
 * base Post. Most optional settings live in extended attributes as text, and their getters parse
 * that text, falling back to the owning gallery's setting or a fixed default when the attribute is
 * empty. The size properties ask the gallery for the settings of one image kind, pass them with
 * this post to ImageHandling.GetMaintainedRatio, then read the width or height back from those
 * settings. Section loads the gallery by SectionID on first use and caches it, and Gallery and the
 * size properties depend on it. GetExifTags reads stored picture metadata, extracts it from JPEG
 * content and saves it when none is stored, then filters, sorts and pages the tags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using CommunityServer;
using CommunityServer.Galleries.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.CommunityServer.MetadataExtractor;
using Tag = Valbeto.CommunityServer.MetadataExtractor.Tag;
using Valbeto.CommunityServer.MetadataExtractor.Exif;
using Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// Represents a post in the PhotoGallery application
	/// </summary>
	public class GalleryPost : CommunityServer.Components.Post, CommunityServer.Components.IThread, CommunityServer.Components.IRateable, IComparable
	{
		/// <summary>
		/// The most-recent fields are plain storage that callers fill through the setters; nothing
		/// in this class computes them.
		/// </summary>
		private int mostRecentAuthorID = 0;
		private int mostRecentPostID = 0;
		private string mostRecentAuthor = "";
		private int authorID = 0;
		private ThreadStatus status = CommunityServer.Components.ThreadStatus.Normal;
		private int settingsID = - 1;
		private bool isSticky = false;
		private GalleryPostType postType = GalleryPostType.Image;
		/// <summary>
		/// The default lies 25 years before construction, so an unset sticky date can never pass
		/// the two-years-ahead test in IsAnnouncement.
		/// </summary>
		private DateTime stickyDate = System.DateTime.Now.AddYears(-25);

		public int Width
		{
			get
			{
				// A positive attachment width wins; otherwise the stored "Width" attribute is
				// parsed, and int.Parse throws on non-numeric text. With neither, the result is 0.
				if(this.Attachment.Width > 0)
					return this.Attachment.Width;

				string Temp;
				Temp = GetExtendedAttribute("Width");
				if(!string.IsNullOrEmpty(Temp))
					return int.Parse(Temp);
				return 0;
			}

		}
		public int Height
		{
			get
			{
				// Same rule as Width: the attachment height first, then the "Height" attribute,
				// then 0.
				if(this.Attachment.Height > 0)
					return this.Attachment.Height;

				string Temp;
				Temp = GetExtendedAttribute("Height");
				if(!string.IsNullOrEmpty(Temp))
					return int.Parse(Temp);
				return 0;
			}
		}
		[Obsolete()]
		public string ContentType
		{
			get
			{
				return GetExtendedAttribute("ContentType");
			}
			set
			{
				SetExtendedAttribute("ContentType",value);
			}
		}
		[Obsolete()]
		public int ImageSize
		{
			get
			{
				string Temp;
				Temp = GetExtendedAttribute("ImageSize");
				if(!string.IsNullOrEmpty(Temp))
					return int.Parse(Temp);
				return 0;
			}
			set
			{
				SetExtendedAttribute("ImageSize",value.ToString());
			}
		}
		public bool EnableExif
		{
			get
			{
				string Temp;
				Temp = GetExtendedAttribute("EnableExif");
				// A stored value overrides the gallery setting; bool.Parse reads the
				// "True"/"False" text that the setter writes with ToString.
				if(!string.IsNullOrEmpty(Temp))
					return bool.Parse(Temp);
				return Galleries.GetGallery(SectionID).EnableExif;
			}
			set
			{
				SetExtendedAttribute("EnableExif", value.ToString());
			}
		}
		#region IComparable Members

		public int CompareTo(object value)
		{
			// Any instance ranks above null. A non-GalleryPost argument makes the cast throw.
			// Otherwise posts are ordered by SortOrder.
			if(value == null) 
				return 1;
			return this.SortOrder.CompareTo(((GalleryPost)value).SortOrder);
		}

		#endregion

		public int MicroWidth
		{
			get
			{
				GalleryImageSettings settings = this.Gallery.GetThumbnailSettings();
				// Starts from the thumbnail settings and switches the image type to Micro before
				// the ratio is computed, so micro sizes come from the thumbnail configuration.
				settings.GalleryImageType = GalleryImageType.Micro;
				// The width is read from the settings only after GetMaintainedRatio has received
				// them with this post, so this call must come first.
				ImageHandling.GetMaintainedRatio(this,settings);
				return settings.Width;
			}
		}

		public int OriginalWidth
		{
			get
			{
				// Reads the attachment directly, with no fallback to the "Width" attribute as
				// Width has.
				return this.Attachment.Width;
			}
		}

		public int ThumbnailWidth
		{
			get
			{
				GalleryImageSettings settings = this.Gallery.GetThumbnailSettings();
				ImageHandling.GetMaintainedRatio(this,settings);
				return settings.Width;
			}
		}

		public int SecondaryThumbnailWidth
		{
			get
			{
				GalleryImageSettings settings = this.Gallery.GetSecondaryThumbnailSettings();
				ImageHandling.GetMaintainedRatio(this,settings);
				return settings.Width;
			}
		}

		public int DetailsWidth
		{
			get
			{
				GalleryImageSettings settings = this.Gallery.GetPictureDetailsSettings();
				ImageHandling.GetMaintainedRatio(this,settings);
				return settings.Width;
			}
		}

		public int SlideshowWidth
		{
			get
			{
				GalleryImageSettings settings = this.Gallery.GetSlideshowSettings();
				ImageHandling.GetMaintainedRatio(this,settings);
				return settings.Width;
			}
		}

		public int MicroHeight
		{
			get
			{
				GalleryImageSettings settings = this.Gallery.GetThumbnailSettings();
				settings.GalleryImageType = GalleryImageType.Micro;
				ImageHandling.GetMaintainedRatio(this,settings);
				return settings.Height;
			}
		}

		public int OriginalHeight
		{
			get
			{
				return this.Attachment.Height ;
			}
		}

		public int ThumbnailHeight
		{
			get
			{
				GalleryImageSettings settings = this.Gallery.GetThumbnailSettings();
				ImageHandling.GetMaintainedRatio(this,settings);
				return settings.Height;
			}
		}

		public int SecondaryThumbnailHeight
		{
			get
			{
				GalleryImageSettings settings = this.Gallery.GetSecondaryThumbnailSettings();
				ImageHandling.GetMaintainedRatio(this,settings);
				return settings.Height;
			}
		}

		public int DetailsHeight
		{
			get
			{
				GalleryImageSettings settings = this.Gallery.GetPictureDetailsSettings();
				ImageHandling.GetMaintainedRatio(this,settings);
				return settings.Height;
			}
		}

		public int SlideshowHeight
		{
			get
			{
				GalleryImageSettings settings = this.Gallery.GetSlideshowSettings();
				ImageHandling.GetMaintainedRatio(this,settings);
				return settings.Height;
			}
		}

		public string AuthorUrl
		{
			get
			{
				// A post with a title URL links there; otherwise it links to the profile of
				// Username.
				if(HasTitleUrl)
					return TitleUrl;
				return SiteUrls.Instance().UserProfile(Username);
			}
		}

		public string TitleUrl
		{ 
			get 
			{ 
				// A non-empty "Website" attribute overrides "TitleUrl". The setter writes only
				// "TitleUrl", so a stored Website still wins after a set.
				if(!Globals.IsNullorEmpty(GetExtendedAttribute("Website")))
				{
					return GetExtendedAttribute("Website");
				}
				else
				{
					return GetExtendedAttribute("TitleUrl");
				}		
			}
			set { SetExtendedAttribute("TitleUrl", value); }
		}

		public string ThumbnailURL
		{
			get
			{
				return GalleryUrls.Instance().ThumbnailURL(this);
			}
		}

		public string MicroURL
		{
			get
			{
				// Returns the same URL as ThumbnailURL.
				return GalleryUrls.Instance().ThumbnailURL(this);
			}
		}

		public string ViewPictureURL
		{
			get
			{
				if(this.GalleryPostType == GalleryPostType.Image)
				{
					return GalleryUrls.Instance().ViewPicture(this.Section.ApplicationKey, this);
				}
				// A post of any type other than Image links to its parent picture, which is looked
				// up through ParentID.
				return GalleryUrls.Instance().ViewPicture(this.Section.ApplicationKey, GalleryPosts.GetPicture(ParentID));
			}
		}

		public string TrackBackName
		{
			get { return GetExtendedAttribute("trackbackName"); } 
			set { SetExtendedAttribute("trackbackName", value); }
		}

		public string SubmittedUserName
		{
			get 
			{
				// A non-empty "Name" attribute wins over "SubmittedUserName". The setter writes
				// only the latter.
				if(!Globals.IsNullorEmpty(GetExtendedAttribute("Name")))
				{
					return GetExtendedAttribute("Name");
				}
				else
				{
					return GetString("SubmittedUserName",null); 
				}
			}
			set { SetExtendedAttribute("SubmittedUserName", value); }
		}
		public bool HasSubmittedUserName
		{
			get
			{
				return !Globals.IsNullorEmpty(SubmittedUserName);
			}
		}

		public string DisplayName
		{
			get
			{
				// Resolution order: the trackback name for trackbacks; the submitted name for
				// anonymous users who gave one; the user's display name; and last the raw
				// Username.
				if(this.GalleryPostType == GalleryPostType.Trackback)
				{
					// Only a null name falls back to the literal "TrackBack"; any other value is
					// returned as stored.
					if(TrackBackName == null)
						return "TrackBack";
					return TrackBackName;
				}
				else if(this.User != null && this.User.IsAnonymous && HasSubmittedUserName)
					return SubmittedUserName;
				else if(this.User != null)
					return this.User.DisplayName;
				else
					return this.Username;
			}
		}

		public ThreadStatus Status
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}

		public int AuthorID 
		{
			get
			{
				return authorID;
			}
			set
			{
				authorID = value;
			}
		}

		public bool IsPopular
		{
			get
			{
				// The thread must be dated before now plus PopularPostLevelDays days. With -7 this
				// means older than a week. Replies or views must then strictly exceed their
				// limits: with a post limit of 10, 11 replies count but 10 do not.
				if(this.ThreadDate < System.DateTime.Now.AddDays(GalleryConfiguration.Instance().PopularPostLevelDays))
				{
					if(Replies > GalleryConfiguration.Instance().PopularPostLevelPosts || Views > GalleryConfiguration.Instance().PopularPostLevelViews)				
						return true;
				}
				return false;
			}
		}

		public bool IsAnnouncement
		{
			get
			{
				// An announcement needs both a sticky date more than two years in the future and a
				// locked post.
				if(this.StickyDate > System.DateTime.Now.AddYears(2) && IsLocked)
					return true;
				return false;
			}
		}

		public bool IsSticky
		{
			get
			{
				return isSticky;
			}
			set
			{
				isSticky = value;
			}
		}
		public DateTime StickyDate
		{
			get { return stickyDate; }
			set { stickyDate = value; }
		}

		// RecentPost Data Properties, these are used to display the most 
		// recent post when displaying all of the posts in a category.
		public string MostRecentPostAuthor
		{
			get { return mostRecentAuthor; }
			set { mostRecentAuthor = value; }
		}

		public int MostRecentPostAuthorID
		{
			get { return mostRecentAuthorID; }
			set { mostRecentAuthorID = value; }
		}

		public string PreviewBody
		{
			get
			{
				return Transforms.StripForPreview(Body);
			}
		}

		public int MostRecentPostID
		{
			get { return mostRecentPostID; }
			set { mostRecentPostID = value; }
		}

		public int SettingsID
		{
			get { return settingsID; }
			set { settingsID = value; }
		}

		public bool IsPicture
		{
			get
			{
				return this.HasAttachment && this.Attachment.IsImage;
			}
		}

		public GalleryPostType GalleryPostType
		{
			get{ return this.postType; }
			set{ this.postType = value; }
		}
		
		public GalleryPostConfig PostConfig
		{
			get
			{
				// The flag set is stored as the base integer PostConfigurationValue, and casting
				// in both directions keeps them the same bits.
				return (GalleryPostConfig)this.PostConfigurationValue;
			}
			set
			{
				this.PostConfigurationValue = (int)value;
			}
		}

		public CommunityServer.Components.CommentModerationType ModerationType
		{
			// The name is matched case-sensitively, and a stored value that names no enum member
			// makes Enum.Parse throw. An empty value means "None".
			get{ return (CommunityServer.Components.CommentModerationType)Enum.Parse(typeof(CommunityServer.Components.CommentModerationType),this.GetString("CommentModerationType","None"),false); }
			set{ this.SetExtendedAttribute("CommentModerationType",value.ToString()); }
		}

		public bool EnableRatings
		{
			// Without a stored value, the default comes from the gallery's EnableRatingsDefault.
			get{ return this.GetBool("EnableRatings", Galleries.GetGallery(this.SectionID).EnableRatingsDefault); }
			set{ this.SetExtendedAttribute("EnableRatings",value.ToString()); }
		}

		public bool EnableTrackBacks
		{
			get{ return this.GetBool("EnableTrackBacks",true); }
			set{ this.SetExtendedAttribute("EnableTrackBacks",value.ToString()); }
		}
		public bool EnableOrderPrints
		{
			get{ return this.GetBool("EnableOrderPrints",true); }
			set{ this.SetExtendedAttribute("EnableOrderPrints",value.ToString()); }
		}
		public bool EnableXmlRpcPings
		{
			get{ return this.GetBool("EnableXmlRpcPings",true); }
			set{ this.SetExtendedAttribute("EnableXmlRpcPings",value.ToString()); }
		}


		public string FormattedPostDate
		{
			get{ return PostDate.ToString(); }
		}

		public bool SyndicateExcerpt
		{
			get{ return GetPostConfig(GalleryPostConfig.SyndicateExcerpt); }
			set{ SetPostConfig(GalleryPostConfig.SyndicateExcerpt,value); }
		}


		/// <summary>
		/// Stored under the key "EverPublished", not under the property's name.
		/// </summary>
		internal bool EverTracked
		{
			get
			{
				return GetBool("EverPublished",false);
			}
			set
			{
				SetExtendedAttribute("EverPublished",value.ToString());
			}
		}

		public bool IsPostEnabled
		{
			// A future-dated post stays disabled until its PostDate passes, even when approved.
			get{return IsApproved && PostDate <= DateTime.Now ;}
		}

		//Store Feedback Notification Type Here
		public FeedbackNotificationType FeedbackNotificationType
		{	get
			{
				// Stored as the enum's integer text; with no value the gallery's notification type
				// applies.
				return (FeedbackNotificationType)GetInt("feedbackNotificationType", (int)Gallery.FeedbackNotificationType);
			}
			set
			{
				SetExtendedAttribute( "feedbackNotificationType", ((int)value).ToString() );
			}
		}

		internal bool EnableExternalNotificatons = false;

		public bool EnableAllOwnerNotification
		{
			get
			{
				return GetBool("enableAllOwnerNotification", false);
			}
			set
			{
				SetExtendedAttribute("enableAllOwnerNotification", value.ToString());
			}

		}

		public string GalleryPostTypeName
		{
			get
			{
				// Reads the base ApplicationPostTypeValue, not the postType field that backs
				// GalleryPostType.
				return ((GalleryPostType)this.ApplicationPostTypeValue).ToString();
			}
		}
		public override CommunityServer.Components.PostMediaType PostMedia
		{
			get
			{
				// Reports Image whatever the GalleryPostType is.
				return CommunityServer.Components.PostMediaType.Image;
			}
		}
		
		
		
		
		public bool HasExcerpt
		{
			get { return !Globals.IsNullorEmpty(Excerpt); }
		}

		public bool HasTitleUrl
		{
			get
			{
				return this.TitleUrl != null && this.TitleUrl.Length > 0;
			}
		}
		public bool HasName
		{
			get
			{
				return this.Name != null && this.Name.Length > 0;
			}
		}

		public bool HasCategories
		{
			get
			{
				return this.Categories != null && this.Categories.Length > 0;
			}
		}

		#region Post Configuration Set and Get

		protected void SetPostConfig(GalleryPostConfig gpc, bool isSelected)
		{
			// Reads PostConfig, turns one flag on or off through PostConfigHelper, and writes the
			// whole set back.
			PostConfig = CommunityServer.Components.PostConfigHelper.SetPostConfig(PostConfig, gpc, isSelected);
		}

		protected bool GetPostConfig(GalleryPostConfig gpc)
		{
			return CommunityServer.Components.PostConfigHelper.IsPostConfigSelected(PostConfig, gpc);
		}

		#endregion

		/// <summary>
		/// Cache for Section; it stays null until the first read.
		/// </summary>
		private Gallery _gallery = null;
		
		public override CommunityServer.Components.Section Section
		{
			get
			{ 
				// Loads by SectionID on first read. A set value that is not a Gallery becomes null
				// through "as", so the next read loads again.
				if(_gallery == null)
					_gallery = Galleries.GetGallery(this.SectionID);
				return _gallery;
			}
			set
			{
				_gallery = value as Gallery;
			}
		}
		int IThread.PostID
		{
			get
			{
				return PostID;
			}
			set
			{
				PostID = value;
			}
		}
		int IThread.ThreadID
		{
			get
			{
				return ThreadID;
			}
			set
			{
				ThreadID = value;
			}
		}
		IList IThread.Ratings
		{
			// Ratings are fetched with the Post rating type but keyed by ThreadID.
			get { return Ratings.GetRatings(RatingType.Post, ThreadID); }
		}
		public Gallery Gallery
		{
			// Null when Section is not a Gallery, and the size properties and
			// FeedbackNotificationType would then fail.
			get{ return this.Section as Gallery; }
		}
		
		
		/// <summary>
		/// Returns the Exif properties for the post (if it is a picture)
		/// </summary>
		public List<Tag> GetExifTags(ExifQuery query, ref int totalCount)
		{
			// Stored metadata is read on every call; no copy is kept on this object.
			Metadata metadata = GalleryPosts.GetPictureMetadata(this.PostID);
			List<Tag> tags = new List<Tag>();

			// With no stored directories, the picture bytes are checked, and metadata is extracted
			// and saved only for image attachments in JPEG format. Later calls then find it
			// stored. Any other format leaves the metadata empty, so no tags come back.
			if(metadata.GetDirectoryCount() == 0)
			{
				PostAttachment attachment = GalleryPosts.GetPictureData(this);
				ImageInfo image = new ImageInfo(attachment.Content);
				if(this.IsPicture && image.Check() == true && image.Format == ImageInfo.FORMAT_JPEG)
				{
					// The format check reads the same stream, so it is rewound before the JPEG
					// reader parses it.
					attachment.Content.Position = 0;
					metadata = JpegMetadataReader.ReadMetadata(attachment.Content);
					GalleryPosts.UpdatePictureMetadata(this.PostID, metadata);
				}
			}

			// Without property names every tag from every directory is returned.
			if(query.PropertyNames == null || query.PropertyNames.Length == 0)
			{
				foreach(Directory d in metadata.DirectoryList)
				{
					IEnumerator itr = d.GetTagIterator();
					while(itr.MoveNext())
					{
						Tag tag = (Tag) itr.Current;
						tags.Add(tag);
					}
				}

				tags.Sort();
			}
			else
			{
				// Names go into a hashtable for lookup, and a name given twice makes Add throw.
				Hashtable trackNames = new Hashtable();
				foreach(string name in query.PropertyNames)
				{
					trackNames.Add(name, true);
				}
				foreach(Directory d in metadata.DirectoryList)
				{
					IEnumerator itr = d.GetTagIterator();
					while(itr.MoveNext())
					{
						Tag tag = (Tag) itr.Current;
						// A tag matches by its name, or by the key "directory full type name:tag
						// type number", so a tag can be chosen by either form.
						if(trackNames.ContainsKey(tag.GetTagName()) || trackNames.ContainsKey(d.GetType().FullName + ":" + tag.GetTagType()))
						{
							tags.Add(tag);
						}
					}
				}
			}

			// The final order is by tag name, ascending unless Descending is asked for.
			if(query.SortOrder == CommunityServer.Components.SortOrder.Descending)
				tags.Sort(delegate(Tag a, Tag b)
                                      {return b.GetTagName().CompareTo(a.GetTagName());});
			else
				tags.Sort(delegate(Tag a, Tag b)
                                      {return a.GetTagName().CompareTo(b.GetTagName());});

			// The count is taken before paging, so callers get the full match count.
			totalCount = tags.Count;

			// Paging applies only when there are more tags than one page. With 25 tags, page size
			// 10 and page index 2, startRow is 20 and the size is cut to 5, so tags 20 to 24
			// return. Index 3 gives startRow 30, which is reset to 0, so the first page returns.
			// With 20 tags and index 2, startRow equals the count and an empty list returns.
			if(query.PageSize > 0 && tags.Count > query.PageSize)
			{
				int startRow = query.PageSize * query.PageIndex;
				if(startRow > tags.Count)
					startRow = 0;
				int pageSize = query.PageSize;
				if((startRow + pageSize) > tags.Count)
					pageSize = tags.Count - startRow;

				tags = tags.GetRange(startRow, pageSize);
			}

			return tags;
		}

		public override CommunityServer.Components.ApplicationType ApplicationType
		{
			get
			{
				// Every gallery post reports the Gallery application type.
				return CommunityServer.Components.ApplicationType.Gallery;
			}
		}

	}
}
