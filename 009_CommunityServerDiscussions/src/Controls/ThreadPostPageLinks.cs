/*
 * Renders numbered links to the pages of a thread and hides itself when there is no thread or only
 * one page. Up to eight pages are all linked; beyond that, the first two and the last three are
 * shown around an ellipsis. Page size comes from view state, or else from the forum PostsPerPage
 * setting.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ThreadPostPageLinks : WrappedContentBase
	{
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			if (this.DataSource == null)
			{
				//we have no data source. can't do anything
				this.AutomatedVisible = false;
				return;
			}

			Thread thread = this.DataSource as Thread;

			// The page count is the replies plus the opening post, rounded up to whole pages. For
			// 24 replies at 10 per page, 25 / 10 = 2 with remainder 5, so there are 3 pages.
			int pageCount = (thread.Replies + 1) / this.PageSize;
			if ((thread.Replies + 1) % this.PageSize > 0)
			{
				pageCount++;
			}

			if (pageCount <= 1)
			{
				//hide
				this.AutomatedVisible = false;
				return;
			}

			if (pageCount <= 8)
			{
				//all pages, up to 8
				BindPageRange(control, thread, 0, pageCount);
			}
			else
			{
				//pages 1 & 2
				BindPageRange(control, thread, 0, 2);

				// For 12 pages the ranges are indices 0–1 and 9–11, so the links read 1, 2 ... 10,
				// 11, 12.
				control.Controls.Add(new LiteralControl(" ... "));

				//last 3 pages
				BindPageRange(control, thread, pageCount - 3, pageCount);
			}
		}

		/// <summary>
		/// Start is inclusive and end exclusive, both zero-based. Link text and URLs use i + 1, and
		/// commas separate links only inside a range.
		/// </summary>
		private void BindPageRange(Control control, Thread thread, int start, int end)
		{
			for (int i = start; i < end; i++)
			{
				HyperLink link = new HyperLink();

				if (thread.Section.Hub == null)
				{
					link.NavigateUrl = ForumUrls.Instance().ThreadPaged(thread.ThreadID, i + 1);
				}
				else
				{
					link.NavigateUrl = ForumUrls.Instance().HubThreadPage(thread.Section.Hub.ApplicationKey, thread.ThreadID, i + 1);
				}

				link.Text = (i + 1).ToString();

				control.Controls.Add(link);

				if (i != end - 1)
				{
					control.Controls.Add(new LiteralControl(", "));
				}
			}
		}

		public int PageSize
		{
			get
			{
				object setting = this.ViewState["PageSize"];
				if (setting == null)
				{
					return ForumConfiguration.Instance().PostsPerPage;
				}
				else
				{
					return (int)setting;
				}
			}
			set
			{
				this.ViewState["PageSize"] = value;
			}
		}

		private Thread _thread;

		public override object DataSource
		{
			get
			{
				if (this._thread == null)
					this._thread = ForumControlUtility.Instance().GetCurrentThread(this);

				return this._thread;
			}
			set
			{
				if (value is Thread)
				{
					this._thread = value as Thread;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Thread object");
				}
			}
		}

	}
}
