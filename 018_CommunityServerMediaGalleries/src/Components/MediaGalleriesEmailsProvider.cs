using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
	/// <summary>
	/// The e-mails the media galleries send (comment tracking, notices to gallery owners). The class
	/// configured as provider "MediaGalleriesEmailsProvider" in communityserver.config sends them
	/// (017's CommunityServer.MailRoom.Components.MediaGalleryEmails).
	/// </summary>
	public abstract class MediaGalleriesEmailsProvider
	{
		public static readonly string MediaGalleriesEmailsProviderName = "MediaGalleriesEmailsProvider";
		private static MediaGalleriesEmailsProvider _instance = null;
		private static readonly object instanceLock = new object();

		public static MediaGalleriesEmailsProvider Instance()
		{
			if (_instance == null)
			{
				lock (instanceLock)
				{
					if (_instance == null)
					{
						_instance = SingletonProviderHelper.LoadInstance(MediaGalleriesEmailsProviderName, null) as MediaGalleriesEmailsProvider;
						if (_instance == null)
							throw new CSException(CSExceptionType.NullProvider, "No " + MediaGalleriesEmailsProviderName + " is configured.");
					}
				}
			}
			return _instance;
		}

		/// <summary>Mails the subscribers of the gallery about an approved comment.</summary>
		public abstract void MediaGalleryPostTracking(MediaGalleryPost comment, MediaGalleryPost parentPost);

		/// <summary>Mails the gallery's owners about a comment on one of its files.</summary>
		public abstract void MediaGalleryCommentNotification(MediaGalleryPost comment, MediaGalleryPost parentPost);

		/// <summary>Mails the gallery's owners about a new file.</summary>
		public abstract void MediaGalleryPostNotification(MediaGalleryPost post);
	}
}
