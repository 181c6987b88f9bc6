/*
 * Shows its contents only when the current user holds a chosen permission on a wiki. The wiki is
 * the one assigned, or else the current one from context. Result asks WikiPermissions.Validate
 * and, if that throws, falls back to the user's merged role permissions on the wiki.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class WikiPermissionCondition : ConditionBase
	{
		private Wiki _wiki;
		public Wiki DataSource
		{
			get
			{
				if (_wiki == null)
					_wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
				return _wiki;
			}
			set
			{
				if (value != null)
					_wiki = value;
				else
					throw new InvalidCastException("DataSource must be a valid Wiki object");
			}
		}

		public override bool Result
		{
			get
			{
                bool result;
				// With no wiki assigned or found, the condition is false.
				if (DataSource != null)
				{
					CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
					// Any exception from Validate leads to the role-based check, which reads the
					// bit for Permission from the merged entry.
					try
					{
                        result = WikiPermissions.Validate(DataSource, Permission, context.User);
					}
					catch
					{
						//the object had no security container. This is not an error to trap, however.
                        result = DataSource.ResolvePermission(context.User).GetBit(this.Permission);
					}
				}
				else
				{
					return false;
				}
				return result;
			}
		}

		public CommunityServer.Components.Permission Permission
		{
			// An unset value defaults to View.
			get { return (Permission)(this.ViewState["Permission"] ?? Permission.View); }
			set { this.ViewState["Permission"] = value; }
		}
	}
}
