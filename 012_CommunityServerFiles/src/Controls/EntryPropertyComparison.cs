using System;
using CommunityServer.Controls;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// Supplies a property comparison with the current entry as its data, resolved lazily from the
	/// context and then cached. Assigning anything other than an Entry, including null, throws.
	/// </summary>
	public class EntryPropertyComparison : PropertyComparisonBase
	{
		private Entry _entry;
		public override object DataSource
		{
			get
			{
				if(_entry == null)
					_entry = FileControlUtility.Instance().GetCurrentEntry(this);
				return _entry;
			}
			set
			{
				if(value is Entry)
				{
					_entry = value as Entry;
				}
				else
					throw new InvalidCastException("DataSource must be a valid Entry object");
			}
		}
	}
}
