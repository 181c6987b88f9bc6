/*
 * Base for message content that holds ID, author, subject, body and creation time, fills defaults
 * at construction and exposes itself as viewable content under the Messaging application.
 * Rendering works on a copy made through the subclass, so pre-render handlers do not alter the
 * stored body.
 */
using System;

namespace CommunityServer.Components
{
	[Serializable]
	public abstract class MessageBase : IViewableContent, IRelatedDataContainer
	{
		private Guid _id;
		private User _author;
		private string _subject;
		private string _body;
		private DateTime _dateCreated;

		public abstract string Url();

		public Guid		Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public User Author
		{
			get { return _author; }
			set { _author = value; }
		}

		public string Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}

		public string Body
		{
			get { return _body; }
			set { _body = value; }
		}

		public DateTime DateCreated
		{
			get { return _dateCreated; }
			set { _dateCreated = value; }
		}

		/// <summary>
		/// Subclasses return a fresh instance of their own type, which lets Copy keep the concrete
		/// type.
		/// </summary>
		protected abstract MessageBase CreateInstance();

		public virtual MessageBase Copy()
		{
			// Only these five base fields are copied; Author is a reference, so the copy and the
			// original share the same User.
			var target = CreateInstance();
			target.DateCreated	= DateCreated;
			target.Body					= Body;
			target.Subject			= Subject;
			target.Author				= Author;
			target.Id						= Id;
			return target;
		}
		
		public virtual string RenderedBody(PostTarget target)
		{
			var copy = Copy();
			// Handlers receive the copy and may rewrite its Body for the target, and the result is
			// read back from that copy.
			CSEvents.PreRenderMessage(copy, target);
			return copy.Body;
		}

		protected MessageBase()
		{
			// Each new message gets a fresh ID and a local-time creation date; the author stays
			// null when there is no context or no context user.
			_id						= Guid.NewGuid();
			_dateCreated	= System.DateTime.Now;
			_subject			= string.Empty;
			_body				= string.Empty;
			if (CSContext.Current != null && CSContext.Current.User != null)
				_author = CSContext.Current.User;
		}

		ApplicationType IViewableContent.ApplicationType { get { return ApplicationType.Messaging; } }
		User IViewableContent.User { get { return Author; } }
		DateTime IViewableContent.Date { get { return DateCreated; } }
		Uri IViewableContent.Uri { get { return new Uri(Globals.FullPath(Url())); } }
		string IViewableContent.TitleHtml(PostTarget target) { return Subject; }
		string IViewableContent.ContentHtml(PostTarget target) { return RenderedBody(target); }
		IContentContainer IViewableContent.Container { get { return null; } }

		public virtual bool GetCurrentRelated<T>(out T relatedObject) where T : class
		{
		    var relatedObjectType = typeof(T);
		    relatedObject = default(T);

            // Only a request for User is answered, with the author; any other type, or a null
            // author, returns false with a null result.
            if (Globals.MayBeType(typeof(User), relatedObjectType))
            {
                relatedObject = Author as T;
                if (relatedObject != null)
                    return true;
            }

		    return false;
		}
	}
}
