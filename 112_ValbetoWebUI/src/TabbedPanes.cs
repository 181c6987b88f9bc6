using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Web.UI.WebControls;


namespace Valbeto.Web.UI
{
    /// <summary>
    /// With ParseChildren(true), inner tags map to the Tab and Content properties rather than to
    /// child controls.
    /// </summary>
    [ParseChildren(true)]
    public class TabbedPane : System.Web.UI.Control
    {
        #region Properties

        /// <summary>
        /// Gets or sets the tab for the panel.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TabbedPaneTab Tab
        {
            get
            {
                return _tab;
            }
            set
            {
                // The old tab is removed before the new one is added so that the pane never holds
                // two tabs. Assigning null still calls Controls.Add with null.
                if (_tab != null)
                    Controls.Remove(_tab);

                _tab = value;
                Controls.Add(_tab);
            }
        }

        /// <summary>
        /// Gets or sets the content panel.  Either a web control or user control.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public System.Web.UI.Control Content
        {
            get { return _content; }
            set
            {
                if (_content != null)
                    Controls.Remove(_content);
                _content = value;
                Controls.Add(_content);
            }
        }

        #endregion

        #region Control

        /// <summary>
        /// A pane writes nothing itself; TabbedPanes renders its tab and content. The check only
        /// enforces direct placement under a TabbedPanes.
        /// </summary>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            if (!(Parent is TabbedPanes))
                throw new InvalidOperationException("A TabbedPane has to be placed as a direct child control of a TabbedPanes.");
        }

        #endregion

        #region Fields

        internal TabbedPaneTab _tab = null;
        internal Control _content = null;
        #endregion
    }

    [ParseChildren(false)]
    public class TabbedPanes : Control, IPostBackDataHandler
    {

        #region Properties

        /// <summary>
        /// Gets or sets the CSS class name of the tab set.
        /// </summary>
        public string TabSetCssClass
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "TabSetCssClass", string.Empty); }
            set { ViewState["TabSetCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the CSS class name of the panes.
        /// </summary>
        public string PanesCssClass
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "PanesCssClass", string.Empty); }
            set { ViewState["PanesCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the CSS class names of the tabs.
        /// </summary>
        public string TabCssClasses
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "TabCssClasses", string.Empty); }
            set { ViewState["TabCssClasses"] = value; }
        }

        /// <summary>
        /// Gets or sets the CSS class names of the selected tab.
        /// </summary>
        public string TabSelectedCssClasses
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "TabSelectedCssClasses", string.Empty); }
            set { ViewState["TabSelectedCssClasses"] = value; }
        }

        /// <summary>
        /// Gets or sets the CSS class names of a hovered tab.
        /// </summary>
        public string TabHoverCssClasses
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "TabHoverCssClasses", string.Empty); }
            set { ViewState["TabHoverCssClasses"] = value; }
        }

        /// <summary>
        /// Gets or sets the JavaScript function that is called when the
        /// Horizontal tabs are resized (or first loaded).
        /// Use a blank string for no handler.
        /// </summary>
        public string OnResizeClientFunction
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "OnResizeClientFunction", string.Empty); }
            set { ViewState["OnResizeClientFunction"] = value; }
        }

        /// <summary>
        /// Gets or sets whether resizing should be enabled.
        /// </summary>
        public bool EnableResizing
        {
            get { return WebControlUtils.GetBoolFromViewState(ViewState, "EnableResizing", true); }
            set { ViewState["EnableResizing"] = value; }
        }

        /// <summary>
        /// Gets a reference to the child controls.
        /// </summary>
        public ControlCollection Panes
        {
            get { return Controls; }
        }

        /// <summary>
        /// Holds the selected tab's ClientID, the form that round-trips through the hidden field
        /// and view state.
        /// </summary>
        internal string _SelectedTab
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "SelectedTab", string.Empty); }
            set { ViewState["SelectedTab"] = value; }
        }

        public TabbedPaneTab SelectedTab
        {
            get
            {
                // The tab object is resolved lazily from its stored ClientID, once per request,
                // and cached. An ID that matches no tab leaves the result null.
                if (_selectedTab == null && _SelectedTab != string.Empty)
                {
                    EnsureChildControls();
                    foreach (System.Web.UI.Control c in Controls)
                    {
                        TabbedPane pane = c as TabbedPane;
                        if (pane != null && pane.Tab != null && pane.Tab.ClientID == _SelectedTab)
                        {
                            _selectedTab = pane.Tab;
                            break;
                        }
                    }
                }

                return _selectedTab;
            }
            set
            {
                _selectedTab = value;
                // Clearing the selection stores null; the getter still reads that back as empty.
                // Setting a tab does not update the stored ID, which is sent to the client at
                // render time instead.
                if (_selectedTab == null)
                    _SelectedTab = null;
            }
        }

        #endregion

        #region Control

        /// <summary>
        /// Handle the <see cref="Control.Load" /> event.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Ensures that we get a postback loaded for the postback.
            Page.RegisterRequiresPostBack(this);
        }

        /// <summary>
        /// Handle the <see cref="Control.PreRender" /> event.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ClientScripts.RegisterScriptsForTabbedPanes(Page);
        }

        /// <summary>
        /// Renders the panes and the tab state and registers the client script.
        /// </summary>
        /// <param name="writer">The <see cref="HtmlTextWriter" /> used to render the TabbedPanes instance.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Empty div ClientID_pane is filled by the client script; the panes are written inside
            // the div with the control's own ClientID.
            writer.Write("<div id=\"{0}\"></div><div id=\"{1}\"><div>", ClientID + "_pane", ClientID);

            StringBuilder sb = new StringBuilder();
            // The hidden field value uses the format "currenttab:ID?disabled:ID1,ID2", which is
            // the format LoadPostData parses. The disabled key is always written, even when the
            // list is empty.
            if (SelectedTab != null)
            {
                sb.Append("currenttab:");
                sb.Append(SelectedTab.ClientID);
                sb.Append("?");
            }

            sb.Append("disabled:");

            bool hastabs = true;

            StringBuilder tabContentBuilder = new StringBuilder();
            tabContentBuilder.Append("{");

            bool hasCurrent = true;
                // Only visible panes with a visible tab are sent to the client. Hidden panes are
                // neither rendered nor listed, so their disabled state is not posted back.
                foreach (Control c in Panes)
            {
                TabbedPane pane = c as TabbedPane;
                if (pane != null && pane.Visible && pane.Tab != null && pane.Tab.Visible)
                {
                    writer.Write("<div id=\"{0}\">", pane.ClientID);
                    if (pane.Content != null && pane.Content.Visible)
                        pane.Content.RenderControl(writer);
                    writer.Write("</div>");

                    if (pane.Tab != null)
                    {
                        // hasCurrent and hastabs only track whether a comma is needed before the
                        // next entry.
                        if (!hasCurrent)
                            tabContentBuilder.Append(',');
                        else
                            hasCurrent = false;

                        // Builds a JSON-like object keyed by tab ClientID, for example
                        // {"ctl_t1":{"contents":"Home","onclick":null,"content":"ctl_p1"}}.
                        tabContentBuilder.Append("\"");
                        tabContentBuilder.Append(pane.Tab.ClientID);
                        tabContentBuilder.Append("\":{\"contents\":\"");

                        StringWriter st = new StringWriter();
                        HtmlTextWriter htw = new HtmlTextWriter(st);
                        pane.Tab.RenderControl(htw);
                        tabContentBuilder.Append(WebControlUtils.EncodeForJavaScript(st.ToString()));
                        htw.Close();
                        st.Close();


                        tabContentBuilder.Append("\",\"onclick\":");
                        if (pane.Tab.OnClickClientFunction == string.Empty)
                            tabContentBuilder.Append("null");
                        else
                            tabContentBuilder.Append(WebControlUtils.EncodeForJavaScript(pane.Tab.OnClickClientFunction));
                        tabContentBuilder.Append(",\"content\":\"");
                        tabContentBuilder.Append(pane.ClientID);
                        tabContentBuilder.Append("\"}");

                        if (!pane.Tab.Enabled)
                        {
                            if (!hastabs)
                                sb.Append(',');
                            else
                                hastabs = false;

                            sb.Append(pane.Tab.ClientID);
                        }
                    }
                }
            }

            tabContentBuilder.Append("}");

            writer.Write("</div></div>");

            // The hidden field is named with UniqueID so the posted value reaches LoadPostData
            // under postDataKey.
            writer.Write("<input type=\"hidden\" name=\"{0}\" id=\"{1}\" value=\"{2}\" />", UniqueID, ClientID + "_selected", sb.ToString());

            // One registration per control, keyed by ClientID. The resize callback is inserted as
            // a raw identifier or null, and the tab list is passed as an object literal.
            Page.RegisterStartupScript(ClientID, string.Format(@"
<script type=""text/javascript"">
Valbeto_TabbedPane.Register(
function()
{{
return new Valbeto_TabbedPane(
'{0}',
'{1}',
'{2}',
'{3}',
'{4}',
'{5}',
'{6}',
'{7}',
'{8}',
{9},
{10},
{11}
);
}}
);
</script>", ClientID,
ClientID,
ClientID + "_pane",
ClientID + "_selected",
WebControlUtils.EncodeForJavaScript(PanesCssClass),
WebControlUtils.EncodeForJavaScript(TabSetCssClass),
WebControlUtils.EncodeForJavaScript(TabCssClasses),
WebControlUtils.EncodeForJavaScript(TabSelectedCssClasses),
WebControlUtils.EncodeForJavaScript(TabHoverCssClasses),
OnResizeClientFunction == string.Empty ? "null" : OnResizeClientFunction,
EnableResizing.ToString().ToLower(),
tabContentBuilder.ToString()
));
        }

        /// <summary>
        /// Method that is called by the <see cref="ControlBuilder" /> class with the text parsed from the body of the
        /// tag or with a found child subtag object.
        /// </summary>
        /// <param name="obj">An object.</param>
        protected override void AddParsedSubObject(object obj)
        {
            // Only TabbedPane children are kept; whitespace literals are dropped and any other
            // type throws.
            if (obj is TabbedPane)
                base.AddParsedSubObject(obj);
            else
            {
                if (!(obj is LiteralControl))
                    throw new InvalidOperationException("TabbedPanes cannot have child controls of type " +
                        obj.GetType().FullName + ". Only child TabbedPane controls are allowed.");
            }
        }

        #endregion

        #region IPostBackDataHandler Members

        /// <summary>
        /// Method used to raise a post-data-change event.
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
        }

        /// <summary>
        /// Method used to load the posted data for a specific control instance.
        /// </summary>
        /// <param name="postDataKey">Unique post data key.</param>
        /// <param name="postCollection">The a <see cref="NameValueCollection" /> of posted data.</param>
        /// <returns>A boolean indicating whether post data was successfully parsed and loaded for this instance.</returns>
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // Every tab is re-enabled first, so the posted disabled list fully replaces the
            // previous state rather than adding to it.
            EnsureChildControls();

            foreach (System.Web.UI.Control c in Controls)
            {
                TabbedPane pane = c as TabbedPane;
                if (pane != null && pane.Tab != null)
                    pane.Tab.Enabled = true;
            }

            string items = postCollection[postDataKey];
            if (items != null)
            {
                foreach (string item in items.Split('?'))
                {
                    // Splitting at most into two parts keeps any later colons inside the value.
                    // Entries without a colon and unknown keys are ignored.
                    string[] data = item.Split(new char[] { ':' }, 2);
                    if (data.Length == 2)
                    {
                        switch (data[0])
                        {
                            case "disabled":
                                // With an empty list, Split returns one empty string, which
                                // matches no tab.
                                string[] tabs = data[1].Split(',');
                                foreach (string tab in tabs)
                                {
                                    foreach (System.Web.UI.Control c in Controls)
                                    {
                                        TabbedPane pane = c as TabbedPane;
                                        if (pane != null && pane.Tab != null && pane.Tab.ClientID == tab)
                                        {
                                            pane.Tab.Enabled = false;
                                            break;
                                        }
                                    }
                                }
                                break;
                            case "currenttab":
                                // Only the ID is stored here; the SelectedTab getter resolves it
                                // later, unless a cached tab object already exists.
                                _SelectedTab = data[1];
                                break;
                        }
                    }
                }
            }

            // Returning false means RaisePostDataChangedEvent is never requested.
            return false;
        }

        #endregion

        #region Fields

        internal TabbedPaneTab _selectedTab = null;

        #endregion
    }

    [ParseChildren(false)]
    public class TabbedPaneTab : System.Web.UI.Control
    {

        #region Constructor


        /// <summary>
        /// Creates a new <see cref="TabbedPaneTab" /> instance.
        /// </summary>
        /// <param name="text">.</param>
        /// <param name="onClickClientFunction">.</param>
        /// <param name="enabled">.</param>
        public TabbedPaneTab(string text, string onClickClientFunction, bool enabled)
        {
            Text = text;
            OnClickClientFunction = onClickClientFunction;
            Enabled = enabled;
        }

        /// <summary>
        /// Creates a new <see cref="TabbedPaneTab" /> instance.
        /// </summary>
        /// <param name="text">.</param>
        public TabbedPaneTab(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Creates a new <see cref="TabbedPaneTab" /> instance.
        /// </summary>
        public TabbedPaneTab()
        {
        }

        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the internal text.
        /// </summary>
        public string Text
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "Text", string.Empty); }
            set
            {
                // Setting Text discards any child controls, because Render shows child controls in
                // preference to Text.
                if (HasControls())
                    Controls.Clear();
                ViewState["Text"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the JS function that is called when the
        /// tab is opened.  Use a blank string for no handler.
        /// </summary>
        public string OnClickClientFunction
        {
            get { return WebControlUtils.GetStringFromViewState(ViewState, "OnClickClientFunction", string.Empty); }
            set { ViewState["OnClickClientFunction"] = value; }
        }

        /// <summary>
        /// Gets or sets whether or not the tab is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return WebControlUtils.GetBoolFromViewState(ViewState, "Enabled", true); }
            set { ViewState["Enabled"] = value; }
        }

        #endregion

        #region Control

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            if (!(Parent is TabbedPane))
                throw new InvalidOperationException("TabbedPaneTab must be placed as a direct child control of a TabbedPane.");

            // Text is written without HTML encoding, so it may contain markup.
            if (HasControls())
                base.Render(writer);
            else
                writer.Write(Text);
        }


        #endregion

        #region IParserAccessor


        /// <summary>
        /// Method that is called by the <see cref="ControlBuilder" /> class with the text parsed from the body of the
        /// tag or with a found child subtag object.
        /// </summary>
        /// <param name="obj">An object.</param>
        protected override void AddParsedSubObject(object obj)
        {
            // Plain text becomes Text while it is the only content. Once a non-literal child
            // arrives, any existing text is turned back into a leading LiteralControl to keep its
            // order. After that point, everything is added as a child control.
            if (HasControls())
            {
                base.AddParsedSubObject(obj);
                return;
            }

            if (obj is LiteralControl)
            {
                Text = ((LiteralControl)obj).Text;
                return;
            }

            string text = Text;
            if (text.Length > 0)
            {
                Text = string.Empty;
                base.AddParsedSubObject(new LiteralControl(text));
            }

            base.AddParsedSubObject(obj);
        }
        #endregion

    }
}
