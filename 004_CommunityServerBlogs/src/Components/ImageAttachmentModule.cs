/*
 * Rewrites a weblog post's formatted body just before it renders, replacing matches of the regex
 * from CSRegex.PostFormattedBodyRegex with an img tag for the post's attachment. It acts only when
 * the body contains an [imageattachment marker, checked case-insensitively, and the post has an
 * attachment whose content type starts with image.
 */
using System;
using System.Web;
using System.Xml;

using CommunityServer;
using CommunityServer.Components;

using CommunityServer.Blogs.Components;


namespace CommunityServer.Blogs.Components
{
	public class ImageAttachmentModule : ICSModule
	{
		public ImageAttachmentModule()
		{
		}

		#region ICSModule Members

		public void Init(CommunityServer.Components.CSApplication csa, System.Xml.XmlNode node)
		{
			csa.PreRenderPost += new CommunityServer.Components.CSPostEventHandler(csa_PreRenderPost);
		}

		private void csa_PreRenderPost(IContent content, CSPostEventArgs e)
		{
			if(e.ApplicationType == ApplicationType.Weblog)
			{
				WeblogPost post = content as WeblogPost;
				if(post != null)
				{
					if(post.FormattedBody.ToLower().IndexOf("[imageattachment") == -1)
						return;
					
					if(!post.HasAttachment)
						return;

					if(!post.Attachment.ContentType.StartsWith("image"))
						return;

					string imageTag = "<img src=\"{0}\" alt=\"Attachment: {1} ({2} bytes)\" border=\"0\" />";

					string imageHtml = string.Format(imageTag, HttpUtility.HtmlAttributeEncode(post.Attachment.Url), HttpUtility.HtmlAttributeEncode(post.AttachmentFilename), post.Attachment.Length);

					// Doubling each $ makes Regex.Replace insert any dollar sign from the URL or
					// filename literally instead of reading it as a substitution group.
					post.FormattedBody = CSRegex.PostFormattedBodyRegex().Replace(post.FormattedBody, imageHtml.Replace("$", "$$"));
				}
			}
		}

		#endregion
	}
}
