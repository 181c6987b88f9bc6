/*
 * Data control for a user folder, with a hyperlink chosen by LinkTo. DataSource is the folder set
 * by the page or, on first read, the folder from the control's current context. GetHyperLink
 * builds a URL to the folder's view, to its slideshow, or to its parent folder's view, and returns
 * null when there is no folder or LinkTo matches none of these.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Controls
{
	public class UserFolderData : ObjectDataBase
	{
		#region Private Properties

		private UserFolder _userFolder;

		#endregion

		#region Overrides Protected

		protected override HyperLink GetHyperLink()
		{
			UserFolder userFolder = DataSource as UserFolder;
			if (userFolder == null)
				return null;

			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

			HyperLink result = null;
			switch (LinkTo)
			{
				case UserFolderLinkTo.ViewParent:
					// A folder without a parent gets no link, and AutomatedVisible is cleared so
					// no parent link is offered for a top-level folder.
					UserFolder parentUserFolder = UserFiles.GetParentUserFolder(userFolder);
					if (parentUserFolder != null)
					{
						result = new HyperLink();
						result.NavigateUrl = SiteUrls.Instance().ViewUserFolder(parentUserFolder.UserID, parentUserFolder.Path);
					}
					else
					{
						AutomatedVisible = false;
					}
					break;
				case UserFolderLinkTo.View:
					result = new HyperLink();
					result.NavigateUrl = SiteUrls.Instance().ViewUserFolder(userFolder.UserID, userFolder.Path);
					break;
				case UserFolderLinkTo.Slideshow:
					result = new HyperLink();
					result.NavigateUrl = SiteUrls.Instance().ViewUserFolderSlideshow(userFolder.UserID, userFolder.Path);
					break;
			}

			return result;
		}

		#endregion

		#region Overrides Public

		/// <summary>
		/// Gets or sets the object that serves as the default data source for data. The default is null.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_userFolder == null)
				{
					_userFolder = CSControlUtility.Instance().GetCurrentUserFolder(this);
				}
				return _userFolder;
			}
			set
			{
				if (value is UserFolder)
				{
					_userFolder = value as UserFolder;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid UserFolder object");
				}
			}
		}

		#endregion
		
		#region Automated Specific Properties

		public UserFolderLinkTo LinkTo
		{
			get
			{
				// Kept in view state, so the choice survives postbacks; when unset it reads as
				// Nothing.
				return (ViewState["LinkTo"] == null) ? UserFolderLinkTo.Nothing : (UserFolderLinkTo)ViewState["LinkTo"];
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}

		#endregion
	}
}
