/*
 * Base for control-panel templated controls that validates the connection against SSLSettings.On
 * at construction and, through LeaveSecureConnection, redirects to plain http on the same host
 * unless SSL is set to Full.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Configuration;

namespace CommunityServer.ControlPanel.Controls
{
	public abstract class SecureTemplatedWebControl : TemplatedWebControl
	{
		public SecureTemplatedWebControl() : base()
		{
			Globals.ValidateSecureConnection(SSLSettings.On, Context);
		}

		protected void LeaveSecureConnection(string url)
		{
			if(Context.Request.IsSecureConnection && CSConfiguration.GetConfig().SSL != SSLSettings.Full)
				url = string.Format("http://{0}{1}", Context.Request.Url.Host, url);
			
			Context.Response.Redirect(url, true);
		}
	}
}
