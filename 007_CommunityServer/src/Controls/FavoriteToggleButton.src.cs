/*
 * Implements a yes/no toggle that shows and changes whether the signed-in user has favorited a
 * post, section or user. DataSource falls back on the context object chosen by ToggleFavoriteType.
 * IsOn reads the state once, by scanning the user's favorites, and caches it; setting IsOn adds or
 * deletes the favorite and updates that cache. Changes arrive through the base class's
 * change-state callback, which OnInit enables.
 */
using CommunityServer.Components;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	public class FavoriteToggleButton : PreTemplatedToggleButtonBase
	{
		protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl(ResourceManager.GetString("No")));
		}
		public override void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl(ResourceManager.GetString("Yes")));
		}
		public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl("..."));
		}
		
		
		private bool _isOn;
		private bool _isOnLoaded = false;
		/// <summary>
		/// On the first read with a data source, this scans the matching favorites list, and later
		/// reads return the cached flag. With no data source it returns false without marking the
		/// cache loaded, so a later read retries.
		/// </summary>
		protected override bool IsOn
		{
			get
			{
				if(!_isOnLoaded && DataSource != null)
				{
					CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
					if(DataSource is Post)
					{
						int postId = ((Post)DataSource).PostID;
						_isOn = false;
						foreach(Post favoritePost in Favorites.GetPosts(csContext.User.UserID))
						{
							if(favoritePost.PostID == postId)
							{
								_isOn = true;
								break;
							}
						}
					}
					else if(DataSource is Section)
					{
						int sectionId = ((Section)DataSource).SectionID;
						_isOn = false;
						foreach(Section favoriteSection in Favorites.GetSections(csContext.User.UserID))
						{
							if(favoriteSection.SectionID == sectionId)
							{
								_isOn = true;
								break;
							}
						}
					}
					else if (DataSource is User)
					{
						int userId = ((User)DataSource).UserID;
						_isOn = false;
						foreach (User favoriteUser in Favorites.GetUsers(csContext.User.UserID))
						{
							if (favoriteUser.UserID == userId)
							{
								_isOn = true;
								break;
							}
						}
					}
					_isOnLoaded = true;
				}
				return _isOn;
			}
			set
			{
				if(DataSource != null)
				{
					CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
					// Turning the toggle on saves a favorite for the data source's kind under the
					// current site settings and signed-in user; user favorites are filed under
					// ControlPanel.
					if(value)
					{
						Favorite newFavorite = new Favorite();
						if(DataSource is Post) 
						{
							Post post = (Post) DataSource;
							newFavorite.ApplicationType = post.ApplicationType;
							newFavorite.FavoriteType = FavoriteType.Post;
							newFavorite.ItemID = post.PostID;
						}
						else if(DataSource is Section)
						{
							Section section = (Section) DataSource;
							newFavorite.ApplicationType = section.ApplicationType;
							newFavorite.FavoriteType = FavoriteType.Section;
							newFavorite.ItemID = section.SectionID;
						}
						else if (DataSource is User)
						{
							User user = (User)DataSource;
							newFavorite.ApplicationType = ApplicationType.ControlPanel;
							newFavorite.FavoriteType = FavoriteType.User;
							newFavorite.ItemID = user.UserID;
						}
						newFavorite.SettingsID = csContext.SiteSettings.SettingsID;
						newFavorite.UserID = csContext.User.UserID;
						Favorites.AddFavorite(newFavorite);
						// Updating the cache here lets the next read of IsOn reflect the change
						// without another lookup.
						_isOn = true;
						_isOnLoaded = true;
					}
					else
					{
						if(DataSource is Post) 
						{
							Post post = (Post) DataSource;
							Favorites.DeleteFavorite(FavoriteType.Post, csContext.User.UserID, post.PostID);
						}
						else if(DataSource is Section)
						{
							Section section = (Section) DataSource;
							Favorites.DeleteFavorite(FavoriteType.Section, csContext.User.UserID, section.SectionID);
						}
						else if (DataSource is User)
						{
							User user = (User)DataSource;
							Favorites.DeleteFavorite(FavoriteType.User, csContext.User.UserID, user.UserID);
						}
						_isOn = false;
						_isOnLoaded = true;
					}
				}
			}
		}
		protected override void OnInit(EventArgs e)
		{
			// Set before base.OnInit so that the base class initializes with the change-state
			// callback enabled.
			EnableChangeStateCallback = true;
			base.OnInit(e);
		}
		

		public override bool Visible
		{
			get
			{
				// Hidden when no data source is found or the viewer is anonymous.
				CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
				if (DataSource == null || csContext.User.IsAnonymous)
					return false;
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}


		public FavoriteType ToggleFavoriteType
		{
			get
			{
				// Kept in ViewState so that it survives postbacks; it matters only when no
				// DataSource has been assigned.
				return (FavoriteType)(ViewState["ToggleFavoriteType"] ?? default(FavoriteType));
			}
			set
			{
				ViewState["ToggleFavoriteType"] = value;
			}
		}
		 
		
		 
        public override object DataSource
		{
			get
			{
				if (base.DataSource == null)
				{
					// Only the kind named by ToggleFavoriteType is looked up; if the context has
					// none, the property stays null and the control is hidden.
					switch (ToggleFavoriteType)
					{
						case FavoriteType.Post:
							base.DataSource = CSControlUtility.Instance().GetCurrentPost(this);
							break;
						case FavoriteType.Section:
							base.DataSource = CSControlUtility.Instance().GetCurrentSection(this);
							break;
						case FavoriteType.User:
							base.DataSource = CSControlUtility.Instance().GetCurrentUser(this);
							break;
					}
				}
				return base.DataSource;

			}
			set
			{
				if (value is Section || value is Post || value is User)
				{
					base.DataSource = value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Section, Post or User object");
				}
			}
		}
		 
	}

}
