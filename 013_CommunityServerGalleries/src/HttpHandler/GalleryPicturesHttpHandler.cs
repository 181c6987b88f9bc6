/*
 * Serves gallery images, choosing the source by the ImageType query value. The post is found by
 * name or by the context's PostID, and the gallery by application key. "temp" scales a user's
 * temporary upload into a scratch file that is deleted after sending, and "watermark" streams the
 * gallery's watermark file; both return early. Other requests record a referral and check view
 * rights. They then stream the stored original bytes, or send a scaled JPEG from the disk cache
 * and create it on a miss, with public caching that varies by PostID, PostName, Width, Height and
 * ImageType. Any exception is swallowed.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;

using System.Web.Caching;

using CommunityServer.Components;
using CommunityServer.Galleries.Components;

using crds = CommunityServer.Components.CommonDataProvider;

namespace CommunityServer.Galleries.HttpHandler
{
	/// <summary>
	/// Serves gallery pictures, thumbnails, watermarks and temporary uploads
	/// </summary>
	public class GalleryPicturesHttpHandler : IHttpHandler
	{

		public void ProcessRequest(HttpContext context)
		{
            try
            {
                CSContext csContext = CSContext.Current;

                GalleryPost picture = null;
                //Get the PostID value.  
                if (!Globals.IsNullorEmpty(csContext.PostName))
                {
                    // Resolving by name also sets csContext.PostID, which the later post lookup
                    // and the referral record read.
                    picture = GalleryPosts.GetPicture(csContext.PostName);
                    if (picture != null) csContext.PostID = picture.PostID;
                }

                Gallery gallery = CommunityServer.Galleries.Galleries.GetGallery(csContext.ApplicationKey);

                int sectionId = gallery.SectionID;

                string imageType = null;

                int width = 0;
                int height = 0;

                DateTime outputDate = DateTime.Now;

                imageType = context.Request.QueryString["ImageType"];

                context.Response.Clear();

                // Temporary uploads are looked up by guid, section and the current user's ID. A
                // request with no guid gets an empty response.
                if (imageType == "temp")
                {
                    if (context.Request.QueryString["guid"] == null)
                        return;

                    Guid guid = new Guid(context.Request.QueryString["guid"]);

                    PostAttachment pa = crds.Instance().GetTemporaryPostAttachment(guid, sectionId, csContext.User.UserID);

                    GalleryImageSettings settings = gallery.GetPictureDetailsSettings();

                    // Scaling uses the gallery's picture-details settings adjusted to the upload's
                    // proportions. The scratch file is named from the guid and removed once it has
                    // been written to the response.
                    ImageHandling.GetMaintainedRatio(pa.Height, pa.Width, settings);

                    string file = GalleryConfiguration.Instance().CacheSettings.GetLocalFileName(gallery.SectionID, guid.ToString()) + ".jpg";

                    ImageHandling.ScalePicture(file, gallery, pa, settings);

                    context.Response.ContentType = "image/jpeg";
                    context.Response.WriteFile(file, true);
                    context.Response.AddFileDependency(file);

                    if (File.Exists(file))
                        File.Delete(file);

                    return;
                }
                else if (imageType == "watermark")
                {
                    string file = GalleryConfiguration.Instance().CacheSettings.GetLocalWatermarkFileName(sectionId);

                    context.Response.ContentType = "image/jpeg";
                    context.Response.WriteFile(file, true);
                    context.Response.AddFileDependency(file);

                    return;
                }

                int postId = csContext.PostID;
                GalleryPost p = picture;
                if (p == null)
                    p = GalleryPosts.GetPicture(postId);

                // Store Gallery Referral Information
                try
                {
                    Referral referral = new Referral();
                    referral.SettingsID = gallery.SettingsID;
                    referral.SectionID = sectionId;
                    referral.PostID = postId;
                    Referrals.AddToQueue(context, gallery.ReferralFilter, referral);
                }
                catch { }

                // Validate Permissions
                if (!CanUserView(p, csContext.User))
                {
                    Valbeto.Common.Components.WebHelper.Return404(context);
                }

                // Get Post Height and Width
                if (context.Request.QueryString["Width"] != null)
                    width = Int32.Parse(context.Request.QueryString["Width"]);
                if (context.Request.QueryString["Height"] != null)
                    height = Int32.Parse(context.Request.QueryString["Height"]);

                // Raw bytes are streamed only when the gallery neither watermarks images nor caps
                // their size. Otherwise "original" goes through the scaled-file path below. When
                // the thumbnail's cache file exists, it becomes the response's cache dependency.
                // Without it, the response expires after ten seconds.
                if (imageType == "original" && !gallery.HasWatermark && !gallery.HasMaxSize)
                {
                    PostAttachment pa = GalleryPosts.GetPictureData(p);
                    outputDate = pa.DateCreated;

                    string thumbnailFile = GalleryConfiguration.Instance().CacheSettings.GetLocalThumbnailFileName(p);
                    if (File.Exists(thumbnailFile))
                        context.Response.AddFileDependency(thumbnailFile);
                    else
                        context.Response.Cache.SetExpires(DateTime.Now.AddSeconds(10));

                    // The file name is URL-encoded in both the content type and the
                    // Content-disposition header. "inline" asks the browser to display the file
                    // rather than save it.
                    context.Response.ContentType = pa.ContentType + "; name=\"" + context.Server.UrlEncode(pa.FileName) + "\"";
                    context.Response.AddHeader("Content-disposition", "inline; filename=\"" + context.Server.UrlEncode(pa.FileName) + "\"");

                    byte[] buffer = new byte[262144];

                    // The stream is rewound before copying, then copied in buffer-sized chunks
                    // until Read returns 0.
                    pa.Content.Position = 0;

                    int read;
                    while ((read = pa.Content.Read(buffer, 0, buffer.Length)) > 0)
                        context.Response.OutputStream.Write(buffer, 0, read);

                    context.Response.OutputStream.Flush();
                }
                else if (imageType != null)
                {
                    string file = "";

                    // Each named type maps to its own cache file name. An unrecognised ImageType
                    // leaves file empty.
                    if (imageType == "thumb")
                        file = GalleryConfiguration.Instance().CacheSettings.GetLocalThumbnailFileName(p);
                    else if (imageType == "secondarythumb")
                        file = GalleryConfiguration.Instance().CacheSettings.GetLocalSecondaryThumbnailFileName(p);
                    else if (imageType == "original")
                    {
                        PostAttachment pa = GalleryPosts.GetPictureData(p);
                        file = GalleryConfiguration.Instance().CacheSettings.GetLocalFileName(p, pa.Width, pa.Height);
                    }

                    // On a cache miss, the file is generated only for picture posts. It uses the
                    // thumbnail settings, the secondary thumbnail settings, or settings derived
                    // from the gallery's maximum size.
                    if (!File.Exists(file)
                        && p.IsPicture)
                    {
                        GalleryImageSettings settings = null;

                        if (imageType == "thumb")
                            settings = p.Gallery.GetThumbnailSettings();
                        else if (imageType == "secondarythumb")
                            settings = p.Gallery.GetSecondaryThumbnailSettings();
                        else if (imageType == "original")
                        {
                            // For example, MaxX 800 on a 1600-wide upload gives a width of 800 and
                            // the gallery's Quality. With no maximum on either axis, both
                            // dimensions equal the upload's and the quality is -1.
                            int originalWidth = p.Gallery.HasMaxX ? p.Gallery.MaxX : p.Attachment.Width;
                            int originalHeight = p.Gallery.HasMaxY ? p.Gallery.MaxY : p.Attachment.Height;
                            int originalQuality = (originalWidth == p.Attachment.Width && originalHeight == p.Attachment.Height) ? -1 : p.Gallery.Quality;
                            settings = new GalleryImageSettings(originalWidth, originalHeight, originalQuality, true, false, false);
                        }

                        ImageHandling.GetMaintainedRatio(p, settings);
                        ImageHandling.ScalePicture(file, p, settings);
                    }

                    // The cache file's creation time is sent as Last-Modified.
                    outputDate = File.GetCreationTime(file);

                    context.Response.ContentType = "image/jpeg";
                    context.Response.WriteFile(file, true);
                    context.Response.AddFileDependency(file);
                }
                else
                {
                    // With no ImageType, any size requested through Width and Height is cached per
                    // size and rendered with PictureDetailsQuality. For example, Width 200 and
                    // Height 150 get their own cache file.
                    string file = GalleryConfiguration.Instance().CacheSettings.GetLocalFileName(p, width, height);
                    if (!File.Exists(file)
                        && p.IsPicture)
                    {
                        GalleryImageSettings settings = null;

                        settings = new GalleryImageSettings(width, height, p.Gallery.PictureDetailsQuality, true, false, false);

                        ImageHandling.GetMaintainedRatio(p, settings);
                        ImageHandling.ScalePicture(file, p, settings);
                    }

                    outputDate = File.GetCreationTime(file);

                    context.Response.ContentType = "image/jpeg";
                    context.Response.WriteFile(file, true);
                    context.Response.AddFileDependency(file);
                }

                // Reached only by the paths that serve stored posts, since the temp and watermark
                // paths return early.
                context.Response.Cache.SetCacheability(HttpCacheability.Public);
                context.Response.Cache.SetLastModified(outputDate);
                context.Response.Cache.SetAllowResponseInBrowserHistory(true);
                context.Response.Cache.SetValidUntilExpires(true);

                context.Response.Cache.VaryByParams["PostID"] = true;
                context.Response.Cache.VaryByParams["PostName"] = true;
                context.Response.Cache.VaryByParams["Width"] = true;
                context.Response.Cache.VaryByParams["Height"] = true;
                context.Response.Cache.VaryByParams["ImageType"] = true;
            }
            catch { }
        }

		public bool IsReusable
		{
			get {return false;}
		}

        /// <summary>
        /// Checks run in order and stop at the first success. Owners and users with Post permission
        /// pass even on disabled posts or inactive galleries.
        /// </summary>
        protected static bool CanUserView(GalleryPost post, User user)
        {
            /* if user is Section Author/Owner can allways view post */

            if (post.Section.IsOwner(user.Username))
                return true;

            // Validate Content Administration Permissions
            if (Permissions.ValidatePermissions(post.Section, Permission.Post, user))
            {
                return true;
            }

            // Validate View Permissions
            if (Permissions.ValidatePermissions(post.Section, Permission.View, user)
                && post.IsPostEnabled && post.Gallery.IsActive)
            {
                return true;
            }

            return false;
        }
	}
}
