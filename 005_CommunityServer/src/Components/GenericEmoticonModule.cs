/*
 * Replaces emoticon text through Transforms.EmoticonTransforms while messages and content render,
 * only when the output targets the web and the site has emoticons enabled.
 */
using System.Xml;

namespace CommunityServer.Components
{
    public class GenericEmoticonModule : ICSModule
    {
        #region ICSModule Members

        public void Init(CSApplication csa, XmlNode node)
        {
            // Nothing is converted until Init has subscribed both handlers on the CSApplication.
            csa.PreRenderPost += new CSPostEventHandler(csa_PreRenderPost);
            csa.PreMessageRender += new CSMessageHandler(csa_PreMessageRender);
        }

        void csa_PreMessageRender(MessageBase message, CSMessageEventArgs e)
        {
            if (e.Target == PostTarget.Web && CSContext.Current.SiteSettings.EnableEmoticons)
            {
                message.Body = Transforms.EmoticonTransforms(message.Body);
            }
        }

        void csa_PreRenderPost(IContent content, CSPostEventArgs e)
        {
            //we will let the blogs module handle the emoticon conversion for all blog posts
            if (!(content is Post)
                && e.Target == PostTarget.Web && CSContext.Current.SiteSettings.EnableEmoticons)
            {
                // Post instances are skipped, so only other content types have FormattedBody
                // transformed here.
                content.FormattedBody = Transforms.EmoticonTransforms(content.FormattedBody);
            }
        }

        #endregion
    }
}
