using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// A Yes/No choice of the control panel's forms: two radio buttons valued "True" and "False", read
	/// and set as a bool.
	/// </summary>
	public class YesNoRadioButtonList : RadioButtonList
	{
		public YesNoRadioButtonList()
		{
			RepeatDirection = RepeatDirection.Horizontal;
			RepeatLayout = RepeatLayout.Flow;
			Items.Add(new ListItem(ResourceManager.GetString("Yes"), bool.TrueString));
			Items.Add(new ListItem(ResourceManager.GetString("No"), bool.FalseString));
		}

		public new bool SelectedValue
		{
			get { return base.SelectedValue == bool.TrueString; }
			set { base.SelectedValue = value.ToString(); }
		}
	}
}
