/*
 * Image control whose image and description URLs pass through hub theme resolution when assigned,
 * so the base stores the resolved URLs and the getters return them.
 */
namespace CommunityServer.Hubs.Controls
{
    public class ThemeImage : CommunityServer.Controls.Image
    {
        public override string ImageUrl
        {
            get
            {
                return base.ImageUrl;
            }
            set
            {
                base.ImageUrl = HubControlUtility.Instance().ResolveHubThemeUrl(value);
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
                base.DescriptionUrl = HubControlUtility.Instance().ResolveHubThemeUrl(value);
            }
        }
    }
}
