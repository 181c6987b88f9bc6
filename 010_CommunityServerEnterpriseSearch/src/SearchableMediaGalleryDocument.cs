/*
 * Indexes media gallery posts by adding a mediagallery field, holding the section's application
 * key, to the base document. SearchConfig.IndexComments changes both URLs and boosts. When it is
 * on, URLs point to the parent post through ThreadStarterPostId, and non-file posts get a tenth of
 * the base boost, so 0.5 becomes 0.05. Hub sections use the hub's application key in their URLs.
 */
using System;
using CommunityServer.Components;
using CommunityServer.EnterpriseSearch.Components;
using CommunityServer.MediaGalleries.Components;
using Lucene.Net.Documents;

namespace CommunityServer.Enterprise.Search
{
    public class SearchableMediaGalleryDocument : SearchableDocument
    {
        public SearchableMediaGalleryDocument()
            : base()
        {
            // Sets the type that GetApp and GetPermissions read in the base class.
            applicaitonType = ApplicationType.MediaGallery;
        }

        #region Overrides of SearchableDocument

        /// <summary>
        /// Only this two-argument overload adds the mediagallery field. A call that passes tags
        /// goes straight to the base overload.
        /// </summary>
        public override Document CreateDocument(Section s, Post p)
        {
            Document doc = base.CreateDocument(s, p);
        
            doc.Add(new Field("mediagallery", s.ApplicationKey, Field.Store.YES, Field.Index.UN_TOKENIZED));

            return doc;
        }

        #endregion

        protected override string BuildUrl(Section s, Post p)
        {
            int postID;
            if(SearchConfig.Instance().IndexComments)
                postID = ThreadStarterPostId(p);
            else
                postID = p.PostID;

            if (s.Hub==null)
                return MediaGalleryUrls.Instance().ViewMediaGalleryPost(s.ApplicationKey, postID);
            else
                return MediaGalleryUrls.Instance().HubMediaGalleryPost(s.Hub.ApplicationKey, postID);
        }

        protected override float BoostFactor(Section s, Post p)
        {
            // The cast requires every post given to this class to be a MediaGalleryPost.
            MediaGalleryPost mg = (MediaGalleryPost)p;
            float baseBoost = base.BoostFactor(s, p);
            if (SearchConfig.Instance().IndexComments && mg.MediaGalleryPostType != MediaGalleryPostType.File)
                baseBoost /= 10;
            return baseBoost;
        }
    }
}
