/*
 * Runs before a post is saved and, for gallery posts being created or updated, passes the body,
 * subject, excerpt and submitter name through the site's censorship transform, but only while the
 * site settings turn censorship on.
 */
using System.Xml;

using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Components
{
	public class CensorModule : ICSModule
	{
		public CensorModule()
		{
			
		}
		
		public void Init(CSApplication csa, XmlNode node )
		{
			// The handler is subscribed for every post update in the application, so it filters by
			// application type, state and post type itself.
			csa.PrePostUpdate += new CSPostEventHandler(csa_BeforeProcessPost);
			
		}

		private void csa_BeforeProcessPost(IContent content, CSPostEventArgs e)
		{
			if (e.ApplicationType == ApplicationType.Gallery
				&& (e.State == ObjectState.Create || e.State == ObjectState.Update)
				&& content is GalleryPost && CSContext.Current.SiteSettings.EnableCensorship)
			{
				GalleryPost myPost = content as GalleryPost;
                // The null check only repeats the type test above, since `content is GalleryPost`
                // already held.
                if (myPost != null)
                {
                    myPost.FormattedBody = Transforms.CensorPost(myPost.FormattedBody);
                    myPost.SetSubjectRaw(Transforms.CensorPost(myPost.Subject));
                    myPost.Excerpt = Transforms.CensorPost(myPost.Excerpt);
                    myPost.SubmittedUserName = Transforms.CensorPost(myPost.SubmittedUserName);
                }
			}
		}

	}
}
