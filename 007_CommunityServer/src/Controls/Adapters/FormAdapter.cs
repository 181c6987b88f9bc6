/*
 * When the current request's URL was rewritten, the form is rendered through a writer that swaps
 * the form's action attribute for CSContext's raw URL; otherwise the form renders unchanged.
 */
using System.IO;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.HtmlControls;

using CommunityServer.Components;

namespace CommunityServer.Controls.Adapters
{
	/// <summary>
	/// Summary description for FormAdapter.
	/// </summary>
	public class FormAdapter : ControlAdapter
	{
		protected override void Render(HtmlTextWriter writer)
		{
            if(CSContext.Current.IsUrlReWritten)
                base.Render(new RewriteFormHtmlTextWriter(writer));
            else
                base.Render(writer);
		}

        public class RewriteFormHtmlTextWriter : HtmlTextWriter
        {
            public RewriteFormHtmlTextWriter(HtmlTextWriter writer)
                : base(writer)
            {
                // Points the wrapper at the same underlying output as the wrapped writer, so the
                // markup reaches the original stream.
                InnerWriter = writer.InnerWriter;
            }

            public RewriteFormHtmlTextWriter(TextWriter writer)
                : base(writer)
            {
                InnerWriter = writer;
            }

            public override void WriteAttribute(string name, string value, bool fEncode)
            {
                // HttpContext.Items lasts for one request, so only the first action attribute
                // written in a request is replaced and later ones keep their own value.
                if (name == "action" && System.Web.HttpContext.Current.Items["RewriteFormHtmlTextWriter.ActionWritten"] == null)
                {
                    value = CSContext.Current.RawUrl;
                    System.Web.HttpContext.Current.Items["RewriteFormHtmlTextWriter.ActionWritten"] = true;
                }

                base.WriteAttribute(name, value, fEncode);
            }
        }
	}
}
