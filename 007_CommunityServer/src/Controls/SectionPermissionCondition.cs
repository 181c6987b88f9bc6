/*
 * Condition that is true when the current user holds the configured Permission on a Section, by
 * default the current one. ValidatePermissions is tried with the current post. If that throws, the
 * result falls back to the permission bit in the user's resolved rights for the section. Without a
 * section the result is false.
 */
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class SectionPermissionCondition : ConditionBase
	{
		private Section _section;
		public override bool Result
		{
			get
			{
				if (DataSource != null)
				{
					CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
					try
					{
						return Permissions.ValidatePermissions(DataSource, Permission, csContext.User, GetCurrentPost());
					}
					catch
					{
						return DataSource.ResolvePermission(csContext.User).GetBit(Permission);
					}
				}
				return false;
			}
		}

		public virtual Section DataSource
		{
			get
			{
				if (_section == null)
					_section = CSControlUtility.Instance().GetCurrentSection(this);
				return _section;
			}
			set { _section = value; }
		}

		public Permission Permission
		{
			// Defaults to Permission.Undefined when no permission was set.
			get { return (Permission)(ViewState["Permission"] ?? Permission.Undefined); }
			set { ViewState["Permission"] = value; }
		}

		protected virtual Post GetCurrentPost()
		{
			return CSControlUtility.Instance().GetCurrentPost(this);
		}
	}
}
