using System.Web.UI;

namespace CommunityServer.Components
{
	/// <summary>
	/// Base page of the platform: tells its code whether the request is a call-back of the
	/// platform's client script (AjaxManager) rather than a page view.
	/// </summary>
	public class CSPage : Page
	{
		/// <summary>
		/// True when the request is a call-back of the platform's client script.
		/// </summary>
		public bool IsCallBack
		{
			get { return AjaxManager.IsCallBack; }
		}
	}
}
