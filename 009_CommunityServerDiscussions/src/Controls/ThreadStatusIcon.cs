/*
 * Renders the status icon markup for a forum thread, taken from the thread supplied as DataSource
 * or, by default, the current thread in context.
 */
using System;
using CommunityServer.Controls;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls {
    /// <summary>
    /// <para>
    /// Renders a <see cref="Thread"/> status icon.
    /// </para>
    /// </summary>
    [ParseChildren(false)]
    public class ThreadStatusIcon : WrappedContentBase
    {
        private Thread _thread = null;

        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            // With no thread, or when ForumFormatter.StatusIcon returns null or empty markup, the
            // control hides itself through AutomatedVisible and adds no content.
            Thread item = DataSource as Thread;
            if (item == null)
            {
                AutomatedVisible = false;
                return;
            }

            string iconMarkup = ForumFormatter.StatusIcon(item);
            if (string.IsNullOrEmpty(iconMarkup))
            {
                AutomatedVisible = false;
            }
            else
            {
                control.Controls.Add(new LiteralControl(iconMarkup));
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the Thread on which to draw the status icon.
        /// </summary>
        public override object DataSource
        {
            get
            {
                // The thread is looked up once from context and cached, so a thread set explicitly
                // is kept.
                if (_thread == null)
                {
                    _thread = ForumControlUtility.Instance().GetCurrentThread(this);
                }
                return _thread;
            }
            set
            {
                // Anything other than a Thread, including null, throws.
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
        #endregion

    }
}
