/*
 * Compares property values of a profile message. It uses the assigned DataSource or, if none was
 * assigned, the one MessagingControlUtility finds for this control, cached once found. Values that
 * are not a ProfileMessage, null included, throw InvalidCastException.
 */
using System;

using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
	public class ProfileMessagePropertyValueComparison : PropertyValueComparisonBase
	{
		private ProfileMessage _message = null;

		/// <summary>
		/// The ProfileMessage instance that should be evaluated against.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_message == null)
				{
					_message = MessagingControlUtility.Instance().GetCurrentProfileMessage(this);
				}
				return _message;
			}
			set
			{
				if (value is ProfileMessage)
				{
					this._message = value as ProfileMessage;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ProfileMessage object");
				}
			}
		}
	}
}
