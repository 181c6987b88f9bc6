/*
 * Shows the emoticon markup for the current thread inside a wrapped content control. DataSource
 * loads the thread on first use, and BindDefaultContent reads it as a Post. The control hides
 * itself when there is no post or the emoticon has no markup.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;


namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Displays the emoticon of the current thread.
	/// </summary>
	public class ThreadEmoticon : WrappedContentBase
	{
        /// <summary>
        /// Cached data source; while it is null, each get repeats the lookup.
        /// </summary>
        private Thread _thread = null;
		/// <summary>
		/// Renders the emoticon markup of the thread, or hides the control when there is none.
		/// </summary>
		/// <param name="control"></param>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
            Post post = DataSource as Post;
            if (post == null)
            {
                // Without a post there is nothing to render, so the control is hidden.
                AutomatedVisible = false;
                return;
            }
            string markup = Formatter.GetEmotionMarkup(post.EmoticonID);
            // A null or empty result means no emoticon, so the control is hidden instead of
            // rendering an empty literal.
            if (string.IsNullOrEmpty(markup))
            {
                AutomatedVisible = false;
                return;
            }
			control.Controls.Add(new LiteralControl(markup));
		}

        public override object DataSource
        {
            get
            {
                if (_thread == null)
                {
                    _thread = ForumControlUtility.Instance().GetCurrentThread(this);
                }
                return _thread;
            }
            set
            {
                // Only a Thread is accepted; any other value, null included, throws.
                if (value is Thread)
                {
                    _thread = value as Thread;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Thread object");
                }
            }
        }
    }
}
