using System;
using System.IO;
using System.Web.UI;

namespace Valbeto.Web.UI
{
    /// <summary>
    /// Control that renders JavaScript to turn an associated content panel in to a popup that is shown when the associated
    /// control is clicked.
    /// </summary>
    public class PopupPanel : System.Web.UI.Control
    {
        #region Properties

        /// <summary>
        /// Gets or sets the CssClass the menu will use when rendering on the client.
        /// </summary>
        /// <value>The CSS class.</value>
        public string CssClass
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "CssClass", string.Empty); }
            set { ViewState["CssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets where the popup should appear relative to the click target.
        /// </summary>
        public MenuDirection PopupDirection
        {
            // The direction is stored as its name and parsed back on read; a stored name that is
            // not a MenuDirection member makes Enum.Parse throw.
            get { return (MenuDirection)Enum.Parse(typeof(MenuDirection), WebControlUtils.GetStringFromViewState(ViewState, "MenuDirection", MenuDirection.UpDown.ToString())); }
            set { ViewState["MenuDirection"] = value.ToString(); }
        }

        /// <summary>
        /// Gets or sets the Z-Index value to style the CssClass the JsPopup uses to appear at.
        /// </summary>
        /// <value>The Z index.</value>
        public int ZIndex
        {
            // Defaults to 100 when unset.
            get { return WebControlUtils.GetIntFromViewState(ViewState, "ZIndex", 100); }
            set { ViewState["ZIndex"] = value; }
        }

        /// <summary>
        /// Gets or sets a JavaScript function to execute when the popup is shown.  This is
        /// a function name with no arguments, or leave this blank for no callback.
        /// </summary>
        /// <value>The on show.</value>
        public string OnShowClientFunction
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "OnShowClientFunction", string.Empty); }
            set { ViewState["OnShowClientFunction"] = value; }
        }

        /// <summary>
        /// Gets or sets a JavaScript function to execute when the popup is hidden.  This is
        /// a function name with no arguments, or leave this blank for no callback.
        /// </summary>
        /// <value>The on hide.</value>
        public string OnHideClientFunction
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "OnHideClientFunction", string.Empty); }
            set { ViewState["OnHideClientFunction"] = value; }
        }

        /// <summary>
        /// Gets or sets whether the menu when shown will hide when the document is clicked.  Defaults to true.
        /// </summary>
        /// <value>If <c>true</c>, the menu will be hidden when the document is clicked.</value>
        public bool HideOnDocumentClick
        {
            get { return WebControlUtils.GetBoolFromViewState(ViewState, "HideOnDocumentClick", true); }
            set { ViewState["HideOnDocumentClick"] = value; }
        }

        #endregion

        #region Control

        /// <summary>
        /// Handle the <see cref="Control.PreRender" /> event.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Registering the shared scripts during PreRender puts them on the page before this
            // control's startup script is emitted at render time.
            base.OnPreRender(e);

            // Ensure client scripts
            ClientScripts.RegisterScriptsForPopupPanel(Page);
        }

        /// <summary>
        /// Render the PopupPanels CssClass.
        /// </summary>
        /// <param name="writer">The HtmlTextWriter used to render the PopupPanel CssClass from.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Children are rendered into a string rather than to the page, because their markup is
            // handed to the client script as an encoded string argument instead of being written
            // in place.
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);
            RenderChildren(htw);

            // The startup script is keyed by ClientID, so each panel registers at most once per
            // page. CssClass and the rendered content are escaped for a JavaScript string, but the
            // show and hide callbacks are inserted verbatim as identifiers, and an empty value
            // becomes the literal null. Booleans and the direction are lowercased to match
            // JavaScript literals, for example True becomes true and UpDown becomes updown.
            Page.RegisterStartupScript(ClientID, string.Format(@"
<script type=""text/javascript"">
Valbeto_PopupPanel.Register(
{{
return new Valbeto_PopupPanel('{0}', '{1}', '{2}', {3}, {4}, {5}, {6}, '{7}'); 
}}
);
</script>", ClientID, WebControlUtils.EncodeForJavaScript(CssClass), PopupDirection.ToString().ToLower(), ZIndex.ToString(), OnShowClientFunction == string.Empty ? "null" : OnShowClientFunction, OnHideClientFunction == string.Empty ? "null" : OnHideClientFunction, HideOnDocumentClick.ToString().ToLower(), WebControlUtils.EncodeForJavaScript(sw.ToString())));

            htw.Close();
            sw.Close();
        }
        #endregion

    }
}
