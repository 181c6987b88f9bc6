using System;
using System.Reflection;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;

namespace CommunityServer.Enterprise.Search
{
	/// <summary>
	/// Responsible for creating an analyzer for use with lucene.  Other possiblities would be to subclass searchable documents and 
	/// return instances of that type.
	/// </summary>
	internal class AnalyzerLoader
	{
		private AnalyzerLoader()
		{
		}

			
		private static readonly System.Type AnalyzerType=typeof(Lucene.Net.Analysis.Standard.StandardAnalyzer);

		public static Lucene.Net.Analysis.Analyzer Analyzer()
		{
			return Analyzer(SearchConfig.Instance().AnalyzerType);	
		}

		/// <summary>
		/// Cached once for the first custom type; a later call with another custom type still uses
		/// this constructor.
		/// </summary>
		private static System.Reflection.ConstructorInfo ci =null;
		public static Lucene.Net.Analysis.Analyzer Analyzer(System.Type atype)
		{
			// The standard analyzer is built directly, without reflection, and never touches the
			// cached constructor.
			if(atype==AnalyzerType) return new StandardAnalyzer();

			if(ci==null) // Don't worry about concurrency too much.
			{
				ci = atype.GetConstructor(new Type[]{});
				// The custom analyzer needs a public parameterless constructor.
				if(ci == null)
					throw new Exception("Custom Analyzer Type could not be loaded");
			}

			return ci.Invoke(null) as Lucene.Net.Analysis.Analyzer;
		}
	}
}
