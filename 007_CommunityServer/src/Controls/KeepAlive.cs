using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;


namespace CommunityServer.Controls
{
	/// <summary>
	/// KeepAlive provides an invisible control on a page that periodically sends CallBack
	/// requests to the server in order to keep the authentication cookies on the browser
	/// and the authentication ticket on the server alive.
	/// </summary>
	[ DefaultProperty( "PingMinutes" ) ]
	[ AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal ),
	AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal ) ]
	public class KeepAlive : Control, ICallbackEventHandler
	{
		/// <summary>
		/// Gets/sets the idle time in minutes between pings
		/// </summary>
		public int PingMinutes
		{
			// Defaults to 10 minutes; values of zero or less are ignored and the previous value is
			// kept.
			get { return (int) (ViewState["PingMinutes"] ?? 10); }
			set
			{
				if(value > 0)
					ViewState["PingMinutes"] = value;
			}
		}

		/// <summary>
		/// This event raised when the control is prerendered. The JavaScript to ping the
		/// server is added to the page.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// KeepAlive is a simple object that takes care of the JavaScript bookkeeping.
			// It records the last time the user touched the page, and pings the server
			// every few minutes.
			CSControlUtility.Instance().RegisterClientScriptBlock(this, typeof(KeepAlive), "script", @"<script type=""text/javascript"">
// <![CDATA[
function KeepAlive (varName, timeout, pingFunction)
{
	this._variableName = varName;
	this.Timeout = timeout;
    this._pingFunction = pingFunction;
    this._handle = null;
    this.Ping = function() { this._pingFunction(new Function(this._variableName + '.Reset()')); }
    this.Reset = function() { if (this._handle) window.clearTimeout(this._handle); this._handle = window.setTimeout(new Function(this._variableName + '.Ping()'), this.Timeout); }
    this.Reset();
}
// ]]>
</script>", false);

			// Timeout is one millisecond under the ping interval, e.g. 10 minutes gives 599999 ms.
			// Each ping's callback resets the timer, so pings repeat only after a reply.
			CSControlUtility.Instance().RegisterStartupScript(this, typeof(KeepAlive), this.ClientID, string.Format(@"<script type=""text/javascript"">
// <![CDATA[
{0} = new KeepAlive('{0}',{1},{2});
// ]]>
</script>", this.ClientID, (PingMinutes * 60000 - 1).ToString(), "new Function('callback','" + JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "'ping'", "callback", "", "callback", true)) + "')"), false);
		}

		#region ICallbackEventHandler

		private string _callbackArgument;

		public string GetCallbackResult()
		{
			// The result is ignored by the client; a changing value is enough to confirm the round
			// trip.
			return (DateTime.Now.Ticks).ToString();
		}

		public void RaiseCallbackEvent(string eventArgument)
		{
			_callbackArgument = eventArgument;
		}
		#endregion

	}
}
