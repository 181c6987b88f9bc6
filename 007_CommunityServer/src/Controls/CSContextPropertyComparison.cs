/*
 * Gives a property comparison the current CSContext as its data source, looked up from the page on
 * first read and cached unless one was assigned.
 */
using System;

namespace CommunityServer.Controls
{
	public class CSContextPropertyComparison : PropertyComparisonBase
	{
		private CommunityServer.Components.CSContext _csContext;

		public override object DataSource
		{
			get
			{
				if (_csContext == null)
					_csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

				return _csContext;
			}
			set
			{
				// Any value that is not a CSContext throws InvalidCastException, and that includes
				// null because `is` fails for null.
				if (value is CommunityServer.Components.CSContext)
					_csContext = (CommunityServer.Components.CSContext)value;
				else
					throw new InvalidCastException("DataSource must be a valid CSContext object");
			}
		}
	}
}
