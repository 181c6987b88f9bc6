/*
 * Renders a toggle that makes a section public or private by changing the View permission of the
 * Everyone role on it. IsOn reads the section's IsPublic flag and caches it; setting IsOn writes
 * the permission, and only an administrator of the section's application gets through. The section
 * comes from DataSource, which falls back to the section of the current request. Visible hides the
 * toggle unless an application administrator is viewing a section of a legacy application whose
 * AggPublicOnly flag is set.
 */
using System;
using System.Web;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.ControlPanel.Controls
{
	public class SectionIsPublicToggleButton : PreTemplatedToggleButtonBase
	{
        /// <summary>
        /// The off state means private, so its label offers the action a click would take, making
        /// the section public; the on state below offers making it private.
        /// </summary>
        protected override void BindDefaultOffContent(System.Web.UI.Control control, System.Web.UI.IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new System.Web.UI.LiteralControl(ControlPanel.Components.ResourceManager.GetString("CP_Admin_MakePublic")));
        }

        public override void BindDefaultOnContent(System.Web.UI.Control control, System.Web.UI.IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new System.Web.UI.LiteralControl(ControlPanel.Components.ResourceManager.GetString("CP_Admin_MakePrivate")));
        }

        public override void BindDefaultProcessingContent(System.Web.UI.Control control, System.Web.UI.IDataItemContainer dataItemContainer)
        {
            // Shown while a state change is in progress.
            control.Controls.Add(new System.Web.UI.LiteralControl("..."));
        }

        /// <summary>
        /// _isOn caches the public state, and _isOnLoaded marks it as read so the section is
        /// consulted once per control instance.
        /// </summary>
        private bool _isOn = false;
        private bool _isOnLoaded = false;
		protected override bool IsOn
		{
            get
            {
                if (!_isOnLoaded && DataSource != null)
                {
                    // A data source that is not a Section reads as off.
                    Section dataSource = DataSource as Section;

                    if (dataSource != null)
                        _isOn = dataSource.IsPublic;
                    else
                        _isOn = false;

                    _isOnLoaded = true;
                }
                return _isOn;
            }
            set
            {
                if (DataSource != null)
                {
                    Section dataSource = DataSource as Section;

                    // Non-sections, unknown applications and users who do not administer the
                    // application leave the permission untouched, without any error.
                    if (dataSource == null || ApplicationSet.Applications[dataSource.ApplicationType] == null || !ApplicationSet.Applications[dataSource.ApplicationType].IsApplicationAdministrator())
                        return;

                    bool isPublic = dataSource.IsPublic;

                    // Only a real change is written: turning on a section that is already public,
                    // or off one that is already private, does nothing.
                    if (value)
                    {
                        if (!isPublic)
                        {
                            // Sets View to Allow on the Everyone entry. If that entry already
                            // belongs to this section it is updated; otherwise it is given this
                            // section's ID and added as a new permission for the section.
                            PermissionBase permission = (PermissionBase)dataSource.PermissionSet[Roles.Everyone];
                            permission.ApplicationType = dataSource.ApplicationType;
                            permission.SetBit(Permission.View, AccessControlEntry.Allow);

                            if (permission.SectionID == dataSource.SectionID)
                            {
                                Permissions.UpdatePermission(permission);
                            }
                            else
                            {
                                permission.SectionID = dataSource.SectionID;
                                Permissions.AddPermission(permission);
                            }

                            _isOn = true;
                            _isOnLoaded = true;
                        }
                    }
                    else
                    {
                        if (isPublic)
                        {
                            PermissionBase permission = (PermissionBase)dataSource.PermissionSet[Roles.Everyone];
                            permission.ApplicationType = dataSource.ApplicationType;
                            // Making the section private denies View to Everyone, stored the same
                            // way as above.
                            permission.SetBit(Permission.View, AccessControlEntry.Deny);
                            if (permission.SectionID == dataSource.SectionID)
                            {
                                Permissions.UpdatePermission(permission);
                            }
                            else
                            {
                                permission.SectionID = dataSource.SectionID;
                                Permissions.AddPermission(permission);
                            }
                            _isOn = true;
                            _isOnLoaded = true;
                            _isOn = false;
                            _isOnLoaded = true;
                        }
                    }
                }
            }
		}

        protected override void OnInit(EventArgs e)
        {
            // Set before base.OnInit so the base class's own initialization already sees callbacks
            // enabled.
            EnableChangeStateCallback = true;

            base.OnInit(e);
        }

        public override bool Visible
        {
            get
            {
                User user = CSControlUtility.Instance().GetCurrentCSContext(this.Page).User;

                // Hidden for anonymous users and when there is no section.
                if (DataSource == null || user.IsAnonymous)
                    return false;


                Section dataSource = DataSource as Section;

                CSApplicationData app = ApplicationSet.Applications[dataSource.ApplicationType];

                ILegacyApplication legacyApp = app as ILegacyApplication;

                // Also hidden unless the application is a legacy one with AggPublicOnly set and
                // the user administers it; only then does the base Visible value apply.
                if (dataSource == null || legacyApp == null || !legacyApp.AggPublicOnly || !app.IsApplicationAdministrator())
                    return false;

                return base.Visible;

            }
            set
            {
                base.Visible = value;
            }
        }

        private Section _dataSource;
        public override object DataSource
        {
            get
            {
                // Taken lazily from the section of the current request when none was assigned.
                if (_dataSource == null)
                {
                    _dataSource = CSControlUtility.Instance().GetCurrentSection(this);
                }
                return _dataSource;
            }
            set
            {
                // Anything that is not a Section, null included, throws InvalidCastException.
                if (value is Section)
                {
                    _dataSource = value as Section;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Section object");
                }
            }
        }
	}
}
