// Stands in for Lucene.Net 2.x Lucene.Net.QueryParsers (QueryParser, MultiFieldQueryParser, ParseException),
// handing on to the classic query parser of Lucene.Net 4.8.
extern alias LN48;
using System;
using Lucene.Net.Search;
using N = LN48::Lucene.Net;

namespace Lucene.Net.QueryParsers
{
	/// <summary>Parses the query syntax (words, "phrases", +must, -not, AND/OR/NOT, field:word) into a query.</summary>
	public class QueryParser
	{
		public enum Operator { OR, AND }

		private readonly N.QueryParsers.Classic.QueryParser native;

		public QueryParser(string field, Lucene.Net.Analysis.Analyzer a)
			: this(new N.QueryParsers.Classic.QueryParser(N.Util.LuceneVersion.LUCENE_48, field, a.Native)) { }

		internal QueryParser(N.QueryParsers.Classic.QueryParser native) { this.native = native; }

		/// <summary>How words with no operator between them are joined (OR unless set).</summary>
		public void SetDefaultOperator(Operator op)
		{
			native.DefaultOperator = op == Operator.AND ? N.QueryParsers.Classic.Operator.AND : N.QueryParsers.Classic.Operator.OR;
		}

		public Query Parse(string query)
		{
			try
			{
				return new NativeQuery(native.Parse(query));
			}
			catch (N.QueryParsers.Classic.ParseException e)
			{
				throw new ParseException(e.Message);
			}
		}

		/// <summary>Puts a backslash before each character of the query syntax.</summary>
		public static string Escape(string s)
		{
			return N.QueryParsers.Classic.QueryParserBase.Escape(s);
		}
	}

	/// <summary>Each word is looked for in every one of the fields.</summary>
	public class MultiFieldQueryParser : QueryParser
	{
		public MultiFieldQueryParser(string[] fields, Lucene.Net.Analysis.Analyzer a)
			: base(new N.QueryParsers.Classic.MultiFieldQueryParser(N.Util.LuceneVersion.LUCENE_48, fields, a.Native)) { }
	}

	public class ParseException : Exception
	{
		public ParseException(string message) : base(message) { }
	}
}
