/*
 * Condition comparing one named query string value of the current request context against a fixed
 * string, evaluated during Load. Both settings live in view state and read as empty when unset.
 * The base class performs the comparison on the left and right values.
 */
using System.Web.UI;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Controls
{
	public class QueryStringPropertyValueComparison : ComparisonConditionBase
	{
		public override ConditionProcessEvent ProcessDuring
		{
			get
			{
				return ConditionProcessEvent.Load;
			}
		}
		
		public virtual string QueryStringProperty
		{
			get { return ((ViewState["QueryStringProperty"] as string) ?? string.Empty); }
			set { ViewState["QueryStringProperty"] = value; }
		}

		public virtual string ComparisonValue
		{
			get { return ((ViewState["ComparisonValue"] as string) ?? string.Empty); }
			set { ViewState["ComparisonValue"] = value; }
		}

		protected override object GetLeftValue()
		{
			// Left side: the query string entry named by QueryStringProperty.
			return CSControlUtility.Instance().GetCurrentCSContext(Page).QueryString[QueryStringProperty];
		}

		protected override object GetRightValue()
		{
			return ComparisonValue;
		}
	}
}
