using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Lucene.Net.Search.Similar;

using CommunityServer.Components;
using CommunityServer.EnterpriseSearch.Components;

namespace CommunityServer.Enterprise.Search
{
	/// <summary>
	/// Searches and writes the index at the configured path for one site: every document carries
	/// its site's SettingsID, and only that site's documents are found or deleted. Writers take
	/// turns within the process.
	/// </summary>
	internal class IndexManager
	{
		private static readonly object writeLock = new object();
		private static readonly string[] searchFields = new string[] { Fields.Title, Fields.Body, Fields.Tag, Fields.AttachmentText };

		private readonly int settingsID;
		private readonly SearchConfig config = SearchConfig.Instance();

		public IndexManager(int settingsID)
		{
			this.settingsID = settingsID;
		}

		public ESSearchResultSet Seach(ESearch es)
		{
			DateTime start = DateTime.Now;
			IndexSearcher searcher = config.IndexSearcher;
			try
			{
				return Find(searcher, ParseQuery(es.Query.QueryText), es, start);
			}
			finally
			{
				searcher.Close();
			}
		}

		/// <summary>
		/// Posts sharing the telling words of the title and body of document ESId, the document
		/// itself left out.
		/// </summary>
		public ESSearchResultSet PostLikeThis(int ESId, ESearch es)
		{
			DateTime start = DateTime.Now;
			IndexSearcher searcher = config.IndexSearcher;
			try
			{
				MoreLikeThis mlt = new MoreLikeThis(searcher.GetIndexReader());
				mlt.SetAnalyzer(AnalyzerLoader.Analyzer());
				mlt.SetFieldNames(new string[] { Fields.Title, Fields.Body });
				mlt.SetMinTermFreq(1);
				mlt.SetMinDocFreq(1);

				BooleanQuery query = new BooleanQuery();
				query.Add(mlt.Like(ESId), BooleanClause.Occur.MUST);
				query.Add(new TermQuery(new Term(Fields.ApplicationContentID, searcher.Doc(ESId).Get(Fields.ApplicationContentID))), BooleanClause.Occur.MUST_NOT);
				return Find(searcher, query, es, start);
			}
			finally
			{
				searcher.Close();
			}
		}

		public int TotalDocuments()
		{
			IndexSearcher searcher = config.IndexSearcher;
			try
			{
				return searcher.Search(SiteQuery(), null, null).Length();
			}
			finally
			{
				searcher.Close();
			}
		}

		/// <summary>
		/// Adds the task's documents, each replacing the site's earlier document of the same
		/// content, then marks the task's content indexed.
		/// </summary>
		public void Insert(IndexTask task, bool optimize)
		{
			DocumentCollection docs = task.GetDocuments();
			if (docs.Count > 0)
			{
				lock (writeLock)
				{
					IndexWriter writer = OpenWriter();
					try
					{
						foreach (Document doc in docs)
						{
							writer.DeleteDocuments(SiteQuery(new Term(Fields.ApplicationContentID, doc.Get(Fields.ApplicationContentID))));
							writer.AddDocument(doc);
						}
					}
					finally
					{
						writer.Close();
					}
				}
			}
			task.ResetIndexStatus();

			if (optimize)
				Optimize();
		}

		/// <summary>
		/// Deletes the content queued for removal (deleted and changed posts, see SearchModule)
		/// and merges the index into one segment.
		/// </summary>
		public void Optimize()
		{
			Collection<IndexedContent> removed = SQLData.GetPostsToRemove(settingsID);
			lock (writeLock)
			{
				IndexWriter writer = OpenWriter();
				try
				{
					foreach (IndexedContent content in removed)
						writer.DeleteDocuments(SiteQuery(new Term(Fields.ApplicationContentID, content.ApplicationType + content.ContentId)));
					writer.Optimize();
				}
				finally
				{
					writer.Close();
				}
			}
			foreach (IndexedContent content in removed)
				SQLData.Dequeue(new IndexedContent(content.ContentId, content.ApplicationType, settingsID));
		}

		public void DeleteSection(int sectionID)
		{
			Delete(SiteQuery(new Term(Fields.SectionID, sectionID.ToString())));
		}

		public void DeleteRole(string role)
		{
			Delete(SiteQuery(new Term(Fields.Role, role)));
		}

		public void DeleteThread(int threadID)
		{
			Delete(SiteQuery(new Term(Fields.ThreadID, threadID.ToString())));
		}

		/// <summary>
		/// The replies to the post; the post itself (its own parent when it starts a thread) stays.
		/// </summary>
		public void DeleteChildPosts(int parentID)
		{
			BooleanQuery query = SiteQuery(new Term(Fields.ParentID, parentID.ToString()));
			query.Add(new TermQuery(new Term(Fields.PostID, parentID.ToString())), BooleanClause.Occur.MUST_NOT);
			Delete(query);
		}

		private void Delete(Query query)
		{
			lock (writeLock)
			{
				IndexWriter writer = OpenWriter();
				try
				{
					writer.DeleteDocuments(query);
				}
				finally
				{
					writer.Close();
				}
			}
		}

		private IndexWriter OpenWriter()
		{
			IndexWriter writer = new IndexWriter(config.IndexPath, AnalyzerLoader.Analyzer(), false);
			writer.SetMergeFactor(config.MergeFactor);
			writer.SetMaxMergeDocs(config.MaxMergeDocs);
			writer.SetMaxBufferedDocs(config.MinMergeDocs);
			return writer;
		}

		/// <summary>
		/// The site's documents that have the given terms.
		/// </summary>
		private BooleanQuery SiteQuery(params Term[] terms)
		{
			BooleanQuery query = new BooleanQuery();
			query.Add(new TermQuery(new Term(Fields.SettingsID, settingsID.ToString())), BooleanClause.Occur.MUST);
			foreach (Term term in terms)
				query.Add(new TermQuery(term), BooleanClause.Occur.MUST);
			return query;
		}

		/// <summary>
		/// The words are looked for in titles, bodies, tags and attachments; all of them must be
		/// there unless joined by OR. No text finds everything the filter lets through. Text the
		/// query syntax can't read is taken word for word.
		/// </summary>
		private Query ParseQuery(string text)
		{
			if (Globals.IsNullorEmpty(text) || text.Trim().Length == 0)
				return new MatchAllDocsQuery();

			if ((config.Tokens & ConvertTokens.And) == ConvertTokens.And)
				text = Regex.Replace(text, @"\band\b", "AND", RegexOptions.IgnoreCase);
			if ((config.Tokens & ConvertTokens.Or) == ConvertTokens.Or)
				text = Regex.Replace(text, @"\bor\b", "OR", RegexOptions.IgnoreCase);

			QueryParser parser = new MultiFieldQueryParser(searchFields, AnalyzerLoader.Analyzer());
			parser.SetDefaultOperator(QueryParser.Operator.AND);
			try
			{
				return parser.Parse(text);
			}
			catch (ParseException)
			{
				return parser.Parse(QueryParser.Escape(text));
			}
		}

		/// <summary>
		/// The page of the query's hits among the site's documents that CSQueryFilter lets through
		/// (roles, applications, dates, groups, sections, users, tags, hubs).
		/// </summary>
		private ESSearchResultSet Find(IndexSearcher searcher, Query text, ESearch es, DateTime start)
		{
			BooleanQuery query = SiteQuery();
			query.Add(text, BooleanClause.Occur.MUST);
			Hits hits = searcher.Search(query, new CSQueryFilter(es), GetSort(es.Query.SortBy));

			ESSearchResultSet results = new ESSearchResultSet();
			int pageSize = es.Query.PageSize > 0 ? es.Query.PageSize : config.Count;
			for (int i = es.Query.PageIndex * pageSize; i < hits.Length() && results.Posts.Count < pageSize; i++)
			{
				ESIndexPost post = SearchableDocument.ConvertToIndexPost(hits.Doc(i), hits.Id(i));
				post.BestMatch = BestMatch(post.Body, es.Query.QueryText, es.Query.BestMatchSize);
				results.Posts.Add(post);
			}
			results.TotalRecords = hits.Length();
			results.SearchDuration = (DateTime.Now - start).TotalSeconds;
			return results;
		}

		private static Sort GetSort(SearchSort sortBy)
		{
			switch (sortBy)
			{
				case SearchSort.DateAscending:
					return new Sort(new SortField(Fields.PostDate, SortField.STRING, false));
				case SearchSort.DateDescending:
					return new Sort(new SortField(Fields.PostDate, SortField.STRING, true));
				case SearchSort.Index:
					return Sort.INDEXORDER;
				default:
					return null;
			}
		}

		private static readonly Regex tags = new Regex("<[^>]+>", RegexOptions.Compiled);
		private static readonly Regex spaces = new Regex(@"\s+", RegexOptions.Compiled);

		/// <summary>
		/// At most size characters of the body's text, from a little before the first word of the
		/// query found in it, with the query's words marked by the highlight markup.
		/// </summary>
		private string BestMatch(string body, string text, int size)
		{
			string plain = spaces.Replace(tags.Replace(body == null ? string.Empty : body, " "), " ").Trim();
			Regex words = null;
			if (!Globals.IsNullorEmpty(text))
			{
				string[] parts = Regex.Replace(text, @"\b(AND|OR|NOT)\b|\W+", " ").Trim().Split(' ');
				if (parts[0].Length > 0)
					words = new Regex(@"\b(" + string.Join("|", parts) + @")\w*", RegexOptions.IgnoreCase);
			}

			int begin = 0;
			Match first = words == null ? null : words.Match(plain);
			if (first != null && first.Success)
				begin = Math.Max(0, Math.Min(first.Index - size / 4, plain.Length - size));
			string piece = plain.Substring(begin, Math.Min(size, plain.Length - begin));
			return words == null ? piece : words.Replace(piece, config.HighlightMarkup() + "$0</span>");
		}
	}
}
