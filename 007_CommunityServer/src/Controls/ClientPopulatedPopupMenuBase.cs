/*
 * Builds popup menus whose items are assembled in the browser from server-serialized item formats.
 * OnInit forces menu reuse before the base runs, so controls with identical menu settings share
 * one menu. Only the control that owns it registers the script resource and the startup script
 * that creates the window-level client object. Each button link from GetButtonHyperLink gets an
 * onclick that calls LoadMenu on that object with its own parameters.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Abstract class to define popup menus that are completely populated from the
	/// client with the server providing the client information.
	/// </summary>
	public abstract class ClientPopulatedPopupMenuBase : PopupMenuBase
	{
		protected override void OnInit(EventArgs e)
		{
			// we always enable menu reuse for this type of control
			EnableMenuReuse = true;

			base.OnInit(e);
		}

		protected override void OnPreRender (EventArgs e)
		{
			base.OnPreRender(e);

			// _link is set only when GetButtonHyperLink has run while binding default content;
			// otherwise no onclick is written.
			if (_link != null)
				_link.Attributes["onclick"] = "return " + GetOpenPopupMenuScript();

			if (OwnsMenu)
			{
				CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(ClientPopulatedPopupMenuBase), "CommunityServer.Controls.Base.ClientPopulatedPopupMenuBase.js");

				StringBuilder _menuItemsCollection = new StringBuilder();
				_menuItemsCollection.Append("[");

				foreach (ClientMenuItemFormat item in ClientMenuItemFormats)
				{
					// Commas go only between items, since a length of 1 means only the opening
					// bracket is present. Each item is a six-element array: the display function
					// inserted raw as script, then text, icon, URL, target and command as encoded
					// quoted strings or null, e.g. [f,'Edit',null,'/e',null,null].
					if (_menuItemsCollection.Length > 1)
						_menuItemsCollection.Append(",");
					_menuItemsCollection.Append("[");
					_menuItemsCollection.Append(item.ClientSideDisplayFunction);
					_menuItemsCollection.Append(",");
					_menuItemsCollection.Append(FormatJavaScript(item.Text, true));
					_menuItemsCollection.Append(",");
					_menuItemsCollection.Append(FormatJavaScript(item.Icon, true));
					_menuItemsCollection.Append(",");
					_menuItemsCollection.Append(FormatJavaScript(item.NavigateUrl, true));
					_menuItemsCollection.Append(",");
					_menuItemsCollection.Append(FormatJavaScript(item.Target, true));
					_menuItemsCollection.Append(",");
					_menuItemsCollection.Append(FormatJavaScript(item.ClientSideCommand, true));
					_menuItemsCollection.Append("]");
				}
				_menuItemsCollection.Append("]");

				// We MUST instantiate the definition of the ClientPopulatedPopupMenu at the appropriate location
				// because this file is loaded *after* the file containing ClientPopulatedPopupMenu because some 
				// hosts add the JS resource to the bottom of the HTML DOM instead of the top of the DOM.
				CSControlUtility.Instance().RegisterStartupScript(this, typeof(ClientPopulatedPopupMenuBase), ClientObjectID, string.Format("<script type=\"text/javascript\">\n// <![CDATA[\nwindow.{0} = new ClientPopulatedPopupMenu('{0}','{1}','{2}','{3}',{4});\n// ]]>\n</script>", ClientObjectID, Menu.ClientID, ButtonInactiveCssClass, ButtonActiveCssClass, _menuItemsCollection.ToString()), false);
			}
		}

		/// <summary>
		/// Null or empty input yields the bare word null, so the client gets a real null and not an
		/// empty string.
		/// </summary>
		protected string FormatJavaScript(string value, bool wrapInQuotes)
		{
			if (Globals.IsNullorEmpty(value))
				return "null";
			else
			{
				value = JavaScript.Encode(value);
				if (wrapInQuotes)
					return "'" + value +"'";
				return value;
			}
		}

		/// <summary>
		/// Each parameter becomes a single-quoted string with only single quotes escaped and null
		/// written as ''; e.g. {"a", null} gives ['a','']. An empty menuParameterJavaScript becomes
		/// null, and any other value is inserted raw as script.
		/// </summary>
		protected string GetOpenPopupMenuScript(string menuParameterJavaScript, params string[] parameters)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("[");

			for (int i = 0; i < parameters.Length; ++i)
			{
				if (sb.Length > 1)
					sb.Append(",");
				sb.Append("'");
				if (parameters[i] != null)
					sb.Append(parameters[i].Replace("'","\\'"));
				sb.Append("'");
			}
			sb.Append("]");

			return string.Format("window.{0}.LoadMenu(this,event,{1},{2});", ClientObjectID, sb.ToString(),
				Globals.IsNullorEmpty(menuParameterJavaScript) ? "null" : menuParameterJavaScript);
		}

		protected string GetOpenPopupMenuScript()
		{
			return GetOpenPopupMenuScript(MenuParameterJavaScript, Parameters);
		}

		protected string[] Parameters
		{
			get { return ViewState["ParameterString"] as string[] ?? new string[]{}; }
			set { ViewState["ParameterString"] = value; }
		}

		protected string MenuParameterJavaScript
		{
			get { return ViewState["MenuParameterJavaScript"] as String ?? "null"; }
			set { ViewState["MenuParameterJavaScript"] = value; }
		}

		protected abstract List<ClientMenuItemFormat> ClientMenuItemFormats { get; }

		/// <summary>
		/// Built from Menu.ClientID, so controls sharing a reused menu also share one client object
		/// name.
		/// </summary>
		protected virtual string ClientObjectID
		{
			get { return Menu.ClientID + "_ClientPopulatedPopupMenu"; }
		}

		HyperLink _link;
		protected override HyperLink GetButtonHyperLink ()
		{
			_link = new HyperLink();
			_link.NavigateUrl = "#";
			return _link;
		}
	}
}
