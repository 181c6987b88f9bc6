/*
 * Renders a raw HTML checkbox whose value is the ThreadID of the bound Thread. On a postback it
 * reads every value posted under the control's Name and pre-checks the box when one matches. The
 * thread comes from DataSource, which looks up the current thread when none was set. The control
 * is hidden when no thread is available.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.ComponentModel;

using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// ThreadCheckBox is a checkbox for moderating (selecting) posts.
	/// It is bound to CS.Thread data
	/// </summary>
	public class ThreadCheckBox : WrappedContentBase
	{
		private Thread _thread = null;

        public string Name
        {
            get
            {
                // Falls back to "ThreadCheckBox" when no name is stored, so every checkbox in a
                // list shares one form field name unless it is set.
                return (string)ViewState["Name"] ?? "ThreadCheckBox";
            }
            set
            {
                ViewState["Name"] = value;
            }
        }

        protected override void BindDefaultContent(System.Web.UI.Control control, IDataItemContainer dataItemContainer)
        {
            CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);
            Thread currentDataItem = this.DataSource as Thread;
            if (currentDataItem == null)
            {
                // With no Thread to bind, nothing is rendered and the control is hidden.
                this.AutomatedVisible = false;
                return;
            }

            bool isChecked = false;
            // GetValues returns all posted values for the name, one for each ticked box, or null
            // when none was posted.
            string[] checkedValues = this.Page.Request.Form.GetValues(this.Name);
            if (checkedValues != null)
            {
                foreach (string id in checkedValues)
                {
                    // Compared as strings, so thread 42 matches only the exact posted text "42".
                    if (id == currentDataItem.ThreadID.ToString())
                    {
                        isChecked = true;
                        break;
                    }
                }
            }

            control.Controls.Add(
                new LiteralControl(
                    string.Format("<input type=\"checkbox\" name=\"{0}\" value=\"{1}\"{2}/>", this.Name, currentDataItem.ThreadID, (isChecked ? "checked=\"checked\"" : ""))));
        }

        #region Public Properties
        [
        Bindable(true),
        Category("Data"),
        DefaultValue((string)null),
        Description("Data source object"),
        ]
        public override object DataSource
        {
            get
            {
                // Looked up only on the first read and then cached in _thread.
                if (_thread == null)
                    _thread = ForumControlUtility.Instance().GetCurrentThread(this);
                return _thread;
            }
            set
            {
                // Null and any non-Thread value both fail this test and cause an
                // InvalidCastException.
                if (value is Thread)
                {
                    _thread = value as Thread;
                    return;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Thread object");
                }
            }
        }

		#endregion // Public Properties
    }
}
