/*
 * Holds one contact message sent to a weblog: the sender's email and name, a subject, a body and a
 * moderation flag, plus a shortened excerpt of the body for listings. The weblog ID and creation
 * date are set only by the constructors, while the other fields also have setters.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	public class WeblogContactRequest
	{
		#region Members
		
		int _id;
		int _weblogId;
		string _subject;
		string _body;
		bool _isModerated;
		DateTime _creationDate;
		string _emailAddress;
		string _name;

		#endregion

		#region Constructors
		/// <summary>
		/// For a new message: stamps the current local time, leaves Name empty and leaves Id at its
		/// default of 0.
		/// </summary>
		public WeblogContactRequest(int weblogId, string subject, string body, bool isModerated, string emailAddress)
			: this(weblogId, subject, body, isModerated, emailAddress, System.DateTime.Now, String.Empty)
		{
		}

		public WeblogContactRequest(int weblogId, string subject, string body, bool isModerated, string emailAddress, DateTime creationDate, String name)
		{
			this._weblogId = weblogId;
			this._subject = subject;
			this._body = body;
			this._isModerated = isModerated;
			this._creationDate = creationDate;
			this._emailAddress = emailAddress;
			this._name = name;
		}

		/// <summary>
		/// For a stored message whose Id is already known, so every field, Id included, is
		/// supplied.
		/// </summary>
		public WeblogContactRequest(int id, int weblogId, string subject, string body, bool isModerated, string emailAddress, DateTime creationDate, String name)
		{
			this._id = id;
			this._weblogId = weblogId;
			this._subject = subject;
			this._body = body;
			this._isModerated = isModerated;
			this._creationDate = creationDate;
			this._emailAddress = emailAddress;
			this._name = name;
		}

		#endregion

		#region Properties

		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public int WeblogId
		{
			get { return this._weblogId; }
		}

		public string Subject
		{
			get { return this._subject; }
			set { this._subject = value; }
		}

		public string Body
		{
			get { return this._body; }
			set { this._body = value; }
		}

		public bool IsModerated
		{
			get { return this._isModerated; }
			set { this._isModerated = value; }
		}

		public DateTime CreationDate
		{
			get { return this._creationDate; }
		}

		public string EmailAddress
		{
			get { return this._emailAddress; }
			set { this._emailAddress = value; }
		}

		public string Name
		{
			get { return this._name; }
			set { this._name = value; }
		}

		public string Excerpt
		{
			get
			{
				// Strips markup from the body with a limit of 250 characters.
				String excerptStr = Formatter.RemoveHtml(Body, 250);

				// The ellipsis test uses the raw Body length, markup included, so a 300-character
				// body whose plain text is 200 characters still gets "..." appended.
				if (Body.Length > 250)
				{
					excerptStr += "...";
				}

				return excerptStr;
			}
		}

		#endregion
	}
}
