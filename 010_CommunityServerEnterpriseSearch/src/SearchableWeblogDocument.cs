/*
 * Builds Lucene documents for blog posts and their replies. Each one gets a stored, untokenized
 * "blog" field with the section's application key and a post date from UserTime at day resolution.
 * Replies get URLs that point through their root post, and comments and trackbacks get a lower
 * boost when comment indexing is on.
 */
using System;
using Lucene.Net.Documents;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using Tokens = CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Enterprise.Search
{

	public class SearchableWeblogDocument : SearchableDocument
	{
		public SearchableWeblogDocument() : base()
		{
			this.applicaitonType=ApplicationType.Weblog;
		}

		public override  Lucene.Net.Documents.Document CreateDocument(CommunityServer.Components.Section s, CommunityServer.Components.Post p)
		{
			Lucene.Net.Documents.Document doc = base.CreateDocument(s,p);
			doc.Add(new Field("blog",s.ApplicationKey,Field.Store.YES,Field.Index.UN_TOKENIZED));
			return doc;
		}

		protected override string BuildUrl(CommunityServer.Components.Section s, CommunityServer.Components.Post p)
		{
			Weblog w = s as Weblog;
			WeblogPost wp = p as WeblogPost;
			WeblogPost root = null;
			// A positive ParentID other than the post's own ID marks a reply, so the parent is
			// fetched and the URL is built against that root post. For hub sections the root is
			// fetched but not used.
			if(wp.ParentID>0 && wp.ParentID!=wp.PostID)
				root = WeblogPosts.GetPost(wp.ParentID, false, false, true);

			if (s.Hub==null)
				if(root!=null)
					return BlogUrls.Instance().Post(root,w,wp);
				else
					return BlogUrls.Instance().Post(wp,w);
			
			return BlogUrls.Instance().HubPost(s.Hub.ApplicationKey,(WeblogPost)p);
		}

		protected override void PopulatePostDate(CommunityServer.Components.Post p, Lucene.Net.Documents.Document doc)
		{
			WeblogPost wp = p as WeblogPost;
			doc.Add(new Field(EnterpriseSearch.Components.Fields.PostDate,Lucene.Net.Documents.DateTools.DateToString(wp.UserTime,Lucene.Net.Documents.DateTools.Resolution.DAY),Field.Store.YES,Field.Index.UN_TOKENIZED));			
		}

		protected override float BoostFactor(CommunityServer.Components.Section s, CommunityServer.Components.Post p)
		{
			WeblogPost wp = (WeblogPost)p;
			float boost = base.BoostFactor(s,p);
			//downweight comments and trackbacks
			if(SearchConfig.Instance().IndexComments && (wp.BlogPostType==BlogPostType.Comment || wp.BlogPostType==BlogPostType.TrackBack)) 
				boost = boost/10;
			return boost;
		}
	}
}
