// Stands in for Lucene.Net 2.x Lucene.Net.Search (queries, Filter.Bits, HitCollector, IndexSearcher, Hits, Sort)
// and the contrib Lucene.Net.Search.Similar.MoreLikeThis, handing on to Lucene.Net 4.8 searching.
extern alias LN48;
using System;
using System.Collections;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using N = LN48::Lucene.Net;

namespace Lucene.Net.Search
{
	public abstract class Query
	{
		internal abstract N.Search.Query Native { get; }

		public override string ToString() { return Native.ToString(); }
	}

	/// <summary>Any query of Lucene.Net 4.8, as parsers and MoreLikeThis give them.</summary>
	internal sealed class NativeQuery : Query
	{
		private readonly N.Search.Query native;
		internal NativeQuery(N.Search.Query native) { this.native = native; }
		internal override N.Search.Query Native { get { return native; } }
	}

	public class TermQuery : Query
	{
		private readonly N.Search.Query native;
		public TermQuery(Term t) { native = new N.Search.TermQuery(t.Native); }
		internal override N.Search.Query Native { get { return native; } }
	}

	/// <summary>Documents whose term of the field lies between the two terms' texts.</summary>
	public class RangeQuery : Query
	{
		private readonly N.Search.Query native;
		public RangeQuery(Term lowerTerm, Term upperTerm, bool inclusive)
		{
			native = N.Search.TermRangeQuery.NewStringRange(lowerTerm.Field(), lowerTerm.Text(), upperTerm.Text(), inclusive, inclusive);
		}
		internal override N.Search.Query Native { get { return native; } }
	}

	public class MatchAllDocsQuery : Query
	{
		private readonly N.Search.Query native = new N.Search.MatchAllDocsQuery();
		internal override N.Search.Query Native { get { return native; } }
	}

	public class BooleanClause
	{
		public enum Occur { MUST, SHOULD, MUST_NOT }
	}

	public class BooleanQuery : Query
	{
		private readonly N.Search.BooleanQuery native = new N.Search.BooleanQuery();

		public void Add(Query query, BooleanClause.Occur occur)
		{
			native.Add(query.Native, occur == BooleanClause.Occur.MUST ? N.Search.Occur.MUST
				: occur == BooleanClause.Occur.SHOULD ? N.Search.Occur.SHOULD : N.Search.Occur.MUST_NOT);
		}

		internal override N.Search.Query Native { get { return native; } }
	}

	/// <summary>
	/// Limits a search to the documents whose bits are set. Bits is asked once per reader, with document
	/// numbers of the whole index.
	/// </summary>
	public abstract class Filter
	{
		public abstract BitArray Bits(IndexReader reader);

		internal N.Search.Filter Native { get { return new BitsFilter(this); } }

		private sealed class BitsFilter : N.Search.Filter
		{
			private readonly Filter filter;
			private object reader;
			private BitArray bits;

			public BitsFilter(Filter filter) { this.filter = filter; }

			public override N.Search.DocIdSet GetDocIdSet(N.Index.AtomicReaderContext context, N.Util.IBits acceptDocs)
			{
				N.Index.IndexReader top = N.Index.ReaderUtil.GetTopLevelContext(context).Reader;
				lock (this)
				{
					if (reader != top)
					{
						bits = filter.Bits(new IndexReader(top, null));
						reader = top;
					}
				}
				int max = context.Reader.MaxDoc;
				N.Util.FixedBitSet set = new N.Util.FixedBitSet(max);
				for (int i = 0; i < max; i++)
					if (context.DocBase + i < bits.Length && bits[context.DocBase + i])
						set.Set(i);
				return N.Search.BitsFilteredDocIdSet.Wrap(set, acceptDocs);
			}
		}
	}

	/// <summary>Called once for each matching document, with its number in the whole index.</summary>
	public abstract class HitCollector
	{
		public abstract void Collect(int doc, float score);

		internal sealed class Adapter : N.Search.ICollector
		{
			private readonly HitCollector collector;
			private N.Search.Scorer scorer;
			private int docBase;

			public Adapter(HitCollector collector) { this.collector = collector; }

			public void SetScorer(N.Search.Scorer scorer) { this.scorer = scorer; }
			public void Collect(int doc) { collector.Collect(docBase + doc, scorer.GetScore()); }
			public void SetNextReader(N.Index.AtomicReaderContext context) { docBase = context.DocBase; }
			public bool AcceptsDocsOutOfOrder { get { return true; } }
		}
	}

	public class SortField
	{
		public const int STRING = 3;
		internal readonly N.Search.SortField Native;

		/// <param name="type">STRING: the field's terms compared as text.</param>
		public SortField(string field, int type, bool reverse)
		{
			if (type != STRING)
				throw new ArgumentException("Sort type " + type + " is not supported", "type");
			Native = new N.Search.SortField(field, N.Search.SortFieldType.STRING, reverse);
		}
	}

	public class Sort
	{
		public static readonly Sort RELEVANCE = new Sort(N.Search.Sort.RELEVANCE);
		public static readonly Sort INDEXORDER = new Sort(N.Search.Sort.INDEXORDER);
		internal readonly N.Search.Sort Native;

		public Sort(SortField field) { Native = new N.Search.Sort(field.Native); }
		private Sort(N.Search.Sort native) { Native = native; }
	}

	/// <summary>Ranked hits of a search; more are fetched when a later one is asked for.</summary>
	public sealed class Hits
	{
		private readonly N.Search.IndexSearcher searcher;
		private readonly N.Search.Query query;
		private readonly N.Search.Filter filter;
		private readonly Sort sort;
		private N.Search.TopDocs top;

		internal Hits(N.Search.IndexSearcher searcher, Query query, Filter filter, Sort sort)
		{
			this.searcher = searcher;
			this.query = query.Native;
			this.filter = filter == null ? null : filter.Native;
			this.sort = sort;
			Fetch(50);
		}

		private void Fetch(int n)
		{
			top = sort == null ? searcher.Search(query, filter, n) : searcher.Search(query, filter, n, sort.Native);
		}

		private N.Search.ScoreDoc Hit(int n)
		{
			if (n < 0 || n >= top.TotalHits)
				throw new IndexOutOfRangeException("Not a valid hit number: " + n);
			if (n >= top.ScoreDocs.Length)
				Fetch(Math.Max(n + 1, top.ScoreDocs.Length * 2));
			return top.ScoreDocs[n];
		}

		public int Length() { return top.TotalHits; }
		public Document Doc(int n) { return new Document(searcher.Doc(Hit(n).Doc)); }
		public float Score(int n) { return Hit(n).Score; }
		public int Id(int n) { return Hit(n).Doc; }
	}

	public class IndexSearcher
	{
		private readonly IndexReader reader;
		private readonly bool closeReader;
		private readonly N.Search.IndexSearcher native;

		/// <summary>Opens the index at path; Close closes it.</summary>
		public IndexSearcher(string path) : this(IndexReader.Open(path), true) { }

		/// <summary>Searches an open reader; Close leaves it open.</summary>
		public IndexSearcher(IndexReader reader) : this(reader, false) { }

		private IndexSearcher(IndexReader reader, bool closeReader)
		{
			this.reader = reader;
			this.closeReader = closeReader;
			native = new N.Search.IndexSearcher(reader.Native);
		}

		public IndexReader GetIndexReader() { return reader; }

		public void Search(Query query, HitCollector results)
		{
			native.Search(query.Native, new HitCollector.Adapter(results));
		}

		/// <param name="filter">null for none</param>
		/// <param name="sort">null for relevance</param>
		public Hits Search(Query query, Filter filter, Sort sort)
		{
			return new Hits(native, query, filter, sort);
		}

		public Document Doc(int i) { return new Document(native.Doc(i)); }

		public void Close()
		{
			if (closeReader)
				reader.Close();
		}
	}
}

namespace Lucene.Net.Search.Similar
{
	/// <summary>Builds a query of the most telling terms of a document, to find others like it.</summary>
	public class MoreLikeThis
	{
		private readonly N.Queries.Mlt.MoreLikeThis native;

		public MoreLikeThis(IndexReader ir) { native = new N.Queries.Mlt.MoreLikeThis(ir.Native); }

		public void SetAnalyzer(Lucene.Net.Analysis.Analyzer analyzer) { native.Analyzer = analyzer.Native; }
		public void SetFieldNames(string[] fieldNames) { native.FieldNames = fieldNames; }
		public void SetMinTermFreq(int minTermFreq) { native.MinTermFreq = minTermFreq; }
		public void SetMinDocFreq(int minDocFreq) { native.MinDocFreq = minDocFreq; }

		public Query Like(int docNum) { return new NativeQuery(native.Like(docNum)); }
	}
}
