/*
 * Base class for modal gallery commands. Subclasses supply a confirmation Message and an Action,
 * and both receive the GalleryCommandPage. CloseScript returns client script that by default
 * closes the parent window's modal, passing true. OK and Cancel return localized button labels.
 */
namespace CommunityServer.ControlPanel.Photos
{
	using System.Text;
	using CommunityServer.Galleries.Components;
	using CommunityServer.Components;
	using CommunityServer.ControlPanel.UI;

	public abstract class GalleryCommand
	{
		public virtual string OK
		{
			get { return CommunityServer.Components.ResourceManager.GetString("OK"); }
		}

		public virtual string Cancel
		{
			get { return CommunityServer.Components.ResourceManager.GetString("Cancel"); }
		}

		public virtual string Title
		{
			get { return "Gallery Command"; }
		}

		public abstract string Message(GalleryCommandPage page);
		public abstract void Action(GalleryCommandPage page);
		public virtual string CloseScript(GalleryCommandPage page)
		{
			return "window.parent.Valbeto_Modal.Close(true);";
		}
	}
}
