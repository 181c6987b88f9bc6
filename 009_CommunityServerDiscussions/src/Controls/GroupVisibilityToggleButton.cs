/*
 * Shows a Yes/No toggle for whether the current group is on the signed-in user's group ignore
 * list, and changes that list when toggled. The group comes from DataSource, defaulting to the
 * current group in context. Reading IsOn scans the context user's GroupIgnoreFilter. Setting it
 * updates both the context user and a freshly loaded copy of the user, then saves that copy. The
 * control hides itself for anonymous users or when no group is found.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls {
    /// <summary>
    /// <para>
    /// Renders content based on whether a <see cref="Group"/> is with the current <see cref="User"/>'s Ignore list of groups for the application.
    /// </para>
    /// <para>
    /// The current <see cref="Group"/> is determined by certain properties withing the current querystring (specifically, the GroupID property).
    /// </para>
    /// </summary>
    public class GroupVisibilityToggleButton : PreTemplatedToggleButtonBase
    {
        private Group _dataSource = null;

        /// <summary>
        /// "Off" means the group is not ignored and shows the No resource text. "On" shows Yes, and
        /// an ellipsis is shown while a change is processing.
        /// </summary>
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

        #region Overrides

        protected override bool IsOn
        {
            get
            {
                if (DataSource != null)
                {
                    Group group = (Group)DataSource;

                    // This is a linear scan of the ignore filter, and the result is true only when
                    // the group's ID appears in it.
                    foreach (int groupID in ForumControlUtility.Instance().GetCurrentCSContext(Page).User.GroupIgnoreFilter)
                    {
                        if (groupID == group.GroupID)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            set
            {
                if (DataSource != null)
                {
                    Group group = (Group)DataSource;

                    // The context user is changed too, so the in-memory user reflects the new
                    // filter. Only userObj is written back by UpdateUser.
                    User user = ForumControlUtility.Instance().GetCurrentCSContext(Page).User;
                    
                    //get from database for safety
                    User userObj = Users.GetUser(ForumControlUtility.Instance().GetCurrentCSContext(Page).User.UserID,false,false);
                    
                    if (value)
                    {
                        user.AddGroupFilter(group.GroupID);
                        userObj.AddGroupFilter(group.GroupID);
                    }
                    else
                    {
                        user.RemoveGroupFilter(group.GroupID);
                        userObj.RemoveGroupFilter(group.GroupID);
                    }

                    Users.UpdateUser(userObj);

                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // This is enabled before base.OnInit, so the setting is already in place while the
            // base initialization runs.
            EnableChangeStateCallback = true;
            base.OnInit(e);
        }

        #endregion

        public override bool Visible
        {
            get
            {
                // The button is hidden when there is no group or the current user is anonymous,
                // whatever Visible was set to. Otherwise the base value applies.
                if (DataSource == null || ForumControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous)
                {
                    return false;
                }
                else
                {
                    return base.Visible;
                }

            }
            set
            {
                base.Visible = value;
            }
        }

        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                {
                    _dataSource = ForumControlUtility.Instance().GetCurrentGroup(this);
                }
                return _dataSource;
            }
            set
            {
                // Only Group instances are accepted, and null also fails the type check and
                // throws.
                if (value is Group)
                {
                    _dataSource = value as Group;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Group object");
                }
            }
        }
        
    }
}
