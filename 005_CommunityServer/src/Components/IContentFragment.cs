/*
 * A content block that adds its controls to a page control and supplies header and "more" URL
 * text. It also carries an id, an order number, a name, a description and related application
 * types.
 */
using System;
using System.Web.UI;

namespace CommunityServer.Components
{
    public interface IContentFragment
    {
		void AddContentControls(Control control);

		string GetFragmentHeader(Control control);

		string GetFragmentMoreUrl(Control control);

        Guid FragmentID
        { get; set; }

        int OrderNumber
        { get; set; }

        string FragmentName
        { get; }

        string FragmentDescription
        { get; }

        ApplicationType[] GetRelatedApplicationTypes();
    }
}
