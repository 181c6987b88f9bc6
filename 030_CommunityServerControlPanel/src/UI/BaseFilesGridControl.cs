/*
 * Grid control base for file-gallery pages. It reads the current folder from the hosting
 * BaseFilesPage and localizes column headings that carry the FileGalleryResourceManager prefix.
 */
namespace CommunityServer.ControlPanel.UI
{
	using ComponentArt.Web.UI;

	using CommunityServer.Components;
	using CommunityServer.ControlPanel.Components;
	using CommunityServer.Files.Components;
	using CommunityServer.Galleries;
	using CommunityServer.Galleries.Components;

	public class BaseFilesGridControl : BaseGridControl
	{
		protected BaseFilesPage FilesPage
		{
			// Null when the hosting page is not a BaseFilesPage; CurrentFolder then cannot be
			// read.
			get { return Page as BaseFilesPage; }
		}

		/// <summary>
		/// Gets a value indicating the currently displayed folder.
		/// </summary>
		/// <value>A <see cref="CommunityServer.Files.Components.Folder"/> object representing the 
		/// currently displayed folder.</value>
		protected Folder CurrentFolder
		{
			get { return this.FilesPage.CurrentFolder; }
		}
		
		protected override void ConfigureGridColumnProperties()
		{
			// Runs first. The base only rewrites headings that start with "ResourceManager.", and
			// "FileGalleryResourceManager." does not, so those headings reach the loop below
			// unchanged.
			base.ConfigureGridColumnProperties();
			
			foreach(GridColumn gc in Grid.Levels[0].Columns)
			{
				if(gc.Visible && gc.HeadingText.StartsWith("FileGalleryResourceManager.")) {
					// Strips the prefix and looks up the rest, so "FileGalleryResourceManager.X"
					// becomes the file-gallery resource for "X".
					gc.HeadingText = CommunityServer.Files.Components.FileGalleryResourceManager.GetString(gc.HeadingText.Replace("FileGalleryResourceManager.", ""));
				}
			}
		}
	}
}
