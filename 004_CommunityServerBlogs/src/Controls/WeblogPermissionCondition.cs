/*
 * Evaluates to true when the current user holds the configured Permission on a weblog, which
 * defaults to the current weblog and to View.
 */
using System;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	public class WeblogPermissionCondition : ConditionBase
	{
		Weblog _weblog;

		public Weblog DataSource
		{
			get
			{
				if (_weblog == null)
					_weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);

				return _weblog;
			}
			set
			{
				if (value != null)
					_weblog = value;
				else
					throw new InvalidCastException("DataSource must be a valid Weblog object");
			}
		}

		public override bool Result
		{
			get
			{
				if (DataSource != null)
				{
					CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
					try
					{
						// The check also passes the current weblog post. If it throws, the result
						// falls back to the user's resolved permission bits on the weblog alone.
						return Permissions.ValidatePermissions(DataSource, Permission, csContext.User, WeblogControlUtility.Instance().GetCurrentWeblogPost(this));
					}
					catch
					{
						return DataSource.ResolvePermission(csContext.User).GetBit(Permission);
					}
				}

				// When no weblog can be found for the control, the condition is false.
				return false;
			}
		}

		public Permission Permission
		{
			// An unset view state entry reads as View permission.
			get { return (ViewState["Permission"] == null) ? Permission.View : (Permission)ViewState["Permission"]; }
			set { ViewState["Permission"] = value; }
		}
	}
}
