/*
 * Condition that is true when a user belongs to the configured Role. The user is either the one
 * making the request (UseAccessingUser) or the user from the control's context. That choice also
 * decides whether the condition is processed at Load or at DataBind.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class UserInRoleCondition : ConditionBase
    {
        private User _dataSource;

        /// <summary>
        /// Resolved lazily and cached. Assigning anything but a User, null included, throws.
        /// </summary>
        public virtual object DataSource
        {
            get
            {
                if (_dataSource == null)
                {
                    if (UseAccessingUser)
                        _dataSource = CSControlUtility.Instance().GetCurrentCSContext(Page).User;
                    else
                        _dataSource = CSControlUtility.Instance().GetCurrentUser(this);
                }

                return _dataSource;
            }
            set
            {
                if (value is User)
                    _dataSource = (User)value;
                else
                    throw new InvalidCastException("DataSource must be a valid User object");
            }
        }

        public string Role
        {
            get { return (string)ViewState["Role"] ?? string.Empty; }
            set { ViewState["Role"] = value; }
        }

        #region Result Methods

        /// <summary>
        /// False when there is no user or Role is empty; otherwise a single-role IsInRoles check on
        /// that user.
        /// </summary>
        public override bool Result
        {
            get
            {
                if (DataSource == null || string.IsNullOrEmpty(Role))
                    return false;
                
                User user = (User)DataSource;
                return user.IsInRoles(new string[] { Role });
            }
        }

        #endregion

        /// <summary>
        /// Timing follows the user source: DataBind for the contextual user, Load for the accessing
        /// user.
        /// </summary>
        public override ConditionProcessEvent ProcessDuring
        {
            get
            {
                if (!UseAccessingUser)
                    return ConditionProcessEvent.DataBind;
                else
                    return ConditionProcessEvent.Load;
            }
        }

        public bool UseAccessingUser
        {
            get
            {
                object value = ViewState["UseAccessingUser"];
                // Unset means false.
                return value == null ? false : (bool)value; 
            }
            set { ViewState["UseAccessingUser"] = value; }
        }
    }
}
