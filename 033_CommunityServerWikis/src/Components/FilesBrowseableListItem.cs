/*
 * Wraps one wiki file as a browseable list item, identified as "I:{wikiID}:{fileName}". It offers
 * a full URL, a 64 by 64 thumbnail preview, and insert markup sized by the width and height boxes
 * that FilesBrowseableListContainer put in the request items.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valbeto.Glow;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Summary description for FilesBrowseableListItem.
	/// </summary>
	public class FilesBrowseableListItem : IBrowseableListItem
	{
		#region Local Variables
			Wiki _wiki;
			File _file;
		#endregion

		#region Constructors
		public FilesBrowseableListItem(Wiki wiki, File file)
		{
			_wiki	= wiki;
			_file	= file;
		}
		#endregion

		#region IBrowseableListItem Members

		public string ID
		{
			get
			{
				return string.Format("I:{0}:{1}", _wiki.ID, _file.Name);
			}
		}

		public string Name
		{
			get
			{
				return _file.Name;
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
				// Zero means no size. Blank or non-numeric text leaves zero, because the parse
				// exception is swallowed.
				int width = 0;
				int height = 0;
				if (CSContext.Current.Items["FilesBrowseableList.ItemWidth"] != null)
				{
					try { width = int.Parse(((TextBox)CSContext.Current.Items["FilesBrowseableList.ItemWidth"]).Text); }
					catch {}
				}
				if (CSContext.Current.Items["FilesBrowseableList.ItemHeight"] != null)
				{
					try { height = int.Parse(((TextBox)CSContext.Current.Items["FilesBrowseableList.ItemHeight"]).Text);}
					catch {}
				}

				// Images become rendered HTML at the given size. Other files become a View token;
				// for example, width 300 and height 0 give "[View:url:300:0]".
				if (FileViewers.GetMediaType(new Uri(_file.URL, UriKind.RelativeOrAbsolute), FileViewType.Rendered) == PostMediaType.Image)
					return FileViewers.Render(new Uri(_file.URL, UriKind.RelativeOrAbsolute), FileViewType.Rendered, width, height);
				else if (width > 0 || height > 0)
					return "[View:" + _file.URL + ":" + width.ToString() + ":" + height.ToString() + "]";
				// When both sizes are zero, the token carries only the URL.
				return "[View:" + _file.URL + "]";
			}
		}

		public string PreviewHTML
		{
			get
			{
				return FileViewers.Render(new Uri(_file.URL, UriKind.RelativeOrAbsolute), FileViewType.Thumbnail, 64, 64);
			}
		}

		#endregion
	}
}
