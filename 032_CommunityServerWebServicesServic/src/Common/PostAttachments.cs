/*
 * Converts a PostAttachment domain object into the PostAttachmentInfo serialization type by
 * copying its properties onto a new instance. The class holds only a static method and cannot be
 * instantiated from outside.
 */
namespace CommunityServer.WebServices.Services.Common
{
	#region using directives
	using System.Web;
	using System.Xml.XPath;
	using System.Xml.Serialization;
	using System.Data.SqlClient;

	using CommunityServer;
	using CommunityServer.Configuration;
	using CommunityServer.Components;
	using CommunityServer.Blogs.Components;
	using CommunityServer.WebServices;
	using CommunityServer.WebServices.Serialization.Common;
	using CommunityServer.Discussions.Components;
	using CommunityServer.MediaGalleries.Components;
	
	using Serialization = CommunityServer.WebServices.Serialization;
	#endregion

	/// <summary>
	/// Class for handling serialization of PostAttachment
	/// </summary>
	public class PostAttachments
	{
		/// <summary>
		/// Private, so the class is used only through its static method.
		/// </summary>
		private PostAttachments()
		{
		
		}

        /// <summary>
        /// Serializes a PostAttachment class with no object references.
        /// </summary>
        /// <param name="csPostAttachment">PostAttachment to serialize</param>
        /// <returns>Serialized PostAttachmentInfo</returns>
        public static PostAttachmentInfo GetPostAttachmentInfo(PostAttachment csPostAttachment)
        {
            // A fresh object is built on every call. The input is not null-checked, so a null
            // attachment throws on the first property read.
            PostAttachmentInfo serPostAttachmentInfo = new PostAttachmentInfo();

            serPostAttachmentInfo.Length = csPostAttachment.Length;
            serPostAttachmentInfo.ContentType = csPostAttachment.ContentType;
            serPostAttachmentInfo.FileName = csPostAttachment.FileName;
            serPostAttachmentInfo.FriendlyFileName = csPostAttachment.FriendlyFileName;
            serPostAttachmentInfo.IsRemote = csPostAttachment.IsRemote;
            // Property names differ in case between the two types: PostID maps to PostId,
            // SectionID to SectionId, and UserID to UserId.
            serPostAttachmentInfo.PostId = csPostAttachment.PostID;
            serPostAttachmentInfo.SectionId = csPostAttachment.SectionID;
            serPostAttachmentInfo.UserId = csPostAttachment.UserID;
            // The creation date is exposed as Date, and HasDateCreated is copied alongside it.
            serPostAttachmentInfo.Date = csPostAttachment.DateCreated;
            serPostAttachmentInfo.IsImage = csPostAttachment.IsImage;
            serPostAttachmentInfo.Height = csPostAttachment.Height;
            serPostAttachmentInfo.Width = csPostAttachment.Width;
            serPostAttachmentInfo.HasDateCreated = csPostAttachment.HasDateCreated;

            return serPostAttachmentInfo;
        }
	}
}
