/*
 * Drop-down of three thread statuses that exposes its selection as a ThreadStatus. When the
 * selection changes, it raises StatusChanged with the configured ThreadID. Items are created once
 * through CreateChildControls, and the typed SelectedValue makes sure they exist before reading or
 * writing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.ControlPanel.Controls
{
	public class StatusDropDownList : DropDownList
	{
		private int threadID = 0;

		public StatusDropDownList() : base()
		{
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			this.DataBind();
			ChildControlsCreated = true;
		}

		public override void DataBind()
		{
			base.DataBind();
			// Returning when items already exist stops repeated binding from adding the three
			// statuses twice.
			if (Items.Count > 0)
				return;

			Items.Add (new ListItem(ResourceManager.GetString("Status_NotSet"), ((int)ThreadStatus.NotSet).ToString()));
			Items.Add (new ListItem(ResourceManager.GetString("Status_Answered"), ((int)ThreadStatus.Answered).ToString()));
			Items.Add (new ListItem(ResourceManager.GetString("Status_NotAnswered"), ((int)ThreadStatus.NotAnswered).ToString())); 
		}

		protected override void Render(HtmlTextWriter writer)
		{
            bool enableStatus = ForumConfiguration.Instance().EnableThreadStatus;
			// Nothing is rendered when thread status is turned off in the forum configuration.
			if (!enableStatus)
				return;

			if (!this.Visible)
				return;

			base.Render(writer);
		}

		public ThreadStatus SelectedValue
		{
			get
			{
				this.EnsureChildControls();
				// Item values are the enum's numbers as strings, so the selected string is parsed
				// back to an int and cast.
				return (ThreadStatus)Convert.ToInt32(base.SelectedValue);
			}
			set
			{
				this.EnsureChildControls();
				base.SelectedValue = ((int)value).ToString();
			}
		}

		public int ThreadID
		{
			get { return threadID; }
			set { threadID = value; }
		}

		public event ThreadStatusEventHandler StatusChanged;
		protected void OnStatusChanged( ThreadStatusEventArgs e )
		{
			if (StatusChanged != null)
				StatusChanged(this, e);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged (e);
			OnStatusChanged(new ThreadStatusEventArgs(ThreadID, SelectedValue));
		}
	}
}
