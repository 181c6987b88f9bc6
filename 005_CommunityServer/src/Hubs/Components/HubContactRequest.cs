using System;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// Respresents a single contact request to a hub moderator
	/// </summary>
	public class HubContactRequest
	{
		private int _id;
		private int _hubId;
		private string _subject;
		private string _body;
		private bool _isModerated;

		DateTime _creationDate;
		private string _emailAddress;
		private string _name;

		/// <summary>
		/// Instantiates a new HubContactRequest
		/// </summary>
		public HubContactRequest(int hubId, string subject, string body, bool isModerated, string emailAddress)
			: this(hubId, subject, body, isModerated, emailAddress, DateTime.Now, string.Empty)
		{
		}

		/// <summary>
		/// Instantiates a new HubContactRequest
		/// </summary>
		public HubContactRequest(
            int hubId, 
            string subject, 
            string body, 
            bool isModerated, 
            string emailAddress, 
            DateTime creationDate, 
            string name)
		{
			_hubId = hubId;
			
			_subject = subject;
			_body = body;
			_isModerated = isModerated;
			_creationDate = creationDate;
			
			_emailAddress = emailAddress;
			_name = name;
		}

		/// <summary>
		/// Instantiates a new HubContactRequest
		/// </summary>
		public HubContactRequest(
            int id,
            int hubId, 
            string subject, 
            string body, 
            bool isModerated, 
            string emailAddress, 
            DateTime creationDate, 
            string name)
		{
			_id = id;
			_hubId = hubId;

			_subject = subject;
			_body = body;
			_isModerated = isModerated;
			_creationDate = creationDate;

			_emailAddress = emailAddress;
			_name = name;
		}

		/// <summary>
		/// The unique ID for this hub request
		/// </summary>
		/// <value>The ID for this hub request</value>
		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// The hub to which this contact request is associated
		/// </summary>
		/// <value>The hub for this request</value>
		public int HubId
		{
			get { return _hubId; }
		}

		/// <summary>
		/// Subject of this request
		/// </summary>
		/// <value>The subject of this request</value>
		public string Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}

		/// <summary>
		/// Body text of this request
		/// </summary>
		/// <value>The body text of this request</value>
		public string Body
		{
			get { return _body; }
			set { _body = value; }
		}

		/// <summary>
		/// Wether this request comes from a moderated user
		/// </summary>
		/// <value>Wether this request comes from a moderated user</value>
		public bool IsModerated
		{
			get { return _isModerated; }
			set { _isModerated = value; }
		}

		/// <summary>
		/// Date this request was created
		/// </summary>
		/// <value>Date this request was created</value>
		public DateTime CreationDate
		{
			get { return _creationDate; }
		}

		/// <summary>
		/// Email address provided with the request (if the user was not logged in)
		/// </summary>
		/// <value>The email address provided with the request (if the user was not logged in)</value>
		public string EmailAddress
		{
			get { return _emailAddress; }
			set { _emailAddress = value; }
		}

		/// <summary>
		/// Name provided with the request (if the user was not logged in)
		/// </summary>
		/// <value>The name provided with the request (if the user was not logged in)</value>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Generates an 'excerpt' of the request body
		/// </summary>
		public string Excerpt
		{
			get
			{
				// The length check uses the raw body, markup included. A 300-character body
				// therefore gets "..." even if its text is shorter once tags are stripped. A null
				// body throws.
				string excerpt = Formatter.RemoveHtml(Body, 250);
				
				if (Body.Length > 250)
					excerpt += "...";

				return excerpt;
			}
		}
	}
}
