using System;
using System.Web;
using System.Web.UI;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Defines the link for a <see cref="CommunityServer.Controls.SectionData"/>.
	/// </summary>
	public enum SectionLinkTo
	{
		/// <summary>
		/// No link will be specified
		/// </summary>
		Nothing,

		/// <summary>
		/// The section's home page will be linked to
		/// </summary>
		SectionHome
	}

    /// <summary>
    /// Control to display related section information to a given SectionID, or explicit Section instance.
    /// <para>
    /// This control will pull the <see cref="CommunityServer.Components.Section"/> object from the Querystring, or Context and value swap any linked resources
    /// to be related to the Section.
    /// </para>
    /// <para>
    /// The default templates are:
    /// <code>
    /// <![CDATA[
    /// <csuc:SectionData id="DataList" runat="Server">
    ///        <ItemTemplate>
    ///            <%# Eval("Name") %>
    ///        </ItemTemplate>
    ///    </csuc:SectionData>
    /// ]]>
    /// </code>
    /// </para>
    /// </summary>
	public class SectionData : ObjectDataBase
	{
		private Section _section;

		/// <summary>
		/// Gets the hyper link.
		/// </summary>
		/// <returns>A <see cref="HyperLink"/> instance.</returns>
		protected override HyperLink GetHyperLink()
		{
			HyperLink _hyperLink = null;

			if (LinkTo != SectionLinkTo.Nothing)
			{
				Section section = DataSource as Section;

				CSControlUtility.Instance().GetCurrentCSContext(Page);

				if (section != null)
				{
					switch (LinkTo)
					{
						case SectionLinkTo.SectionHome:
							_hyperLink = new HyperLink();

							_hyperLink.NavigateUrl = section.Url;

							break;
					}
				}
			}

			return (_hyperLink);
		}

		/// <summary>
		/// Gets/Sets the DataSource
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_section == null)
				{
					_section = CSControlUtility.Instance().GetCurrentSection(this);
				}

				return _section;
			}
			set
			{
				if (value is Section)
				{
					_section = value as Section;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Section object");
				}
			}
		}

		/// <summary>
		/// Gets the link to type.
		/// </summary>
		/// <value>The link to.</value>
		/// <remarks>Defaults to <see cref="CommunityServer.Controls.SectionLinkTo.Nothing"/>.</remarks>
		public SectionLinkTo LinkTo
		{
			get { return(((SectionLinkTo)(ViewState["LinkTo"] ?? SectionLinkTo.Nothing))); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}
