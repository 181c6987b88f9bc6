/*
 * Decides, as a condition control, whether the current user holds a chosen permission on a forum.
 * The forum comes from DataSource, which falls back to the current forum in context, and the
 * permission comes from Permission, which defaults to View and is kept in ViewState across
 * postbacks.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Controls
{
    public class ForumPermissionCondition : ConditionBase
    {
        private Forum _forum = null;
        public Forum DataSource
        {
            get
            {
                // The forum is resolved lazily once and then cached, so a forum set explicitly is
                // never replaced by the context lookup.
                if (_forum == null)
                {
                    _forum = ForumControlUtility.Instance().GetCurrentForum(this);
                }
                return _forum;
            }
            set
            {
                
                // Null is rejected with an exception rather than clearing the cached forum.
                if (value != null)
                {
                        _forum = value;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Forum object");
                }
            }
        }

        public override bool Result
        {
            get
            {
                bool validated;

                // With no forum, the condition is false. If the full check, which also receives
                // the current forum post, throws, the result falls back to the permission bit
                // resolved for the user on the forum alone.
                if (DataSource != null)
                {
                    CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
                    try
                    {
                        validated = Permissions.ValidatePermissions(DataSource, this.Permission, csContext.User, ForumControlUtility.Instance().GetCurrentForumPost(this));
                    }
                    catch
                    {
                        PermissionBase permissionsResolved = DataSource.ResolvePermission(csContext.User);
                        validated = permissionsResolved.GetBit(Permission);
                    }
                }
                else
                {
                    return false;
                }
                return validated;
            }
        }

        public Permission Permission
        {
            get
            {
                return (Permission)(ViewState["Permission"] ?? Permission.View);
            }
            set
            {
                ViewState["Permission"] = value;
            }
        }
    }
}
