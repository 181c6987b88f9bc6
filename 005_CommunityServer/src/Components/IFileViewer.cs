/*
 * Renders a file or URL for a view type at a given width and height, and reports its media type.
 */
using System;

namespace CommunityServer.Components
{
	public interface IFileViewer
	{
		string Render(ICentralizedFile file, FileViewType viewType, int width, int height);
        string Render(Uri url, FileViewType viewType, int width, int height);
		PostMediaType GetMediaType(ICentralizedFile file, FileViewType viewType);
        PostMediaType GetMediaType(Uri url, FileViewType viewType);
	}
}
