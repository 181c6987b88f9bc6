/*
 * Radio list offering the two section rating types, thread or post, with localized labels and the
 * enum member names as item values.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	public class ForumRatingTypeRadioButtonList : RadioButtonList
	{
		public ForumRatingTypeRadioButtonList() : base()
		{
			Items.Add(new ListItem(ResourceManager.GetString("Utility_ForumRatingType_ThreadRating"), SectionRatingType.ThreadRating.ToString()));
			Items.Add(new ListItem(ResourceManager.GetString("Utility_ForumRatingType_PostRating"), SectionRatingType.PostRating.ToString()));
		}

		public new SectionRatingType SelectedValue
		{
			// Parses the enum name stored as the item value; with nothing selected,
			// base.SelectedValue is empty and Enum.Parse throws.
			get { return (SectionRatingType)Enum.Parse(typeof(SectionRatingType), base.SelectedValue); }
			set { base.SelectedValue = value.ToString(); }
		}
	}
}
