using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// This condition compares two query string properties, and returns true if the comparison evaluates to true.
	/// You can format the output for both true and false
	/// </summary>
	public class QueryStringPropertyComparison : ComparisonConditionBase
	{
		/// <summary>
		/// When comparing two query string properties, the "left value" is the value in the url that you would like to compare
		/// </summary>
		protected override object GetLeftValue()
		{
			// The value is null when the key is absent from the query string; two absent keys both
			// give null.
			return CSControlUtility.Instance().GetCurrentCSContext(Page).QueryString[QueryStringProperty1];
		}

		/// <summary>
		/// When comparing two query string properties, the "right value" is the value to be compared with the left query string property
		/// </summary>
		protected override object GetRightValue()
		{
			return CSControlUtility.Instance().GetCurrentCSContext(Page).QueryString[QueryStringProperty2];
		}

		/// <summary>
		/// The comparison should be done during the Load process stage
		/// </summary>
		public override ConditionProcessEvent ProcessDuring
		{
			get
			{
				// The query string is already available at Load, so there is no need to wait for
				// data binding.
				return ConditionProcessEvent.Load;
			}
		}


		/// <summary>
		/// The name of the query string property providing the left value
		/// </summary>
		public virtual string QueryStringProperty1
		{
			get { return (string)ViewState["QueryStringProperty1"] ?? string.Empty; }
			set { ViewState["QueryStringProperty1"] = value; }
		}
		/// <summary>
		/// The name of the query string property providing the right value
		/// </summary>
		public virtual string QueryStringProperty2
		{
			get { return (string)ViewState["QueryStringProperty2"] ?? string.Empty; }
			set { ViewState["QueryStringProperty2"] = value; }
		}
	}	
}
