/*
 * A plain data carrier for one outgoing email, filled by CSMCSModule once per recipient and sent
 * as the body of a queue message. It is marked Serializable and has no behaviour, only fields with
 * defaults behind settable properties.
 */
using System;
using System.Collections;

using CommunityServer.Components;

namespace CommunityServer.Mail.Common.Components
{
	[Serializable]
	public class Message
	{
		private string _fromName;
		private string _fromAddress;
		private string _toAddress;
		private string _subject;
		private string _body;
		private string _headerCharacterSet = null;
		/// <summary>
		/// Kept unless the sender supplies a charset from the post's language; HeaderCharacterSet
		/// stays null unless one is given.
		/// </summary>
		private string _characterSet = "iso-8859-1";
		private MailFormat _bodyFormat;
		private MailPriority _priority;
        /// <summary>
        /// -1 marks an unset ID; the module fills PostID, ReplyPostID with the post's parent ID and
        /// UserID with the recipient's user ID.
        /// </summary>
        private int _postID = -1;
		private int _replyPostID = -1;
		private int _userID = -1;
		private string _listAddress;
		private string _applicationName = null;
	    /// <summary>
	    /// Starts as an empty list, and CustomHeaders starts as null; the module sets neither.
	    /// </summary>
	    private ArrayList _attachmentIDs = new ArrayList();
        private string[] _customHeaders = null;

        public Message() {}

		public string FromName
		{
			get { return _fromName; }
			set { _fromName = value; }
		}

		public string FromAddress
		{
			get { return _fromAddress; }
			set { _fromAddress = value; }
		}

		public string ToAddress
		{
			get { return _toAddress; }
			set { _toAddress = value; }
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

		public MailFormat BodyFormat
		{
			get { return _bodyFormat; }
			set { _bodyFormat = value; }
		}

		public MailPriority Priority
		{
			get { return _priority; }
			set { _priority = value; }
		}

		public string CharacterSet
		{
			get { return _characterSet; }
			set { _characterSet = value; }
		}

		public string HeaderCharacterSet
		{
			get { return _headerCharacterSet; }
			set { _headerCharacterSet = value; }
		}

		public int PostID
		{
			get { return _postID; }
			set { _postID = value; }
		}

		public int ReplyPostID
		{
			get { return _replyPostID; }
			set { _replyPostID = value; }
		}

		public int UserID
		{
			get { return _userID; }
			set { _userID = value; }
		}

		public string ListAddress
		{
			get { return _listAddress; }
			set { _listAddress = value; }
		}

	    public ArrayList AttachmentIDs
	    {
	        get { return _attachmentIDs; }
	        set { _attachmentIDs = value; }
	    }

	    public string ApplicationName
		{
			get { return _applicationName; }
			set { _applicationName = value; }
		}

        /// <summary>
        /// No default, so both stay null until set; the module sets both to the list address plus
        /// the domain.
        /// </summary>
        public string Sender { get; set; }

        public string ReplyTo { get; set; }

        public string[] CustomHeaders
        {
            get { return _customHeaders; }
            set { _customHeaders = value; }
        }
	}
}
