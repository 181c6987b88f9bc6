using System;
using System.ComponentModel;
using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A set of conditions (the condition controls declared inside it, nested sets included)
	/// joined by Operator; controls read Result at the point named by ProcessDuring.
	/// </summary>
	[ParseChildren(false), PersistChildren(true)]
	public class Conditions : ConditionBase
	{
		/// <summary>
		/// How the results of the conditions are joined (default And).
		/// </summary>
		public virtual ConditionsOperator Operator
		{
			get { return (ConditionsOperator)(ViewState["Operator"] ?? ConditionsOperator.And); }
			set { ViewState["Operator"] = value; }
		}

		/// <summary>
		/// When the control holding this set evaluates it (default DataBind).
		/// </summary>
		[DefaultValue(ConditionProcessEvent.DataBind)]
		public new ConditionProcessEvent ProcessDuring
		{
			get { return (ConditionProcessEvent)(ViewState["ProcessDuring"] ?? ConditionProcessEvent.DataBind); }
			set { ViewState["ProcessDuring"] = value; }
		}

		/// <summary>
		/// And: all true (an empty set is true); Or: any true; ExclusiveOr: exactly one true;
		/// Not: none true.
		/// </summary>
		public override bool Result
		{
			get
			{
				int count = 0;
				int trueCount = 0;
				foreach (Control control in Controls)
				{
					ConditionBase condition = control as ConditionBase;
					if (condition == null)
						continue;

					count++;
					if (condition.Result)
					{
						trueCount++;
						if (Operator == ConditionsOperator.Or)
							return true;
					}
					else if (Operator == ConditionsOperator.And)
						return false;
				}

				switch (Operator)
				{
					case ConditionsOperator.Or:
						return false;
					case ConditionsOperator.ExclusiveOr:
						return trueCount == 1;
					case ConditionsOperator.Not:
						return trueCount == 0;
					default:
						return trueCount == count;
				}
			}
		}
	}
}
