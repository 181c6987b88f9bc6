/*
 * An inline-editable control for the site name or site description of a SiteSettings object,
 * chosen by Property. The settings come from the current context unless DataSource is set
 * explicitly. When the base class reports an edit through ContentChanged, the handler saves the
 * whole settings object. Non-administrators always get the read-only rendering. The control also
 * reports itself invisible when no property is selected.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class SiteSettingsEditableData : InlineEditableContentBase
	{
        /// <summary>
        /// Caches the settings after the first DataSource read or an explicit assignment.
        /// </summary>
        private SiteSettings _siteSettings;

        protected override void OnInit(EventArgs e)
        {
            // Attached before base.OnInit. This means that when EnableContentChangedCallback has
            // no ViewState value, it sees a handler and turns the edit callback on.
            this.ContentChanged += new EventHandler(SiteSettingsEditableData_ContentChanged);

            base.OnInit(e);
        }

        public override bool ReadOnly
        {
            get
            {
                // Checked on every read against the current context's user. A stored ReadOnly
                // value only matters for administrators.
                if (!CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.IsAdministrator)
                    return true;

                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
            }
        }

        public override bool Visible
        {
            get
            {
                // Property None hides the control whatever base.Visible says; DataSource is null
                // only when the context supplies no settings.
                if (DataSource == null || Property == SiteSettingsEditableProperty.None)
                    return false;

                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        protected override string EditableContent
        {
            get
            {
                if (DataSource != null)
                {
                    // The DataSource setter accepts only SiteSettings, so this cast yields the
                    // same object the getter cached.
                    SiteSettings settings = (DataSource as SiteSettings);

                    switch (Property)
                    {
                        case SiteSettingsEditableProperty.SiteDescription:
                            return settings.SiteDescription;
                        case SiteSettingsEditableProperty.SiteName:
                            return settings.SiteName;
                    }
                }

                // Reached for Property None or any unhandled value, as well as a null DataSource.
                return string.Empty;
            }
            set
            {
                // Assignments for None or any unhandled Property value are silently ignored.
                if (DataSource != null)
                {
                    SiteSettings settings = (DataSource as SiteSettings);

                    switch (Property)
                    {
                        case SiteSettingsEditableProperty.SiteDescription:
                             settings.SiteDescription = value;
                        break;
                        case SiteSettingsEditableProperty.SiteName:
                            settings.SiteName = value;
                            break;
                    }
                }
            }
        }

        private void SiteSettingsEditableData_ContentChanged(object sender, EventArgs e)
        {
            if (DataSource != null)
            {
                // Saves the entire settings object, not only the edited field.
                SiteSettingsManager.Save((SiteSettings)DataSource);
            }
        }

        public override object DataSource
        {
            get
            {
                if (_siteSettings == null)
                {
                    _siteSettings = CSControlUtility.Instance().GetCurrentCSContext(this.Page).SiteSettings;
                }

                return _siteSettings;
            }
            set
            {
                // Null also fails the type test, so clearing the source throws
                // InvalidCastException rather than reverting to the context's settings.
                if(value is SiteSettings)
                {
                    _siteSettings = (value as SiteSettings);
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid SiteSettings object");
                }
            }
        }

        public SiteSettingsEditableProperty Property
        {
            get
            {
                // Defaults to None, which makes Visible return false.
                return (SiteSettingsEditableProperty)(ViewState["Property"] ?? SiteSettingsEditableProperty.None);
            }
            set
            {
                ViewState["Property"] = value;
            }
        }
	}
}
