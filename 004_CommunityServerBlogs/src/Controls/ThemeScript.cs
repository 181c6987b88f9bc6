/*
 * Script whose source is resolved against the blog theme and, when a current weblog exists, tagged
 * with that weblog's SectionID.
 */
namespace CommunityServer.Blogs.Controls
{
	public class ThemeScript : CommunityServer.Controls.Script
	{
		public override string Src
		{
			get
			{
				return base.Src;
			}
			set
			{
				base.Src = WeblogControlUtility.Instance().ResolveBlogThemeUrl(value);

				Components.Weblog weblog = WeblogControlUtility.Instance().GetCurrentWeblog( this );
				if( weblog != null )
					base.Src = WeblogControlUtility.Instance().ApplyUrlModification(base.Src, "SectionID=" + weblog.SectionID.ToString(), string.Empty );
			}
		}
	}
}
