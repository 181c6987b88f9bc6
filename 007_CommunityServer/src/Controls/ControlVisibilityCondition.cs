/*
 * A condition, checked at pre-render, that passes when a control found by ID has a Visible flag
 * equal to an expected value, which defaults to true.
 */
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class ControlVisibilityCondition : ConditionBase
	{
		private Control _control;

		public override ConditionProcessEvent ProcessDuring
		{
			get { return ConditionProcessEvent.PreRender; }
		}

		public string ControlId
		{
			get { return (ViewState["ControlId"] as string) ?? string.Empty; }
			set
			{
				ViewState["ControlId"] = value;
				// Clearing the cached control makes Result look up the new ID on its next read.
				_control = null;
			}
		}

		public bool ControlVisiblilityEquals
		{
			get { return (bool) (ViewState["VisiblilityEquals"] ?? true); }
			set { ViewState["VisiblilityEquals"] = value; }
		}

		public override bool Result
		{
			get
			{
				if (_control == null && !string.IsNullOrEmpty(ControlId))
					_control = CSControlUtility.Instance().FindControl(this, ControlId);

				// An empty ID, or one that finds no control, yields true. Example: expected true
				// and the control hidden gives false.
				return (_control == null || _control.Visible == ControlVisiblilityEquals);
			}
		}
	}
}
