/*
 * Exposes the current group as the data object for data-display controls. The group is resolved
 * lazily from the page context unless one is assigned.
 */
using CommunityServer.Components;
using System;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Summary description for GroupData.
	/// </summary>
	public class GroupData : ObjectDataBase
	{
		#region ObjectDataBase Implementation

		Group _group = null;

		protected override HyperLink GetHyperLink()
		{
			// Returns null, so no hyperlink is supplied for this data object.
			return null;
		}
		#endregion
		#region IObjectData implementation

		public override object DataSource
		{
			get
			{
				if (_group == null)
					_group = CSControlUtility.Instance().GetCurrentGroup(this);
				return _group;
			}
			set
			{
				// Only a Group is accepted. Null or any other type throws InvalidCastException.
				if (value is Group)
					_group = value as Group;
				else
					throw new InvalidCastException("DataSource must be a valid Group object");
			}
		}
		#endregion
	}
}
