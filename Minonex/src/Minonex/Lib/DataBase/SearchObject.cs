using System.Collections;
using System.Xml.Serialization;

namespace Minonex.Lib.DataBase
{
	/// <summary>
	/// A search sent to the engine: a list of field/value comparisons that must all hold.
	/// </summary>
	public class SearchObject
	{
		[XmlArrayItem(typeof(Comparison))]
		[XmlArrayItem(typeof(CompositeComparison))]
		public ArrayList Comparisons = new ArrayList();
		/// <summary>At most this many results (0: all), in the order of the SearchOrder items of OrderBy.</summary>
		public int Limit;
		[XmlArrayItem(typeof(SearchOrder))]
		public ArrayList OrderBy = new ArrayList();

		public void AddComparison(Comparison comparison)
		{
			Comparisons.Add(comparison);
		}

		public void AddComparison(string field, object value)
		{
			AddComparison(new Comparison(field, value));
		}
	}

	/// <summary>Sorts the results of a search by the named field, ascending or descending.</summary>
	public class SearchOrder
	{
		public string Field;
		public bool Ascending;

		public SearchOrder() {}

		public SearchOrder(string field, bool ascending)
		{
			Field = field;
			Ascending = ascending;
		}
	}

	/// <summary>One condition of a search: the named field compared (by default: equal) with the value.</summary>
	public class Comparison
	{
		public string Field;
		public CompareType Type = CompareType.Equals;
		public object Value;

		public Comparison() {}

		public Comparison(string field, object value)
		{
			Field = field;
			Value = value;
		}

		public Comparison(string field, CompareType type, object value)
		{
			Field = field;
			Type = type;
			Value = value;
		}
	}
}
