/*
 * Serves requests for older media gallery URL names by answering with a permanent redirect to the
 * matching current gallery URL. It takes the rewritten URL name from the current CSContext,
 * lowercases it and drops everything up to the first dot. It then picks a target URL from that
 * name and the query-string values App, PostID, CategoryID, GroupID, PostName, Width, Height and
 * AndTags. Unrecognised names raise a CSException instead of redirecting.
 */
using System;
using System.Web;

using CommunityServer;

using CommunityServer.Components;

using CommunityServer.MediaGalleries;

using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Components
{
    /// --------------------------------------------------------------------------
    /// <summary> This handler will be used to redirect legacy urls to an appropriate
    /// media gallery resource.
    /// </summary>
    public class SiteUrlRedirectHandler : IHttpHandler
    {
        #region "IHttpHandler members"

        public bool IsReusable
        {
            get
            {
                // False makes ASP.NET create a new handler instance for each request instead of
                // reusing one.
                return false;
            }
        }

        /// <summary> Process the request </summary>
        /// <param name="context"> The current HTTP context </param>
        public void ProcessRequest(HttpContext context)
        {
            CSContext cs = CSContext.Current;

            // A missing name becomes empty, and lowercasing makes the case labels match regardless
            // of the incoming case.
            string urlName = (cs.RewrittenUrlName ?? string.Empty).ToLower();

            // Only the text after the first dot is kept; for example, "a.files_download" becomes
            // "files_download". A name without a dot is used unchanged.
            if (urlName.Contains(".")) urlName = urlName.Substring(urlName.IndexOf(".") + 1);

            // The gallery home page is the default target. Branches that find nothing to point at,
            // such as a missing post, leave this value in place.
            string url = MediaGalleryUrls.Instance().Home;

            switch (urlName)
            {
                case "gallery_viewslideshowpro":
                case "galleryhome":
                case "fileshome":
                    url = MediaGalleryUrls.Instance().Home;
                    break;
                case "gallery_tagsrss":
                case "files_rss_tags":
                    // When tags are present, the feed filters by them, and the presence of any
                    // AndTags parameter, whatever its value, selects matching all tags. Without
                    // tags the plain gallery feed is used.
                    if (cs.Tags != null && cs.Tags.Length > 0)
                        url = MediaGalleryUrls.Instance().Rss(cs.QueryString["App"], cs.Tags, cs.QueryString["AndTags"] != null);
                    else
                        url = MediaGalleryUrls.Instance().Rss(cs.QueryString["App"]);
                    break;
                case "gallery_rssgallerypictures":
                case "files_rss_old":
                    url = MediaGalleryUrls.Instance().Rss(cs.QueryString["App"]);
                    break;
                case "gallery_aggregate_syndication":
                case "files_aggregate_syndication":
                    // A missing GroupID passes -1 to the group feed URL.
                    url = MediaGalleryUrls.Instance().MediaGalleryGroupRss(cs.GetIntFromQueryString("GroupID", -1));
                    break;
                case "files_topdownloadsrss":
                case "files_topdownloadsrss_old":
                    url = MediaGalleryUrls.Instance().FormatUrl("mediagalleries_TopDownloadsRss", cs.QueryString["App"]);
                    break;
                case "files_aggregate_topdownloadssyndication":
                    url = MediaGalleryUrls.Instance().FormatUrl("mediagalleries_aggregate_TopDownloadsSyndication");
                    break;
                case "gallery_rsscategorypictures":
                    url = MediaGalleryUrls.Instance().Rss(cs.QueryString["App"]);
                    break;
                case "gallery_viewslideshow_gallery":
                case "gallery_viewslideshowpro_gallery":
                case "gallery_viewgallery":
                case "gallery_viewemailsubscription":
                case "gallery_viewabout":
                case "files_viewfolder":
                case "files_viewfolder_old":
                    url = MediaGalleryUrls.Instance().ViewMediaGallery(cs.QueryString["App"]);
                    break;
                case "gallery_viewslideshow_category":
                case "gallery_viewslideshowpro_category":
                case "gallery_viewcategory":
                case "files_viewcategory":
                case "files_viewcategory_old":
                    // The category's tag name is looked up within the gallery named by App. The
                    // result is dereferenced directly, so an unknown gallery or category makes the
                    // lookup throw instead of redirecting.
                    url = MediaGalleryUrls.Instance().TagsBrowser(cs.QueryString["App"], PostCategories.GetCategory(cs.GetIntFromQueryString("CategoryID", -1), MediaGalleries.GetMediaGallery(cs.QueryString["App"]).SectionID).Name);
                    break;
                case "gallery_pictureurlscale":
                case "gallery_pictureurltypethumb":
                case "gallery_pictureurltypesecondarythumb":
                case "gallery_pictureurltypeoriginal":
                case "gallery_pictureurltype_friendlyname":
                case "gallery_pictureurltype_friendlynamethumb":
                case "gallery_pictureurltype_friendlynamesecondarythumb":
                case "gallery_pictureurltype_friendlynameoriginal":
                case "files_download":
                case "files_download_old":
                    MediaGalleryPost post = null;
                    int postID = cs.GetIntFromQueryString("PostID", -1);
                    if (postID > 0)
                    {
                        post = MediaGalleryPosts.GetMediaGalleryPost(postID);
                        if (post != null && post.Attachment != null)
                        {
                            // Old file URLs go to the download page. Old picture URLs go straight
                            // to the attachment unless both Width and Height are given and the
                            // file is local, in which case a resized-image URL is built from the
                            // parsed sizes.
                            if (urlName.StartsWith("files"))
                                url = MediaGalleryUrls.Instance().Download(postID);
                            else if (string.IsNullOrEmpty(cs.QueryString["Width"]) || string.IsNullOrEmpty(cs.QueryString["Height"]) || post.Attachment.IsRemote)
                                url = post.Attachment.Url;
                            else
                                url = SiteUrls.Instance().ResizedImage(post.Attachment.File, int.Parse(cs.QueryString["Width"]), int.Parse(cs.QueryString["Height"]));
                        }
                    }
                    break;
                case "gallery_viewexif_gallery":
                case "gallery_viewexif_category":
                case "gallery_viewfile_gallery":
                case "gallery_viewfile_category":
                case "gallery_viewpicture_gallery":
                case "gallery_viewpicture_category":
                case "gallery_vieworderprints":
                case "files_viewentry":
                case "files_viewentry_old":
                    url = MediaGalleryUrls.Instance().ViewMediaGalleryPost(cs.QueryString["App"], cs.GetIntFromQueryString("PostID", -1));
                    break;
                case "gallery_alltags":
                case "files_viewfolder_alltags":
                    url = MediaGalleryUrls.Instance().TagsHome(cs.QueryString["App"]);
                    break;
                case "files_viewfolder_tags":
                case "gallery_viewtags":
                    if (cs.Tags != null && cs.Tags.Length > 0)
                        url = MediaGalleryUrls.Instance().TagsBrowser(cs.QueryString["App"], cs.Tags);
                    else
                        url = MediaGalleryUrls.Instance().TagsHome(cs.QueryString["App"]);
                    break;
                case "gallery_viewpicture_gallery_friendlyname":
                case "gallery_viewpicture_category_friendlyname":
                    MediaGalleryThreadQuery query = new MediaGalleryThreadQuery();
                    query.PostName = cs.QueryString["PostName"];
                    query.ApplicationKey = cs.QueryString["App"];
                    // Finds the post by friendly name within the App gallery and redirects to the
                    // first match. When nothing matches, the gallery itself is the target.
                    ThreadSet ts = MediaGalleryPosts.GetMediaGalleryPosts(query);
                    if (ts.HasResults && ts.Threads.Count > 0)
                        url = MediaGalleryUrls.Instance().ViewMediaGalleryPost(cs.QueryString["App"], ts.Threads[0].PostID);
                    else
                        url = MediaGalleryUrls.Instance().ViewMediaGallery(cs.QueryString["App"]);
                    break;
                case "files_deleteentry":
                    url = MediaGalleryUrls.Instance().DeleteMediaGalleryPost(cs.QueryString["App"], cs.GetIntFromQueryString("PostID", -1));
                    break;
                default:
                    // Any name without a case above is rejected with an error instead of being
                    // sent to the home page.
                    throw new CSException(CSExceptionType.UnknownError);
            }

            context.Response.RedirectLocation = url;
            // 301 marks the move as permanent. Response.End then stops further processing of the
            // request.
            context.Response.StatusCode = 301;
            context.Response.End();
        }

        #endregion
    }
}
