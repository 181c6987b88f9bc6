using System.Web;
using System.Web.UI;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public abstract class CSThemePageBase : CSPage
	{
		#region Fields

		private SiteSettings _siteSettings;
		#endregion

		/// <summary>
		/// Set the page title - optionally include the site name
		/// </summary>
		/// <param name="title"></param>
		/// <param name="includeSiteName"></param>
		public virtual void SetTitle(string title, bool includeSiteName)
		{
			SetTitle(title, null, includeSiteName);
		}

		public virtual void SetTitle(string title)
		{
			SetTitle(title, null, false);
		}

		public virtual void SetTitle(string title, IText titleControl)
		{
			SetTitle(title, titleControl, false);
		}

		/// <summary>
		/// Sets the title of the page as well as the browser, optionally adding the 
		/// site name to the title
		/// </summary>
		/// <param name="title">The title to use</param>
		/// <param name="titleControl">Control used to display the title on the page</param>
		/// <param name="includeSiteName">Add the site name to the title</param>
		public virtual void SetTitle(string title, IText titleControl, bool includeSiteName)
		{
			if (!Globals.IsNullorEmpty(title))
			{
				// set the browser title
				CSControlUtility.Instance().SetTitle(title, false, includeSiteName, this);

				// set the rendered title
				if (titleControl != null)
					titleControl.Text = title;
			}
		}

		public UserInvitation CurrentUserInvitation
		{
			get { return CSControlUtility.Instance().GetCurrentUserInvitation(this); }
		}
		public CSContext CurrentCSContext
		{
			get { return CSControlUtility.Instance().GetCurrentCSContext(this); }
		}

		/// <summary>
		/// Gets the user specified by the UserName, UserID, or Username query string value.
		/// </summary>
		public virtual User CurrentUser
		{
			get { return CSControlUtility.Instance().GetCurrentUser(this); }
		}

		public virtual UserFile CurrentUserFile
		{
			get { return CSControlUtility.Instance().GetCurrentUserFile(this); }
		}

		public virtual UserFolder CurrentUserFolder
		{
			get { return CSControlUtility.Instance().GetCurrentUserFolder(this); }
		}

		public virtual SectionMembership CurrentSectionMembership
		{
			get { return CSControlUtility.Instance().GetCurrentSectionMembership(this, false); }
		}

		public virtual Post CurrentPost
		{
			get { return CSControlUtility.Instance().GetCurrentPost(this); }
		}

		public virtual int CurrentThreadID
		{
			get { return CSControlUtility.Instance().GetCurrentThreadID(this); }
		}
        
        public virtual PostCategory CurrentPostCategory
        {
            get { return CSControlUtility.Instance().GetCurrentPostCategory(this); }
        }

        public virtual Section CurrentSection
		{
			get { return CSControlUtility.Instance().GetCurrentSection(this); }
		}

        public virtual ApplicationType CurrentApplicationType
		{
            get { return CurrentCSContext.ApplicationType; }
		}
        public virtual CommunityServer.Hubs.Components.Hub CurrentHub
		{
            get { return CSControlUtility.Instance().GetCurrentHub(this); }
		}

        public virtual Group CurrentGroup
		{
            get { return CSControlUtility.Instance().GetCurrentGroup(this); }
		}

        public virtual Message CurrentMessage
        {
            get { return CSControlUtility.Instance().GetCurrentMessage(this); }
        }

        public virtual Content CurrentContent
        {
            get { return CSControlUtility.Instance().GetCurrentContent(this); }
        }

		/// <summary>
		/// Gets the current site settings.
		/// </summary>
		public SiteSettings SiteSettings
		{
			get
			{
				if (_siteSettings == null)
					_siteSettings = CurrentCSContext.SiteSettings;

				return _siteSettings;
			}
		}

		/// <summary>
		/// The thread query of the page's content (each kind of theme page builds its own).
		/// </summary>
		public abstract ThreadQuery GetCurrentThreadQuery();

		protected virtual void PopulateCurrentThreadQuery(ThreadQuery query)
		{
			// is part of a section
			if (CurrentSection != null)
				query.SectionID = CurrentSection.SectionID;
            else if (CurrentHub != null)
                query.SectionID = int.MaxValue;

            if (CurrentGroup != null)
                query.GroupID = CurrentGroup.GroupID;

            if (CurrentPostCategory != null)
                query.CategoryID = CurrentPostCategory.CategoryID;

			if (CurrentUser != null)
				query.UserID = CurrentUser.UserID;

			if (CurrentCSContext.Tags != null && CurrentCSContext.Tags.Length > 0)
				query.Tags = CurrentCSContext.Tags;

			query.RequireSectionIsActive = true;
			query.IsCacheable = true;
			query.IncludeCategories = true;
			query.PostStatus = PostStatus.Active;

			query.SortOrder = SortOrder.Descending;
		}

		/// <summary>Records where the current user is, for the users online list.</summary>
		protected virtual void SetLocation(string text)
		{
			UsersOnline.SetLocation(text, CurrentCSContext.RawUrl);
		}

		protected virtual void AddTrackback(string title, string permalink, string pingUrl)
		{
			CSControlUtility.Instance().AddTrackback(this, title, permalink, pingUrl);
		}

		public void IncrementViewsCount(Post post)
		{
			CSControlUtility.Instance().IncrementViewsCount(this, post);
		}
	}
}
