/*
 * A toggle button that subscribes or unsubscribes the current user to e-mail for a forum, using
 * the flag held in ToggleSubscriptionType. The forum comes from DataSource, which falls back to
 * the page's current forum. IsOn reads the user's section subscription flags once and caches the
 * result, while its setter writes the changed flags back through ThreadTracking. Both require Read
 * permission on the forum. Visible hides the button for anonymous users, for users without Read
 * permission, and when no forum is found.
 */
using System;
using System.Web.UI;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using ResourceManager = CommunityServer.Components.ResourceManager;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// Button rendering to allow users to subscribe/unsubscribe to a forum
    /// </summary>
	public class ForumSubscriptionToggleButton : PreTemplatedToggleButtonBase
	{
        #region Private Variables
        /// <summary>
        /// _isOnLoaded marks _isOn as valid, so repeated reads query the subscription store only
        /// once per control instance.
        /// </summary>
        private bool _isOn = false;
        private bool _isOnLoaded = false;

        private Forum _dataSource = null;
        #endregion

        #region Public Methods
        protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(ResourceManager.GetString("No")));
        }

        public override void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(ResourceManager.GetString("Yes")));
        }

        public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl("..."));
        }

        #endregion

        #region Private Methods
        protected override bool IsOn
        {
            get
            {
                // Without a forum, the initial false is returned and nothing is marked as loaded.
                if (!_isOnLoaded && DataSource != null)
                {
                    Forum forum = DataSource as Forum;
                    CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(Page);
                    EmailSubscriptionType subType = ThreadTracking.GetSectionSubscriptionType(forum.SectionID, csContext.User.UserID);
                    // Without Read permission an existing subscription is removed. If the toggle
                    // flag is set, all of the section's subscription flags are reset to NONE, not
                    // just this one, and the button reads as off.
                    if (Permissions.ValidatePermissions(forum, Permission.Read, ForumControlUtility.Instance().GetCurrentCSContext(Page).User))
                    {
                        // Sharing any bit with the toggle flag counts as on.
                        _isOn = ((subType & ToggleSubscriptionType) > 0);
                    }
                    else
                    {
                        if ((subType & ToggleSubscriptionType) > 0) ThreadTracking.SetSectionSubscriptionType(forum.SectionID, csContext.User.UserID,
                                                                                                              EmailSubscriptionType.NONE);
                        _isOn = false;
                    }
                    _isOnLoaded = true;
                }
                return _isOn;
            }
            set
            {
                if (DataSource != null)
                {
                    Forum forum = DataSource as Forum;
                    CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(Page);
                    EmailSubscriptionType subType = ThreadTracking.GetSectionSubscriptionType(forum.SectionID, csContext.User.UserID);
                    // Turning on without Read permission is silently ignored. Otherwise the flag
                    // is OR-ed into the existing flags, but only when it is not already present.
                    if (value == true)
                    {
                        if (!Permissions.ValidatePermissions(forum, Permission.Read, ForumControlUtility.Instance().GetCurrentCSContext(Page).User))
                        {
                            return;
                        }

                        if ((subType & ToggleSubscriptionType) == EmailSubscriptionType.NONE)
                        {
                            ThreadTracking.SetSectionSubscriptionType(forum.SectionID, csContext.User.UserID, subType | ToggleSubscriptionType);
                            _isOn = true;
                            _isOnLoaded = true;
                        }
                    }
                    else
                    {
                        // Turning off subtracts the toggle value from the current flags, leaving
                        // other subscription flags in place. When no write is needed, the cached
                        // state is left as it was.
                        if ((subType & ToggleSubscriptionType) > 0)
                        {
                            ThreadTracking.SetSectionSubscriptionType(forum.SectionID, csContext.User.UserID, (EmailSubscriptionType)(subType - ToggleSubscriptionType));
                            _isOn = false;
                            _isOnLoaded = true;
                        }
                    }
                }
            }
        }

		protected override void OnInit(EventArgs e)
		{
            // The base class's change-state callback is enabled before base.OnInit is called.
            EnableChangeStateCallback = true;
			base.OnInit (e);
		}
        #endregion


        #region Public Properties

        public override bool Visible
        {
            get
            {
                if (DataSource != null)
                {
                    if (ForumControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous)
                    {
                        return false;
                    }
                    else
                    {
                        Forum forum = DataSource as Forum;
                        if (!Permissions.ValidatePermissions(forum, Permission.Read, ForumControlUtility.Instance().GetCurrentCSContext(Page).User))
                            return false;
                        return base.Visible;
                    }
                }
                return false;
            }
            set
            {
                base.Visible = value;
            }
        }

        public EmailSubscriptionType ToggleSubscriptionType
        {
            // Defaults to SECTION_SUBSCRIPTION when nothing is stored in view state.
            get { return (EmailSubscriptionType)(ViewState["ToggleSubscriptionType"] ?? EmailSubscriptionType.SECTION_SUBSCRIPTION); }
            set { ViewState["ToggleSubscriptionType"] = value; }
        }

        public override object DataSource
        {
            get
            {
                // The getter lazily falls back to the page's current forum. The setter accepts
                // only a Forum and throws InvalidCastException for anything else, including null.
                if (_dataSource == null)
                    _dataSource = ForumControlUtility.Instance().GetCurrentForum(this);

                return _dataSource;
            }
            set
            {
                if (value is Forum)
                    _dataSource = value as Forum;
                else
                    throw new System.InvalidCastException("DataSource must be a valid Forum object");
            }
        }


        #endregion
	}
}
