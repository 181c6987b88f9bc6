using System;
using System.Collections.Generic;

using CommunityServer.Components;

namespace CommunityServer.Spam
{
    /// <summary>
    /// Represents the content that is to be scored by a spam filtering routine.
    /// </summary>
    public class ScoreableContent
    {
        /// <summary>
        /// Stays null when the array constructor gets a null or empty array.
        /// </summary>
        private string _content;
        private System.Net.IPAddress _authorIPAddress;
        private User _author;
        private DateTime _creationDateTime;
        private Type _sourceType;
        private object _sourceObject;

		/// <summary>
		/// Initializes an instance of CommunityServer.Spam.ScoreableContent
		/// </summary>
		/// <param name="author">The author of the scored content</param>
		/// <param name="creationDateTime">The date and time that the scored content was created</param>
		/// <param name="authorIPAddress">The IP address from which this content originated</param>
		/// <param name="sourceType">The source type of the content.</param>
		/// <param name="content">The object containing the content to be evaluated as one or more strings.</param>
        public ScoreableContent(User author, DateTime creationDateTime, System.Net.IPAddress authorIPAddress, Type sourceType, string[] content)
        {
            _author = author;
            _creationDateTime = creationDateTime;
            _authorIPAddress = authorIPAddress;
            _sourceType = sourceType;

            //Concat the non-null/empty strings.

            if (content != null && content.Length > 0)
            {
                // The caller's array is copied, then null and empty entries are removed before
                // joining with single spaces. For example, {"a", null, "", "b"} gives "a b", and
                // an array of only empty entries gives "".
                List<string> stringList = new List<string>(content);
                stringList.RemoveAll(IsNullOrEmptyPredicate);


                _content = String.Join(" ", stringList.ToArray());
            }
        }

		/// <summary>
		/// Initializes an instance of CommunityServer.Spam.ScoreableContent
		/// </summary>
		/// <param name="author">The author of the scored content</param>
		/// <param name="creationDateTime">The date and time that the scored content was created</param>
		/// <param name="authorIPAddress">The IP address from which this content originated</param>
		/// <param name="sourceType">The source type of the content.</param>
		/// <param name="content">The object containing the content to be evaluated as one or more strings.</param>
		/// <param name="sourceObject">The actual Content object that the text stored in this ScoreableContent was derived from.</param>
        public ScoreableContent(CommunityServer.Components.User author, DateTime creationDateTime, System.Net.IPAddress authorIPAddress, Type sourceType, string[] content, object sourceObject) : this(author, creationDateTime, authorIPAddress, sourceType, content)
        {
            // Chained to the array constructor, which sets all the other fields first.
            _sourceObject = sourceObject;
        }

		/// <summary>
		/// Initializes an instance of CommunityServer.Spam.ScoreableContent
		/// </summary>
		/// <param name="author">The author of the scored content</param>
		/// <param name="creationDateTime">The date and time that the scored content was created</param>
		/// <param name="authorIPAddress">The IP address from which this content originated</param>
		/// <param name="content">The object containing the content to be evaluated as a string.</param>
		/// <param name="sourceType">The source type of the content.</param>
        public ScoreableContent(User author, DateTime creationDateTime, System.Net.IPAddress authorIPAddress, Type sourceType, string content)
        {
            _author = author;
            _creationDateTime = creationDateTime;
            _authorIPAddress = authorIPAddress;
            _sourceType = sourceType;
            // The text is stored as given, null or empty included, unlike the array constructor,
            // which filters and joins.
            _content = content;
        }

		/// <summary>
		/// Initializes an instance of CommunityServer.Spam.ScoreableContent
		/// </summary>
		/// <param name="author">The author of the scored content</param>
		/// <param name="creationDateTime">The date and time that the scored content was created</param>
		/// <param name="authorIPAddress">The IP address from which this content originated</param>
		/// <param name="content">The object containing the content to be evaluated as a string.</param>
		/// <param name="sourceType">The source type of the content.</param>
		/// <param name="sourceObject">The actual Content object that the text stored in this ScoreableContent was derived from.</param>
        public ScoreableContent(User author, DateTime creationDateTime, System.Net.IPAddress authorIPAddress, Type sourceType, string content, object sourceObject) : this(author,creationDateTime,authorIPAddress,sourceType, content)
        {
            // Chained to the string constructor, which sets all the other fields first.
            _sourceObject = sourceObject;
        }


		/// <summary>
		/// Gets the content
		/// </summary>
        public string Content
        {
            // Null when the array constructor got a null or empty array, or when the string
            // constructor got null.
            get { return _content; }
        }

		/// <summary>
		/// Gets the IP address from which this content originated
		/// </summary>
        public System.Net.IPAddress AuthorIPAddress
        {
            get { return _authorIPAddress; }
        }

		/// <summary>
		/// Gets the author of the scored content
		/// </summary>
        public User Author
        {
            get { return _author; }
        }

		/// <summary>
		/// Gets the date and time that the scored content was created
		/// 
		/// </summary>
        public DateTime CreationDateTime
        {
            get { return _creationDateTime; }
        }

		/// <summary>
		/// Gets the source type of the content.
		/// </summary>
        public Type SourceType
        {
            get { return _sourceType; }
        }

		/// <summary>
		/// Gets the actual Content object that the text stored in this ScoreableContent was derived from.
		/// </summary>
        public object SourceObject
        {
            // Null unless a constructor that takes a source object was used.
            get { return _sourceObject; }
        }

        #region Quote Predicate Methods
        /// <summary>
        /// Passed to RemoveAll as a Predicate&lt;string&gt;.
        /// </summary>
        private bool IsNullOrEmptyPredicate(string content)
        {
            return String.IsNullOrEmpty(content);
        }
        #endregion
    }
}
