/*
 * Drop downs and radio lists for the control panel's settings forms. Each builds its own items,
 * either in its constructor or in OnInit. Texts come from the control panel resources, keyed by a
 * prefix plus the enum name. Several hide the base SelectedValue with a typed one, so pages can
 * read and write enum values instead of strings. Items built in a constructor exist before view
 * state is loaded, which lets a posted selection match them.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>Who must have comments approved: the values of CommentModerationType.</summary>
	public class CommentModerationDropDownList : DropDownList
	{
		public CommentModerationDropDownList()
		{
			// Only these three values are listed, in this order. The text key is the prefix plus
			// the name (for example "CP_CommentModerationType_Anonymous"), and the item value is
			// the name.
			foreach (CommentModerationType type in new CommentModerationType[] { CommentModerationType.None, CommentModerationType.Anonymous, CommentModerationType.All })
				Items.Add(new ListItem(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_CommentModerationType_" + type), type.ToString()));
		}
	}

	/// <summary>Which feedback is mailed to the author.</summary>
	public class FeedbackNotificationDropDownList : DropDownList
	{
		public FeedbackNotificationDropDownList()
		{
			// Unlike the comment moderation list, the item values here are the enum's numbers. The
			// typed SelectedValue converts them back.
			foreach (FeedbackNotificationType type in new FeedbackNotificationType[] { FeedbackNotificationType.None, FeedbackNotificationType.AllFeedback, FeedbackNotificationType.AllComments })
				Items.Add(new ListItem(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_FeedbackNotificationType_" + type), ((int) type).ToString()));
		}

		/// <summary>
		/// The new property hides the base one, so code holding the control as a DropDownList still
		/// gets the string. A value that does not parse is read as 0, cast to the enum.
		/// </summary>
		public new FeedbackNotificationType SelectedValue
		{
			get { return (FeedbackNotificationType) Globals.SafeInt(base.SelectedValue, 0); }
			set { base.SelectedValue = ((int) value).ToString(); }
		}
	}

	/// <summary>Shows the user's post count or rank beside posts.</summary>
	public class UserActivityDisplayRadioButtonList : RadioButtonList
	{
		public UserActivityDisplayRadioButtonList()
		{
			// Every enum value is listed, in the order Enum.GetValues returns them, which is
			// sorted by numeric value.
			foreach (UserActivityDisplayMode mode in Enum.GetValues(typeof(UserActivityDisplayMode)))
				Items.Add(new ListItem(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_UserActivityDisplayMode_" + mode), mode.ToString()));
		}

		public new UserActivityDisplayMode SelectedValue
		{
			// An item must be selected: Enum.Parse throws on the empty value the base returns when
			// none is.
			get { return (UserActivityDisplayMode) Enum.Parse(typeof(UserActivityDisplayMode), base.SelectedValue); }
			set { base.SelectedValue = value.ToString(); }
		}
	}

	/// <summary>The content languages of the site (filterLanguages of communityserver.config), with "none" first.</summary>
	public class FilterLanguageDropDownList : DropDownList
	{
		public FilterLanguageDropDownList()
		{
			// The "none" item has an empty value, so choosing it sets no language.
			Items.Add(new ListItem(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_FilterLanguage_None"), string.Empty));
			// The configuration is read again each time the control is constructed.
			foreach (FilterLanguage language in CSConfiguration.GetConfig().FilterLanguages)
				Items.Add(new ListItem(language.Name, language.Key));
		}
	}

	/// <summary>UTC offsets in hours.</summary>
	public class TimezoneDropDownList : DropDownList
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			CSControlUtility.Instance().PopulateWithTimeZones(this);
		}
	}

	/// <summary>Date formats of the site.</summary>
	public class DateFormatDropDownList : DropDownList
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			CSControlUtility.Instance().PopulateWithDateFormats(this);
		}
	}

	/// <summary>Time formats of the site, each shown with the time now.</summary>
	public class TimeFormatDropDownList : DropDownList
	{
		public TimeFormatDropDownList()
		{
			// Each text is the current time in that format under the current culture. For example,
			// at 14:05 "h:mm tt" can show "2:05 PM". The item value is the format string itself.
			foreach (string format in new string[] { "h:mm tt", "hh:mm tt", "H:mm", "HH:mm" })
				Items.Add(new ListItem(DateTime.Now.ToString(format), format));
		}
	}

	/// <summary>The forums a thread can be moved to; SelectedForum is 0 until one is picked.</summary>
	public class ForumListBox : ListBox
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// This runs before view state loads, so items already here come from the markup and
			// take the place of the forum list.
			if (Items.Count > 0)
				return;
			foreach (Forum forum in CommunityServer.Discussions.Components.Forums.GetForums(false, true, false, false).Items)
				Items.Add(new ListItem(forum.Name, forum.SectionID.ToString()));
		}

		public int SelectedForum
		{
			// Gives 0 when nothing is selected.
			get { return Globals.SafeInt(SelectedValue, 0); }
		}
	}
}
