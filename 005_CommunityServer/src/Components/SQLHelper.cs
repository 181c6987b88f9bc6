using System;
using System.Data.SqlTypes;

namespace CommunityServer.Components
{
	/// <summary>
	/// Keeps values that go to SQL Server (as parameters or in generated SQL text) within what the
	/// database takes.
	/// </summary>
	public static class SQLHelper
	{
		/// <summary>
		/// A page size or count the paging procedures can add to a row index without overflowing
		/// SQL's int: "no paging" (Int32.MaxValue) becomes half of it.
		/// </summary>
		public static int GetSafeSqlInt(int value)
		{
			return Math.Min(value, int.MaxValue / 2);
		}

		/// <summary>
		/// The date within SQL Server's datetime range (1753 to 9999).
		/// </summary>
		public static DateTime GetSafeSqlDateTime(DateTime date)
		{
			if (date < SqlDateTime.MinValue.Value)
				return SqlDateTime.MinValue.Value;
			if (date > SqlDateTime.MaxValue.Value)
				return SqlDateTime.MaxValue.Value;
			return date;
		}

		/// <summary>
		/// The date as a literal SQL Server reads the same under every language setting.
		/// </summary>
		public static string GetSafeSqlDateTimeFormat(DateTime date)
		{
			return date.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
