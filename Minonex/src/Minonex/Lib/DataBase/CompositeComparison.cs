namespace Minonex.Lib.DataBase
{
	/// <summary>How a comparison of a search matches its field against the value.</summary>
	public enum CompareType
	{
		Equals,
		NotEquals,
		Greater,
		GE,
		Ge = GE,
		Le,
		LIKE,
		/// <summary>The field holds the value anywhere in it (LIKE %value%).</summary>
		KeyMatch,
		GreaterThanEqualOrNull,
		LessThanEqualOrNull
	}

	/// <summary>
	/// A group of comparisons that stands as one condition of a search: all must hold, or, with
	/// disjunction set, any one of them.
	/// </summary>
	public class CompositeComparison : Comparison
	{
		public enum ComparisonType { AND, OR }

		public Comparison[] comparisons;
		public bool disjunction;
		public bool nested = true;

		public CompositeComparison() {}

		public CompositeComparison(params Comparison[] comparisons)
		{
			this.comparisons = comparisons;
		}

		public CompositeComparison(Comparison[] comparisons, ComparisonType type)
		{
			this.comparisons = comparisons;
			disjunction = type == ComparisonType.OR;
		}
	}
}
