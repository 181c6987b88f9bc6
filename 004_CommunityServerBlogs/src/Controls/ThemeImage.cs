/*
 * Image control whose ImageUrl and DescriptionUrl setters pass each assigned value through the
 * blog theme URL resolver before storing it, while the getters return the stored value unchanged.
 */
using CommunityServer.Controls;
using System.Web.UI;

namespace CommunityServer.Blogs.Controls
{
	public class ThemeImage : Image
	{
		public override string ImageUrl
		{
			get
			{
				return base.ImageUrl;
			}
			set
			{
				base.ImageUrl = WeblogControlUtility.Instance().ResolveBlogThemeUrl(value);
			}
		}

		public override string DescriptionUrl
		{
			get
			{
				return base.DescriptionUrl;
			}
			set
			{
				base.DescriptionUrl = WeblogControlUtility.Instance().ResolveBlogThemeUrl(value);
			}
		}
	}
}
