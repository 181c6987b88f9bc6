using System;
using System.Data.SqlClient;
using System.Web;

using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Models comments associated with wiki pages.
	/// </summary>
	[Serializable]
	public class PageComment : IContent, IRateableContent, IViewableContent, IRelatedDataContainer
	{
		#region Properties

		private int _id;

		/// <summary>
		/// Gets the comment ID.
		/// </summary>
		/// <value>The comment ID.</value>
		public int ID
		{
            get { return _id; }
			internal set { _id = value; }
		}

		private int _pageID;

		/// <summary>
		/// Gets the page ID.
		/// </summary>
		/// <value>The page ID.</value>
		public int PageID
		{
			get { return _pageID; }
		}

		/// <summary>
		/// Gets the wiki page.
		/// </summary>
		/// <value>The wiki page.</value>
		public Page Page
		{
			get
			{
				// A negative PageID means the comment is not attached to any page; the setter
				// stores -1 for null.
				if (PageID < 0)
					return null;

				return Wikis.GetPage(PageID);
			}
			set
			{
				if (value == null)
				{
					_pageID = -1;
					return;
				}
				
				// A page with no valid ID cannot be attached, because the comment stores only the
				// ID.
				if (value.ID < 0)
					throw new InvalidOperationException("Page must be set to a Page with a valid ID.");

				_pageID = value.ID;
			}
		}


		private int _userID;

		/// <summary>
		/// Gets the user ID.
		/// </summary>
		/// <value>The user ID.</value>
		public int UserID
		{
			get { return _userID; }
		}

		/// <summary>
		/// Gets or sets the poster.
		/// </summary>
		/// <value>The poster.</value>
		public User User
		{
			get
			{
				if (UserID < 0)
					return null;

				// The user is looked up on each access rather than stored, so it reflects the
				// current user record.
				return Users.GetUser(UserID, false);
			}
			set
			{
				if (value == null)
				{
					_userID = -1;
					return;
				}

				if (value.UserID < 0)
					throw new InvalidOperationException("User must be set to a User with a valid ID.");

				_userID = value.UserID;
			}
		}

		private DateTime _publishedDate;

		/// <summary>
		/// Published date interface.
		/// </summary>
		public DateTime PublishedDate
		{
			get { return _publishedDate; }
			set { _publishedDate = value; }
		}

		private string _body;

		/// <summary>
		/// Gets the body.
		/// </summary>
		/// <value>The body.</value>
		public string Body
		{
			get { return _body; }
			set { _body = value; }
		}

		private string _formattedBody;

		/// <summary>
		/// Gets the formatted body.
		/// </summary>
		/// <value>The formatted body.</value>
		public string FormattedBody
		{
			get { return _formattedBody; }
			set { _formattedBody = value; }
		}


		private int _ratingCount;

		/// <summary>
		/// Gets the number of stars in the rating.
		/// </summary>
		/// <value>The number of stars in the rating.</value>
		public int RatingCount
		{
			get { return _ratingCount; }
			set { _ratingCount = value; }
		}

		private int _ratingSum;

		/// <summary>
		/// Gets the sum of all ratings applied.
		/// </summary>
		/// <value>The rating sum.</value>
		public int RatingSum
		{
			get { return _ratingSum; }
			set { _ratingSum = value; }
		}

		/// <summary>
		/// Gets the average rating, based upon all ratings applied.
		/// </summary>
		/// <value>The average rating.</value>
		public float AverageRating
		{
			get
			{
				// With no ratings the average is 0 rather than a division by zero. For example, a
				// sum of 7 over 2 ratings gives 3.5.
				if (RatingCount > 0)
					return (float)RatingSum / (float)RatingCount;

				return 0;
			}
		}

		/// <summary>
		/// Renders the body.
		/// </summary>
		/// <param name="target">The target.</param>
		public string RenderedBody(PostTarget target)
		{
			return WikiEvents.OnRender(this, target);
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:PageComment"/> class.
		/// </summary>
		/// <param name="id">The comment ID.</param>
		/// <param name="pageID">The page ID.</param>
		/// <param name="userID">The user ID.</param>
		/// <param name="body">The body.</param>
		/// <param name="formattedBody">The formatted body.</param>
		/// <param name="publishedDate">The published date.</param>
		/// <param name="ratingSum">The rating sum.</param>
		/// <param name="ratingCount">The rating count.</param>
		public PageComment(int id, int pageID, int userID, string body, string formattedBody, DateTime publishedDate, int ratingSum, int ratingCount)
		{
			_id = id;
			_pageID = pageID;
			_userID = userID;
			_publishedDate = publishedDate;
			_body = body;
			_formattedBody = formattedBody;
			_ratingSum = ratingSum;
			_ratingCount = ratingCount;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:PageComment"/> class.
		/// </summary>
		public PageComment()
		{
			// -1 marks an unsaved comment and unset page and user links, matching the checks in
			// the Page and User getters.
			_id = -1;
			_pageID = -1;
			_userID = -1;
			_publishedDate = DateTime.MinValue;
			_body = string.Empty;
			_formattedBody = string.Empty;
			_ratingSum = 0;
			_ratingCount = 0;
		}

		#endregion

		#region IViewableContent Properties

		ApplicationType IViewableContent.ApplicationType { get { return WikiRoleConstants.WikiApplicationType; } }

		User IViewableContent.User { get { return User; } }

		DateTime IViewableContent.Date { get { return PublishedDate; } }

		Uri IViewableContent.Uri 
		{ 
			get 
			{
				// Page is read twice here, and each read is a fresh lookup by PageID.
				if (Page != null)
					return new Uri(Globals.FullPath(WikiUrls.Instance().View(Page)));

				return null;
			}
		}

		string IViewableContent.TitleHtml(PostTarget target)
		{
			return string.Empty;
		}

		string IViewableContent.ContentHtml(PostTarget target)
		{
			return RenderedBody(target);
		}

		IContentContainer IViewableContent.Container { get { if (Page != null && Page.Wiki != null) return Page.Wiki; else return null; } }

		#endregion

		#region IRateableContent Properties

		int IRateableContent.RatingCount { get { return RatingCount; } }

		int IRateableContent.RatingSum { get { return RatingSum; } }

		#endregion

		#region IRateableContent Methods

		bool IRateableContent.CanRate(User user)
		{
			// Anonymous users cannot rate; a null user throws.
			return !user.IsAnonymous;
		}

		bool IRateableContent.EnableRating(User user)
		{
			return true;
		}

		void IRateableContent.Rate(User user, int rating)
		{
			Wikis.Rate(this, user, rating);
		}

		#endregion


		/// <summary>
		/// Gets the related data if it is present for the leverage object type
		/// </summary>
		/// <typeparam name="T">The related typ</typeparam>
		/// <param name="relatedObject">The future casted related object</param>
		/// <returns>The same object as the out argument, or null</returns>
		public virtual bool GetCurrentRelated<T>(out T relatedObject) where T : class
		{
			Type t = typeof(T);

			relatedObject = default(T);

			// Only User is supported as related data; any other type returns false with a null
			// result.
			if (Globals.MayBeType(typeof(User), t))
			{
				relatedObject = Users.GetUser(this.UserID, false) as T;

				if (relatedObject != null)
					return true;
			}

			return false;
		}
	}
}
