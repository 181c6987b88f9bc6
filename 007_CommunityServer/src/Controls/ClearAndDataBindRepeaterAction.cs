/*
 * Action that, when executed, finds a Repeater by the ID stored in view state and binds it to a
 * null data source, so it renders no items.
 */
using System;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	public class ClearAndDataBindRepeaterAction : ActionBase
	{
		#region Action Specific Properties

		public string RepeaterId
		{
			get
			{
				return (ViewState["RepeaterId"] == null) ? string.Empty : (string)ViewState["RepeaterId"];
			}
			set
			{
				ViewState["RepeaterId"] = value;
			}
		}
	
		#endregion

		#region Overrides Public
		
		public override void Execute(System.Web.UI.Control sender, object parameter)
		{
			// An empty RepeaterId, or an ID that finds no control or finds something that isn't a
			// Repeater, makes Execute do nothing, without an error.
			if (!string.IsNullOrEmpty(RepeaterId))
			{
				Repeater repeater = CSControlUtility.Instance().FindControl(this, RepeaterId) as Repeater;
				if (repeater != null)
				{
					//clear
					repeater.DataSource = null;
					//databind
					repeater.DataBind();
				}
			}
		}

		#endregion
	}
}
