using System;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;
namespace CommunityServer.Enterprise.Search
{
	[Serializable]
	public class MediaGalleriesIndexTask : IndexTask
	{
		/// <summary>
		/// Constructs a media galleries index task.
		/// </summary>
		public MediaGalleriesIndexTask(int settingsid,int itemsToIndex):base(settingsid,itemsToIndex){}
	
		/// <summary>
		///Returns a lucene document colleciton of media galleries orresponding to 
		/// items needing to be indexed

		/// </summary>
		public override DocumentCollection GetDocuments()
		{
			DocumentCollection docs = new DocumentCollection();
			PostSet ps = MediaGalleryDataProvider.Instance().SearchReindexPosts(this.NumberOfItemsToIndex,this.SettingsID);
			MediaGalleryPost mgp;
			
			// Check user for search roles
			if(CSContext.Current.User == null) CSContext.Current.User = Users.GetAnonymousUser();
			
			foreach(MediaGalleryPost p in ps.Posts)
			{
				// A post without a UserID takes its AuthorID, so the indexed owner is never zero
				// when an author is known.
				if(p.UserID==0) p.UserID=p.AuthorID;
				mgp =p as MediaGalleryPost;

				SearchableMediaGalleryDocument mgSearch = new SearchableMediaGalleryDocument();

				MediaGallery mg = MediaGalleries.Components.MediaGalleries.GetMediaGallery(p.SectionID);
				// Stamps the gallery with this task's site before the document is built, so the
				// document belongs to the site being indexed.
				mg.SettingsID = this.SettingsID;
				docs.Add(mgSearch.CreateDocument(mg,mgp,p.Categories));
				// Remembers the post so its index status can be reset after the documents are
				// written.
				this.AddPostIDToReset(p.PostID);
			}
			return docs;
		}
		
	}
}
