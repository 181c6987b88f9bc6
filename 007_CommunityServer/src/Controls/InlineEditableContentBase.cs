/*
 * An abstract base control that shows a subclass's EditableContent in one of two ways: as plain
 * literal text, or inside a double-click inline editor panel that can send edited text back to the
 * server through an ASP.NET client callback. The panel's look-and-feel properties forward to the
 * panel after EnsureChildControls, while the editor CSS classes and the flags are kept in
 * ViewState. BindDefaultContent builds the output and shares one editor toolbar per request for
 * each pair of CSS classes. During a callback, RaiseCallbackEvent stores the posted text;
 * GetCallbackResult then writes it into EditableContent, raises ContentChanged and returns the
 * value read back.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Valbeto.Glow;
using ICallbackEventHandler = System.Web.UI.ICallbackEventHandler;

namespace CommunityServer.Controls
{
    public abstract class InlineEditableContentBase : WrappedContentBase, ICallbackEventHandler
    {
        /// <summary>
        /// Created in the constructor, so the panel exists before any property accessor or
        /// BindDefaultContent touches it.
        /// </summary>
        private DblClickInlineEditorPanel inlineEditorPanel;

        public InlineEditableContentBase()
        {
            inlineEditorPanel = new DblClickInlineEditorPanel("div");
        }

        /// <summary>
        /// Subclasses map this to the real data; GetCallbackResult assigns edited text here and
        /// returns what the getter then yields.
        /// </summary>
        protected abstract string EditableContent { get; set; }

        public virtual string ContentCssClass
        {
            get
            {
                EnsureChildControls();
                return inlineEditorPanel.CssClass;
            }
            set
            {
                EnsureChildControls();
                inlineEditorPanel.CssClass = value;
            }
        }

        public virtual string ContentEditingCssClass
        {
            get
            {
                EnsureChildControls();
                return inlineEditorPanel.EditingCssClass;
            }
            set
            {
                EnsureChildControls();
                inlineEditorPanel.EditingCssClass = value;
            }
        }

        public virtual string ToolTip
        {
            get
            {
                EnsureChildControls();
                return inlineEditorPanel.ToolTip;
            }
            set
            {
                EnsureChildControls();
                inlineEditorPanel.ToolTip = value;
            }
        }

        public virtual string ContentHoverCssClass
        {
            get
            {
                EnsureChildControls();
                return inlineEditorPanel.HoverCssClass;
            }
            set
            {
                EnsureChildControls();
                inlineEditorPanel.HoverCssClass = value;
            }
        }

        public virtual string EditorLinkCssClass
        {
            get
            {
                // Returns empty string when unset, which keeps the toolbar key in
                // BindDefaultContent well formed.
                return (string)ViewState["EditorLinkCssClass"] ?? string.Empty;
            }
            set
            {
                ViewState["EditorLinkCssClass"] = value;
            }
        }

        public virtual string EditorCssClass
        {
            get
            {
                return (string)ViewState["EditorCssClass"] ?? string.Empty;
            }
            set
            {
                ViewState["EditorCssClass"] = value;
            }
        }

        /// <summary>
        /// Unlike the other panel-backed properties, this one skips EnsureChildControls and relies
        /// on the panel made in the constructor.
        /// </summary>
        public virtual bool FitEditorToWindow
        {
            get
            {
                return inlineEditorPanel.FitEditorToWindow;
            }
            set
            {
                inlineEditorPanel.FitEditorToWindow = value;
            }
        }

        /// <summary>
        /// Defaults to false; when true, BindDefaultContent renders a literal and GetCallbackResult
        /// ignores posted text.
        /// </summary>
        public virtual bool ReadOnly
        {
            get
            {
                return (bool)(ViewState["ReadOnly"] ?? false);
            }
            set
            {
                ViewState["ReadOnly"] = value;
            }
        }

        /// <summary>
        /// With nothing in ViewState, the default is true only if a ContentChanged handler is
        /// attached when this is read. An explicitly set value overrides that.
        /// </summary>
        protected virtual bool EnableContentChangedCallback
        {
            get
            {
                return (bool)(ViewState["EnableContentChangedCallback"] ?? (ContentChanged != null));
            }
            set
            {
                ViewState["EnableContentChangedCallback"] = value;
            }
        }

        /// <summary>
        /// Factory hook, so a subclass can supply its own editor toolbar type.
        /// </summary>
        protected virtual InlineContentEditor GetInlineContentEditor()
        {
            return new InlineContentEditor();
        }

        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            if (!ReadOnly)
            {
                // The key combines both classes. For example, link class "a" and editor class "b"
                // give "InlineContentEditor-a-b", and every control on the same request with that
                // pair reuses one editor.
                string toolbarKey = string.Format("InlineContentEditor-{0}-{1}", EditorLinkCssClass, EditorCssClass);
                InlineContentEditor inlineContentEditor = Context.Items[toolbarKey] as InlineContentEditor;

                // A new editor is made and cached when none is stored under the key, or the stored
                // one is hidden or will not be rendered. This stops the panel pointing at a
                // toolbar that never appears. The new editor replaces the cached entry, so later
                // controls reuse it.
                if (inlineContentEditor == null || !inlineContentEditor.Visible || !CSControlUtility.Instance().WillBeRendered(inlineContentEditor))
                {
                    inlineContentEditor = GetInlineContentEditor();
                    inlineContentEditor.LinkCssClass = EditorLinkCssClass;
                    inlineContentEditor.CssClass = EditorCssClass;
                    Context.Items[toolbarKey] = inlineContentEditor;
                    control.Controls.Add(inlineContentEditor);
                }

                if (inlineContentEditor == null)
                    return;

                inlineEditorPanel.InlineEditor = inlineContentEditor;

                if (EnableContentChangedCallback)
                {
                    // Builds client script text for a function taking content and callback. Its
                    // body is the callback call from GetCallbackEventReference, JavaScript-encoded
                    // so it survives inside the single-quoted string given to new Function.
                    inlineEditorPanel.Parameter = "new Function('content','callback','" + CommunityServer.Components.JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "content", "callback", String.Empty)) + "')";
                }

                control.Controls.Add(inlineEditorPanel);
                inlineEditorPanel.Text = EditableContent;
            }
            else
            {
                // Read-only path: the content is added as a LiteralControl, without the editor or
                // callback wiring.
                control.Controls.Add(new LiteralControl(EditableContent));
            }
        }

        /// <summary>
        /// Raised from GetCallbackResult after the new text has been assigned. Whether any handler
        /// is attached also decides the default of EnableContentChangedCallback.
        /// </summary>
        public event EventHandler ContentChanged;

        private void OnContentChanged(EventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(this, e);
            }
        }

        #region ICallbackEventHandler Members

        /// <summary>
        /// ASP.NET calls RaiseCallbackEvent before this, and the returned string reaches the client
        /// callback. With no stored argument or when ReadOnly, nothing changes and an empty string
        /// is returned.
        /// </summary>
        string ICallbackEventHandler.GetCallbackResult()
        {
            if (_callbackArgument != null && ! ReadOnly)
            {
                EditableContent = _callbackArgument;
                OnContentChanged(EventArgs.Empty);

                // Reads back through the getter, so the client gets whatever the subclass now
                // reports rather than the raw posted text.
                return EditableContent;
            }
            return string.Empty;
        }

        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
        {
            _callbackArgument = eventArgument;
        }

        /// <summary>
        /// Carries the posted text from RaiseCallbackEvent to GetCallbackResult within one callback
        /// request.
        /// </summary>
        private string _callbackArgument;

        #endregion

    }
}
