/*
 * Holds one saved revision of a wiki page: its IDs, title, key, raw and formatted body, tags,
 * author and revision number. Page and User are looked up by ID on every read, and -1 means none.
 * The revision serves as viewable content, whose body is rendered through WikiEvents.OnRender. It
 * is also read-only taggable content, with tags parsed once from the comma-separated Tags string.
 */
using System;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Wikis.Controls;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Summary description for PageRevision.
	/// </summary>
	[Serializable]
	public class PageRevision : IRelatedDataContainer, ITaggableContent, IViewableContent
	{
		private int _id;
		private int _pageID;
		private string _title;
		private string _pageKey;
		private string _body;
		private string _formattedBody;
		private string _tags;
		private int _userID;
		private DateTime _lastModifiedDate;
		private int _revisionNumber;

		/// <summary>
		/// Filled on the first read of ITaggableContent.Tags and kept after that. Changing Tags
		/// through the setter does not clear it.
		/// </summary>
		private string[] contentTags;

		public PageRevision(int id, int pageID, int userID, string title, string pageKey, string body, string formattedBody, string tags, DateTime lastModifiedDate, int revisionNumber)
		{
			_id					= id;
			_pageID				= pageID;
			_title				= title;
			_pageKey			= pageKey;
			_body				= body;
			_formattedBody		= formattedBody;
			_tags				= tags;
			_userID				= userID;
			_lastModifiedDate	= lastModifiedDate;
			_revisionNumber		= revisionNumber;
		}

		public int ID
		{
			get { return _id; }
		}

		public int PageID
		{
			get { return _pageID; }
		}

		public Page Page
		{
			get 
			{ 
				// A negative PageID means no page, and the setter stores -1 for null. Every other
				// read calls Wikis.GetPage again.
				if( PageID < 0 )
				{
					return null;
				}
			
				return Wikis.GetPage( PageID ); 
			}
			set 
			{ 
				if( value == null )
				{
					_pageID = -1;
				}
				else
				{
					_pageID = value.ID;
				}
			}
		}
		
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		public string PageKey
		{
			get { return _pageKey; }
			set { _pageKey = value; }
		}

		public string Body
		{
			get { return _body; }
			set { _body = value; }
		}

		public string FormattedBody
		{
			get { return _formattedBody; }
			set { _formattedBody = value; }
		}

		public string Tags
		{
			get { return _tags; }
			set { _tags = value; }
		}

		public DateTime LastModifiedDate
		{
			get { return _lastModifiedDate; }
			set { _lastModifiedDate = value; }
		}

		public int RevisionNumber
		{
			get { return _revisionNumber; }
			set { _revisionNumber = value; }
		}

		public int UserID
		{
			get { return _userID; }
		}

		public User User
		{
			get 
			{ 
				// As with Page, a negative ID means no user, and each read fetches the user again.
				if( UserID < 0 )
				{
					return null;
				}
			
				return Users.GetUser( UserID, false); 
			}
			set 
			{ 
				if( value == null )
				{
					_userID = -1;
				}
				else
				{
					// A negative ID would be read back as no user, so a user with one is refused.
					if( value.UserID < 0 )
					{
						throw new InvalidOperationException( "User must be set to a User with a valid ID." );
					}

					_userID = value.UserID; 
				}
			}
		}

		public string RenderedBody(PostTarget target) 
		{
			return WikiEvents.OnRender(this, target);
		}

		ApplicationType IViewableContent.ApplicationType 
		{
			get { return ApplicationType.ApplicationKeyWikis; }
		}

		User IViewableContent.User
		{
			get { return this.User; }
		}

		DateTime IViewableContent.Date
		{
			get { return this.LastModifiedDate; }
		}

		Uri IViewableContent.Uri
		{
			// The Uri(string) constructor throws unless the string is an absolute URI.
			get { return new Uri(Globals.FullPath(WikiUrls.Instance().View(this))); }
		}

		string IViewableContent.TitleHtml(PostTarget target)
		{
			return this.Title;
		}

		string IViewableContent.ContentHtml(PostTarget target)
		{
			return this.RenderedBody(target);
		}

		IContentContainer IViewableContent.Container
		{
			get
			{
				// Returns null when the page is missing or has no wiki. Each Page read here does a
				// new lookup.
				if (this.Page != null
					&& this.Page.Wiki != null)
					return this.Page.Wiki;
				return null;
			}
		}

		#region IRelatedDataContainer Members

		public bool GetCurrentRelated<T>(out T relatedObject) where T : class
		{
			Type requestedType = typeof(T);

			relatedObject = null;
			// User is the only related type answered. If T can hold a User, the current user is
			// returned cast to T, and the method returns false when that is null or T does not
			// match.
			if(Globals.MayBeType(typeof(User), requestedType))
			{
				relatedObject = this.User as T;
				if(relatedObject != null)
					return true;
			}
			
			return false;
		}

		#endregion

		#region ITaggableContent Members

		string[] ITaggableContent.Tags
		{
			get
			{
				if (contentTags == null)
				{
					// Entries are split on commas and trimmed, so "a, b ,c" gives a, b and c. An
					// empty Tags string gives one empty entry, which leaves the cache null, so the
					// parse runs again on the next read.
					string[] temp = Tags.Split(',');
					for (int i = 0; i < temp.Length; i++)
						temp[i] = temp[i].Trim();
					if (temp.Length > 0 && !string.IsNullOrEmpty(temp[0]))
						contentTags = temp;
				}
				return contentTags;
			}
		}

		/// <summary>
		/// Tags cannot be changed through this interface: SetTags does nothing and CanSetTags
		/// always returns false.
		/// </summary>
		void ITaggableContent.SetTags(string[] tags, bool saveImmediately)
		{
		}

		bool ITaggableContent.CanSetTags(User user)
		{
			return false;
		}

		ITagsContainer ITaggableContent.TagsContainer
		{
			get { return this.Page.Wiki; }
		}

		#endregion
	}
}
