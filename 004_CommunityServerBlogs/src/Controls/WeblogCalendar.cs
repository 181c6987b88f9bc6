using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Controls
{
    /// <summary>
    /// Month calendar that links each day with posts to that day's archive page, with the post
    /// count in the tooltip.
    /// </summary>
    public class WeblogCalendar : Calendar
    {
        private Weblog _weblog;
        private Dictionary<int, ArchiveDataItem> _archiveDataItemsByDay;
        
        #region Public Properties
        /// <summary>
        /// Falls back to the current blog when nothing has been assigned; any non-Weblog value is
        /// rejected.
        /// </summary>
        public virtual object DataSource
        {
            get 
            {
                if(_weblog == null)
                {
                    _weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
                }
                return _weblog;
            }
            set
            {
                if(value is Weblog)
                {
                    _weblog = value as Weblog;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Weblog object");
                }
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            //need to parse this is querystring.   if it's there, use it, otherwise VisibleDate will hold current month
            if(VisibleDate.Date == DateTime.MinValue)
            {
                int monthNumber = Globals.SafeInt(Context.Request.QueryString["M"], -1);
                int yearNumber = Globals.SafeInt(Context.Request.QueryString["Y"], -1);
                int dayNumber = Globals.SafeInt(Context.Request.QueryString["D"], -1);

                if (monthNumber != -1 && yearNumber != -1)
                {
                    // Month and year must both be present; a missing day becomes the 1st.
                    // Out-of-range values make the DateTime constructor throw.
                    VisibleDate = new DateTime(yearNumber, monthNumber, (dayNumber == -1) ? 1 : dayNumber);
                }
                else
                {
                    VisibleDate = DateTime.Today;
                }
            }

            //so that we can mark up days that have content 
            DayRender += new DayRenderEventHandler(weblogCalendar_DayRender);
        }

        protected virtual ArchiveDataItem GetArchiveDataItem(int day)
        {
            if(_archiveDataItemsByDay == null && DataSource != null)
            {
                // Posts are loaded once per request for the visible month and keyed by day of
                // month.
                _archiveDataItemsByDay = WeblogPosts.GetPostsByMonth(DataSource as Weblog, VisibleDate);
            }

            if(_archiveDataItemsByDay != null && _archiveDataItemsByDay.ContainsKey(day))
                return _archiveDataItemsByDay[day];
            else return null;
        }        

        protected virtual void weblogCalendar_DayRender(object sender, DayRenderEventArgs e)
        {
            //clear the outer tags... want total control over this.
            e.Cell.Controls.Clear();

            //To make the day selectable, you need to set the "SelectDayStyle" styles... but we don't want that... 
            //easier to parse the day from e.Day.
            int thisDay = e.Day.Date.Day;

            //see if we have data for this day...  if not, e.Day.IsSelectable will be false... but...
            ArchiveDataItem archiveItem = GetArchiveDataItem(thisDay);

            Weblog weblog = (DataSource as Weblog);
            //we render the day.  then check if it applies,  then link it
            if (!e.Day.IsOtherMonth && archiveItem != null)            
            {
                HyperLink hyperLink = new HyperLink();

                // Blogs inside a hub link to the hub's day page, others to the blog's own.
                if (weblog.Hub == null)
                {
                    hyperLink.NavigateUrl = BlogUrls.Instance().DayPage(weblog.ApplicationKey, archiveItem.Date);
                }
                else
                {
                    hyperLink.NavigateUrl = BlogUrls.Instance().HubDay(weblog.Hub.ApplicationKey, archiveItem.Date);
                }
                hyperLink.Text = e.Day.DayNumberText;
                // For example 1 gives "1 Post" and 3 gives "3 Posts".
                hyperLink.ToolTip = (archiveItem.Count > 1) ? archiveItem.Count + " Posts" : archiveItem.Count + " Post";
                e.Cell.Controls.Add(hyperLink);
            }
            else
            {
                e.Cell.Controls.Add(new LiteralControl(e.Day.DayNumberText));
            }            
        }
        #endregion
    }
}
