/*
 * Wraps one site file as a browseable item. It gives the file a key of the form "I:" plus its
 * colon-joined path, its URL, and markup for inserting or previewing it. The inserted markup uses
 * the Width and Height text boxes the container stored in the request Items.
 */
using System;
using System.IO;
using System.Web.UI.WebControls;

namespace CommunityServer.Components.Providers
{
	public class SiteFilesBrowseableListItem : IBrowseableListItem
	{
		#region members

		/// <summary>
		/// Path relative to the site-file root, including the file name, with platform separators.
		/// </summary>
		private string _path;
		private SiteFile _file;

		#endregion

		#region constructor

		public SiteFilesBrowseableListItem(string path, SiteFile file)
		{
			_path = path ?? string.Empty;
			_file = file;
		}
		#endregion

		#region IBrowseableListItem Members
		public string ID
		{
			get
			{
				// "a\b.png" gives "I:a:b.png", the format GetNode parses back.
				return string.Format("I:{0}", _path.Replace(Path.DirectorySeparatorChar, ':'));
			}
		}
		
		public string Name
		{
			get
			{
				return _file.FileName;
			}
		}

		public string RenderURL
		{
			get
			{
				return Globals.FullPath(_file.URL);
			}
		}
		
		public string RenderHTML
		{
			get
			{
				// Zero means no size was given. A missing field or text that does not parse leaves
				// the value at zero.
				int width = 0;
				int height = 0;

				if (CSContext.Current.Items["SiteFilesBrowseableList.ItemWidth"] != null)
				{
					try
					{
						width = int.Parse(((TextBox)CSContext.Current.Items["SiteFilesBrowseableList.ItemWidth"]).Text);
					}
					catch
					{
						// do nothing
					}
				}
	
				if (CSContext.Current.Items["SiteFilesBrowseableList.ItemHeight"] != null)
				{
					try
					{
						height = int.Parse(((TextBox)CSContext.Current.Items["SiteFilesBrowseableList.ItemHeight"]).Text);
					}
					catch
					{
						// do nothing
					}
				}

				// Images are rendered directly at the requested size. Other files become a
				// "[View:url]" tag, with ":w:h" added when either dimension is above zero; for
				// example width 300 and height 0 give "[View:url:300:0]".
				if (FileViewers.GetMediaType(new Uri(_file.URL, UriKind.RelativeOrAbsolute), FileViewType.View) == PostMediaType.Image)
					return FileViewers.Render(new Uri(_file.URL, UriKind.RelativeOrAbsolute), FileViewType.View, width, height);
				else if (width > 0 || height > 0)
					return "[View:" + _file.URL + ":" + width.ToString() + ":" + height.ToString() + "]";
				else
					return "[View:" + _file.URL + "]";
			}
		}
		
		public string PreviewHTML
		{
			get
			{
				// The preview is always rendered at 64 by 64.
				return FileViewers.Render(new Uri(_file.URL, UriKind.RelativeOrAbsolute), FileViewType.Preview, 64, 64);
			}
		}

			#endregion
	}
}
