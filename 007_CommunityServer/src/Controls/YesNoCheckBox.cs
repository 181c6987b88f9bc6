using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// A CheckBox with Yes/No buttons
    /// </summary>
    public class YesNoCheckBox : CheckBox
    {
        /// <summary>
        /// Renders this instance.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"></see> object that receives the server control content.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // The begin and end tags are empty overrides, so no CheckBox wrapper or input is
            // written; only the two radios are rendered.
            RenderBeginTag(writer);
            RenderContents(writer);
            RenderEndTag(writer);
        }

        /// <summary>
        /// Causes server controls to render their start tags to the specified <see cref="T:System.Web.UI.HtmlTextWriter"></see> object.
        /// </summary>
        /// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"></see> object that represents the output stream to render HTML content on the client.</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Renders the contents.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Both radios share the control's UniqueID as their name, so the browser posts a
            // single value. "on" means Yes, as a posted checkbox would.
            writer.Write(string.Format(@"<label><input type=""radio"" value=""on"" id=""{0}_Yes"" name=""{1}""{2}{3} />{4}</label>",
                this.ClientID,
                this.UniqueID,
                Checked ? " checked=\"checked\"" : "",
                this.Enabled ? "" : " disabled=\"disabled\"",
                ResourceManager.GetString("Yes")));

            // The No radio posts an empty value, and it is the checked one whenever Checked is
            // false.
            writer.Write(string.Format(@" <label><input type=""radio"" value="""" id=""{0}_No"" name=""{1}""{2}{3} />{4}</label>",
                this.ClientID,
                this.UniqueID,
                !Checked ? " checked=\"checked\"" : "",
                this.Enabled ? "" : " disabled=\"disabled\"",
                ResourceManager.GetString("No")));
        }

        /// <summary>
        /// Causes server controls to render their end tags to the specified <see cref="T:System.Web.UI.HtmlTextWriter"></see> object.
        /// </summary>
        /// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"></see> object that represents the output stream to render HTML content on the client.</param>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }
    }
}
