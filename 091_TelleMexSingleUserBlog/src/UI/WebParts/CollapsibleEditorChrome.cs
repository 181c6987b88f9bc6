/*
 * Renders editor parts in a collapsible layout. Each part gets a title bar with a clickable image,
 * plus a body div whose visibility the client-side ToggleEditorDisplay function switches. The
 * owning CollapsibleEditorZone's EditorPartsAdded flag is shared across parts during one render.
 * It is set after each non-minimized body is written, so when it starts false, only the first such
 * part is shown expanded and later ones start hidden with the expand image.
 */
namespace TelleMex.SingleUserBlog.UI.WebParts
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    public class CollapsibleEditorChrome : EditorPartChrome
    {
        public CollapsibleEditorChrome(EditorZoneBase zone) : base(zone)
        {
        }

        private CollapsibleEditorZone EditorZone
        {
            get { return (CollapsibleEditorZone)Zone; }
        }

        //-----------------------------------------------------------------------------
        // Overridden methods
        //-----------------------------------------------------------------------------

        // Renders an EditorPartChrome control (markup).
        public override void RenderEditorPart(HtmlTextWriter writer, EditorPart editorPart)
        {
            if (editorPart == null)
            {
                throw new ArgumentNullException("editorPart");
            }

            PartChromeType chromeType = Zone.GetEffectiveChromeType(editorPart);
            // HtmlTextWriter attaches queued attributes to the next tag it opens. This chrome
            // style therefore lands on the title div when a title is rendered, or on the body div
            // otherwise.
            Style style = CreateEditorPartChromeStyle(editorPart, chromeType);
            if (!style.IsEmpty)
            {
                style.AddAttributesToRender(writer, Zone);
            }

            if (chromeType == PartChromeType.TitleAndBorder || chromeType == PartChromeType.TitleOnly)
            {
                RenderTitle(writer, editorPart);
            }

            if (editorPart.ChromeState != PartChromeState.Minimized)
            {
                Style partStyle = Zone.PartStyle;
                if (!partStyle.IsEmpty)
                {
                    partStyle.AddAttributesToRender(writer, Zone);
                }

                // The body id is built from the part's ClientID with the 'EditorPartBody_' prefix,
                // the same one RenderTitle passes to the onclick handler, so the handler can find
                // the body.
                writer.AddAttribute("id", "EditorPartBody_" + editorPart.ClientID);
                if (EditorZone.EditorPartsAdded)
                { writer.AddStyleAttribute("display", "none"); }
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                RenderPartContents(writer, editorPart);

                writer.RenderEndTag();

                EditorZone.EditorPartsAdded = true;
            }
        }

        //-----------------------------------------------------------------------------
        // Additional methods not overriding from base class
        //-----------------------------------------------------------------------------

        protected virtual void RenderTitle(HtmlTextWriter writer, EditorPart editorPart)
        {
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            string cid = string.Format("EditorPartImage_{0}", editorPart.ClientID);
            // Backslashes are doubled so the URL stays intact inside the single-quoted JavaScript
            // string of the onclick handler.
            string imageUrlExpand = (Common.Globals.UrlStartPath + @"Images/Expand.gif").Replace(@"\", @"\\");
            string imageUrlMin = (Common.Globals.UrlStartPath + @"Images/Minimize.gif").Replace(@"\", @"\\");
            string eventHandler = String.Format("ToggleEditorDisplay('EditorPartBody_{0}', '{1}', '{2}', '{3}')",
                editorPart.ClientID,
                cid,
                imageUrlExpand,
                imageUrlMin);

            Style titleStyle = Zone.PartTitleStyle;
            if (!titleStyle.IsEmpty)
            {
                titleStyle.AddAttributesToRender(writer, Zone);
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            writer.AddAttribute("onclick", eventHandler);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "hand");
            // The image matches the body's state: the minimize image for a part about to be shown
            // expanded, and the expand image for one rendered hidden.
            writer.AddAttribute("src", EditorZone.EditorPartsAdded ? imageUrlExpand : imageUrlMin);
            writer.AddAttribute("id", cid);
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();

            writer.Write(editorPart.Title);

            writer.RenderEndTag();
        }
    }
}
