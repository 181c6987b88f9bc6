/*
 * Builds Lucene documents for hub pages. Each one gets a stored, untokenized "hub" field holding
 * the section's application key, a URL from HubUrls for the page, and a post date taken from the
 * page's UserTime.
 */
using System;
using Lucene.Net.Documents;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Enterprise.Search
{
    public class SearchableHubDocument : SearchableDocument
    {
        public SearchableHubDocument()
            : base()
        {
            this.applicaitonType = ApplicationType.Hub;
        }

        public override Lucene.Net.Documents.Document CreateDocument(CommunityServer.Components.Section s, CommunityServer.Components.Post p)
        {
            Lucene.Net.Documents.Document doc = base.CreateDocument(s, p);
            doc.Add(new Field("hub", s.ApplicationKey, Field.Store.YES, Field.Index.UN_TOKENIZED));
            return doc;
        }

        protected override string BuildUrl(CommunityServer.Components.Section s, CommunityServer.Components.Post p)
        {
            return HubUrls.Instance().Page((HubPage)p);
        }

        protected override void PopulatePostDate(CommunityServer.Components.Post p, Lucene.Net.Documents.Document doc)
        {
            HubPage hp = p as HubPage;
            // The post must be a HubPage, since the as-cast gives null otherwise. DAY resolution
            // keeps only the calendar day, stored as an eight-digit year-month-day string, so
            // string order matches date order.
            doc.Add(new Field(EnterpriseSearch.Components.Fields.PostDate, Lucene.Net.Documents.DateTools.DateToString(hp.UserTime, Lucene.Net.Documents.DateTools.Resolution.DAY), Field.Store.YES, Field.Index.UN_TOKENIZED));
        }
    }
}
