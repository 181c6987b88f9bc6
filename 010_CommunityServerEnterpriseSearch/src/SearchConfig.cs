/*
 * Reads the CommunityServer/Search configuration section into a SearchConfig and caches it, so
 * Instance returns the cached object until it leaves the cache. On first build it also makes sure
 * the index directory exists and holds an index, writing an empty Lucene index into a directory
 * that has no files. A missing section, a missing path or an analyzer type that cannot be resolved
 * throws. Callers read the settings through the accessor properties, and highlight markup and
 * iFilter extension checks are derived from them.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Enterprise.Search
{
	internal class SearchConfig
	{		

		private static readonly object _syncObj = new object();
		
		internal static SearchConfig Instance()
		{
			SearchConfig searchConfig = CSCache.Get("CommunityServer.Enterprise.Search.Config") as SearchConfig;
		
			if(searchConfig == null)
			{
				searchConfig = new SearchConfig();

				XmlNode config = CSConfiguration.GetConfig().GetConfigSection(@"CommunityServer/Search");
				if(config == null) 
					throw new Exception("Community Server Search Configuration section could not be found");
				
				XmlAttribute atypeAtt = config.Attributes["analyzer"];
				if(atypeAtt!=null)
				{
					// Type.GetType returns null for a name it cannot resolve, hence the explicit
					// throw. The resolved type is also used to create the empty index below.
					searchConfig._analyzerType = Type.GetType(atypeAtt.Value);
					if(searchConfig._analyzerType == null) throw new Exception("Custom Analyzer Type " + atypeAtt.Value + " could not be loaded");
				}
				
				XmlAttribute pathAtt = config.Attributes["path"];
				if(pathAtt == null || Globals.IsNullorEmpty(pathAtt.Value)) throw new Exception("Path not set in Community Server Search Configuration");
				searchConfig.indexPath = pathAtt.Value;
				
				// This runs before the numeric settings are read, so a bad or uncreatable path
				// fails the whole load.
				ValidateCreateDirectory(searchConfig.indexPath , searchConfig.AnalyzerType);
				
				// These assignments always run, so their defaults replace the field initializers.
				// With no "count" attribute, Count is 100, not the field's 50, and MinMergeDocs is
				// 1000, not 100.
				searchConfig.count = ExtractIntFromNodeAttribute(config,"count",100);
				searchConfig.mergeFactor = ExtractIntFromNodeAttribute(config,"mergeFactor",1000);
				searchConfig.maxMergeDocs = ExtractIntFromNodeAttribute(config,"maxMergeDocs",10000);
				searchConfig.minMergeDocs = ExtractIntFromNodeAttribute(config,"minMergeDocs",1000);
				searchConfig.optimizationWaitTime = ExtractIntFromNodeAttribute(config,"optimizationWaitTime",30);
				searchConfig.indexWaitTime = ExtractIntFromNodeAttribute(config,"indexWaitTime",30);

				XmlAttribute whyAti = config.Attributes["why"];
				// Only the exact lowercase "true" turns Why on, so "True" leaves it off. Log works
				// the other way: "false" in any casing turns it off.
				if(whyAti!=null && whyAti.Value == "true") searchConfig._why=true;

				XmlAttribute log=config.Attributes["log"];
				if(log != null && log.Value.ToLower() =="false") searchConfig.log=false;

				XmlAttribute tokens = config.Attributes["tokens"];
				// Enum.Parse ignores case here, accepts a comma-separated list of names combined
				// into one value, and throws on an unknown name.
				if(tokens!=null) searchConfig.tokens= (ConvertTokens) Enum.Parse(typeof(ConvertTokens),tokens.Value,true);

				// Both attribute spellings are read, and when both are present the later
				// "iFilterExtensions" replaces the list. Values are lowercased, stripped of spaces
				// and split on commas, so " PDF, Doc " becomes ["pdf","doc"].
				XmlAttribute iFilterAttribute = config.Attributes["iFilterExtentensions"];
				if(iFilterAttribute != null) 
					searchConfig.iFilterExtensions = new ArrayList(iFilterAttribute.Value.ToLower().Replace(" ",string.Empty).Split(','));

				XmlAttribute indexCmx = config.Attributes["indexComments"];
				// bool.Parse accepts only "true" or "false" in any casing and throws on anything
				// else, which aborts the load.
				if(indexCmx != null) 
					searchConfig.indexComments= bool.Parse(indexCmx.Value);

				XmlAttribute iFilterAtt = config.Attributes["iFilterExtensions"];
				if(iFilterAtt != null)
					searchConfig.iFilterExtensions = new ArrayList(iFilterAtt.Value.ToLower().Replace(" ",string.Empty).Split(','));

				XmlAttribute sataAtt = config.Attributes["SearchAcrossApplicationName"];
				if(sataAtt!=null) searchConfig.searchAcrossApplicationName = bool.Parse(sataAtt.Value);

				XmlAttribute hilightClass = config.Attributes["HighlightClass"];
				if(hilightClass!=null) searchConfig.highlightClass = hilightClass.Value.ToString();

				XmlAttribute hilightBGColor = config.Attributes["HighlightBGColor"];
				if(hilightBGColor!=null) searchConfig.highlightBGColor=hilightBGColor.Value.ToString(); 

				// The finished config is stored under the same key that the lookup above reads.
				CSCache.Max("CommunityServer.Enterprise.Search.Config",searchConfig);
			}

			return searchConfig;
		}

		/// <summary>
		/// A missing or empty attribute gives the default; a non-numeric value throws a
		/// FormatException from int.Parse.
		/// </summary>
		private static int ExtractIntFromNodeAttribute(XmlNode node, string name, int defualtValue)
		{
			XmlAttribute att = node.Attributes[name];
			if(att!=null && !Globals.IsNullorEmpty(att.Value)) 
				return int.Parse(att.Value);
			
			return defualtValue;
		}

		#region Private Vars

		private string indexPath="C:\\searchindex";
		private bool searchAcrossApplicationName=false;
		private bool indexComments = false;
		private int count = 50;
		private string highlightBGColor="Yellow";
		private string highlightClass=string.Empty;
		private int mergeFactor=1000;
		private int maxMergeDocs=10000;
		private int minMergeDocs=100;
		private int optimizationWaitTime = 30;
		private int indexWaitTime = 30;
		private bool log = true;
		private ConvertTokens tokens = ConvertTokens.And | ConvertTokens.Or;
		private bool _why=false;
		private Type _analyzerType= typeof(Lucene.Net.Analysis.Standard.StandardAnalyzer);

		#endregion

		private ArrayList iFilterExtensions = new ArrayList();
		
		private SearchConfig(){}

		#region Public Accessor Properties

		public string IndexPath{get{return this.indexPath;}}
		public Lucene.Net.Search.IndexSearcher IndexSearcher{get{return new Lucene.Net.Search.IndexSearcher(IndexPath);}}
		public bool SearchAcrossApplicationName{get{return this.searchAcrossApplicationName;}}
		public bool IndexComments{get{return this.indexComments;}}
		public int Count{get{return this.count;}}
		public string HighlightBGColor{get{return this.highlightBGColor;}}
		public string HighlightClass{get{return this.highlightClass;}}
		internal int MergeFactor{get{return this.mergeFactor;}}
		internal int MaxMergeDocs{get{return this.maxMergeDocs;}}
		internal int MinMergeDocs{get{return this.minMergeDocs;}}
		internal int OptimizationWaitTime{get{return this.optimizationWaitTime;}}
		internal int IndexWaitTime{get{return this.indexWaitTime;}}
		internal ConvertTokens Tokens{get{return tokens;}}
		internal bool Why{get{return _why;}}
		internal Type AnalyzerType{get{return this._analyzerType;}}
		internal bool Log{get{return this.log;}}

		/// <summary>
		/// Extension filtering is on unless the configured list contains "all".
		/// </summary>
		public virtual bool ValidateIFilterExtensions
		{
			get{return !iFilterExtensions.Contains("all");}
		}

		/// <summary>
		/// The extension is the text after the last dot, so "Report.PDF" gives "pdf". A name
		/// without a dot is compared whole. When "all" is configured, every file passes.
		/// </summary>
		public virtual bool ValidateIFilterFileType(string filename)
		{
			string fn = filename.ToLower();
			string[] split = fn.Split('.');
			string ext = split[split.Length-1];
			return ValidateIFilterExtensions? this.iFilterExtensions.Contains(ext):true;
		}
		
		#endregion Public Accessor Properties

		/// <summary>
		/// A configured CSS class takes priority over the background color. Because
		/// HighlightBGColor defaults to "Yellow", a config without a class gets the style span.
		/// Only the opening tag is returned.
		/// </summary>
		public virtual string HighlightMarkup()
		{
			if(HighlightClass!=string.Empty)
				return string.Format("<span class=\"{0}\">",HighlightClass);
			else if(HighlightBGColor!=string.Empty)
				return string.Format("<span style=\"BACKGROUND-COLOR: {0}\">",HighlightBGColor);
			else
				return "<span>";
		}

		#region init index files
		/// <summary>
		/// A directory that cannot be created is reported with its path. If the directory has no
		/// top-level files, including one just created, an IndexWriter opened with create set to
		/// true writes an empty index and is closed at once, so searchers can open it.
		/// </summary>
		internal static void ValidateCreateDirectory(string path, System.Type atype)
		{
			System.IO.DirectoryInfo dir = new DirectoryInfo(path);
			if(!dir.Exists)
			{ 
				try
				{
					dir.Create();
				}
				catch
				{
					throw new Exception(string.Format("There was an error creating the directory {0}.  Please ensure that the aspnet user (Network Service) has modify permission to the parent folder.",path));	
				}
			}
			
			if(dir.GetFiles().Length==0)
			{
				Lucene.Net.Index.IndexWriter iw = new Lucene.Net.Index.IndexWriter(path,AnalyzerLoader.Analyzer(atype),true);
				iw.Close();
			}
		}
		#endregion

		
	}
}
