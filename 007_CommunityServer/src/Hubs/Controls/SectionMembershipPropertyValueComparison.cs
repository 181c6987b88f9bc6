using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// A comparison that has the ability to evaluate <see cref="CommunityServer.Components.SectionMembership" /> property properties against 
    /// a specified value. The default behavior is to use the current <see cref="CommunityServer.Components.SectionMembership" />, or this 
    /// comparison can be used to evaluate an <see cref="CommunityServer.Components.SectionMembership" /> provided by some other control.
    /// </summary>
    [DefaultProperty("Property")]
    public class SectionMembershipPropertyValueComparison: PropertyValueComparisonBase
    {
        private SectionMembership _sectionMembership = null;

        /// <summary>
        /// Must be a <see cref="CommunityServer.Components.SectionMembership" />
        /// The default behavior is to use the current <see cref="CommunityServer.Components.SectionMembership" />, or this 
        /// comparison can be used to evaluate a different <see cref="CommunityServer.Components.SectionMembership" />. 
        /// </summary>
        public override object DataSource
        {
            get
            {
                // The lookup result is cached, so changing UseAccessingUser after the first read
                // has no effect on this instance.
                if(this._sectionMembership == null)
                {
                    this._sectionMembership = HubControlUtility.Instance().GetCurrentSectionMembership(this, UseAccessingUser);
                }

                return this._sectionMembership; 
            }
            set 
            { 
                // Null is rejected too; the only way to get the current membership is to leave
                // DataSource unset.
                if (value is CommunityServer.Components.SectionMembership)
                {
                    this._sectionMembership = (CommunityServer.Components.SectionMembership)value;
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid SectionMembership object");
                }
            }
        }

        /// <summary>
        /// Controls whether the comparisons is evaluated against the accessing user, or the section membership context. 
        /// <example><code><![CDATA[<HubControls:SectionMembershipPropertyValueComparison />]]></code></example>
        /// <example><code><![CDATA[<HubControls:SectionMembershipPropertyValueComparison UseAccessingUser="True" />]]></code></example>
        /// </summary>
        public bool UseAccessingUser
        {
            get
            {
                // Stored in view state so the setting survives postbacks; unset means false, which
                // uses the section membership context.
                object viewState = this.ViewState["UseAccessingUser"];
                if(viewState != null)
                {
                    return (bool)viewState;
                }
                else
                {
                    return false;
                }

            }
            set
            {
                this.ViewState["UseAccessingUser"] = value;
            }
        }
    }
}
