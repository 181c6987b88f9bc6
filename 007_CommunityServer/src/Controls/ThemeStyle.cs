using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Extends the base Style class but also resolves theme urls in the Href property.
    /// </summary>
    public class ThemeStyle : Style
    {
        /// <summary>
        /// Gets or sets the location to search for a specified external CSS
        /// file. This property is set declaratively by the Href attribute.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// The URL containing the CSS search path. The default is <see cref="F:System.String.Empty"></see>.
        /// </returns>
        public override string Href
        {
            get
            {
                return base.Href;
            }
            set
            {
                // Only the setter resolves theme URLs, so the getter returns the already-resolved
                // value.
                base.Href = CSControlUtility.Instance().ResolveThemeUrl(value);
            }
        }
    }
}
