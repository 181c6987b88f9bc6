/*
 * Extends the MetaWeblog XML-RPC service with metaWeblog.newMediaObject, which stores an uploaded
 * file under the blog's images folder and returns its public URL. ValidateUser checks the
 * credentials first and, on success, sets the request's CSContext user. Bad credentials raise an
 * XML-RPC fault. A failure during the upload is logged, and the caller then gets a MediaObjectUrl
 * whose url is null.
 */
using System;
using CommunityServer.Blogs.Components;
using CookComputing.XmlRpc;
using CommunityServer.Components;
using CommunityServer.Blogs.Controls;
using System.IO;
using System.Web;
using QuariFen.CommunityServerStuff.Utilities;

namespace QuariFen.CommunityServerStuff.Handlers
{
    class MetaWeblogHandler : MetaWeblog
    {
        #region Structures

        /// <summary>
        /// Field names match the XML-RPC struct members name, type and bits; type is not read by
        /// this handler.
        /// </summary>
        public struct MediaObject
        {
            public string name;
            public string type;
            public byte[] bits;
        }

        /// <summary>
        /// Returned to the client as a struct with a single url member.
        /// </summary>
        public struct MediaObjectUrl
        {
            public string url;
        }

        #endregion

        #region Upload Methods

        [XmlRpcMethod("metaWeblog.newMediaObject", Description = "Add a media object to a post using the metaWeblog API. Returns media url as a string.")]
        public MediaObjectUrl newMediaObject(
            string blogid,
            string username,
            string password,
            MetaWeblogHandler.MediaObject mediaObject)
        {
            if (ValidateUser(username, password))
            {
                try
                {
                    CSContext csContext = CSContext.Current;
                    Weblog weblog = Weblogs.GetWeblog(blogid, true);

                    // adjust to images directory name
                    mediaObject.name = mediaObject.name.Substring(mediaObject.name.LastIndexOf("/") + 1);
                    mediaObject.name = Path.GetFileName(mediaObject.name);

                    // Files go to /images/{application key}/ under the application's physical
                    // root.
                    string webPath = string.Format("/images/{0}/", weblog.ApplicationKey);
                    string fullPath = HttpContext.Current.Request.PhysicalApplicationPath + webPath
                                      + mediaObject.name;

                    // The resolved file path must lie inside the images directory and be longer
                    // than it; for example, the name ".." resolves to the parent folder, fails the
                    // prefix test and throws.
                    string imagesDirectory = Path.GetFullPath(HttpContext.Current.Request.PhysicalApplicationPath + webPath);
                    string resolvedPath = Path.GetFullPath(fullPath);
                    if (string.IsNullOrEmpty(mediaObject.name)
                        || !resolvedPath.StartsWith(imagesDirectory, StringComparison.OrdinalIgnoreCase)
                        || resolvedPath.Length <= imagesDirectory.Length)
                        throw new ArgumentException("Invalid media object name: " + mediaObject.name);
                    // The public URL is the site URL followed by the same web path and file name.
                    string newUrl = CSContext.Current.SiteSettings.SiteUrl + webPath + mediaObject.name;

                    // create directory 
                    if (!Directory.Exists(Path.GetDirectoryName(fullPath)))
                        WebDirectory.Create(webPath);

                    // upload file to server
                    File.WriteAllBytes(fullPath, mediaObject.bits);

                    // return new Url of the media
                    return new MediaObjectUrl() { url = newUrl };
                }
                catch (Exception ex)
                {
                    // The inner exception, when present, is logged as the cause; the method then
                    // falls through to return an empty result.
                    CSException csEx = new CSException(CSExceptionType.UnknownError,
                        "The handler QuariFen.CommunityServerStuff.Handlers.MetaWeblogHandler failed."
                        + Environment.NewLine + ex.Message,
                        ex.InnerException != null ? ex.InnerException : ex);
                    csEx.Log();
                }
            }
            else
                throw new XmlRpcFaultException(0, "You have no right to do that.");

            // Only reached after a logged failure, so url is null.
            return new MediaObjectUrl();
        }

        #endregion

        /// <summary>
        /// Returns true only when Users.ValidUser reports Success; any exception during the check
        /// yields false.
        /// </summary>
        private bool ValidateUser(string username, string password)
        {
            try
            {
                // first, check the combination of username and password to see if it is a valid user
                User user = new User();
                user.Username = username;
                user.Password = password;

                // if it is a valid user, load the user info from the database and assign it to the CSContext
                LoginUserStatus status = Users.ValidUser(user);
                if (status == LoginUserStatus.Success)
                {
                    // The full user record is loaded by name and becomes the context user for the
                    // rest of this request.
                    CSContext.Current.User = Users.GetUser(-1, user.Username, false, false);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
