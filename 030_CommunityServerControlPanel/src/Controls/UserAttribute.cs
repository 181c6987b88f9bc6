/*
 * Renders one chosen attribute of a user, such as join date, location, post count or rank, or
 * points, through FormatString. Render selects the text by Attribute. For posts it wraps that text
 * in a link to a search by that user. Site settings and the viewing user's profile decide the date
 * format, how ranks are shown and whether points may be seen.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	public class UserAttribute : UserInfo
	{
		private CSContext csContext = CSContext.Current;

		protected override void Render(HtmlTextWriter writer)
		{
            Literal lit = new Literal();
			System.Web.UI.HtmlControls.HtmlAnchor blockedStatusHyperLink = null;

			// Anonymous and cloaked users produce no output for any attribute.
			if (User.IsAnonymous || this.IsCloakedUser)
				return;
			
			switch(Attribute)
			{
				case UserAttributes.Joined:
					lit.Text = string.Format(FormatString,
						ResourceManager.GetString("PostFlatView_Joined") + User.GetTimezone(User.DateCreated).ToString(csContext.User.Profile.DateFormat));
					break;

				case UserAttributes.Location:
					// An empty location renders nothing; the location is HTML-encoded before
					// formatting.
					if (User.Profile.Location == String.Empty)
						return;

					lit.Text = string.Format(FormatString, ResourceManager.GetString("PostFlatView_Location") + Globals.HtmlEncode(User.Profile.Location));
					break;

				case UserAttributes.Posts:
					UserActivityDisplayMode currentRankDisplayMode = csContext.SiteSettings.PostingActivityDisplay;
					bool displayRankAsPicture = csContext.SiteSettings.DisplayUserRankAsPicture;
					System.Collections.ArrayList ranks = CommunityServer.Components.Ranks.GetRanks();

					blockedStatusHyperLink = new System.Web.UI.HtmlControls.HtmlAnchor();
					blockedStatusHyperLink.Target = this.Target;
					blockedStatusHyperLink.HRef = CommunityServer.Components.Globals.GetSiteUrls().SearchByUser(User.UserID);

					// A plain count is shown when rank display is off or no ranks exist. Otherwise
					// the rank uses the larger of the two post totals, so 10 and 25 give a rank
					// for 25.
					if (currentRankDisplayMode == UserActivityDisplayMode.None || ranks == null || (ranks != null && ranks.Count == 0))
						lit.Text = string.Format(FormatString, ResourceManager.GetString("PostFlatView_Posts") + User.TotalPosts.ToString(ResourceManager.GetString("NumberFormat")));
					else
						lit.Text = string.Format(FormatString, Formatter.FormatUserRank(Math.Max(User.DummyTotalPosts, User.TotalPosts), displayRankAsPicture, ranks));

					break;

				case UserAttributes.Points:
					// When points are hidden, lit keeps its empty text and an empty literal is
					// still rendered.
					if (CanSeeUserPoints())
						lit.Text = string.Format(FormatString, ResourceManager.GetString("PostFlatView_UserPoints") + User.Points.ToString(ResourceManager.GetString("NumberFormat")));
					break;
			}

			if(blockedStatusHyperLink != null)
			{
				blockedStatusHyperLink.Controls.Add(lit);
				blockedStatusHyperLink.RenderControl(writer);
			}
			else
				lit.RenderControl(writer);
		}
        /// <summary>
        /// Must contain {0} to show anything: string.Format with the default empty string yields
        /// empty output, while "&lt;b&gt;{0}&lt;/b&gt;" wraps the attribute text in bold.
        /// </summary>
        [DefaultValue("")]
		public virtual string FormatString
		{
			get
			{
				object o = ViewState["FormatString"];

				if (o != null)
					return (string) o;

				return "";
			}
			set
			{
				ViewState["FormatString"] = value;
			}
		}
        [DefaultValue(UserAttributes.Joined)]
		public virtual UserAttributes Attribute
		{
			get
			{
				object o = ViewState["Attribute"];

				if (o != null)
					return (UserAttributes) o;

				return UserAttributes.Joined;
			}
			set
			{
				ViewState["Attribute"] = value;
			}
		}
		public virtual string Target
		{
			get
			{
				string s = ViewState["Target"] as string;

				if (s != null)
					return s;

				return String.Empty;
			}
			set
			{
				ViewState["Target"] = value;
			}
		}

		/// <summary>
		/// Points are visible only with the point system on and a display level that admits this
		/// viewer; any level not listed returns false.
		/// </summary>
		private bool CanSeeUserPoints()
		{
			if (!csContext.SiteSettings.EnablePointSystem)
				return false;

			switch(csContext.SiteSettings.PointsUserDisplayLevel)
			{
				case DisplayLevel.None:
					return false;

				case DisplayLevel.All:
					return true;

				case DisplayLevel.OnlyAdministratorsAndModerators:
					return (csContext.User.IsAdministrator || csContext.User.IsModerator);

			}

			return false;
		}
	}
}
