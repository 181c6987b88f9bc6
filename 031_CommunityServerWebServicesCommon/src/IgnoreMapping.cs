using System;

namespace CommunityServer.WebServices.Common
{
	/// <summary>
	/// Apply this attribute to a member of a class to ensure
	/// that the mapping process does not any properties/fields tagged with it.
	/// </summary>
	internal class IgnoreMapping : Attribute
	{
		/// <summary>
		/// Marker only; it carries no data. MapProperties checks for it on source fields.
		/// </summary>
		public IgnoreMapping()
		{

		}
	}
}
