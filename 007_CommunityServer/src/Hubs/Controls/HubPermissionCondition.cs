using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Hubs.Controls;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// This control allows the testing of Section.ResolvePermission(true/false) 
	/// to determine if a user can Post to / Post in / View / Define the section
    /// </summary>
	public class HubPermissionCondition : CommunityServer.Controls.ConditionBase
	{
        /// <summary>
        /// Cached after the first lookup, so the current hub is resolved once per control.
        /// </summary>
        private Hub _hub;
        /// <summary>
        /// The Hub DataSource
        /// </summary>
        /// <value>
        /// Can return NULL
        /// If not set will attempt to get the current hub
        /// </value>
        public Hub DataSource
        {
            get
            {
                if (_hub == null)
                    _hub = (Hub)HubControlUtility.Instance().GetCurrentHub(this);
                return _hub;
            }
            set
            {
                // Null is rejected; an unset value falls back to the current hub in the getter.
                if (value != null)
                    _hub = value;
                else
                    throw new InvalidCastException("DataSource must be a valid Hub object");
            }
        }
        /// <summary>
        /// The Condition Result
        /// </summary>
        /// <value>
        /// Checks whether the current user holds the configured permission on the hub.
        /// </value>
        public override bool Result
        {
            get 
            {
                // Without a hub the condition is false.
                if (DataSource != null)
                {
                    CSContext csContext = CommunityServer.Controls.CSControlUtility.Instance().GetCurrentCSContext(Page);
                    try
                    {
                        // If the permission check throws, the result falls back to the hub's
                        // resolved permission bits for this user.
                        return Permissions.ValidatePermissions(DataSource, Permission, csContext.User, (Post)null);
                    }
                    catch
                    {
                        return DataSource.ResolvePermission(csContext.User).GetBit(Permission);
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The permission to check 
        /// </summary>
        public Permission Permission
        {
            // Defaults to Post when no permission has been set.
            get { return (Permission)(ViewState["Permission"] ?? Permission.Post); }
            set { ViewState["Permission"] = value; }
        }
    }
}
