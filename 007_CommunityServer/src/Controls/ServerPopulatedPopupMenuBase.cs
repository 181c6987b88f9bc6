using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using System.Globalization;

namespace CommunityServer.Controls
{
    public abstract class ServerPopulatedPopupMenuBase : PopupMenuBase, ICallbackEventHandler
    {
        #region Abstract methods

        protected abstract void PopulateMenu(string parameterString, string clientObjectID);

        #endregion

        #region ICallbackEventHandler members

        private string _callbackParameter;

        public virtual string GetCallbackResult()
        {
            if (_callbackParameter != null)
            {
                // Splits on every "=". Anything other than exactly two parts, for example a
                // parameter that itself contains "=", returns empty. The client object id is
                // URL-decoded; the parameter is passed on as received.
                string[] parameters = _callbackParameter.Split('=');
                if (parameters.Length == 2)
                {
                    parameters[0] = Globals.UrlDecode(parameters[0]); //Client object id
                    
                    EnsureMenuIsRendered();
                    PopulateMenu(parameters[1], parameters[0]);

                    return Menu.GetMenuItemsScript(Menu.MenuItems);
                }
            }

            return string.Empty;
        }

        public virtual void RaiseCallbackEvent(string eventArgument)
        {
            // Splits only at the first colon, so "populate:x=a:b" keeps "x=a:b". Other commands
            // leave the parameter unset, which makes the result empty. "populate" with nothing
            // after it gives an empty string, which has one part and is also rejected.
            string[] parameters = eventArgument.Split(new char[] {':'}, 2);
            if (parameters.Length > 0 && parameters[0] == "populate")
                _callbackParameter = parameters.Length == 2 ? parameters[1] : string.Empty;
        }

        #endregion

        #region Control overrides

        protected override void OnInit(EventArgs e)
        {
            this.EnableMenuReuse = true;
            base.OnInit (e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // _link is set only when GetButtonHyperLink has run. That link gets an onclick that
            // opens the menu with the default parameter string.
            if (_link != null)
                _link.Attributes["onclick"] = "return " + GetOpenPopupMenuScript();

            // Only the instance that owns the menu sets the close handler, registers the scripts,
            // and, when not populating through callbacks, fills the items at render time.
            if (OwnsMenu)
            {
                Menu.OnCloseClientFunction = string.Format("new Function('eval(\\'window.{0}.ContextMenuClosed()\\')')", ClientObjectID);

                CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(ServerPopulatedPopupMenuBase), "CommunityServer.Controls.Base.ServerPopulatedPopupMenuBase.js");
                CSControlUtility.Instance().RegisterStartupScript(this, typeof(ServerPopulatedPopupMenuBase), ClientObjectID, string.Format(CultureInfo.InvariantCulture, "<script type=\"text/javascript\">\n// <![CDATA[\nwindow.{0} = new ServerPopulatedPopupMenuBase('{0}','{1}','{2}','{3}',{4},{5});\n// ]]>\n</script>", ClientObjectID, Menu.ClientID, ButtonInactiveCssClass, ButtonActiveCssClass, CacheMenuByParameterString.ToString().ToLower(), PopulateMenuViaCallback ? "new Function('parameter','callback','" + JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "'populate:" + Globals.UrlEncode(ClientObjectID) + "=' + parameter", "callback", "")) + "')" : "null"), false);

                if (!PopulateMenuViaCallback)
                    PopulateMenu(ParameterString, ClientObjectID); //Even if it's not replaced via callback, the initial data does need to be populated
            }
        }

        protected string GetOpenPopupMenuScript(string parameterString)
        {
            return string.Format(CultureInfo.InvariantCulture, "window.{0}.LoadMenu(this, event, '{1}');", ClientObjectID, JavaScript.Encode(parameterString));
        }

        protected string GetOpenPopupMenuScript()
        {
            return GetOpenPopupMenuScript(ParameterString);
        }

        protected virtual string ParameterString
        {
            get
            {
                return (ViewState["ParameterString"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["ParameterString"] = value;
            }
        }

        /// <summary>
        /// This and PopulateMenuViaCallback both default to true. This value is written into the
        /// client constructor as a lowercase literal.
        /// </summary>
        protected virtual bool CacheMenuByParameterString
        {
            get
            {
                return (bool)(ViewState["CacheMenuByParameterString"] ?? true);
            }
            set
            {
                ViewState["CacheMenuByParameterString"] = value;
            }
        }

        protected virtual bool PopulateMenuViaCallback
        {
            get
            {
                return (bool)(ViewState["PopulateMenuViaCallback"] ?? true);
            }
            set
            {
                ViewState["PopulateMenuViaCallback"] = value;
            }
        }

        private HyperLink _link;

        protected override HyperLink GetButtonHyperLink()
        {
            //A link will have its onclick property set during OnPreRender
            _link = new HyperLink();
            _link.NavigateUrl = "#";

            return _link;
        }

        #endregion

        #region

        /// <summary>
        /// Built from the menu's client id, so controls that share a reused menu share one client
        /// object and one startup-script key.
        /// </summary>
        protected virtual string ClientObjectID
        {
            get
            {
                return Menu.ClientID + "_ServerPopulatedPopupMenu";
            }
        }

        #endregion
    }
}
