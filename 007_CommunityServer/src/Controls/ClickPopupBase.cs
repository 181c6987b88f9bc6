using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.Glow;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Loads a configurable template into a wrapped control container
    /// </summary>
    public abstract class ClickPopupBase : WrappedContentBase
    {
        /// <summary>
        /// Binds default popup activator content to the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataItemContainer">The data item container.</param>
        protected abstract void BindDefaultPopupActivator(Control control, IDataItemContainer dataItemContainer);

        /// <summary>
        /// Binds default popup content to the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataItemContainer">The data item container.</param>
        protected abstract void BindDefaultPopupContent(Control control, IDataItemContainer dataItemContainer);

        /// <summary>
        /// Gets or sets the activator HTML tag.
        /// </summary>
        /// <value>The activator tag.</value>
        public virtual WrappedControlTag PopupActivatorTag
        {
            // An unset tag defaults to Span.
            get { return (WrappedControlTag)(ViewState["PopupActivatorTag"] ?? WrappedControlTag.Span); }
            set { ViewState["PopupActivatorTag"] = value;}
        }

        /// <summary>
        /// Gets or sets the activator CSS class.
        /// </summary>
        /// <value>The activator CSS class.</value>
        public string PopupActivatorCssClass
        {
            get { return (string)ViewState["PopupActivatorCssClass"] ?? string.Empty; }
            set { ViewState["PopupActivatorCssClass"] = value;}
        }

        /// <summary>
        /// Gets or sets the activator CSS class when the popup is active.
        /// </summary>
        /// <value>The activator CSS class.</value>
        public string PopupActivatorActiveCssClass
        {
            get { return (string)ViewState["PopupActivatorActiveCssClass"] ?? string.Empty; }
            set { ViewState["PopupActivatorActiveCssClass"] = value;}
        }

        /// <summary>
        /// Creates the default popup activator controls.
        /// </summary>
        /// <param name="control">The control.</param>
        protected virtual void CreateDefaultPopupActivatorControls(Control control)
        {
        }

        /// <summary>
        /// Gets the popup activator template.
        /// </summary>
        /// <returns></returns>
        protected virtual ITemplate GetClickPopupActivatorTemplate()
        {
            return new SingleBoundItemTemplate(BindDefaultPopupActivator, CreateDefaultPopupActivatorControls);
        }

        /// <summary>
        /// Creates the default popup content controls.
        /// </summary>
        /// <param name="control">The control.</param>
        protected virtual void CreateDefaultPopupContentControls(Control control)
        {
        }

        /// <summary>
        /// Gets the popup content template.
        /// </summary>
        /// <returns></returns>
        protected virtual ITemplate GetClickPopupContentTemplate()
        {
            return new SingleBoundItemTemplate(BindDefaultPopupContent, CreateDefaultPopupContentControls);
        }

        /// <summary>
        /// Binds default content to the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataItemContainer">The data item container.</param>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
        }

        /// <summary>
        /// Creates the default content controls.
        /// </summary>
        /// <param name="control">The control.</param>
        protected override void CreateDefaultContentControls(Control control)
        {
            // Unknown is mapped to "span" because it has no rendered tag name of its own.
            string popupActivatorHtmlTagName = PopupActivatorTag != WrappedControlTag.Unknown ? WrappedControlTagHelper.GetRenderedTagName(PopupActivatorTag): "span";

            // The "_Activator" suffix on the client id is the element id that ClickPopup.Register
            // looks up in the startup script.
            control.Controls.Add(new LiteralControl(string.Format("<{0} id=\"{1}_Activator\"", popupActivatorHtmlTagName, ClientID)));
            if (!string.IsNullOrEmpty(PopupActivatorCssClass))
                control.Controls.Add(new LiteralControl(string.Format(" class=\"{0}\"", PopupActivatorCssClass)));
            control.Controls.Add(new LiteralControl(">"));

            ITemplate popupActivatorTemplate = GetClickPopupActivatorTemplate();
            if (popupActivatorTemplate != null)
            {
                // The activator and content templates each get their own container bound to the
                // same DataSource, at item index 0.
                WrappedControlDataItem popupActivatorContainer = new WrappedControlDataItem(DataSource, 0, 0);
                popupActivatorTemplate.InstantiateIn(popupActivatorContainer);
                control.Controls.Add(popupActivatorContainer);
            }
            control.Controls.Add(new LiteralControl(string.Format("</{0}>", popupActivatorHtmlTagName)));

            ITemplate popupContentTemplate = GetClickPopupContentTemplate();
            if (popupContentTemplate != null)
            {
                WrappedControlDataItem popupContentContainer = new WrappedControlDataItem(DataSource, 0, 0);
                popupContentTemplate.InstantiateIn(popupContentContainer);
                control.Controls.Add(popupContentContainer);
                // The content is kept so that PreRender can render it into script, and Render can
                // hide it from the normal output.
                _popupContent = popupContentContainer;
            }
        }

        /// <summary>
        /// The content control.
        /// </summary>
        protected Control _popupContent = null;

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Registers the scripts that the popup needs, along with the per-instance registration
            // below.
            base.OnPreRender(e);

            ClientScripts.RegisterScriptsForPopupPanel(this);
            CSControlUtility.Instance().RegisterClientScriptResource(this, typeof (HoverPopupBase), "CommunityServer.Controls.Base.ClickPopupBase.js");

            if (_popupContent != null)
            {
                using (StringWriter popupContentWriter = new StringWriter())
                {
                    HtmlTextWriter popupContentHtmlWriter = new HtmlTextWriter(popupContentWriter);
                    // The content is made visible just long enough to be rendered into a string.
                    // Render hides it again, so the markup reaches the browser only inside the
                    // script and is not also rendered inline.
                    _popupContent.Visible = true;
                    _popupContent.RenderControl(popupContentHtmlWriter);

                    // The key is ClientID, so each popup instance registers its own script once.
                    // The content HTML is JavaScript-encoded so quotes and newlines survive inside
                    // the string literal.
                    CSControlUtility.Instance().RegisterStartupScript(this, typeof(ClickPopupBase), ClientID, string.Format(@"<script type=""text/javascript"">
// <![CDATA[
ClickPopup.Register('{0}_Activator','{1}','{2}','{3}');
// ]]>
</script>", ClientID, JavaScript.Encode(popupContentWriter.ToString()), PopupActivatorCssClass, PopupActivatorActiveCssClass), false);
                }
            }
        }

        /// <summary>
        /// Renders this instance.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Keeps the popup content out of the inline HTML, because PreRender has already
            // emitted it through the registration script.
            if (_popupContent != null) _popupContent.Visible = false;
            base.Render(writer);
        }
    }
}
