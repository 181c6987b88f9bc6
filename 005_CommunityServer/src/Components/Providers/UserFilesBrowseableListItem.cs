/*
 * Wraps one user file as a selectable list item that supplies its ID, name, full URL, a 64 by 64
 * preview and the markup inserted when it is chosen.
 */
using System;
using System.IO;
using System.Web.UI.WebControls;
using CommunityServer.Configuration;

namespace CommunityServer.Components.Providers
{
	public class UserFilesBrowseableListItem : IBrowseableListItem
	{
		private UserFolder _folder;
		private UserFile _file;

		public UserFilesBrowseableListItem(UserFolder folder, UserFile file)
		{
			_folder = folder;
			_file = file;
		}

		public string ID
		{
			get { return string.Format("I:{0}:{1}:{2}", _folder.UserID, _folder.Path.Replace(Path.DirectorySeparatorChar, ':'), _file.Name); }
		}

		public string Name
		{
			get { return _file.Name; }
		}

		public string RenderURL
		{
			get { return Globals.FullPath(_file.Url); }
		}

		public string RenderHTML
		{
			get
			{
				// Sizes stay 0 when a box is missing from Items or its text does not parse as an
				// int.
				int width = 0;
				int height = 0;
				if (CSContext.Current.Items["UserFilesBrowseableList.ItemWidth"] != null)
				{
					try { width = int.Parse(((TextBox)CSContext.Current.Items["UserFilesBrowseableList.ItemWidth"]).Text); }
					catch { }
				}
				if (CSContext.Current.Items["UserFilesBrowseableList.ItemHeight"] != null)
				{
					try { height = int.Parse(((TextBox)CSContext.Current.Items["UserFilesBrowseableList.ItemHeight"]).Text); }
					catch { }
				}

				// Images are rendered at the requested size; any other file becomes a View token
				// that carries both sizes when either is positive, so width 300 with an empty
				// height gives [View:url:300:0].
				if (FileViewers.GetMediaType(_file.File, FileViewType.View) == PostMediaType.Image)
					return FileViewers.Render(_file.File, FileViewType.View, width, height);
				
                if (width > 0 || height > 0)
                    return "[View:" + _file.Url + ":" + width + ":" + height + "]";

                return "[View:" + _file.Url + "]";

			}
		}

		public string PreviewHTML
		{
			get { return FileViewers.Render(_file.File, FileViewType.Preview, 64, 64); }
		}
	}
}
