using System;

using CommunityServer.Common;
using CommunityServer.Components;

namespace CommunityServer.Messages
{
    /// <summary>
    /// A simple, non-threaded message that can be logged automatically by Community Server as changes occur, 
    /// or made available for custom extension through the Community Server API.  Some activities include 
    /// blogging, commenting upon a blog, completing a wiki article, and adding a blog photo to a photo 
    /// gallery.  Each of these activities can result in a custom <see cref="ActivityMessage"/> being published
    /// to participants in a Community Server application, and even dynamically displayed in the 
    /// user interface.  
    /// </summary>
    [Serializable]
    public class ActivityMessage : MessageBase, IActivityMessage
	{
        #region Private Fields

        private string _type;
	    private int? _groupId;

        #endregion

        #region Public Properties

        /// <summary>
        /// The name of the <b>activity type</b> used to create this <see cref="ActivityMessage" />.  
        /// For example, Blogging creates an activity of type Blog.Post.Create.
        /// </summary>
		public string Type
		{
			// Callers use the [Namespace].[Service].[Action] form for this value. Activity queries
			// filter on it.
			get { return _type; }
            set { _type = value; }
		}

        /// <summary>
        /// Not currently used in Community Server.
        /// </summary>
        public int? GroupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Create a new <see cref="ActivityMessage" />.  Set the type using the 
        /// [Namespace].[Service].[Action] pattern.
        /// </summary>
        public ActivityMessage() { }

        /// <summary>
        /// Create a new <see cref="ActivityMessage" /> with the specified <see cref="ActivityMessageType" />.
        /// </summary>
        /// <param name="messageType">A messages type that is based on the <b>[Namespace].[Service].[Action]</b>
        /// pattern.
        /// </param>
        public ActivityMessage(ActivityMessageType messageType) : this(messageType.ToString()) { }

        /// <summary>
        /// Create a new <see cref="ActivityMessage" /> of the type passed in by <paramref name="messageType"/>.
        /// </summary>
        /// <param name="messageType">A message type that is based on the <b>[Namespace].[Service].[Action]</b>
        /// pattern.
        /// </param>
        public ActivityMessage(string messageType)
		{
            // The ActivityMessageType overload arrives here with messageType.ToString().
            _type = messageType;
        }

        #endregion

        #region Public Methods

        protected override MessageBase CreateInstance()
        {
            return new ActivityMessage();
        }

        public override MessageBase Copy()
        {
            MessageBase m = base.Copy();
			
			// Type and GroupId are copied only when base.Copy returns an ActivityMessage;
			// otherwise the copy lacks them.
			ActivityMessage p = m as ActivityMessage;
			if (p != null)
			{
				p.Type = this.Type;
			    p.GroupId = this.GroupId;
			}
			return m;
        }

        /// <summary>
        /// Log the new <see cref="ActivityMessage" />.
        /// </summary>
        public ActivityMessage LogActivity()
        {
            // Validation runs before logging, so nothing is stored when Author, Body or Type is
            // missing. A null hubId means no hub.
            ArgumentHelper.AssertNotNull(this.Author, "this.Author", BadValueMessages.UserNotNull);
            ArgumentHelper.AssertNotNullOrEmpty(this.Body, "this.Body", BadValueMessages.StringNotNullNorEmpty);
            ArgumentHelper.AssertNotNullOrEmpty(this.Type, "this.Type", BadValueMessages.StringNotNullNorEmpty);

	        return Messaging.LogActivityMessage(this, null);
        }

	    /// <summary>
	    /// Log the new <see cref="ActivityMessage" />.
	    /// </summary>
        /// <param name="hubId">Hub Id to associate this activity with</param>
	    public ActivityMessage LogActivity(int hubId)
	    {
            ArgumentHelper.AssertNotNull(this.Author, "this.Author", BadValueMessages.UserNotNull);
            ArgumentHelper.AssertNotNullOrEmpty(this.Body, "this.Body", BadValueMessages.StringNotNullNorEmpty);
            ArgumentHelper.AssertNotNullOrEmpty(this.Type, "this.Type", BadValueMessages.StringNotNullNorEmpty);
            // Hub ids must be above zero. Use the parameterless overload for activities without a
            // hub.
            ArgumentHelper.AssertGreaterThanZero(hubId, "hubId", BadValueMessages.IdCantBeLessOrEqualZero);

            return Messaging.LogActivityMessage(this, hubId);
	    }

		public override string Url()
		{
            // Links to the author's activity page; an empty string when there is no author.
            if (this.Author != null)
                return SiteUrls.Instance().UserActivities(this.Author.Username);

            return string.Empty;
		}
        #endregion


	    #region IActivityMessage

	    /// <summary>
	    /// Explicit interface members read and write the same base values as the public properties,
	    /// so both views stay in step.
	    /// </summary>
	    Guid IActivityMessage.Id
	    {
	        get { return base.Id; }
	        set { base.Id = value; }
	    }

	    string IActivityMessage.Body
	    {
	        get { return base.Body; }
	        set { base.Body = value; }
	    }

	    User IActivityMessage.Author
	    {
	        get { return base.Author; }
	        set { base.Author = value; }
	    }

	    DateTime IActivityMessage.DateCreated
	    {
	        get { return base.DateCreated; }
	        set { base.DateCreated = value; }
	    }

	    #endregion

	}
}
