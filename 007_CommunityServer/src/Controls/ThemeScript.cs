using System.Web;
using System.Web.UI;

namespace CommunityServer.Controls
{
	public class ThemeScript : Script
	{

		///<summary>
		/// Gets or sets the script url relative to the CSS root.
		///</summary>
		public override string Src
		{
			get { return base.Src; }
			set { base.Src = CSControlUtility.Instance().ResolveThemeUrl(value); }
		}
	}
}
