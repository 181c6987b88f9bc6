/*
 * Supplies the forum sections a section repeater shows, then removes the forums the signed-in user
 * has chosen to ignore. GetSections, the override the base class calls, picks its source from the
 * control mode, GroupID and a SectionID query value. PersonalizeForumForUser does the filtering
 * and records in the personalized flag whether anything was removed, which Personalized exposes
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using CommunityServer.Configuration;
using System.Collections.Specialized;

namespace CommunityServer.ControlPanel.Controls
{
	public class ForumRepeater : SectionRepeater
	{
		/// <summary>
		/// Captured when the control is constructed, from the current request's context.
		/// </summary>
		private CSContext csContext = CSContext.Current;


		private bool personalized = false;

		private bool allowPersonalization = true;
		public bool AllowPersonalization
		{
			get
			{
				return allowPersonalization;
			}
			set
			{
				allowPersonalization = value;
			}
		}



		protected override List<Section> GetSections()
		{
			List<Section> sections=null;

			if (Mode == ControlUserMode.Moderation)
			{
				sections = Moderate.GetForumsByForumGroupID(GroupID);
			}
			// are we supposed to show just the sub-forums of a certain forum
			else if (GroupID == -1 && csContext.GetIntFromQueryString("SectionID", -1) > 0)
			{
				Forum section = Forums.GetForum(csContext.GetIntFromQueryString("SectionID", -1));

				if (section != null && section.Sections.Count > 0)
				{
					section = Forums.GetForum(csContext.GetIntFromQueryString("SectionID", -1));
					sections = section.Sections;
				}
			}
			else
			{
				// Outside moderation and with no group, an empty list is returned without any
				// filtering.
				if (GroupID == -1)
				{
					return new List<Section>();
				}

				PagedSet<Forum> forums = null;

				sections = new List<Section>();

				// Admin mode passes false where other modes pass true, and also passes
				// FlushSections.
				if (Mode == ControlUserMode.Admin)
				{
					forums = Forums.GetForumsByForumGroupID(GroupID, false, IgnorePermissions, FlushSections);
				}
				else
				{
					forums = Forums.GetForumsByForumGroupID(GroupID, true, IgnorePermissions);
				}

				if (forums != null)
				{
					foreach (Forum forum in forums.Items)
					{
						sections.Add(forum);
					}
				}
			}

			sections = PersonalizeForumForUser(sections);

			return sections;
		}

		private List<Section> PersonalizeForumForUser(List<Section> forums)
		{
			if (forums == null)
			{
				return forums;
			}

			if (csContext.User.IsAnonymous)
			{
				return forums;
			}

			// Filtering is skipped when personalization is turned off or when the request carries
			// personalize=true.
			if (AllowPersonalization == false || this.Context.Request["personalize"] == "true")
			{
				return forums;
			}

			int[] filteredForumUsers = csContext.User.SectionIgnoreFilter;
			if (filteredForumUsers.Length <= 0)
			{
				return forums;
			}

			// Duplicate IDs in the ignore list are added once, and the dictionary gives lookups by
			// SectionID. For example, a filter of [3,3,7] over forums 3, 5 and 7 leaves only 5 and
			// sets personalized.
			HybridDictionary filteredList = new HybridDictionary();
			for (int i = 0; i < filteredForumUsers.Length; i++)
			{
				if (filteredList.Contains(filteredForumUsers[i]) == false)
				{
					filteredList.Add(filteredForumUsers[i], true);
				}
			}

			List<Section> personalizedList = new List<Section>();
			foreach (Section forum in forums)
			{
				if (filteredList[forum.SectionID] != null)
				{
					// Set only when at least one forum is removed; the control never resets it to
					// false.
					personalized = true;
					continue;
				}

				personalizedList.Add(forum);
			}

			return personalizedList;
		}

		public bool Personalized
		{
			get
			{
				return personalized;
			}
		}
	}
}
