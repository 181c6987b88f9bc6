using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// An image button whose image url is relative to the current theme.
	/// </summary>
	public class ThemedImageButton : ImageButton
	{
		public override string ImageUrl
		{
			get { return base.ImageUrl; }
			set { base.ImageUrl = CSControlUtility.Instance().ResolveThemeUrl(value); }
		}
	}
}
