using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A control that compares a value of a specified property from a given <see cref="User"/> object to a right hand value,
	/// using a specified comparison operator to compare the left hand and right hand values. The comparison operator
	/// can be one of the following: LessThan, GreaterThan, LessThanOrEqual, GreaterThanOrEqual, Equal, NotEqual.
	/// The <see cref="ConditionalControlBase.DataSource"/> must be set to a valid <see cref="User"/> object, 
	/// the <see cref="PropertyValueComparisonBase.ComparisonProperty"/> must be set to a valid property of that <see cref="User"/>
	/// object, and the <see cref="PropertyValueComparisonBase.ComparisonValue"/> must be set to a non null instance.
	/// </summary>
	public class UserPropertyValueComparison : PropertyValueComparisonBase
	{
		private User _dataSource;

		/// <summary>
		/// Gets or sets the DataSource - which at runtime is either the accessing <see cref="User"/>
		/// or the current <see cref="User"/> of the page.
		/// </summary>
		public override object DataSource
		{
			get
			{
				// continue to try to get the source until we successfully get a source.
				if (_dataSource == null)
				{
					if (UseAccessingUser)
						_dataSource = CSControlUtility.Instance().GetCurrentCSContext(Page).User;
					else
						_dataSource = CSControlUtility.Instance().GetCurrentUser(this);
				}
				return _dataSource;
			}
			set
			{
				// Assigning null also throws, because null is not a User.
				if (value is User)
					_dataSource = (User) value;
				else
					throw new InvalidCastException("DataSource must be a valid User object");
			}
		}

		/// <summary>
		/// Gets or sets if the condition should be evaluated against the <see cref="CSContext.User"/> rather than the search target user.
		/// </summary>
		public bool UseAccessingUser
		{
			get
			{
				object o = ViewState["UseAccessingUser"];
				// A missing ViewState value means false, so the page's current user is used.
				return o != null && (bool) o;
			}
			set { ViewState["UseAccessingUser"] = value; }
		}

		public override ConditionProcessEvent ProcessDuring
		{
			get
			{
				// The accessing user is known without data binding, so the condition can be
				// evaluated at Load. The target user is only available at DataBind.
				if ( UseAccessingUser )
					return ConditionProcessEvent.Load;
				
				return ConditionProcessEvent.DataBind;
			}
		}
	}

	/// <summary>
	/// A control that compares a value of a specified profile property of a given <see cref="User"/> object to a right hand value,
	/// using a specified comparison operator to compare the left hand and right hand values. The comparison operator
	/// can be one of the following: LessThan, GreaterThan, LessThanOrEqual, GreaterThanOrEqual, Equal, NotEqual.
	/// The <see cref="ConditionalControlBase.DataSource"/> must be set to a valid <see cref="User"/> object, 
	/// the <see cref="PropertyValueComparisonBase.ComparisonProperty"/> must be set to a valid profile property of that <see cref="User"/>
	/// object, and the <see cref="PropertyValueComparisonBase.ComparisonValue"/> must be set to a non null instance.
	/// </summary>
	public class UserProfilePropertyValueComparison : UserPropertyValueComparison
	{
		/// <summary>
		/// The left value is read from the user's Profile instead of from the User itself. It is
		/// null when there is no user or no property name.
		/// </summary>
		protected override object GetLeftValue()
		{
			User user = this.DataSource as User;

			if ((user != null) && (!string.IsNullOrEmpty(this.ComparisonProperty)))
			{
				// ComparisonProperty is resolved by reflection on the profile object, so a name
				// that does not exist fails here at runtime.
				return DataBinder.GetPropertyValue(user.Profile, this.ComparisonProperty);
			}
			return null;
		}
	}
}
