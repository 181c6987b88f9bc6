/*
 * Exposes a SectionMembership as the data object of a data control, fetching the current one on
 * first read unless one was assigned through the setter.
 */
using System;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.UI;

namespace CommunityServer.MediaGalleries.Controls
{
    public class SectionMembershipData : CommunityServer.Controls.ObjectDataBase
    {
        private CommunityServer.Components.SectionMembership _sectionMembership = null;

        /// <summary>
        /// Returns no hyperlink for membership data.
        /// </summary>
        protected override System.Web.UI.WebControls.HyperLink GetHyperLink()
        {
            return null;
        }

        public override object DataSource
        {
            get
            {
                // The lookup runs only while the field is null, so an assigned value wins; a null
                // lookup result is fetched again on the next read.
                if(_sectionMembership == null)
                    _sectionMembership = CommunityServer.Controls.CSControlUtility.Instance().GetCurrentSectionMembership(this, UseAccessingUser);
                return _sectionMembership;
            }
            set
            {
                // A null value or any other type throws, so the field only ever holds a
                // SectionMembership.
                if(value is CommunityServer.Components.SectionMembership)
                    _sectionMembership = (CommunityServer.Components.SectionMembership)value;
                else
                    throw new System.InvalidCastException("DataSource must be a valid SectionMembership object");
            }
        }

        public bool UseAccessingUser
        {
            get
            {
                // With no ViewState entry, this reads as false.
                object useAccessingUser = this.ViewState["UseAccessingUser"];
                return (useAccessingUser != null && (bool)useAccessingUser);
            }
            set { this.ViewState["UseAccessingUser"] = value; }
        }
    }
}
