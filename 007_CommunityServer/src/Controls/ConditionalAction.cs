/*
 * Runs a set of child actions when a set of child conditions holds, either on its own during the
 * page lifecycle or when an enclosing action invokes it. Conditions and Actions are inner
 * properties that are added to the Controls collection, so they take part in the page lifecycle.
 * When the parent is not an ActionBase, OnLoad and OnPreRender run the actions, depending on when
 * the conditions evaluate. When it is nested inside another ActionBase, only Execute runs the
 * actions, and it passes on the caller's sender and parameter.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	[ParseChildren(true)]
	public class ConditionalAction : ActionBase
	{
		private Conditions _conditions;
		[
			DefaultValue(null),
			Browsable(false),
			Description("Defines required conditions that must be met to execute the actions of this control"),
			PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual Conditions Conditions
		{
			get { return _conditions; }
			set
			{
				// Replacing the conditions removes the old instance from the child controls first,
				// so only the current one stays in the control tree.
				if (_conditions != null)
				{
					Controls.Remove(_conditions);
				}

				_conditions = value;

				if (_conditions != null)
				{
					Controls.Add(_conditions);
				}
			}
		}

		private Actions _actions;
		[
			DefaultValue(null),
			Browsable(false),
			Description("Defines the actions to take when the conditions of this control are satisfied"),
			PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual Actions Actions
		{
			get { return _actions; }
			set
			{
				if (_actions != null)
				{
					Controls.Remove(_actions);
				}

				_actions = value;

				if (_actions != null)
				{
					Controls.Add(_actions);
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// With no conditions, the actions run here at load; conditions that evaluate at
			// data-bind or pre-render are left for OnPreRender.
			if (IsAutonomous)
			{
				//Load and During Load process only
				if (Conditions == null || (Conditions.ProcessDuring == ConditionProcessEvent.ViewStateLoad && Conditions.Result))
				{
					if (Actions != null)
					{
						Actions.Execute(this, null);
					}
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			if (IsAutonomous)
			{
				// A null Conditions is excluded here, so an unconditional action executes once, in
				// OnLoad, not again at pre-render.
				if (Conditions != null && (Conditions.ProcessDuring == ConditionProcessEvent.DataBind || Conditions.ProcessDuring == ConditionProcessEvent.PreRender))
				{
					if (Conditions.Result && Actions != null)
					{
						Actions.Execute(this, null);
					}
				}
			}

			base.OnPreRender(e);
		}

		/// <summary>
		/// Takes action based on conditions
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="parameter"></param>
		public override void Execute(Control sender, object parameter)
		{
			// Without conditions the actions always run when invoked.
			if (Conditions == null || Conditions.Result)
			{
				if (Actions != null)
				{
					Actions.Execute(sender, parameter);
				}
			}
		}

		private bool IsAutonomous
		{
			// A control with no parent, or whose parent is not an ActionBase, drives itself from
			// page events; otherwise it waits for the parent action to call Execute.
			get { return Parent == null || !(Parent is ActionBase); }
		}
	}
}
