/*
 * Adds emoticon rendering to blog content by subscribing to PrePostUpdate in Init. For weblog
 * posts that are not being deleted, the handler rewrites FormattedBody through the emoticon
 * transforms whenever the site settings enable emoticons.
 */
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	public class WeblogEmoticonsModule : ICSModule
	{
		public WeblogEmoticonsModule()
		{}

		#region ICSModule Members

		public void Init( CSApplication csa, XmlNode node )
		{
            csa.PrePostUpdate += new CSPostEventHandler( csa_PrePostUpdate );
		}

        private void csa_PrePostUpdate( IContent content, CSPostEventArgs e )
		{
            if ( e.ApplicationType != ApplicationType.Weblog )
                return;

            WeblogPost weblogPost = content as WeblogPost;
            // The handler skips any content that is not a WeblogPost, and it skips delete
            // operations.
            if ( weblogPost != null && e.State != ObjectState.Delete )
            {
                CSContext context = CSContext.Current;
                if ( context.SiteSettings.EnableEmoticons )
                    weblogPost.FormattedBody = Transforms.EmoticonTransforms( weblogPost.FormattedBody );
            }
		}

		#endregion
	}
}
