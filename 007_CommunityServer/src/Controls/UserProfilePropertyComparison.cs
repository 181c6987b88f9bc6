using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// This condition compares two values, being two properties of the profile object's property value bag, that you select.
	/// You can format the output for both true and false.
	/// During comparison, you can compare two profile properties or one profile property to a constant that you define.
	/// </summary>
	public class UserProfilePropertyComparison : UserPropertyComparison
	{
		/// <summary>
		/// Gets the value of the left profile object handled by this object (based on the ComparisonProperty1 property).
		/// </summary>
		protected override object GetLeftValue()
		{
			User user = DataSource as User;
			if ((user != null) && (!string.IsNullOrEmpty(ComparisonProperty1)))
			{
				// The property is looked up by name through reflection on the profile; an empty
				// property name gives null instead of being looked up.
				return DataBinder.GetPropertyValue(user.Profile, ComparisonProperty1);
				}

			return null;
		}
		
		/// <summary>
		/// Gets the value of the right profile object handled by this object (based on the ComparisonProperty2 property).
		/// </summary>
		protected override object GetRightValue()
		{
			User user = DataSource as User;
			if ((user != null) && (!string.IsNullOrEmpty(ComparisonProperty2)))
			{
				return DataBinder.GetPropertyValue(user.Profile, ComparisonProperty2); ;
			}
			return null;
		}
	}

}
