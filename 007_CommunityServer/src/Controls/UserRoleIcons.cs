using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Displays the icons for a user's roles
	/// </summary>
	[
	DefaultProperty("SeparatorTemplate"),
	AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)
	]
	public class UserRoleIcons : WrappedContentBase
	{
		#region Properties

		/// <summary>
		/// Template rendered between Role Icons if multiple icons are rendered
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null), Description("Template rendered between Role Icons if multiple icons are rendered")]
		public virtual ITemplate SeparatorTemplate 
		{
			get { return _separatorTemplate; }
			set { _separatorTemplate = value; }
		}
		private ITemplate _separatorTemplate;

		/// <summary>
		/// The ID of the specific role to show icons for
		/// </summary>
		public string RoleID
		{
			get { return (string) ViewState["RoleID"] ?? string.Empty; }
			set { ViewState["RoleID"] = value; }
		}

		/// <summary>
		/// The user object to get the roles from
		/// </summary>
		public override object DataSource
		{
			get
			{
				if(_user == null)
				{
					if(UseAccessingUser)
						_user = CSControlUtility.Instance().GetCurrentCSContext(Page).User;
					else
						_user = CSControlUtility.Instance().GetCurrentUser(this);
				}
				return _user;
			}
			set
			{
				if(value is User)
					_user = value as User;
				else
					throw new InvalidCastException("DataSource must be a valid User object");
			}
		}
		private User _user;

		/// <summary>
		/// Boolean indicating whether or not to use the accessing user instead of the resource-based user
		/// </summary>
		public bool UseAccessingUser
		{
			get
			{
				object val = ViewState["UseAccessingUser"];
				return val != null ? (bool)val : false;
			}
			set { ViewState["UseAccessingUser"] = value; }
		}

		/// <summary>
		/// The link to render for role icons
		/// </summary>
		public UserRoleLinkTo LinkTo
		{
			get { return (UserRoleLinkTo)(ViewState["UserRoleLinkTo"] ?? UserRoleLinkTo.Nothing); }
			set { ViewState["UserRoleLinkTo"] = value; }
		}
		#endregion

		#region Render Methods
		/// <summary>
		/// Renders the images for the user's roles based on the given parameters
		/// </summary>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			User user = DataSource as User;
			// Without a specific RoleID, the control needs a signed-in user and hides itself
			// otherwise.
			if(String.IsNullOrEmpty(RoleID))
			{
				if(user == null || user.IsAnonymous)
				{
					this.AutomatedVisible = false;
					return;
				}
			}

			ArrayList roles;
			if(!String.IsNullOrEmpty(RoleID))
			{
				// a specific role was requested for role icons
				roles = new ArrayList();
				// A RoleID that is not a valid Guid makes the Guid constructor throw.
				roles.Add(Roles.GetRole(new Guid(RoleID)));
			}
			else
			{
				// Get the roles for the user, but do not get the HTML. We need to render custom icon HTML because our buttons are images
				roles = CommunityServer.Components.Roles.GetRoles(user.Username, true);
			}

			// Create the images within the content as well as other misc content generation components
			HtmlAnchor link;
			Image image;
			bool renderedIcon = false;
			foreach (CommunityServer.Components.Role role in roles)
			{
				string roelIconUrl = Roles.GetRoleImageUrl(role);
				// Roles without an icon URL are skipped and do not count toward separators.
				if(!string.IsNullOrEmpty(roelIconUrl))
				{
					// A separator is inserted only between icons, never before the first one.
					if(renderedIcon && SeparatorTemplate != null)
					{
						WrappedControlDataItem separatorControl = new WrappedControlDataItem(null, 0, 0);
						SeparatorTemplate.InstantiateIn(separatorControl);
						control.Controls.Add(separatorControl);
					}

					image = new Image();
					image.AlternateText = role.Name;
					image.ImageUrl = roelIconUrl;
					// Any LinkTo value other than Nothing links the icon to that role's user list.
					if(LinkTo != UserRoleLinkTo.Nothing)
					{
						link = new HtmlAnchor();
						link.Controls.Add(image);
						link.HRef = Globals.GetSiteUrls().UserRoles(role.RoleID.ToString());
						control.Controls.Add(link);
					}
					else
					{
						control.Controls.Add(image);
					}

					renderedIcon = true;
				}
			}

			// Hides the control when no role had an icon, so no empty wrapper is rendered.
			if(!renderedIcon)
				AutomatedVisible = false;
		}
		#endregion
	}
}
