using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// Compares a property value from an underlying Entry object
	/// </summary>
	public class EntryPropertyValueComparison : PropertyValueComparisonBase
	{
		#region Private fields
		private Entry _entry;
		#endregion

		/// <summary>
		/// Gets/sets the datasource
		/// </summary>
		public override object DataSource
		{
			get {
				if(_entry == null)
				{
					_entry = FileControlUtility.Instance().GetCurrentEntry(this);
				}
				return _entry;
			}
			set 
			{
				if(value is Entry)
				{
					_entry = value as Entry;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Entry object");
				}
			}
		}
	}
}
