using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// This condition compares two values ("left value" and "right value").
	/// Left Value is the Parent Control - or DataSource.
	/// For this control you can either use the Left Value property set to users or you can use the controls DataSource as the user that is accessing the page.  For example, if you use this control in site.master and use CSContext.Current.User, this means everyone everywhere on your site including all the panels will be a part of the left value property. If however, you use this in a skin and access the user the logged in user, only those controls that are a skin will have this control as a part of their properties.
	/// You can either compare to a property or a constant.
	///	When the tests are complete, you can add left value constants and other controls.
	/// </summary>
	public class UserPropertyComparison : PropertyComparisonBase
	{
		private User _dataSource;

		/// <summary>
		/// The object that the user profile object will be compared with
		/// </summary>
		public override object DataSource
		{
			get 
			{
				if (_dataSource == null)
				{
					if (UseAccessingUser)
					{
						// With UseAccessingUser the logged-in user is compared; otherwise the user
						// found from the surrounding controls is used.
						_dataSource = CSControlUtility.Instance().GetCurrentCSContext(Page).User;
					}
					else
					{
						_dataSource = CSControlUtility.Instance().GetCurrentUser(this);
					}
				}
				return _dataSource;
			}
			set
			{
				// Null and non-User values throw, so the lazily loaded user can never be reset
				// through this setter.
				if (value is User)
					_dataSource = (User)value;
				else
					throw new InvalidCastException("DataSource must be a valid User object");
			}
		}

		/// <summary>
		/// If this is true, the comparison object will by default be the user that is accessing the page.
		/// If this is false the command object will by default the the user who the Property Value Bag relates
		/// </summary>
		public bool UseAccessingUser
		{
			get
			{
				object useAccessingUser = ViewState["UseAccessingUser"];
				// Defaults to false when nothing has been stored.
				return ((useAccessingUser != null) && ((bool)useAccessingUser));
			}
			set
			{
				ViewState["UseAccessingUser"] = value;
			}
		}

		
		/// <summary>
		/// Indicates the stage during the control process to do comparison
		/// </summary>
		public override ConditionProcessEvent ProcessDuring
		{
			get
			{
				// The accessing user is known at Load, while a user found from the surrounding
				// controls may only be available at data binding time.
				if (this.UseAccessingUser)
					return ConditionProcessEvent.Load;
				return ConditionProcessEvent.DataBind;
			}
		}
	}
}
