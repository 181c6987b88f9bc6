using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// A post of any application (forum post, blog entry, media gallery item, hub page ...). Each
	/// application derives its own post and says which section and application it belongs to.
	/// Poll and video data are kept in the extended attributes.
	/// </summary>
	public abstract class Post : ExtendedAttributes, IPost, IContent, IRelatedDataContainer
	{
		private string subject = string.Empty;
		private string body = string.Empty;
		private string formattedBody = string.Empty;
		private string editNotes = string.Empty;
		private string username = string.Empty;
		private bool isLocked;
		private PostMediaType postMedia = PostMediaType.Empty;
		private User user;
		private PostAttachment attachment;
		private string[] categories;

		protected Post()
		{
			PostID = -1;
			ParentID = -1;
			ThreadID = -1;
			SectionID = -1;
			PostLevel = 1;
			InkID = -1;
			PostDate = DateTime.Now;
			ThreadDate = DateTime.Now;
			UserTime = DateTime.Now;
			StickyDate = DateTime.MinValue;
			PostType = PostContentType.HTML;
			PostStatus = PostStatus.Unknown;
			UserHostAddress = string.Empty;
			AttachmentFilename = string.Empty;
			IsApproved = true;
		}

		#region Application specific

		public abstract Section Section { get; set; }

		public abstract ApplicationType ApplicationType { get; }

		#endregion

		#region Identity

		public int PostID { get; set; }

		public int ParentID { get; set; }

		public int ThreadID { get; set; }

		public int SectionID { get; set; }

		public int SettingsID { get; set; }

		public int PostLevel { get; set; }

		public int SortOrder { get; set; }

		public DateTime PostDate { get; set; }

		public DateTime ThreadDate { get; set; }

		/// <summary>
		/// The post date in the author's time zone.
		/// </summary>
		public DateTime UserTime { get; set; }

		public int UserID { get; set; }

		public int AuthorID { get; set; }

		public virtual string Username
		{
			get { return username; }
			set { username = value; }
		}

		/// <summary>
		/// The author, read on first use.
		/// </summary>
		public User User
		{
			get
			{
				if (user == null && UserID > 0)
					user = Users.GetUser(UserID, false);
				return user;
			}
		}

		public string UserHostAddress { get; set; }

		/// <summary>
		/// The post's name in its address (pages and blog posts are found by it).
		/// </summary>
		public string Name { get; set; }

		#endregion

		#region Content

		/// <summary>
		/// Kept HTML-encoded: a plain subject is encoded on the way in, an encoded one is taken as it is.
		/// </summary>
		public virtual string Subject
		{
			get { return subject; }
			set { subject = value == null ? string.Empty : Globals.EnsureHtmlEncoded(value); }
		}

		/// <summary>
		/// Sets the subject as stored, without encoding it again.
		/// </summary>
		public void SetSubjectRaw(string value)
		{
			subject = value ?? string.Empty;
		}

		public virtual string Body
		{
			get { return body; }
			set { body = value ?? string.Empty; }
		}

		public virtual string FormattedBody
		{
			get { return formattedBody; }
			set { formattedBody = value ?? string.Empty; }
		}

		public virtual string EditNotes
		{
			get { return editNotes; }
			set { editNotes = value ?? string.Empty; }
		}

		public PostContentType PostType { get; set; }

		/// <summary>
		/// The formatted body as it is shown for the target: the pre-render handlers work on a copy,
		/// so the post keeps its stored body.
		/// </summary>
		public virtual string RenderedBody(PostTarget target)
		{
			Post copy = (Post)MemberwiseClone();
			CSEvents.PreRenderPost(copy, ApplicationType, target);
			return copy.FormattedBody;
		}

		public string[] Categories
		{
			get { return categories; }
			set { categories = value; }
		}

		public bool HasCategories
		{
			get { return categories != null && categories.Length > 0; }
		}

		public int EmoticonID { get; set; }

		#endregion

		#region State

		public bool IsApproved { get; set; }

		/// <summary>
		/// Set when the post is to be stored approved whatever the section's moderation says.
		/// </summary>
		public bool AutoApprove { get; set; }

		public virtual bool IsLocked
		{
			get { return isLocked; }
			set { isLocked = value; }
		}

		public bool IsSticky { get; set; }

		public DateTime StickyDate { get; set; }

		public bool IsTracked { get; set; }

		public PostStatus PostStatus { get; set; }

		public int SpamScore { get; set; }

		/// <summary>
		/// The application's own post type (a value of its enum).
		/// </summary>
		public int ApplicationPostTypeValue { get; set; }

		/// <summary>
		/// Flags of PostConfiguration.
		/// </summary>
		public int PostConfigurationValue { get; set; }

		public int Replies { get; set; }

		public int Views { get; set; }

		public int Points { get; set; }

		public int TotalRatings { get; set; }

		public int RatingSum { get; set; }

		public double RatingAverage
		{
			get { return TotalRatings > 0 ? (double)RatingSum / TotalRatings : 0; }
		}

		#endregion

		#region Media

		public virtual PostMediaType PostMedia
		{
			get { return postMedia; }
			set { postMedia = value; }
		}

		/// <summary>
		/// Switches one kind of media of the post on or off.
		/// </summary>
		public void SetPostMedia(PostMediaType media, bool on)
		{
			if (on)
				PostMedia = PostMedia | media;
			else
				PostMedia = PostMedia & ~media;
		}

		private bool HasMedia(PostMediaType media)
		{
			return (PostMedia & media) == media;
		}

		public string AttachmentFilename { get; set; }

		/// <summary>
		/// The attachment, read on first use for a post that names one.
		/// </summary>
		public PostAttachment Attachment
		{
			get
			{
				if (attachment == null && PostID > 0 && !string.IsNullOrEmpty(AttachmentFilename))
					attachment = PostAttachments.GetPostAttachtment(PostID);
				return attachment;
			}
			set { attachment = value; }
		}

		public bool HasAttachment
		{
			get { return !string.IsNullOrEmpty(AttachmentFilename) || attachment != null; }
		}

		public int InkID { get; set; }

		public bool HasInk
		{
			get { return InkID > 0; }
		}

		public bool HasVideo
		{
			get { return HasMedia(PostMediaType.Video) && !string.IsNullOrEmpty(VideoUrl); }
		}

		public string VideoUrl
		{
			get { return GetExtendedAttribute("VideoUrl"); }
			set { SetExtendedAttribute("VideoUrl", value); }
		}

		public string VideoImageUrl
		{
			get { return GetExtendedAttribute("VideoImageUrl"); }
			set { SetExtendedAttribute("VideoImageUrl", value); }
		}

		public string VideoFileFormat
		{
			get { return GetExtendedAttribute("VideoFileFormat"); }
			set { SetExtendedAttribute("VideoFileFormat", value); }
		}

		public string VideoDuration
		{
			get { return GetExtendedAttribute("VideoDuration"); }
			set { SetExtendedAttribute("VideoDuration", value); }
		}

		/// <summary>A short summary of the post (the extended attribute WeblogPost also reads).</summary>
		public string Excerpt
		{
			get { return GetExtendedAttribute("Excerpt"); }
			set { SetExtendedAttribute("Excerpt", value); }
		}

		public int VideoWidth
		{
			get { return GetInt("VideoWidth", -1); }
			set { SetExtendedAttribute("VideoWidth", value.ToString(CultureInfo.InvariantCulture)); }
		}

		public int VideoHeight
		{
			get { return GetInt("VideoHeight", -1); }
			set { SetExtendedAttribute("VideoHeight", value.ToString(CultureInfo.InvariantCulture)); }
		}

		/// <summary>
		/// The MIME type of the video, from the extension of its address.
		/// </summary>
		public string VideoContentType
		{
			get
			{
				string url = VideoUrl ?? string.Empty;
				int query = url.IndexOfAny(new char[] { '?', '#' });
				if (query >= 0)
					url = url.Substring(0, query);
				return MimeMapping.GetMimeMapping(url);
			}
		}

		#endregion

		#region Poll

		public bool HasPoll
		{
			get { return HasMedia(PostMediaType.Poll); }
			set { SetPostMedia(PostMediaType.Poll, value); }
		}

		public string PollTitle
		{
			get { return GetExtendedAttribute("PollTitle"); }
			set { SetExtendedAttribute("PollTitle", value); }
		}

		public string PollDescription
		{
			get { return GetExtendedAttribute("PollDescription"); }
			set { SetExtendedAttribute("PollDescription", value); }
		}

		/// <summary>
		/// MinValue: the poll never expires.
		/// </summary>
		public DateTime PollExpirationDate
		{
			get { return GetDateTime("PollExpirationDate", DateTime.MinValue); }
			set { SetExtendedAttribute("PollExpirationDate", value.ToString("o", CultureInfo.InvariantCulture)); }
		}

		private List<string> PollItemIndexes
		{
			get { return new List<string>((GetExtendedAttribute("PollItemIndexes") ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)); }
			set { SetExtendedAttribute("PollItemIndexes", string.Join(",", value.ToArray())); }
		}

		/// <summary>
		/// The poll's answers in the stored order ("PollItemIndexes" lists the answer IDs; each
		/// answer's text is stored under "PollItem" + its ID).
		/// </summary>
		public List<PollItem> GetPollItems()
		{
			List<PollItem> items = new List<PollItem>();
			int order = 0;
			foreach (string answerID in PollItemIndexes)
			{
				string answer = GetExtendedAttribute("PollItem" + answerID);
				if (answer != null)
					items.Add(new PollItem(answerID, answer, order++));
			}
			return items;
		}

		/// <summary>
		/// Adds an answer under the lowest free ID (IDs are at most two characters, as votes store them).
		/// </summary>
		public void AddPollItem(PollItem item)
		{
			List<string> indexes = PollItemIndexes;
			int id = 1;
			while (indexes.Contains(id.ToString(CultureInfo.InvariantCulture)) || GetExtendedAttribute("PollItem" + id.ToString(CultureInfo.InvariantCulture)) != null)
				id++;
			if (id > 99)
				throw new ArgumentOutOfRangeException("item", "A poll holds at most 99 answers.");

			item.AnswerID = id.ToString(CultureInfo.InvariantCulture);
			SetExtendedAttribute("PollItem" + item.AnswerID, item.Answer);

			if (item.OrderNumber >= 0 && item.OrderNumber < indexes.Count)
				indexes.Insert(item.OrderNumber, item.AnswerID);
			else
				indexes.Add(item.AnswerID);
			PollItemIndexes = indexes;
		}

		public void UpdatePollItem(PollItem item)
		{
			SetExtendedAttribute("PollItem" + item.AnswerID, item.Answer);
			List<string> indexes = PollItemIndexes;
			if (!indexes.Contains(item.AnswerID))
			{
				indexes.Add(item.AnswerID);
				PollItemIndexes = indexes;
			}
		}

		public void RemovePollItem(PollItem item)
		{
			SetExtendedAttribute("PollItem" + item.AnswerID, null);
			List<string> indexes = PollItemIndexes;
			if (indexes.Remove(item.AnswerID))
				PollItemIndexes = indexes;
		}

		/// <summary>
		/// Takes over the poll (flag, title, description, expiry and answers) of another post.
		/// </summary>
		public void CopyPollDataFrom(Post post)
		{
			foreach (PollItem item in GetPollItems())
				SetExtendedAttribute("PollItem" + item.AnswerID, null);

			HasPoll = post.HasPoll;
			PollTitle = post.PollTitle;
			PollDescription = post.PollDescription;
			PollExpirationDate = post.PollExpirationDate;

			List<string> indexes = new List<string>();
			foreach (PollItem item in post.GetPollItems())
			{
				SetExtendedAttribute("PollItem" + item.AnswerID, item.Answer);
				indexes.Add(item.AnswerID);
			}
			PollItemIndexes = indexes;
		}

		#endregion

		#region IViewableContent

		public DateTime Date
		{
			get { return PostDate; }
		}

		/// <summary>
		/// The post's address on the site.
		/// </summary>
		public virtual Uri Uri
		{
			get { return new Uri(Globals.FullPath(SiteUrls.Instance().Post(PostID))); }
		}

		public virtual string TitleHtml(PostTarget target)
		{
			return Subject;
		}

		public virtual string ContentHtml(PostTarget target)
		{
			return RenderedBody(target);
		}

		public IContentContainer Container
		{
			get { return Section as IContentContainer; }
		}

		#endregion

		/// <summary>
		/// The post answers for itself and its section.
		/// </summary>
		public virtual bool GetCurrentRelated<T>(out T relatedObject) where T : class
		{
			relatedObject = this as T;
			if (relatedObject != null)
				return true;

			relatedObject = Section as T;
			return relatedObject != null;
		}
	}
}
