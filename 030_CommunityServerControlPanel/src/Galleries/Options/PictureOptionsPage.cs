/*
 * Edits one gallery's picture settings, which cover image sizes, which EXIF tags to show and the
 * watermark text, type, position and image, and manages its image cache, import queue and
 * thumbnail rebuild queue. On the first request Page_Load fills the lists from the EXIF and JPEG
 * tag maps and the watermark enums, then copies CurrentGallery's values into the form. On later
 * postbacks it either stores a newly chosen watermark file or hides the status message.
 * SaveButton_Click copies the form back into CurrentGallery and calls Galleries.Update, clearing
 * the section's cache first when the watermark settings changed. The rebuild and import links do
 * no image work here; they only enqueue items into synchronized queues kept in CSCache under
 * "RebuildItems" and "GalleryImportItems".
 */
using System;
using System.IO;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.Galleries.Components;
using CommunityServer.ControlPanel.UI;
using System.Collections;
using CommunityServer.ControlPanel.Components;
using System.Drawing;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Controls;
using Valbeto.Components;
using Valbeto.Tasks;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Galleries.Options
{
	/// <summary>
	/// CurrentGallery comes from BaseGalleryPage, and every read and write below goes through it;
	/// only SaveButton_Click persists it.
	/// </summary>
	public class PictureOptionsPage : BaseGalleryPage
	{
		protected Controls.ResourceControl Resourcecontrol1;
		protected Controls.Content DescriptionRegion;
		#region  Web Controls
		protected CommunityServer.Controls.Script GalleryAdminScript;
		protected Controls.ResourceControl Resourcecontrol2;
		protected System.Web.UI.WebControls.Literal CacheMessage;
		protected System.Web.UI.WebControls.Literal ImportCount;
		protected CommunityServer.Controls.IButton SaveButton;
		protected CommunityServer.Controls.IButton ImportButton;
		protected Controls.Content TaskRegion;
		protected Controls.Container MPContainer;
		protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynEnableExif;
		protected System.Web.UI.WebControls.TextBox WatermarkText;
		protected System.Web.UI.WebControls.TextBox WatermarkMinImageY;
		protected System.Web.UI.WebControls.TextBox WatermarkMinImageX;
		protected System.Web.UI.WebControls.ListBox ExifTypes;
		protected System.Web.UI.WebControls.DropDownList ImageWatermarkPosition;
		protected System.Web.UI.WebControls.DropDownList ImageWatermarkType;
		protected System.Web.UI.WebControls.Literal CacheSize;
		protected System.Web.UI.WebControls.LinkButton ThumbnailRebuild;
		protected System.Web.UI.WebControls.LinkButton SecondaryThumbnailRebuild;
		protected System.Web.UI.WebControls.LinkButton CleanCache;
		protected System.Web.UI.WebControls.LinkButton ClearCache;
		protected System.Web.UI.HtmlControls.HtmlAnchor ThumbnailPreview;
		protected System.Web.UI.HtmlControls.HtmlAnchor SecondaryThumbnailPreview;
		protected System.Web.UI.HtmlControls.HtmlAnchor PictureDetailsPreview;
		
		
		
		
		protected System.Web.UI.HtmlControls.HtmlAnchor SlideshowPreview;
		protected System.Web.UI.HtmlControls.HtmlInputFile WatermarkData;
		protected System.Web.UI.WebControls.Image imgWatermark;
		protected CommunityServer.ControlPanel.Controls.ParentCategoryDropDown ImportCategoryID;
		protected CommunityServer.ControlPanel.Controls.StatusMessage ImportStatus;

		
		/// <summary>
		/// Lets ProcessMetadataDirectory treat the EXIF and JPEG tag maps alike: GetTags supplies
		/// the tag id to name map, and DirectoryName supplies the prefix that keeps ids from the
		/// two maps apart in list values.
		/// </summary>
		interface ICSMetadataDirectory
		{
			System.Collections.Hashtable GetTags();
			string DirectoryName();
		}

		/// <summary>
		/// Subclasses the EXIF directory only to reach its static tagNameMap through the interface;
		/// Page_Load creates an instance just to make that call.
		/// </summary>
		internal class CSExifDirectory : Valbeto.CommunityServer.MetadataExtractor.Exif.ExifDirectory, ICSMetadataDirectory
		{
			#region ICSMetadataDirectory Members

			public Hashtable GetTags()
			{
				return Valbeto.CommunityServer.MetadataExtractor.Exif.ExifDirectory.tagNameMap as Hashtable;
			}

			public string DirectoryName()
			{
				// Uses the base type's full name rather than this nested class, so saved values
				// keep the form "<ExifDirectory full name>:<id>", which is what FindByValue must
				// match on the next load.
				return typeof(Valbeto.CommunityServer.MetadataExtractor.Exif.ExifDirectory).FullName;
			}

			#endregion

		}
		internal class CSJpegDirectory : Valbeto.CommunityServer.MetadataExtractor.Jpeg.JpegDirectory, ICSMetadataDirectory
		{
			#region ICSMetadataDirectory Members

			public Hashtable GetTags()
			{
				return Valbeto.CommunityServer.MetadataExtractor.Jpeg.JpegDirectory.tagNameMap as Hashtable;
			}

			public string DirectoryName()
			{
				return typeof(Valbeto.CommunityServer.MetadataExtractor.Jpeg.JpegDirectory).FullName;
			}

			#endregion
		}

		#endregion

		#region Image Settings
		/// <summary>
		/// One settings control for each image size; each is filled from the matching
		/// CurrentGallery.Get...Settings call and read back through GetFormFields on save.
		/// </summary>
		protected ImageSettings ThumbnailSettings;
		protected ImageSettings SecondaryThumbnailSettings;
		protected ImageSettings PictureDetailsSettings;
		protected ImageSettings SlideshowSettings;
		protected ImageSettings MaxSettings;
		#endregion


		#region  Events
		/// <summary>
		/// Runs on every request, before any button handler, because ASP.NET raises postback click
		/// events after Load.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Image Settings Click events to toggle preview
			ThumbnailPreview.Attributes.Add("onclick", "TogglePreview('" + ThumbnailSettings.ImageXClientID + "', '" + ThumbnailSettings.ImageYClientID + "', '" + ThumbnailPreview.ClientID + "');");
			// Each preview link passes the client IDs of its own block's width and height boxes to
			// the client-side TogglePreview script.
			SecondaryThumbnailPreview.Attributes.Add("onclick", "TogglePreview('" + SecondaryThumbnailSettings.ImageXClientID + "', '" + SecondaryThumbnailSettings.ImageYClientID + "', '" + SecondaryThumbnailPreview.ClientID + "');");
			PictureDetailsPreview.Attributes.Add("onclick", "TogglePreview('" + PictureDetailsSettings.ImageXClientID + "', '" + PictureDetailsSettings.ImageYClientID + "', '" + PictureDetailsPreview.ClientID + "');");
			SlideshowPreview.Attributes.Add("onclick", "TogglePreview('" + SlideshowSettings.ImageXClientID + "', '" + SlideshowSettings.ImageYClientID + "', '" + SlideshowPreview.ClientID + "');");

			// Upon selecting an image file, submit the form via postback
			WatermarkData.Attributes.Add("onchange", "__doPostBack('" + WatermarkData.ClientID + "','');");
			// Runs before the postback branch so the preview reflects whether a watermark file
			// exists; QuickAddWatermarkData calls it again after saving a new file.
			this.ConfigurateWatermarkImage();
			
			// Lists and fields are filled only on the first request; repopulating them on postback
			// would overwrite the user's edits before SaveButton_Click reads them.
			if (!Page.IsPostBack)
			{
				// Populate metatada directory list
				ProcessMetadataDirectory(new CSExifDirectory());
				ProcessMetadataDirectory(new CSJpegDirectory());

				// Populate all image watermark types and positions
				foreach (string watermarkType in Enum.GetNames(typeof(WatermarkPosition)))
					ImageWatermarkPosition.Items.Add(new ListItem(ResourceManager.GetString("CP_Photos_PictureOptions_WatermarkPosition_" + watermarkType), watermarkType));

				foreach (string watermarkType in Enum.GetNames(typeof(WatermarkType)))
					ImageWatermarkType.Items.Add(new ListItem(ResourceManager.GetString("CP_Photos_PictureOptions_WatermarkType_" + watermarkType), watermarkType));


				// Select current watermark settings
				ListItem li = ImageWatermarkType.Items.FindByValue(CurrentGallery.WatermarkType.ToString());
				
					if (li != null)
						li.Selected = true;
				li = ImageWatermarkPosition.Items.FindByValue(CurrentGallery.WatermarkPosition.ToString());
				
					if (li != null)
						li.Selected = true;
				WatermarkText.Text = CurrentGallery.WatermarkText.ToString();
				WatermarkMinImageX.Text = CurrentGallery.WatermarkMinWidth.ToString();
				WatermarkMinImageY.Text = CurrentGallery.WatermarkMinHeight.ToString();

				// Selects the Yes/No item whose value equals EnableExif's string form.
				ynEnableExif.Items.FindByValue(CurrentGallery.EnableExif.ToString()).Selected = true;
				
				// Each saved entry has the form "DirectoryFullName:tagId" as built by
				// ProcessMetadataDirectory; entries with no matching item are skipped.
				for(int i = 0; i < CurrentGallery.DisplayExifProperties.Length; i++)
				{
					ListItem item = ExifTypes.Items.FindByValue(CurrentGallery.DisplayExifProperties[i]);
					
					if( item != null)
						item.Selected = true;
				}

				ThumbnailSettings.SetFormFields(CurrentGallery.GetThumbnailSettings());
				SecondaryThumbnailSettings.SetFormFields(CurrentGallery.GetSecondaryThumbnailSettings());
				PictureDetailsSettings.SetFormFields(CurrentGallery.GetPictureDetailsSettings());
				SlideshowSettings.SetFormFields(CurrentGallery.GetSlideshowSettings());
				MaxSettings.SetFormFields(CurrentGallery.GetMaxSettings());

				// CalculateImportCount also shows or hides ImportButton, and it may show
				// ImportStatus when the import folder is missing.
				CalculateCacheSize();
				CalculateImportCount();

				ImportCategoryID.SectionID = CurrentGallery.SectionID;
				ImportCategoryID.DataBind();

				ThumbnailRebuild.Text = ResourceManager.GetString("CP_Photos_PictureOptions_Rebuild");
				SecondaryThumbnailRebuild.Text = ResourceManager.GetString("CP_Photos_PictureOptions_Rebuild");
				CleanCache.Text = ResourceManager.GetString("CP_Photos_PictureOptions_CleanCache");
				CleanCache.ToolTip = ResourceManager.GetString("CP_Photos_PictureOptions_CleanCache_Help");
				ClearCache.Text = ResourceManager.GetString("CP_Photos_PictureOptions_ClearCache");
				ClearCache.ToolTip = ResourceManager.GetString("CP_Photos_PictureOptions_ClearCache_Help");
				// Both rebuild links are hidden unless the task manager reports
				// RebuildThumbnailsJob as enabled.
				if(!TaskManager.Instance().IsTaskEnabled("RebuildThumbnailsJob"))
				{
					ThumbnailRebuild.Visible = false;
					SecondaryThumbnailRebuild.Visible = false;
				}

			}
			else
			{
				// Process custom watermark if we just posted-back from selecting an image to upload
				if(WatermarkData != null && WatermarkData.PostedFile != null && WatermarkData.PostedFile.ContentLength > 0)
				{
					// A file was chosen; the onchange script posted the form, and the upload is
					// handled here rather than by the Save button.
					this.QuickAddWatermarkData();
				}
				else
				{
					// Hides any earlier message; click handlers run after Load and make it visible
					// again when they set new text.
					CacheMessage.Visible = false;
				}
			}

		}

		/// <summary>
		/// Handlers are wired here on every request so they exist before ASP.NET raises Load and
		/// postback click events.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);

			this.SaveButton.Click += new EventHandler(SaveButton_Click);
			this.AddClickEvents();
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Loads an ICSMetadataDirectory into the Exif type list.
		/// </summary>
		/// <param name="directory">ICSMetadataDirectory to load.</param>
		private void ProcessMetadataDirectory(ICSMetadataDirectory directory)
		{
			// Keys are cast to int, so a map with non-int keys would throw InvalidCastException.
			// For example, tag id 5 in the JPEG map becomes the value "<JpegDirectory full
			// name>:5", shown with the tag's name. Items appear in the Hashtable's enumeration
			// order, not sorted.
			Hashtable tags = directory.GetTags();

			foreach (object key in tags.Keys)
			{
				ExifTypes.Items.Add(new ListItem((tags[(int) key]) as string, directory.DirectoryName() + ":" + ((int)key).ToString()));
			}

		}

		/// <summary>
		/// Handles watermarking process.
		/// </summary>
		private void QuickAddWatermarkData()
		{
			
			// Ensure valid file content-type for watermarks
			if(!this.ValidateWatermarkContentType(WatermarkData.PostedFile.ContentType))
			{
				// A rejected type shows the posted content type in red and returns before the
				// cache or the watermark file is touched.
				CacheMessage.Text = "<span style='color: red'>" + string.Format(ResourceManager.GetString("CP_Photos_PictureOptions_WatermarkInvalidMineType"), WatermarkData.PostedFile.ContentType) + "</span>";
				CacheMessage.Visible = true;
				return;
			}

			// Same cache clearing that SaveButton_Click does when watermark settings change, done
			// here before the new file is written.
			GalleryConfiguration.Instance().CacheSettings.LegacyClearStorage(CurrentGallery.SectionID);
			GalleryConfiguration.Instance().CacheSettings.DeleteSectionFromDisk(CurrentGallery.SectionID);


			// Get local watermark image URL
			string local = GalleryConfiguration.Instance().CacheSettings.GetLocalWatermarkFileName(CurrentGallery.SectionID);

			// Delete image if it already exists
			if(File.Exists(local))
				File.Delete(local);

			// Save watermarked file to disk
			WatermarkData.PostedFile.SaveAs(local);

			// Refreshes the preview, since the call in Page_Load ran before this file existed.
			ConfigurateWatermarkImage();

			CacheMessage.Text = "<span style='color: green'>" + ResourceManager.GetString("CP_Photos_PictureOptions_WatermarkClearWarning") + "</span>";
			CacheMessage.Visible = true;
			CalculateCacheSize();
		}
		
		/// <summary>
		/// Validates watermark's content type.
		/// </summary>
		/// <param name="contentType">ContentType to validate.</param>
		/// <returns>True if valid, else false</returns>
		private bool ValidateWatermarkContentType(string contentType)
		{
			// Exact, case-sensitive match on the content type the browser reported; the "pjpeg"
			// and "x-png" variants are also accepted.
			switch (contentType)
			{
				case "image/bmp":
				case "image/jpeg":
				case "image/pjpeg":
				case "image/gif":
				case "image/png":
				case "image/x-png":
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Configurates watermark image.
		/// </summary>
		private void ConfigurateWatermarkImage()
		{
			// Get local watermark image URL
			string local = GalleryConfiguration.Instance().CacheSettings.GetLocalWatermarkFileName(CurrentGallery.SectionID);

			// When a file exists, only the height is set, so the browser scales the width to keep
			// its shape; the 1x1 placeholder gets both dimensions to show an empty 100x100 box.
			if (File.Exists(local))
			{
				// The preview is served through the ViewWatermark URL for the gallery's
				// ApplicationKey, not from the local file path.
				imgWatermark.ImageUrl = GalleryUrls.Instance().ViewWatermark(CurrentGallery.ApplicationKey);
				imgWatermark.Height = Unit.Parse("100");
			}
			else
			{
				imgWatermark.ImageUrl = "~/utility/images/1x1.gif";
				imgWatermark.Height = Unit.Parse("100");
				imgWatermark.Width = Unit.Parse("100");
			}

			// The border is applied in both cases so the empty placeholder box stays visible.
			imgWatermark.BorderStyle = BorderStyle.Solid;
			imgWatermark.BorderColor = Color.Black;
			imgWatermark.BorderWidth = new Unit(1, UnitType.Pixel);
		}


		#endregion

		#region Button Events

		/// <summary>
		/// Saves the configuration changes.
		/// </summary>
		private void SaveButton_Click(object sender, System.EventArgs e)
		{

			// Nothing is written unless all validators on the page pass.
			if (Page.IsValid)
			{
				CurrentGallery.EnableExif = this.ynEnableExif.SelectedValue;

				// Parse selected exif metadata types
				System.Collections.ArrayList tempArray = new System.Collections.ArrayList();
				foreach (ListItem item in ExifTypes.Items)
				{
					if (item.Selected)
					{
						tempArray.Add(item.Value);
					}
				}
				// Order follows the ExifTypes list order, not the order previously saved.
				CurrentGallery.DisplayExifProperties = (string[])tempArray.ToArray(typeof(string));

				// Parse image size settings
				GalleryImageSettings settings = ThumbnailSettings.GetFormFields();
				CurrentGallery.ThumbnailX = settings.Width;
				CurrentGallery.ThumbnailY = settings.Height;
				CurrentGallery.ThumbnailQuality = settings.Quality;
				// Only the main thumbnail carries a brightness setting; the other sizes save
				// width, height and quality.
				CurrentGallery.ThumbnailBrightness = settings.Brightness;

				settings = SecondaryThumbnailSettings.GetFormFields();
				CurrentGallery.SecondaryThumbnailX = settings.Width;
				CurrentGallery.SecondaryThumbnailY = settings.Height;
				CurrentGallery.SecondaryThumbnailQuality = settings.Quality;

				settings = PictureDetailsSettings.GetFormFields();
				CurrentGallery.PictureDetailsX = settings.Width;
				CurrentGallery.PictureDetailsY = settings.Height;
				CurrentGallery.PictureDetailsQuality = settings.Quality;

				settings = SlideshowSettings.GetFormFields();
				CurrentGallery.SlideshowX = settings.Width;
				CurrentGallery.SlideshowY = settings.Height;
				CurrentGallery.SlideshowQuality = settings.Quality;

				settings = MaxSettings.GetFormFields();
				CurrentGallery.MaxX = settings.Width;
				CurrentGallery.MaxY = settings.Height;
				// The maximum-size block's quality is stored in the gallery-wide Quality property.
				CurrentGallery.Quality = settings.Quality;

				// Check if resulting image should be re-watermarked
				string watermarktext = WatermarkText.Text.Trim();
				// Items were built from the enum names, so parsing the selected value round-trips.
				WatermarkPosition watermarkposition = (WatermarkPosition)Enum.Parse(typeof(WatermarkPosition), ImageWatermarkPosition.SelectedValue);
				WatermarkType watermarktype = (WatermarkType)Enum.Parse(typeof(WatermarkType), ImageWatermarkType.SelectedValue);

				// If watermark settings are being changed, delete the current thumbnail cache
				if (CurrentGallery.WatermarkText != watermarktext
					|| CurrentGallery.WatermarkPosition != watermarkposition
					|| CurrentGallery.WatermarkType != watermarktype)
				{
					// The comparison reads the old values, so it must run before the assignments
					// below.
					GalleryConfiguration.Instance().CacheSettings.LegacyClearStorage(CurrentGallery.SectionID);
					GalleryConfiguration.Instance().CacheSettings.DeleteSectionFromDisk(CurrentGallery.SectionID);

					// Updates the shown size after the clear.
					CalculateCacheSize();
				}
				CurrentGallery.WatermarkText = watermarktext;
				CurrentGallery.WatermarkPosition = watermarkposition;
				CurrentGallery.WatermarkType = watermarktype;

				// Parse watermark bounds
				CurrentGallery.WatermarkMinWidth = int.Parse(WatermarkMinImageX.Text);
				// Both bounds use int.Parse, so text that is not an integer throws FormatException
				// here, after the cache may already have been cleared and before Update runs.
				CurrentGallery.WatermarkMinHeight = int.Parse(WatermarkMinImageY.Text);

				// Only this call persists the changes made to CurrentGallery above.
				CommunityServer.Galleries.Galleries.Update(CurrentGallery);
			}
		}

		/// <summary>
		/// Displays size of image cache.
		/// </summary>
		private void CalculateCacheSize()
		{
			// FolderSize is called without a SectionID, and the figure it returns is shown with
			// "kb" appended.
			CacheSize.Text = GalleryConfiguration.Instance().CacheSettings.FolderSize() + "kb";
		}

		/// <summary>
		/// Displays number of images to import.
		/// </summary>
		private void CalculateImportCount()
		{
			// Runs the full folder scan, including its side effects on ImportButton and
			// ImportStatus.
			ImportCount.Text = GetImportFiles().Count.ToString();
		}

		/// <summary>
		/// Gets an ArrayList of files to import.
		/// </summary>
		private ArrayList GetImportFiles()
		{
			ArrayList files = new ArrayList();

			// The path is the mapped "galleries" location plus the gallery's ApplicationKey, with
			// a trailing separator added if missing.
			string importPath = CSContext.Current.MapPath(Globals.GetSiteUrls().Locations["galleries"] + CurrentGallery.ApplicationKey);
			if (!importPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				importPath = importPath + Path.DirectorySeparatorChar;

			DirectoryInfo directory = new DirectoryInfo(importPath);

			// A missing folder shows an error status and yields an empty list, which then hides
			// ImportButton.
			if(!directory.Exists)
			{
				ImportStatus.Visible = true;
				ImportStatus.Success = false;
				ImportStatus.Text = string.Format("The gallery directory ({0}) could not be found, Importing has been disabled.  Create this directory on your web server and try again.", importPath);
			}
			else
			{
				FileInfo[] importList = new DirectoryInfo(importPath).GetFiles("*.*");

				// Check for valid image file extensions (ignore others)
				foreach (FileInfo file in importList)
				{
					// Substring match of the lowercased extension within the lowercased configured
					// list; for example, with "jpg;gif" and "a.JPG", "jpg" is found at index 0, so
					// the file is included. A file with no extension gives an empty string, which
					// IndexOf finds at 0, so it is included too.
					if (GalleryConfiguration.Instance().AttachmentSettings.Extensions.ToLower().IndexOf(file.Extension.TrimStart('.').ToLower()) > -1)
					{
						files.Add(file);
					}
				}
			}

			// The import button shows only when at least one file qualifies.
			ImportButton.Visible = (files.Count > 0);

			return files;
		}
		
		/// <summary>
		/// Called from OnInit on every request, since event handlers are not kept between requests.
		/// </summary>
		private void AddClickEvents()
		{
			ThumbnailRebuild.Click += new EventHandler(ThumbnailRebuild_Click);
			SecondaryThumbnailRebuild.Click += new EventHandler(SecondaryThumbnailRebuild_Click);
			CleanCache.Click += new EventHandler(CleanCache_Click);
			ClearCache.Click += new EventHandler(ClearCache_Click);
			ImportButton.Click += new EventHandler(ImportButton_Click);
		}

		/// <summary>
		/// Builds queue of all gallery images to rebuild
		/// thumbnails.
		/// </summary>
		private void ThumbnailRebuild_Click(object sender, System.EventArgs e)
		{
			// Keys are int post ids and values are GalleryPost objects, as the loop below casts
			// them.
			Hashtable pictures = GalleryDataProvider.Instance().GetAllPictures(CurrentGallery.SectionID);

			// Get current cache's queue, or if the queue doesn't already exist, add one to cache.
			Queue rebuildQueue = CSCache.Get("RebuildItems") as Queue;

			if (rebuildQueue == null)
			{
				// Queue.Synchronized gives a thread-safe wrapper, since the cached queue is shared
				// across requests; later clicks find it in CSCache and append to it.
				rebuildQueue = Queue.Synchronized(new Queue());
				CSCache.Max("RebuildItems", rebuildQueue);
			}


			foreach (int key in pictures.Keys)
			{
				GalleryPost post = pictures[key] as GalleryPost;
				string localFile = GalleryConfiguration.Instance().CacheSettings.GetLocalThumbnailFileName(post);

				// Delete image if it exists
				System.IO.File.Delete(localFile);

				// Each item captures the thumbnail settings as they stand at click time, not as
				// saved later.
				RebuildItem item = new RebuildItem(CurrentGallery, post, localFile, CurrentGallery.GetThumbnailSettings());
				rebuildQueue.Enqueue(item);
			}

			// Reports the number of pictures queued, which is every picture in the section.
			CacheMessage.Text = "<span style='color: green'>" + string.Format(ResourceManager.GetString("CP_Photos_PictureOptions_RebuildQueue"), pictures.Count) + " </span>";
			CacheMessage.Visible = true;
		}

		/// <summary>
		/// Build queue of all gallery images to rebuild
		/// secondary thumbnails.
		/// </summary>
		private void SecondaryThumbnailRebuild_Click(object sender, System.EventArgs e)
		{
			// Same flow as ThumbnailRebuild_Click, but it uses the secondary thumbnail file names
			// and settings and the same "RebuildItems" queue.
			Hashtable pictures = GalleryDataProvider.Instance().GetAllPictures(CurrentGallery.SectionID);

			// Get current cache's queue, or if the queue doesn't already exist, add one to cache.
			Queue rebuildQueue = CSCache.Get("RebuildItems") as Queue;

			if (rebuildQueue == null)
			{
				rebuildQueue = Queue.Synchronized(new Queue());
				CSCache.Max("RebuildItems", rebuildQueue);
			}


			foreach (int key in pictures.Keys)
			{
				GalleryPost post = pictures[key] as GalleryPost;
				string localFile = GalleryConfiguration.Instance().CacheSettings.GetLocalSecondaryThumbnailFileName(post);

				// Delete image if it exists
				System.IO.File.Delete(localFile);

				// Secondary settings at click time travel with each item.
				RebuildItem item = new RebuildItem(CurrentGallery, post, localFile, CurrentGallery.GetSecondaryThumbnailSettings());
				rebuildQueue.Enqueue(item);
			}

			CacheMessage.Text = "<span style='color: green'>" + string.Format(ResourceManager.GetString("CP_Photos_PictureOptions_RebuildQueue"), pictures.Count) + " </span>";
			CacheMessage.Visible = true;
		}

		/// <summary>
		/// Builds queue of all images to import.
		/// </summary>
		private void ImportButton_Click(object sender, System.EventArgs e)
		{
			// Rescans the folder at click time, so the count may differ from the one shown on
			// load.
			ArrayList includeFiles = GetImportFiles();

			// Get current cache's queue, or if the queue doesn't already exist, add one to cache.
			Queue importQueue = CSCache.Get("GalleryImportItems") as Queue;

			if (importQueue == null)
			{
				importQueue = Queue.Synchronized(new Queue());
				CSCache.Max("GalleryImportItems", importQueue);
			}


			// Stays null when no category is selected (id of zero or less) or when the lookup
			// throws, since the empty catch ignores the error.
			string categoryName = null;
			if (ImportCategoryID.SelectedCategoryID > 0)
			{
				try
				{
					categoryName = PostCategories.GetCategory(ImportCategoryID.SelectedCategoryID, CurrentGallery.SectionID).Name;
				}
				catch
				{
				}
			}


			foreach(FileInfo file in includeFiles)
			{
				// Each item carries the gallery, the category name or null, the file's full path
				// and the current user.
				ImportItem item = new ImportItem(CurrentGallery, categoryName, file.FullName, CSContext.Current.User);
				importQueue.Enqueue(item);
			}

			// The message reports the number of files queued.
			CacheMessage.Text = "<span style='color: green'>" + string.Format(ResourceManager.GetString("CP_Photos_PictureOptions_ImportQueue"), includeFiles.Count) + " </span>";
			CacheMessage.Visible = true;
		}

		/// <summary>
		/// Cleans all thumbnails.
		/// </summary>
		private void CleanCache_Click(object sender, System.EventArgs e)
		{
			// Cleaning calls LegacyCleanStorage only, while ClearCache_Click also deletes the
			// section from disk.
			GalleryConfiguration.Instance().CacheSettings.LegacyCleanStorage(CurrentGallery.SectionID);
			CalculateCacheSize();
		}

		/// <summary>
		/// Clears the entire thumbnail cache.
		/// </summary>
		private void ClearCache_Click(object sender, System.EventArgs e)
		{
			GalleryConfiguration.Instance().CacheSettings.LegacyClearStorage(CurrentGallery.SectionID);
			GalleryConfiguration.Instance().CacheSettings.DeleteSectionFromDisk(CurrentGallery.SectionID);
			
			// Refreshes the shown size after both deletions.
			CalculateCacheSize();
		}

		#endregion

	}

}
