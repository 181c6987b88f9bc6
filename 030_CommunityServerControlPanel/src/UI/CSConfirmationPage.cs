using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.UI
{
	/// <summary>
	/// Base of the control panel pages: on an editor page (IsInEdit), once a form field has changed,
	/// leaving the page asks for confirmation; controls registered with RegisterControlForByPass (the save buttons) leave without it.
	/// </summary>
	public class CSConfirmationPage : CSPage
	{
		public virtual User CurrentUser
		{
			get { return CSContext.Current.User; }
		}

		public bool IsInEdit { get; set; }

		public static void RegisterControlForByPass(WebControl control)
		{
			control.Attributes["onclick"] = "CSConfirmation_ByPass = true; " + control.Attributes["onclick"];
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!IsInEdit)
				return;
			string message = JavaScript.Encode(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_ConfirmLeave"));
			ClientScript.RegisterClientScriptBlock(typeof(CSConfirmationPage), "Confirmation",
				"var CSConfirmation_ByPass = false, CSConfirmation_Changed = false;\n" +
				"if (document.addEventListener) document.addEventListener('change', function() { CSConfirmation_Changed = true; }, true);\n" +
				"window.onbeforeunload = function() { if (CSConfirmation_Changed && !CSConfirmation_ByPass) return '" + message + "'; };\n", true);
		}
	}
}
