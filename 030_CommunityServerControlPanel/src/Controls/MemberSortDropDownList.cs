/*
 * Drop-down for sorting members by username or by email; each item value is the integer of its
 * SortUsersBy member written as text.
 */
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	public class MemberSortDropDownList : DropDownList
	{
		public MemberSortDropDownList() : base()
		{
			Items.Add(new ListItem(ResourceManager.GetString("MemberSortDropDownList_Username"), ((int)SortUsersBy.Username).ToString()));
			Items.Add(new ListItem(ResourceManager.GetString("MemberSortDropDownList_Email"), ((int)SortUsersBy.Email).ToString()));
		}

		public SortUsersBy SelectedSortOrder
		{
			// Parses the selected item's integer text back to the enum; a DropDownList reports its
			// first item as selected when none was chosen.
			get { return (SortUsersBy)int.Parse(SelectedItem.Value); }
		}
	}
}
