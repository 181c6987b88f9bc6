using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>Query for the entries (or comments) of the file gallery: sort field, list type and post type.</summary>
	public class FileGalleryThreadQuery : ThreadQuery
	{
		public EntriesSortBy SortBy = EntriesSortBy.PostDate;
		public EntryListType ThreadType = EntryListType.Recent;
		public FileGalleryPostType ApplicationPostType = FileGalleryPostType.File;

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.FileGallery; }
		}

		public override string Key(int settingsID, ApplicationType applicationType)
		{
			return string.Format("{0}-ESB:{1}-ELT:{2}-PT:{3}", base.Key(settingsID, applicationType), SortBy, ThreadType, ApplicationPostType);
		}
	}
}
