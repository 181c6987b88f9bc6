/*
 * Exposes the Section inspected by the inherited comparison logic. An assigned Section is used
 * directly; otherwise the current Section is looked up from this control's context on the first
 * read and kept for later reads.
 */
using System;
using System.Web;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Comparison control for a Section.
	/// </summary>
	public class SectionPropertyComparison : PropertyComparisonBase
	{
		private Section _dataSource;

		/// <summary>
		/// Gets/Sets the DataSource
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrentSection(this);
				}

				return _dataSource;
			}
			set
			{
				if (value is Section)
				{
					_dataSource = (Section)value;
				}
				else
				{
					// Null also fails the type test, so this setter cannot clear the cached
					// Section.
					throw new InvalidCastException("DataSource must be a valid Section object");
				}
			}
		}
	}
}
