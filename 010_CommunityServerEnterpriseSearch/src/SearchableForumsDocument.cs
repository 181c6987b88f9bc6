/*
 * Builds Lucene documents for forum posts. Each one is the base document plus a stored,
 * untokenized "forumid" field holding the section ID, so it can be matched exactly. The URL is the
 * site's post URL for sections outside a hub, and otherwise a hub post URL built from the hub's
 * application key, the thread ID and the post ID.
 */
using System;
using CommunityServer.Components;

using Lucene.Net.Documents;
using CommunityServer.Discussions.Components;
using CommunityServer.Configuration;
using Tokens=CommunityServer.Components;


namespace CommunityServer.Enterprise.Search
{
	public class SearchableForumsDocument : SearchableDocument
	{
		
		public SearchableForumsDocument() : base()
		{
			this.applicaitonType=ApplicationType.Forum;
		}

		/// <summary>
		/// Build Forums Post Url
		/// </summary>
		protected override string BuildUrl(CommunityServer.Components.Section s, CommunityServer.Components.Post p)
		{
			if(s.Hub==null)
				return Globals.GetSiteUrls().Post(p.PostID);
			
			return ForumUrls.Instance().HubPost(s.Hub.ApplicationKey,p.ThreadID,p.PostID);
		}

		/// <summary>
		/// Creates a lucene document for forums
		/// </summary>
		public override Lucene.Net.Documents.Document CreateDocument(CommunityServer.Components.Section s, CommunityServer.Components.Post p)
		{
			Lucene.Net.Documents.Document doc = base.CreateDocument(s,p);
			doc.Add(new Field("forumid",s.SectionID.ToString(),Field.Store.YES,Field.Index.UN_TOKENIZED));
			return doc;
		}
	}
}
