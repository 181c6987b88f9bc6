using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Messages.Controls
{
	/// <summary>
	/// A class that attempts to get a value from the datasource and 
	/// compare it against a set value, this is slightly different from the 
	/// compare property, in that it looks explicitly for ActivityMessage object(s), this is handy when emumerating full collections, (ie repeater)
	/// when the data source can be a single or many ActivityMessage objects
	/// </summary>
	public class ActivityMessagePropertyValueComparison : PropertyValueComparisonBase
	{
		private ActivityMessage _message;

		/// <summary>
		/// Gets or sets the datasource
		/// </summary>
		/// <value></value>
		[Browsable(false), Description("The object to get the property value from")]
		public override object DataSource
		{
			// Falls back to the message found by MessagingControlUtility when none was assigned,
			// and keeps it for later reads.
			get
			{
				if (this._message == null)
					this._message = MessagingControlUtility.Instance().GetCurrentActivityMessage(this);

				return this._message;
			}
			set
			{
				// Anything that is not an ActivityMessage, including null, is rejected.
				if (!(value is ActivityMessage))
					throw new InvalidCastException("DataSource must be a valid ActivityMessage object");

				this._message = value as ActivityMessage;
			}
		}
	}
}
