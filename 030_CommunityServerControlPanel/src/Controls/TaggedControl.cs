/*
 * Abstract base that renders the text a subclass supplies through GetText, optionally wrapped in
 * one HTML element chosen by Tag. When GetText returns null nothing at all is written, not even
 * the element.
 */
using System.Web.UI;
using CommunityServer.Components;
using System.ComponentModel;

namespace CommunityServer.ControlPanel.Controls
{
    public abstract class TaggedControl : Control
    {
        public string Name;

        /// <summary>
        /// EmptyControlCollection refuses child controls, so markup nested inside this control's
        /// tag causes an error instead of being rendered.
        /// </summary>
        protected override ControlCollection CreateControlCollection()
        {
            return new EmptyControlCollection(this);
        }

        [Category("Appearance")]
        [DefaultValue(HtmlTextWriterTag.Unknown)]
        [Bindable(true)]
        [Description("Gets or sets the Tag of the resource to display.")]
        public virtual HtmlTextWriterTag Tag
        {
            get
            {
                object tag = ViewState["Tag"];
                if (tag != null)
                    return (HtmlTextWriterTag)tag;
                return HtmlTextWriterTag.Unknown;
            }
            set { ViewState["Tag"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string text = GetText;

            if (text != null)
            {
                // Unknown, the default, means bare text; with Tag set to Span and text "Hi" the
                // output is <span>Hi</span>.
                if (Tag != HtmlTextWriterTag.Unknown)
                    writer.RenderBeginTag(Tag);
                writer.Write(text);
                if (Tag != HtmlTextWriterTag.Unknown)
                    writer.RenderEndTag();
            }
        }

        protected abstract string GetText { get; }
    }
}
