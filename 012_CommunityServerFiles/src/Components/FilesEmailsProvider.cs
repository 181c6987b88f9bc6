using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// The e-mails the file gallery sends (comment tracking, notices to folder owners). The class
	/// configured as provider "FilesEmailsProvider" in communityserver.config sends them (017's
	/// CommunityServer.MailRoom.Components.FileEmails).
	/// </summary>
	public abstract class FilesEmailsProvider
	{
		public static readonly string FilesEmailsProviderName = "FilesEmailsProvider";
		private static FilesEmailsProvider _instance = null;
		private static readonly object instanceLock = new object();

		public static FilesEmailsProvider Instance()
		{
			if (_instance == null)
			{
				lock (instanceLock)
				{
					if (_instance == null)
					{
						_instance = SingletonProviderHelper.LoadInstance(FilesEmailsProviderName, null) as FilesEmailsProvider;
						if (_instance == null)
							throw new CSException(CSExceptionType.NullProvider, "No " + FilesEmailsProviderName + " is configured.");
					}
				}
			}
			return _instance;
		}

		/// <summary>Mails the subscribers about an approved comment on an entry.</summary>
		public abstract void EntryTracking(EntryComment post, Entry entry);
		/// <summary>Mails the folder's owners about a comment on one of its entries.</summary>
		public abstract void FolderCommentNotification(EntryComment post, Entry entry);
		/// <summary>Mails the folder's owners about a new entry.</summary>
		public abstract void FolderEntryNotification(Entry entry);
	}
}
