// Stands in for Lucene.Net 2.x Lucene.Net.Analysis / Lucene.Net.Analysis.Standard (Analyzer, StandardAnalyzer),
// handing on to the analyzers of Lucene.Net 4.8.
extern alias LN48;
using N = LN48::Lucene.Net;

namespace Lucene.Net.Analysis
{
	/// <summary>Turns text into index terms; each one hands on to a Lucene.Net 4.8 analyzer.</summary>
	public abstract class Analyzer
	{
		internal abstract N.Analysis.Analyzer Native { get; }
	}
}

namespace Lucene.Net.Analysis.Standard
{
	/// <summary>The standard grammar tokenizer, lower-casing and English stop words.</summary>
	public class StandardAnalyzer : Lucene.Net.Analysis.Analyzer
	{
		private readonly N.Analysis.Analyzer native = new N.Analysis.Standard.StandardAnalyzer(N.Util.LuceneVersion.LUCENE_48);

		internal override N.Analysis.Analyzer Native { get { return native; } }
	}
}
