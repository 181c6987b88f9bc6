/*
 * Renders image controls with an empty alt attribute forced on when they have no alternate text,
 * and renders every other control through the standard adapter unchanged.
 */
using System.Web.UI;
using System.Web.UI.WebControls.Adapters;

using CommunityServer.Components;

namespace CommunityServer.Controls.Adapters
{
	public class ImageAdapter : WebControlAdapter
	{
		protected override void Render(HtmlTextWriter writer)
		{
			System.Web.UI.WebControls.Image image = Control as System.Web.UI.WebControls.Image;
			if (image != null)
			{
				image.GenerateEmptyAlternateText = true;
				base.Render(writer);
				return;
			}

			base.Render(writer);
		}
	}
}
