using System;
using System.Web.UI;

namespace Valbeto.Glow
{
    // The Glow names of the controls of the shared web control library (Valbeto.Web.UI); they
    // behave as those controls do.

    public class TabSet : Valbeto.Web.UI.TabSet { }

    public class TabSetTab : Valbeto.Web.UI.TabSetTab
    {
        public TabSetTab() { }
        public TabSetTab(string text) : base(text) { }
        public TabSetTab(string text, string navigateUrl, string onClickClientFunction) : base(text, navigateUrl, onClickClientFunction) { }
    }

    public class TabbedPanes : Valbeto.Web.UI.TabbedPanes { }

    public class TabbedPane : Valbeto.Web.UI.TabbedPane { }

    public class TabbedPaneTab : Valbeto.Web.UI.TabbedPaneTab
    {
        public TabbedPaneTab() { }
        public TabbedPaneTab(string text) : base(text) { }
        public TabbedPaneTab(string text, string onClickClientFunction, bool enabled) : base(text, onClickClientFunction, enabled) { }
    }

    public class PopupMenuItem : Valbeto.Web.UI.PopupMenuItem
    {
        public PopupMenuItem() { }
        public PopupMenuItem(string text) : base(text) { }
        public PopupMenuItem(string text, string navigateUrl, string onClickClientFunction, string iconUrl) : base(text, navigateUrl, onClickClientFunction, iconUrl) { }
    }

    public class InlineEditorPanel : Valbeto.Web.UI.InlineEditorPanel
    {
        private readonly string tagName = "span";

        public InlineEditorPanel() { }

        /// <summary>A panel whose content is wrapped in the given element (e.g. "span").</summary>
        public InlineEditorPanel(string tagName)
        {
            this.tagName = tagName;
        }

        protected override string ContainerTagName { get { return tagName; } }
    }

    public abstract class InlineEditor : Valbeto.Web.UI.InlineEditor { }

    /// <summary>
    /// A double-click inline editor panel whose content is wrapped in the given element (e.g. "div").
    /// </summary>
    public class DblClickInlineEditorPanel : Valbeto.Web.UI.DblClickInlineEditorPanel
    {
        private readonly string tagName;

        public DblClickInlineEditorPanel() : this("div") { }

        /// <summary>
        /// A client script expression handed to the inline editor with the panel when editing
        /// starts (for example a function that saves the edited content through a call-back).
        /// </summary>
        public string Parameter
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "parameter", string.Empty); }
            set { ViewState["parameter"] = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!string.IsNullOrEmpty(Parameter))
                Page.ClientScript.RegisterStartupScript(typeof(DblClickInlineEditorPanel), ClientID + "_parameter",
                    string.Format("if (document.getElementById('{0}') && document.getElementById('{0}').panel) document.getElementById('{0}').panel.parameter = {1};", ClientID, Parameter), true);
        }

        public DblClickInlineEditorPanel(string tagName)
        {
            this.tagName = tagName;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (InlineEditor == null)
                throw new InvalidOperationException("Could not find an inline editor");
            writer.Write("<{0} id=\"{1}\">", tagName, ClientID);
            if (HasControls())
                RenderChildren(writer);
            else
                writer.Write(Text);
            writer.Write("</{0}>", tagName);
            writer.Write("<input type=\"hidden\" name=\"{0}\" id=\"{1}\" value=\"\"/>", UniqueID, ClientID);
        }
    }
}
