using System;
using System.Data;
using System.Web;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib
{
	/// <summary>
	/// Where a list (Fliplist) gets its rows: a source either gives all its rows (GetData) and is paged
	/// here, or serves pages itself (GetPage, ItemCount).
	/// </summary>
	public abstract class DataSource
	{
		/// <summary>Rows per page the list asks for; 0 or less means all rows on one page.</summary>
		protected int m_PageSize;

		/// <summary>The source's raw data (an array of rows) for sources that keep it as given.</summary>
		protected object m_DataSource;

		/// <summary>What went wrong while the source got its data (also left for the page in the session's "errorMessage").</summary>
		public string ErrorMessage;

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		/// <summary>Called by the list before it asks for rows: a source turns its raw data (m_DataSource) into what it serves.</summary>
		public virtual void SetActualDataSource()
		{
		}

		/// <summary>Keeps the message of a failure to get the data, for the page to show.</summary>
		protected void SetErrorMessage(string message, Exception exception)
		{
			ErrorMessage = new ErrorHandler(Severity.ERROR, message, exception).getMessage();
			HttpContext context = HttpContext.Current;
			if (context != null && context.Session != null)
				context.Session["errorMessage"] = ErrorMessage;
		}

		public int PageSize
		{
			get { return m_PageSize; }
			set { m_PageSize = value; }
		}

		/// <summary>All rows of the source. A source that serves pages itself leaves this empty.</summary>
		protected internal virtual DataView GetData()
		{
			return new DataTable("Fliplist Data Table").DefaultView;
		}

		/// <summary>Number of rows of the whole source.</summary>
		public virtual int ItemCount
		{
			get { return GetData().Count; }
		}

		/// <summary>The rows of one page (counted from 0), in the order of the source.</summary>
		public virtual DataView GetPage(int page)
		{
			DataView all = GetData();
			if (filters.Count > 0 || sortBy.Count > 0)
			{
				all.RowFilter = String.Join(" AND ", (string[])filters.ToArray(typeof(string)));
				all.Sort = String.Join(", ", (string[])sortBy.ToArray(typeof(string)));
				all = all.ToTable().DefaultView;
			}
			DataView = all;
			if (m_PageSize <= 0)
				return all;
			DataTable table = all.Table.Clone();
			int start = page * m_PageSize;
			for (int i = start; i < start + m_PageSize && i < all.Count; i++)
				table.ImportRow(all[i].Row);
			return table.DefaultView;
		}

		private System.Collections.ArrayList filters = new System.Collections.ArrayList();
		private System.Collections.ArrayList sortBy = new System.Collections.ArrayList();

		/// <summary>Serves only the rows meeting the comparison (a field equal or not equal to a value); append: besides the filters set before, else instead of them.</summary>
		public void SetFilter(Minonex.Lib.DataBase.Comparison comparison, bool append)
		{
			if (!append)
				filters.Clear();
			string value = comparison.Value is string ? "'" + ((string)comparison.Value).Replace("'", "''") + "'" : Convert.ToString(comparison.Value, System.Globalization.CultureInfo.InvariantCulture);
			if (comparison.Type != Minonex.Lib.DataBase.CompareType.Equals && comparison.Type != Minonex.Lib.DataBase.CompareType.NotEquals)
				throw new NotSupportedException("A list filters by equal or not equal only, not " + comparison.Type);
			filters.Add("[" + comparison.Field + "]" + (comparison.Type == Minonex.Lib.DataBase.CompareType.Equals ? " = " : " <> ") + value);
		}

		/// <summary>Serves the rows sorted by the field; append: after the sort fields set before, else instead of them.</summary>
		public void SetSortBy(string field, bool ascending, bool append)
		{
			if (!append)
				sortBy.Clear();
			sortBy.Add("[" + field + "]" + (ascending ? " ASC" : " DESC"));
		}

		/// <summary>The rows the source served last.</summary>
		public DataView DataView;

		/// <summary>Reads all rows of the source (again) into DataView.</summary>
		public void UpdateData()
		{
			DataView = GetData();
		}

		/// <summary>The page of the item, when the source has only one (a source whose items have no page gives null).</summary>
		public virtual string GetSingleItemViewURL()
		{
			return null;
		}
	}
}
