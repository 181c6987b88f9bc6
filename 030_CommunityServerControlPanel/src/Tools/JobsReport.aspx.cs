/*
 * Tools page that reports the task manager's worker threads. On the first request the outer
 * repeater binds TaskManager's TaskThreads. Each item gets a nested repeater of that thread's
 * tasks plus labels for its created, last start and last stop times, running state and interval.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using Valbeto.Tasks;

namespace CommunityServer.ControlPanel.Tools
{
	public class JobsReport : BaseToolsPage
	{
		protected Repeater ThreadsRepeater;
		/// <summary>
		/// Numbers the threads in display order; it starts at 1 on each page instance and rises
		/// once per bound item.
		/// </summary>
		int threadCount = 1;

		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			ThreadsRepeater.ItemCreated += new RepeaterItemEventHandler(ThreadsRepeater_ItemCreated);
			ThreadsRepeater.ItemDataBound += new RepeaterItemEventHandler(ThreadsRepeater_ItemDataBound);

			base.OnInit (e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				Bind();
			}
		}


		protected void Bind()
		{
			ThreadsRepeater.DataSource = TaskManager.Instance().TaskThreads;
			ThreadsRepeater.DataBind();
		}

		void ThreadsRepeater_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
			Repeater TasksRepeater = e.Item.FindControl("TasksRepeater") as Repeater;
			if (TasksRepeater != null)
			{
				// Set before the item is data-bound, so that binding also binds this nested
				// repeater.
				TasksRepeater.DataSource = (e.Item.DataItem as TaskThread).Tasks;
			}
		}

		void ThreadsRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			TaskThread tt = e.Item.DataItem as TaskThread;

			if (tt == null)
			{
				return;
			}
			
			switch(e.Item.ItemType)
			{
				case ListItemType.Item:
				case ListItemType.AlternatingItem:

				  Label ThreadTitle = e.Item.FindControl("ThreadTitle") as Label;
				  Label Created = e.Item.FindControl("Created") as Label;
				  Label LastStart = e.Item.FindControl("LastStart") as Label;
				  Label LastStop = e.Item.FindControl("LastStop") as Label;
				  Label IsRunning = e.Item.FindControl("IsRunning") as Label;
				  Label Minutes = e.Item.FindControl("Minutes") as Label;

				  ThreadTitle.Text = string.Format(ResourceManager.GetString("CP_Tools_JobsReport_Service"), threadCount++);
				  // DateTime.MinValue marks a time that was never set and shows as "--".
				  Created.Text = tt.Created == DateTime.MinValue ? "--" : tt.Created.ToString();
				  LastStart.Text = tt.Started == DateTime.MinValue ? "--" : tt.Started.ToString();
				  LastStop.Text = tt.Completed == DateTime.MinValue ? "--" : tt.Completed.ToString();
				  IsRunning.Text = tt.IsRunning.ToString();
				  // Integer division, e.g. an Interval of 300000 gives 300 and then 5, while 90000
				  // gives 1.
				  Minutes.Text = (tt.Interval / 1000 / 60).ToString();
				  break;
			}
		}

	}
}
