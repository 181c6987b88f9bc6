/*
 * Plain data holder that pairs a moderation action name with a count, exposed as Total through the
 * actionSummary field.
 */
using System;

namespace CommunityServer.Discussions.Components
{
	public class ModerationAuditSummary
	{
		#region Properties
		private string action;
		private int actionSummary;

		public string Action
		{
			get { return action; }
			set { action = value; }
		}

		public int Total
		{
			get { return actionSummary; }
			set { actionSummary = value; }
		}
		#endregion
	}
}
