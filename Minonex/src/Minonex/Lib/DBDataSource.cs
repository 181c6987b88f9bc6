using System;
using System.Data;
using Minonex.Lib.DataBase;

namespace Minonex.Lib
{
	/// <summary>
	/// A list source whose rows come from a search of the engine (GetData(search)); the engine may report
	/// the number of all matches in itemCount. The rows are fetched once per source and paged here.
	/// </summary>
	public class DBDataSource : DataSource
	{
		/// <summary>Number of all matching rows as the engine reports it; -1 when the rows are all there is.</summary>
		protected int itemCount = -1;

		private DataView rows;
		private Comparison[] comparisons;

		/// <summary>What the rows must meet (a list's chosen filter); setting it fetches the rows anew.</summary>
		public Comparison[] Comparisons
		{
			get { return comparisons; }
			set
			{
				if (value != comparisons)
					rows = null;
				comparisons = value;
			}
		}

		/// <summary>Drops the rows fetched, so the next request for them asks the engine again (after a change).</summary>
		public void Invalidate()
		{
			rows = null;
		}

		/// <summary>The rows matching the search; a source that searches nothing has none.</summary>
		protected virtual DataView GetData(SearchObject search)
		{
			return new DataTable("Fliplist Data Table").DefaultView;
		}

		protected internal override DataView GetData()
		{
			if (rows == null)
			{
				SearchObject search = new SearchObject();
				if (comparisons != null)
					foreach (Comparison comparison in comparisons)
						search.AddComparison(comparison);
				rows = GetData(search);
			}
			return rows;
		}

		public override int ItemCount
		{
			get
			{
				DataView all = GetData();
				return itemCount >= 0 ? itemCount : all.Count;
			}
		}
	}
}
