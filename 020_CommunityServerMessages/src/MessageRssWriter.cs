/*
 * Writes an RSS 2.0 feed of a user's messages into the given StringWriter. Its title and links
 * depend on whether it is an activity, announcement, comment or friends-activity feed. The
 * constructor writes the XML declaration straight to the StringWriter. GetXml then runs Build
 * once, which opens the rss element, declares namespaces, writes one channel with an item per
 * message, and closes everything. The StringWriter's text is the result, so later calls return the
 * same text without building again.
 */
using System;
using System.Xml;
using System.IO;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Messages
{
	public class MessageRssWriter : XmlTextWriter
	{
		#region Properties

		public string StyleSheet
		{
			get { return _styleSheet; }
			set { _styleSheet = value; }
		}

		protected  void WriteStyleSheet(string path)
		{
			// WriteRaw emits the stylesheet processing instruction as is, with its href being
			// BaseUrl followed by the path.
			this.WriteRaw(string.Format(_styleElement, BaseUrl + path));
		}

		#endregion


		public MessageRssWriter(MessageCollection messages,
			User currentUser,
			string baseUrl,
			StringWriter sw,
			bool isAnnouncement,
			bool isComment,
			bool isActivity, 
			bool isFriendsActivity) : base(sw)
		{
			_messages = messages;
			IsActivity = isActivity;
			IsAnnouncement = isAnnouncement;
			IsComment = isComment;
			IsFriendsActivity = isFriendsActivity;
			_sw = sw;
			BaseUrl = baseUrl;
			CurrentUser = currentUser;
			// Written directly to the StringWriter, so it comes before everything the
			// XmlTextWriter produces.
			_sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
		}

		public string GetXml()
		{
			// isBuilt keeps the elements from being written a second time into the same buffer.
			if ( ! isBuilt )
			{
				Build();
				isBuilt = true;
			}
			return _sw.ToString();
		}

		public override string ToString()
		{
			return GetXml();
		}

		private string _styleSheet = Globals.GetSiteUrls().RssStyleSheet();

		protected const string _styleElement = @"<?xml-stylesheet type=""text/xsl"" href=""{0}"" media=""screen""?>";
		private System.IO.StringWriter _sw;
		private bool isBuilt = false;
		private User CurrentUser;
		private bool IsAnnouncement;
		private bool IsComment;
		private bool IsActivity;
		private bool IsFriendsActivity;

		protected string BaseUrl;

		protected MessageCollection _messages;

		protected void Build()
		{
			if (!Globals.IsNullorEmpty(StyleSheet))
				WriteStyleSheet(StyleSheet);

			StartDocument();

			SetNamespaces();

			// Without a current user no channel is written, which leaves an empty rss element.
			if (CurrentUser != null)
			{
				StartChannel();

				BuildChannel(
					SiteUrls.Instance().UserProfile(CurrentUser.Username),
					CSConfiguration.GetConfig().DefaultLanguage);

				if ( _messages != null && _messages.Count > 0 )
				{
					foreach(MessageBase msg in _messages)
					{
						StartItem();
						WriteItem(msg);
						EndItem();
					}
				}
				EndChannel();
			}

			EndDocument();
		}

        protected virtual void WriteItem(MessageBase message)
        {
			// Activity items take their title from the body with HTML removed; all other items use
			// the decoded subject.
			if(!IsActivity)
				WriteElementString("title", Globals.HtmlDecode(message.Subject));
			else
				WriteElementString("title", Formatter.RemoveHtml(message.Body));

			WriteElementString("link", FormatUrl(BuildLink(message)));
			// The "r" format gives the RFC 1123 date form that RSS expects, after conversion to
			// UTC.
			WriteElementString("pubDate", message.DateCreated.ToUniversalTime().ToString("r"));
			WriteElementString("dc:creator", message.Author.Username);
			WriteElementString("description", message.RenderedBody(PostTarget.Rss));
        }

		/// <summary>
		/// Every item links to the same user page, chosen by feed type in the order announcement,
		/// activity, comment, then profile; with no user the link is empty.
		/// </summary>
		private string BuildLink(MessageBase message)
		{
			if (CurrentUser == null)
				return string.Empty;

			if(IsAnnouncement)
				return SiteUrls.Instance().UserAnnouncements ( CurrentUser.Username );

			if(IsActivity)
				return SiteUrls.Instance().UserActivities(CurrentUser.Username);

			if(IsComment)
				return SiteUrls.Instance().UserComments (CurrentUser.Username );

			return SiteUrls.Instance().UserProfile( CurrentUser.Username ) ;
		}

		protected void StartDocument()
		{
			if (!Globals.IsNullorEmpty(StyleSheet))
				WriteStyleSheet(StyleSheet);
			// Leaves the rss start tag open so that SetNamespaces can add its xmlns attributes to
			// it.
			base.WriteStartElement("rss");
			WriteAttributeString("version", "2.0");
		}

		protected void EndDocument()
		{
			WriteEndElement();
		}

		protected void SetNamespaces()
		{
			WriteAttributeString("xmlns:dc", "http://purl.org/dc/elements/1.1/");
			WriteAttributeString("xmlns:slash", "http://purl.org/rss/1.0/modules/slash/");
			WriteAttributeString("xmlns:wfw", "http://wellformedweb.org/CommentAPI/");
		}

		protected void StartChannel()
		{
			base.WriteStartElement("channel");
		}

		protected void BuildChannel(string link, string lang)
		{
			string title = CurrentUser.DisplayName;

			// The channel title checks the flags in a different order from BuildLink: activity,
			// announcement, comment, friends activity, and otherwise the plain display name.
			if(IsActivity)
				title = String.Format(ResourceManager.GetString("ViewUserProfile_UserActivity"), CurrentUser.DisplayName);
			else if(IsAnnouncement)
				title = String.Format(ResourceManager.GetString("ViewUserProfile_Tab_UserAnnouncements"), CurrentUser.DisplayName);
			else if(IsComment)
				title = String.Format(ResourceManager.GetString("ViewUserProfile_Tab_UserComments"), CurrentUser.DisplayName);
			else if(IsFriendsActivity)
				title = String.Format( ResourceManager.GetString("ViewUserProfile_UserFriendsActivity"), CurrentUser.DisplayName);
			
			WriteElementString("title", title);
			WriteElementString("link", FormatUrl(link));
			WriteElementString("description", string.Empty);
			WriteElementString("dc:language", lang);

			WriteElementString("generator", SiteStatistics.CommunityServerVersionVersionInfo);
		}

		protected string FormatUrl(string url)
		{
			if (url.IndexOf("http://", 0) >= 0)
			{
				return url;
			}
			return BaseUrl + url;
		}

		protected void EndChannel()
		{
			WriteEndElement();
		}

		protected void StartItem()
		{
			WriteStartElement("item");
		}

		protected void EndItem()
		{
			WriteEndElement();
		}
	}
}
