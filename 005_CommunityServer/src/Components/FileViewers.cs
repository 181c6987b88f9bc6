/*
 * Maps files and URLs to configured IFileViewer instances, then uses them to render HTML or to
 * report a PostMediaType. A static constructor reads the "CommunityServer/FileViewers"
 * configuration section once. It fills an extension dictionary and an ordered list of URL regexes,
 * which are only read afterwards. Attachments are routed either to the URL overloads or to the
 * centralized-file overloads. The URL overloads first try to resolve the URL to a stored file and
 * fall back to pattern matching. Each public method catches every exception and returns
 * string.Empty or PostMediaType.Empty, and View is a separate holder of per-post counts.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// Renders a PostAttachment or File into an HTML snippet that can be used to 
	/// play or view a file identified by the specified FileViewType.
	/// </summary>
	public static class FileViewers
	{
		#region Initialization and Constructors
		static FileViewers()
		{
			#region Load the viewers from the configuration
			XmlNode node = CSConfiguration.GetConfig().GetConfigSection("CommunityServer/FileViewers");
			if (node != null)
			{
				foreach (XmlNode childNode in node.ChildNodes)
				{
					// Only "add" elements register viewers; comments and any other element names
					// are skipped.
					if (childNode.NodeType != XmlNodeType.Comment && childNode.Name == "add")
					{
						string typeName = childNode.Attributes["type"].Value;
						// An unresolvable type name throws here, and an exception in a static
						// constructor makes every later use of FileViewers fail with
						// TypeInitializationException.
						Type type = Type.GetType(typeName);
						if (type == null)
							throw new Exception(typeName);
						// A type that does not implement IFileViewer yields null through the "as"
						// cast and is skipped without error.
						IFileViewer viewer = Activator.CreateInstance(Type.GetType(typeName)) as IFileViewer;
						if (viewer != null)
						{
							if (childNode.Attributes["extensions"] != null)
							{
								string[] extensions = childNode.Attributes["extensions"].Value.Split(';');
								foreach (string extension in extensions)
								{
									// Entries are trimmed and upper-cased, so " mp3;Wav" registers
									// "MP3" and "WAV". A later "add" with the same extension
									// replaces the earlier viewer, and an entry of "*" becomes the
									// fallback used by GetViewer.
									string normalizedExtension = extension.Trim().ToUpper();
									if (!string.IsNullOrEmpty(normalizedExtension))
									{
										_viewersByExtension[normalizedExtension] = viewer;
									}
								}
							}

							if (childNode.Attributes["urlPattern"] != null)
							{
								// Patterns keep configuration order and match case-insensitively;
								// GetViewer(Uri) returns the first one that matches.
								_urlPatternViewers.Add(new UrlPatternViewer(new Regex(childNode.Attributes["urlPattern"].Value, RegexOptions.IgnoreCase | RegexOptions.Compiled), viewer));
							}
						}
					}
				}
			}
			#endregion
		}
		#endregion

		#region File Viewer Management
		private static Dictionary<string, IFileViewer> _viewersByExtension = new Dictionary<string, IFileViewer>();
		private static List<UrlPatternViewer> _urlPatternViewers = new List<UrlPatternViewer>();

		/// <summary>
		/// Pairs a compiled URL regex with the viewer it selects.
		/// </summary>
		private struct UrlPatternViewer
		{
			public Regex Pattern;
			public IFileViewer FileViewer;

			public UrlPatternViewer(Regex pattern, IFileViewer viewer)
			{
				this.Pattern = pattern;
				this.FileViewer = viewer;
			}
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Renders a specific attachment as the requested FileViewType
		/// </summary>
		public static string Render(PostAttachment attachment, FileViewType viewType, int width, int height)
		{
			try
			{
				if (attachment.IsRemote)
				{
					// Remote attachment URLs are made absolute with Globals.FullPath before the
					// Uri overload is used. That overload may still resolve them to a locally
					// stored file.
					return Render(new Uri(Globals.FullPath(attachment.Url)), viewType, width, height);
				}
				else if(attachment.File != null)
				{
					return Render(attachment.File, viewType, width, height);
				}
			}
			catch
			{
			}
			return string.Empty;
		}

		/// <summary>
		/// Renders a centralized file which is local to the system
		/// </summary>
		public static string Render(ICentralizedFile file, FileViewType viewType, int width, int height)
		{
			try
			{
				IFileViewer viewer = GetViewer(file);
				if (viewer != null)
				{
					// Download requests skip the access check. Every other view type renders only
					// if the current user has access to the file's store key, path and name, and
					// otherwise yields string.Empty.
					if (viewType == FileViewType.Download ? true : CentralizedFileStorageProvider.CurrentUserHasAccess(file.FileStoreKey, file.Path, file.FileName))
						return viewer.Render(file, viewType, width, height);
				}
			}
			catch
			{
			}
			return string.Empty;
		}

		public static string Render(Uri url, FileViewType viewType, int width, int height)
		{
			try
			{
				// A URL that resolves to a stored file goes through the file overload, so
				// extension lookup and the access check apply instead of URL patterns.
				ICentralizedFile file = CentralizedFileStorageProvider.GetCentralizedFileByUrl(url.ToString());
				if(file != null)
					return Render(file, viewType, width, height);

				IFileViewer viewer = GetViewer(url);
				if (viewer != null)
				{
					return viewer.Render(url, viewType, width, height);
				}
			}
			catch
			{
			}
			return string.Empty;
		}

        public static PostMediaType GetMediaType(PostAttachment attachment, FileViewType viewType)
        {
            try
            {
                if (attachment.IsRemote)
                {
                    return GetMediaType(new Uri(Globals.FullPath(attachment.Url)), viewType);
                }
                else if (attachment.File != null)
                {
                    return GetMediaType(attachment.File, viewType);
                }
            }
            catch
            {
            }
            return PostMediaType.Empty;
        }
        public static PostMediaType GetMediaType(ICentralizedFile file, FileViewType viewType)
        {
            try
            {
                IFileViewer viewer = GetViewer(file);
                if (viewer != null)
                {
                    return viewer.GetMediaType(file, viewType);
                }
            }
            catch
            {
            }
            return PostMediaType.Empty;
        }

        public static PostMediaType GetMediaType(Uri url, FileViewType viewType)
        {
            try
            {
                ICentralizedFile file = CentralizedFileStorageProvider.GetCentralizedFileByUrl(url.ToString());
                if (file != null)
                    return GetMediaType(file, viewType);

                IFileViewer viewer = GetViewer(url);
                if (viewer != null)
                {
                    return viewer.GetMediaType(url, viewType);
                }
            }
            catch
            {
            }
            return PostMediaType.Empty;
        }
		#endregion

		#region Private Helper Methods
		private static IFileViewer GetViewer(ICentralizedFile file)
		{
            IFileViewer viewer = null;

            // Keys were upper-cased at load, so "clip.Mp4" looks up "MP4". When nothing matches,
            // the "*" registration is tried, and null results if none exists.
            string extension = Globals.GetExtension(file.FileName).ToUpper();
            _viewersByExtension.TryGetValue(extension.ToUpper(), out viewer);

            if (viewer == null)
                _viewersByExtension.TryGetValue("*", out viewer);

            return viewer;
		}

		/// <summary>
		/// Gets the viewer registered for the URL's domain or returns null if no viewer is configured for the URL
		/// </summary>
		private static IFileViewer GetViewer(Uri url)
		{
			string urlString = url.ToString();
			// A linear scan in registration order, so an earlier broad pattern shadows later, more
			// specific ones.
			foreach (UrlPatternViewer patternViewer in _urlPatternViewers)
			{
				if (patternViewer.Pattern.IsMatch(urlString))
					return patternViewer.FileViewer;
			}

			return null;
		}
		#endregion
	}

	/// <summary>
	/// Plain mutable container for view counts tied to a post id, with no logic beyond its
	/// properties.
	/// </summary>
	public class View {
	    public View() {}

	    public View(int postID) {
	        PostID = postID;
	    }

	    #region Custom Counts
	    private int _aggCount;
	    private int _webCount;
	    private int _webThreadCount;
	    private int _postID;

	    /// <summary>
	    /// Overall Count for all portals
	    /// </summary>
	    /// <returns>The Count Value</returns>
	    public int AggCount {
	        get { return _aggCount; }
	        set { _aggCount = value; }
	    }

	    /// <summary>
	    /// Current Application Count
	    /// </summary>
	    /// <returns>The Count Value</returns>
	    public int WebCount {
	        get { return _webCount; }
	        set { _webCount = value; }
	    }

	    /// <summary>
	    /// Thread based tracking across the site
	    /// </summary>
	    public int WebThreadCount {
	        get { return _webThreadCount; }
	        set { _webThreadCount = value; }
	    }

	    /// <summary>
	    /// The post id that owns the count
	    /// </summary>
	    public int PostID {
	        get { return _postID; }
	        set { _postID = value; }
	    }
	    #endregion
	}
}
