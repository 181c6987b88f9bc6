using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// Base of the file gallery feeds: the gallery's cache window, the base URL and the folder of
	/// the request (by its application key), which the user must be allowed to view.
	/// </summary>
	public abstract class BaseFileGallerySyndicationHandler : BaseSyndicationHandler
	{
		private FileGalleryConfiguration _fileGalleryConfig;
		private Folder folder;

		protected FileGalleryConfiguration FileGalleryConfig
		{
			get
			{
				if (_fileGalleryConfig == null) _fileGalleryConfig = FileGalleryConfiguration.Instance();
				return _fileGalleryConfig;
			}
		}

		protected override int CacheTime
		{
			get { return CSCache.SecondFactorCalculate(FileGalleryConfig.RssCacheWindowInSeconds); }
		}

		protected override string BaseUrl
		{
			get { return Globals.HostPath(this.Context.Request.Url); }
		}

		public override IViewableContent ContentForSyndication
		{
			get { return CurrentSection as IViewableContent; }
		}

		protected Section CurrentSection
		{
			get
			{
				CSContext context = CSContext.Current;
				if (folder == null && context.ApplicationKey != null)
				{
					folder = Folders.GetFolder(context.ApplicationKey);
					Permissions.AccessCheck(folder, Permission.View, context.User);
				}
				return folder;
			}
		}

		protected Folder CurrentFolder
		{
			get { return CurrentSection as Folder; }
		}
	}
}
