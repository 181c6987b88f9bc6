using System;
using Minonex.WVH;

namespace Minonex.CP.Lib
{
	/// <summary>
	/// The rights a page class asks of a service provider's administrator (any one of them); the
	/// page's CheckAccess sends other logins away.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class SecRoleAccessAttribute : Attribute
	{
		public readonly SecondaryLoginRole Roles;

		public SecRoleAccessAttribute(SecondaryLoginRole roles)
		{
			Roles = roles;
		}
	}
}
