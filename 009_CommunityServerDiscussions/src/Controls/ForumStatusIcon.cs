/*
 * Renders the status icon markup for a forum, using the assigned Forum or the current one from
 * context. It hides itself when there is no forum or no icon.
 */
using System;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ForumStatusIcon : WrappedContentBase
	{
		private Forum _forum;

		#region WrappedContent pattern

		/// <summary>
		/// Both early returns set AutomatedVisible to false so nothing renders; otherwise the
		/// formatter's markup is added as a literal child.
		/// </summary>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			Forum forum = DataSource as Forum;

			if (forum == null)
			{
				AutomatedVisible = false;
				return;
			}

			string statusIcon = ForumFormatter.StatusIcon(forum);
			if (string.IsNullOrEmpty(statusIcon))
			{
				AutomatedVisible = false;
				return;
			}

			control.Controls.Add(new LiteralControl(statusIcon));
		}

		public override object DataSource
		{
			get
			{
				if (_forum == null)
					_forum = ForumControlUtility.Instance().GetCurrentForum(this);

				return _forum;
			}
			set
			{
				if (value is Forum)
					_forum = value as Forum;
				else
					throw new InvalidCastException("DataSource must be a valid Forum object");
			}
		}

		#endregion
	}
}
