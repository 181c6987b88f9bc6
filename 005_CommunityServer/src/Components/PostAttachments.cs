/*
 * Keeps post attachment records in CommonDataProvider and their content in two centralized file
 * stores: a permanent store keyed by post ID and a temporary store keyed by GUID. An upload can go
 * to the temporary store first; ToggleTemporary later moves it to the post's path. Reads are
 * cached under "PostAttachment-" plus the post ID, and each write removes that key. Add,
 * ToggleTemporary and Delete raise BeforePostAttachment and AfterPostAttachment around their work.
 */
using System;
using Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg;

namespace CommunityServer.Components
{
	/// <summary>
	/// Post Attachment business class
	/// </summary>
	public class PostAttachments
	{
		public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.PostAttachments";
		public const string TEMPORARY_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.Components.PostAttachments.Temporary";

		private PostAttachments(){}

        /// <summary>
        /// Gets a post attachment.
        /// </summary>
        /// <param name="postID"></param>
        /// <returns></returns>
        public static PostAttachment GetPostAttachtment(int postID)
        {
            return GetPostAttachtment(postID, true);
        }

        /// <summary>
        /// Gets a post attachment.
        /// </summary>
        /// <param name="postID"></param>
        /// <param name="cacheable"></param>
        /// <returns></returns>
        public static PostAttachment GetPostAttachtment(int postID, bool cacheable)
		{
            // The cache key has the same form as the one that Add, ToggleTemporary and Delete
            // remove.
            string key = "PostAttachment-" + postID;
            if (!cacheable)
            {
                CSCache.Update(key);
            }
			// On a cache miss, the anonymous delegate loads the attachment from the data provider.
			return CSCache<PostAttachment>.Get(key,
			                   CSCache.MinuteFactor,
			                   CSCache.MinuteFactor,
			                   delegate { return CommonDataProvider.Instance().GetPostAttachment(postID); });
		}
		
		public static PostAttachment GetTemporaryPostAttachment(Guid temporaryId, int sectionID, int userID)
		{
			return CommonDataProvider.Instance().GetTemporaryPostAttachment(temporaryId, sectionID, userID);
		}

		public static void Add(Post post, PostAttachment attachment, System.IO.Stream contentStream)
		{
			// The names are HTML-encoded first, so the encoded FileName is also the name the
			// content is stored under and the name saved in the record.
			attachment.FriendlyFileName = Globals.EnsureHtmlEncoded(attachment.FriendlyFileName);
			attachment.FileName = Globals.EnsureHtmlEncoded(attachment.FileName);

			// Width and Height are read only for local attachments that come with content.
			if(!attachment.IsRemote && contentStream != null)
				CheckAndProcessImage(attachment, contentStream);

			// Event handlers may hand back a different stream, and that stream is what gets
			// stored. If the returned stream is null, no file is written, but the record is still
			// saved.
			contentStream = CSEvents.BeforePostAttachment(attachment, contentStream, ObjectState.Create, post.ApplicationType);

			if (!attachment.IsRemote && contentStream != null)
				CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(MakePath(post.PostID), attachment.FileName, contentStream);

			CommonDataProvider.Instance().AddPostAttachment(post, attachment);

			// The key is removed only after the database write, so the next read loads the new
			// record.
			CSCache.Remove("PostAttachment-" + post.PostID);

			CSEvents.AfterPostAttachment(attachment, ObjectState.Create, post.ApplicationType);
		}

		/// <summary>
		/// Unlike Add, this raises no events and removes no cache entry; the file goes to the
		/// temporary store under the GUID's path.
		/// </summary>
		public static void AddTemporary(Guid temporaryID, PostAttachment attachment, System.IO.Stream contentStream)
		{
			attachment.FriendlyFileName = Globals.EnsureHtmlEncoded(attachment.FriendlyFileName);
			attachment.FileName = Globals.EnsureHtmlEncoded(attachment.FileName);

			if(!attachment.IsRemote && contentStream != null)
				CheckAndProcessImage(attachment, contentStream);
			if (!attachment.IsRemote && contentStream != null)
				CentralizedFileStorageProvider.Instance(TEMPORARY_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(MakePath(temporaryID), attachment.FileName, contentStream);

			CommonDataProvider.Instance().AddTemporaryPostAttachment(temporaryID, attachment);
		}

		public static PostAttachment ToggleTemporary(Guid temporaryID, string name, int postID, int sectionID, int userID)
		{
			// Passes 0 for both height and width.
			return ToggleTemporary(temporaryID,  name,  postID,  sectionID,  userID, 0, 0);
		}
        
        public static PostAttachment ToggleTemporary(Guid temporaryID, string name, int postID, int sectionID, int userID, int height, int width)
        {
            return ToggleTemporary(temporaryID, name, postID, sectionID, userID, height, width, false);
        }

        public static PostAttachment ToggleTemporary(Guid temporaryID, string name, int postID, int sectionID, int userID, int height, int width, bool deleteTempOnly)
        {
            CommonDataProvider cpd = CommonDataProvider.Instance();
            // The data provider returns the toggled attachment, and all later steps use its own
            // FileName, PostID and SectionID.
            PostAttachment attachment = cpd.ToggleTemporaryPostAttachment(temporaryID, name, postID, sectionID, userID, height, width, deleteTempOnly);

            ApplicationType appType = GetApplicationType(attachment);

            if (!attachment.IsRemote)
            {
                //Copy move the attachment from the temporary post location to the postID location
                ICentralizedFile tempFile = CentralizedFileStorageProvider.Instance(TEMPORARY_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).GetFile(MakePath(temporaryID), attachment.FileName);
                // If there is no temporary file, BeforePostAttachment is still raised with a null
                // stream, so handlers see the create either way.
                if (tempFile != null)
                {
                    using (System.IO.Stream streamSrc = tempFile.OpenReadStream())
                    {
                        using (System.IO.Stream stream = CSEvents.BeforePostAttachment(attachment, streamSrc, ObjectState.Create, appType))
                        {
                            // The content passes through the stream that BeforePostAttachment
                            // returns before it is written under the post's path.
                            CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(MakePath(postID), attachment.FileName, stream);
                            stream.Close();
                        }
                        streamSrc.Close();
                    }

                    // The temporary copy is deleted only after the permanent write has finished.
                    CentralizedFileStorageProvider.Instance(TEMPORARY_CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(tempFile.Path);
                }
                else
                {
                    CSEvents.BeforePostAttachment(attachment, null, ObjectState.Create, appType);
                }
            }
            else
            {
                CSEvents.BeforePostAttachment(attachment, null, ObjectState.Create, appType);
            }

            CommonDataProvider.Instance().UpdatePostAttachment(attachment);

            // The key uses the attachment's PostID, not the postID argument.
            CSCache.Remove("PostAttachment-" + attachment.PostID);

            CSEvents.AfterPostAttachment(attachment, ObjectState.Create, appType); return attachment;
        }

		public static void Delete(int postID)
		{
			// This goes through the cached getter; if no attachment is found, nothing is deleted,
			// not even the stored file.
			PostAttachment attachment = GetPostAttachtment(postID);
			if(attachment != null)
			{
				ApplicationType appType = GetApplicationType(attachment);
				CSEvents.BeforePostAttachment(attachment, null, ObjectState.Delete, appType);

				CommonDataProvider cpd = CommonDataProvider.Instance();
				cpd.DeletePostAttachment(postID);
				// Deletes by the post's path, with no file name.
				CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakePath(postID));

				CSCache.Remove("PostAttachment-" + postID);

				CSEvents.AfterPostAttachment(attachment, ObjectState.Delete, appType);
			}
		}

		public static void DeleteForSection(int sectionID)
		{
			// The provider returns the post IDs whose attachment records it deleted, and each
			// one's stored path is removed.
			foreach(int id in CommonDataProvider.Instance().DeletePostAttachmentsForSection(sectionID))
			{
				CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).Delete(MakePath(id));
			}
		}

		/// <summary>
		/// Pads the ID to 10 digits and splits it into 2/2/2/2/2 characters. For example, 12345
		/// becomes "0000012345", which gives the segments 00, 00, 01, 23 and 45.
		/// </summary>
		public static string MakePath(int postId)
		{
			string threadPath = postId.ToString();
			threadPath = (new string('0', 10 - threadPath.Length)) + threadPath;
			return CentralizedFileStorageProvider.MakePath(new string[] {threadPath.Substring(0, 2), threadPath.Substring(2, 2), threadPath.Substring(4, 2), threadPath.Substring(6, 2), threadPath.Substring(8)});
		}

        /// <summary>
        /// A GUID's string form splits on its hyphens into five segments of 8, 4, 4, 4 and 12
        /// characters.
        /// </summary>
        public static string MakePath(Guid guid)
        {
            return CentralizedFileStorageProvider.MakePath(guid.ToString().Split('-'));
        }

		/// <summary>
		/// Any exception while reading the image is swallowed, and Width and Height keep their
		/// previous values.
		/// </summary>
		static void CheckAndProcessImage(PostAttachment attachment, System.IO.Stream stream)
		{
			if(attachment.IsImage)
			{
				try
				{
					ImageInfo iinfo = new ImageInfo(stream);
					iinfo.Check();

					attachment.Width = iinfo.Width;
					attachment.Height = iinfo.Height;
				}
				catch {}
			}
		}

		/// <summary>
		/// The section lookup ignores permissions and includes inactive sections. Unknown comes
		/// back when SectionID is 0 or below or no section is found.
		/// </summary>
		static ApplicationType GetApplicationType(PostAttachment attachment)
		{
			if (attachment.SectionID > 0)
			{
				SectionSet sectionSet = Sections.GetSections(new SectionQuery()
				{
					SectionID = attachment.SectionID,
					IgnorePermissions = true,
					RequireSectionIsActive = false,
					PageSize = 1,
					PageIndex = 0
				}, CSContext.Current, true, false);

				if (sectionSet.SectionList.Count > 0)
				{
					return sectionSet.SectionList[0].ApplicationType;
				}
			}

			return ApplicationType.Unknown;
		}
	}
}
