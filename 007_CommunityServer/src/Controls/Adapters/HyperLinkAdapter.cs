using System;
using System.IO;

using System.Web;

using System.Web.UI;

using System.Web.UI.WebControls;
using System.Web.UI.WebControls.Adapters;

using CommunityServer.Components;

namespace CommunityServer.Controls.Adapters
{
	/// <summary>
	/// Removes the ClientID from the rendered control
	/// </summary>
	/// <example>
	/// This is what's rendered by default:
	/// <![CDATA[
	/// <a id="Link1" href="http://www.example.com/">http://www.example.com</a>
	/// ]]>
	/// This adapter removes the above rendering behavior
	/// </example>
	public class HyperLinkAdapter : WebControlAdapter
	{
		#region Overriden Methods

		/// <summary>
		/// The ID check runs on the server-side ID, while the text removed is the rendered
		/// ClientID; both must refer to the same control for the replace to match.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			HyperLink hyperLink = this.Control as HyperLink;

			// we'll only act on an hyperlink with a valid clientid
			if (hyperLink != null)
			{
				// only act if the clientid is dynamic
                if (hyperLink.ClientID != null && CSRegex.HyperLinkAdapterAutomaticIDRegex().IsMatch(hyperLink.ID))
				{
					// we must mimic the rendering to see what was rendered
					StringWriter mimicWriter = new StringWriter();
					// Rendered to a buffer first because the id attribute can only be stripped
					// from the finished markup.
					HtmlTextWriter mimicHtmlWriter = new HtmlTextWriter(mimicWriter);

					base.Render(mimicHtmlWriter);

					// the automatically generated client id will include "id=\"{0}\""
					string idToReplace = string.Format(" id=\"{0}\"", hyperLink.ClientID);

					// write the non-ID containing string back to the HTML
					writer.Write(mimicWriter.ToString().Replace(idToReplace, ""));
				}
				else
				{
					// Links with an explicit ID keep it, since scripts or styles may refer to it.
					base.Render(writer);
				}
			}
			else
			{
				base.Render(writer);
			}
		}

		#endregion
	}
}
