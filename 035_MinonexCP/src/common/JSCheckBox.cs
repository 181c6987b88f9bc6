/*
 * A checkbox that, when ShowWarning is on, calls a client-side NotifyUser function on click. That
 * function asks the user to confirm before clearing a box that was checked at page load, and
 * re-checks the box if they decline.
 */
using System;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.CP.common
{
	internal class JSCheckBox : HtmlInputCheckBox
	{
		private System.Web.UI.Control Target;
		public bool ShowWarning = true;

		public JSCheckBox(System.Web.UI.Control target) : base()
		{
			this.Target = target;
		}

		override protected void OnPreRender(EventArgs e)
		{
		    base.OnPreRender (e);		

			// A null target gives an empty id in the script call. The NotifyUser function shown
			// here takes that id but never reads it.
			string targetid= (Target==null) ? "" : Target.ClientID;

			string jsstr = "NotifyUser('" + this.ClientID + "','" + targetid + "');";

			RegisterJavaScript();

			// Only the onclick handler depends on ShowWarning. The script block is registered
			// either way.
			if ( ShowWarning ) {
				this.Attributes["onclick"] = "javascript: " + jsstr;
			}
		}

		protected virtual void RegisterJavaScript()
		{
			if ( Page.ClientScript.IsClientScriptBlockRegistered("notifyUser") ) return;

			string message = "Unselecting this checkbox will cause the component to be removed from the service.";
			string js = "<script language=\"javascript\"><!--\n" +
						"function NotifyUser( callerid, targetid ) {\n" +
							"    caller = document.getElementById(callerid);\n" +
							"    if(caller.defaultChecked && !caller.checked) { \n" +
								"         if(!confirm(\"" + message + "\")) { \n" +
									"             caller.checked = true;\n" +
									"            return;\n" +
								"        }\n" +
							"    }\n" +
						"}\n" +
						"// --></script>";

			// Because the block is registered under this control's type and the fixed key
			// notifyUser, ASP.NET emits it once per page for that pair.
			Page.ClientScript.RegisterClientScriptBlock(GetType(), "notifyUser", js);
		}
	}
}
