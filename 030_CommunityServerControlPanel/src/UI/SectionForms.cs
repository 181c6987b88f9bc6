using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.UI
{
	/// <summary>Steps the section edit forms (forum, photo gallery, file folder) share.</summary>
	public static class SectionForms
	{
		/// <summary>Fills the list with the groups and selects groupID when it is one of them.</summary>
		public static void BindGroups(DropDownList list, List<Group> groups, int groupID)
		{
			list.Items.Clear();
			foreach (Group g in groups)
				list.Items.Add(new ListItem(g.Name, g.GroupID.ToString()));
			ListItem selected = list.Items.FindByValue(groupID.ToString());
			if (selected != null)
				list.SelectedValue = selected.Value;
		}

		/// <summary>
		/// The application key made from the key field (or the name when it is empty); null, with the
		/// validator marked, when that gives no key or another section already has it.
		/// </summary>
		public static string ApplicationKey(string key, string name, string currentKey, Func<string, bool> taken, CustomValidator validator)
		{
			string valid;
			Globals.ValidateApplicationKey(Globals.IsNullorEmpty(key) ? name : key, out valid);
			if (!Globals.IsNullorEmpty(valid) && (valid == currentKey || !taken(valid)))
				return valid;
			if (validator != null)
				validator.IsValid = false;
			return null;
		}
	}
}
