using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.IO.Compression;
using System.Timers;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Schema;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Sets visibility of associated controls
	/// </summary>
	public class SetVisibilityAction : ActionBase
	{
		///<summary>
		/// Gets or sets a comma delimeted list of control ids that must be shown
		///</summary>
		public string ControlIdsToShow
		{
			get { return (string) ViewState["ControlIdsToShow"] ?? String.Empty; }
			set { ViewState["ControlIdsToShow"] = value; }
		}

		///<summary>
		/// Gets or sets a comma delimeted list of control ids that must be hidden
		///</summary>
		public string ControlIdsToHide
		{
			get { return (string)ViewState["ControlIdsToHide"] ?? String.Empty; }
			set { ViewState["ControlIdsToHide"] = value; }
		}

		///<summary>
		/// <para>Initiaties an action in response to an event</para>
		///</summary>
		///<param name="sender">The sender of the event.  Usually a CommunityServer.Controls.EventControl or CommunityServer.Controls.Action</param>
		///<param name="parameter">An object containing any relevant parameters for the action.</param>
		public override void Execute(System.Web.UI.Control sender, object parameter)
		{
			if (!string.IsNullOrEmpty(ControlIdsToShow))
			{
				foreach (string controlId in ControlIdsToShow.Split(new char[] { ',' }))
				{
					Control control = CSControlUtility.Instance().FindControl(this, controlId);
					if (control != null)
						control.Visible = true;
				}
			}

			if (!string.IsNullOrEmpty(ControlIdsToHide))
			{
				foreach (string controlId in ControlIdsToHide.Split(new char[] { ',' }))
				{
					Control control = CSControlUtility.Instance().FindControl(this, controlId);
					if (control != null)
						control.Visible = false;
				}
			}
		}
	}
}
