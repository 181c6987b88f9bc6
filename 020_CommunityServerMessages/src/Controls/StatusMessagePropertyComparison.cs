using System;
using System.Web.UI;
using System.Web;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
	/// <summary>
	/// Compares properties of a status message; the message is resolved once from the request when
	/// not bound.
	/// </summary>
	public class StatusMessagePropertyComparison : PropertyComparisonBase
	{
		StatusMessage _message = null;

		public bool UseAccessingUser
		{
			get
			{
				object value = ViewState["UseAccessingUser"] as object;
				// Defaults to false, so the profile user's status is used unless set.
				return (value != null) ? (bool)value : false;
			}
			set
			{
				ViewState["UseAccessingUser"] = value;
			}
		}

		/// <summary>
		/// Get/Set the DataSource a StatusMessage object
		/// </summary>
		/// <remarks>
		/// If not set, the data source will be retrieved from the query string.
		/// </remarks>
		public override object DataSource
		{
            get
            {
                if (_message == null)
                {
                    // Cached after the first lookup, so changing UseAccessingUser later has no
                    // effect on this instance.
                    _message = MessagingControlUtility.Instance().GetCurrentStatusMessage(this, UseAccessingUser);
                }

                return _message;
            }

			set
			{
				if (value is StatusMessage)
				{
					_message = value as StatusMessage;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid StatusMessage object");
				}
			}
		}
	}
}
