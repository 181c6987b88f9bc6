// Stands in for Lucene.Net 2.x Lucene.Net.Index (Term, IndexReader, IndexWriter), handing on to Lucene.Net 4.8
// readers and writers over a file-system directory.
extern alias LN48;
using System;
using N = LN48::Lucene.Net;

namespace Lucene.Net.Index
{
	/// <summary>A word of a field.</summary>
	[Serializable]
	public class Term
	{
		private readonly string field;
		private readonly string text;

		public Term(string field, string text)
		{
			this.field = field;
			this.text = text;
		}

		public string Field() { return field; }
		public string Text() { return text; }

		internal N.Index.Term Native { get { return new N.Index.Term(field, text); } }

		public override string ToString() { return field + ":" + text; }
	}

	/// <summary>A point-in-time view of an index.</summary>
	public class IndexReader
	{
		internal readonly N.Index.IndexReader Native;
		private readonly N.Store.Directory directory;

		internal IndexReader(N.Index.IndexReader native, N.Store.Directory directory)
		{
			Native = native;
			this.directory = directory;
		}

		public static IndexReader Open(string path)
		{
			N.Store.Directory dir = N.Store.FSDirectory.Open(path);
			return new IndexReader(N.Index.DirectoryReader.Open(dir), dir);
		}

		/// <summary>One more than the largest document number (deleted documents included).</summary>
		public int MaxDoc() { return Native.MaxDoc; }

		/// <summary>Number of documents that are not deleted.</summary>
		public int NumDocs() { return Native.NumDocs; }

		public Lucene.Net.Documents.Document Document(int n)
		{
			return new Lucene.Net.Documents.Document(Native.Document(n));
		}

		public void Close()
		{
			Native.Dispose();
			if (directory != null)
				directory.Dispose();
		}
	}

	/// <summary>Adds and deletes documents; changes are seen by readers opened after Close.</summary>
	public class IndexWriter
	{
		private readonly N.Store.Directory directory;
		private readonly N.Index.IndexWriter native;
		private readonly N.Index.LogDocMergePolicy mergePolicy = new N.Index.LogDocMergePolicy();

		/// <param name="create">true makes a new empty index, replacing one that is there.</param>
		public IndexWriter(string path, Lucene.Net.Analysis.Analyzer a, bool create)
		{
			directory = N.Store.FSDirectory.Open(path);
			N.Index.IndexWriterConfig config = new N.Index.IndexWriterConfig(N.Util.LuceneVersion.LUCENE_48, a.Native);
			config.OpenMode = create ? N.Index.OpenMode.CREATE : N.Index.OpenMode.APPEND;
			config.MergePolicy = mergePolicy;
			native = new N.Index.IndexWriter(directory, config);
		}

		public void SetMergeFactor(int mergeFactor) { mergePolicy.MergeFactor = mergeFactor; }
		public void SetMaxMergeDocs(int maxMergeDocs) { mergePolicy.MaxMergeDocs = maxMergeDocs; }
		public void SetMaxBufferedDocs(int maxBufferedDocs) { native.Config.MaxBufferedDocs = maxBufferedDocs; }

		public void AddDocument(Lucene.Net.Documents.Document doc) { native.AddDocument(doc.Native); }

		public void DeleteDocuments(Term term) { native.DeleteDocuments(term.Native); }

		/// <summary>Deletes every document the query matches.</summary>
		public void DeleteDocuments(Lucene.Net.Search.Query query) { native.DeleteDocuments(query.Native); }

		/// <summary>Merges the index down to one segment.</summary>
		public void Optimize() { native.ForceMerge(1); }

		public void Close()
		{
			native.Dispose();
			directory.Dispose();
		}
	}
}
