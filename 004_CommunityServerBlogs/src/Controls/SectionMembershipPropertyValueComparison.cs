using System;
using System.Web.UI;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.Blogs.Controls
{


	/// <summary>
	/// Displays content if criteria using the current <see cref="SectionMembership"/> returns <c>True</c> using the current <see cref="ComparisonStyle"/>.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <see cref="SectionMembershipPropertyValueComparison"/> allows for flexible content display based on the properties of a <see cref="SectionMembership"/>.
	/// </para>
	/// <para>
	/// This class enables a developer to apply meaningful display logic on a per-section-per-user basis.</para>
	/// </remarks>
	/// <example>
	/// <code>
	/// &lt;ww:SectionMembershipPropertyValueComparison PropertyName="IsMember" PropertyValue="True" ComparisonStyle="EqualTo" runat="server"&gt;
	/// &lt;p&gt;This user is a member of the section.&lt;/p&gt;
	/// &lt;/ww:SectionMembershipPropertyValueComparison&gt;
	/// </code>
	/// </example>
	public class SectionMembershipPropertyValueComparison : PropertyValueComparisonBase
	{
		CommunityServer.Components.SectionMembership _sectionMembership;
		/// <summary>
		///Gets or sets the data source for the component. Must be a valid <see cref="CommunityServer.Components.SectionMembership"/>.
		/// </summary>
		/// <value>The data source as a <see cref="CommunityServer.Components.SectionMembership"/>.</value>
		/// <remarks>
		/// If DataSource is not set, this component will automatically use it's Context-Implicit version of DataSource which is defined by the <see cref="WeblogControlUtility.GetCurrentSectionMembership"/>
		/// method.
		/// 
		/// If this component is implicitly required to have a <see cref="CommunityServer.Components.SectionMembership"/> as it's DataSource, but the current SectionMembership could not be located, the
		/// component will automatically make itself invisible.
		/// </remarks>
		public override object DataSource
		{
			get
			{
				// The lookup depends on UseAccessingUser; changing that property after the first
				// read has no effect, because the result is kept.
				if (null == _sectionMembership)
				{
                    _sectionMembership = WeblogControlUtility.Instance().GetCurrentSectionMembership(this, this.UseAccessingUser);
				}

				return _sectionMembership;
			}
			set
			{
				// Null fails the type test and throws, so the implicit lookup cannot be brought
				// back by assigning null.
				if (value is CommunityServer.Components.SectionMembership)
				{
					_sectionMembership = (CommunityServer.Components.SectionMembership)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid SectionMembership object");
				}
			}
		}

        /// <summary>
        /// Gets or sets whether or not to use the accessing user's section membership versus another user (defaults to false).
        /// </summary>
        public bool UseAccessingUser
        {
            // A missing ViewState entry reads as false, which means the default is a membership
            // other than the accessing user's.
            get { object o = ViewState["UseAccessingUser"]; return o != null && (bool)o; }
            set { ViewState["UseAccessingUser"] = value; }
        }
	}
}
