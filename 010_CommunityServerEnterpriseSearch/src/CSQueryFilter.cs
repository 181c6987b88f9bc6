/*
 * Turns the criteria of an ESearch into one Lucene BooleanQuery and uses it as a Filter, so that
 * searches only see documents the query matches. The constructor builds the query once. Each call
 * to Bits runs that query over the given index reader and marks every matching document in a
 * BitArray. Within each criterion any value matches, but each criterion that is present is
 * required.
 */
using System;
using System.Collections;
using Lucene.Net.Search;
using Lucene.Net.Index;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using CommunityServer.EnterpriseSearch.Components;
using CommunityServer.Components;

namespace CommunityServer.Enterprise.Search
{
	/// <summary>
	/// CS Query Filter puts all built queries within a filter that is applied within the context of the index.
	/// </summary>
	internal class CSQueryFilter : Filter
	{
		/// <summary>
		/// Built once in the constructor and reused by every Bits call.
		/// </summary>
		private BooleanQuery query;

		public CSQueryFilter(ESearch es)
		{
			this.query = ProcessFilterQuery(es);
		}

		internal static BooleanQuery ProcessFilterQuery(ESearch esearch)
		{
			BooleanQuery fq = new BooleanQuery();

			// Roles should be applied, otherwise posts hidden to content will appear in the 
			// list of unread posts, new posts etc
			if (esearch.Roles != null && esearch.Roles.Length > 0)
			{
				// A document passes if it carries any one of the roles; an empty or null role list
				// adds no role restriction at all.
				BooleanQuery bRoles = new BooleanQuery();

				foreach (string role in esearch.Roles)
					bRoles.Add(RoleQuery(role), BooleanClause.Occur.SHOULD);

				fq.Add(bRoles, BooleanClause.Occur.MUST);
			}

			if (esearch.Query.ApplicationTypes != null && esearch.Query.ApplicationTypes.Length > 0)
			{
				BooleanQuery bApps = new BooleanQuery();

				foreach (ApplicationType at in esearch.Query.ApplicationTypes)
				{
					// The enum name is the indexed term, so ApplicationType.Wiki matches the text
					// "Wiki".
					Term term = new Term(Fields.ApplicationType, at.ToString());
					bApps.Add(new TermQuery(term), BooleanClause.Occur.SHOULD);
				}

				fq.Add(bApps, BooleanClause.Occur.MUST);
			}

			if (esearch.Query.HasDate)
			{
				// Both dates are cut to day resolution and the range is inclusive, so posts from
				// any time on the start or end day fall inside it.
				Term t1 = new Term(Fields.PostDate, DateTools.DateToString(esearch.Query.StartDate, DateTools.Resolution.DAY));
				Term t2 = new Term(Fields.PostDate, DateTools.DateToString(esearch.Query.EndDate, DateTools.Resolution.DAY));
				RangeQuery rq = new RangeQuery(t1, t2, true);

				fq.Add(rq, BooleanClause.Occur.MUST);
			}

			// filter groups to a db supplied set
			AddIdList(esearch.Query.GroupsToSearch, Fields.GroupID, fq);
			// filter sections to a db supplied set
			AddIdList(esearch.Query.SectionsToSearch, Fields.SectionID, fq);
			// filter by users
			AddIdList(esearch.Query.UsersToSearch, Fields.AuthorID, fq);

			// setup for a wiki search
			if (esearch.Query.WikisToSearch != null && esearch.Query.WikisToSearch.Length > 0)
			{
				AddIdList(esearch.Query.WikisToSearch, Fields.SectionID, fq);
				Term t = new Term(Fields.ApplicationType, ApplicationType.Wiki.ToString());
				fq.Add(new TermQuery(t), BooleanClause.Occur.SHOULD);
			}

			// setup tag searching
			if (esearch.Query.Tags != null && esearch.Query.Tags.Length > 0)
			{
				BooleanQuery tagQuery = new BooleanQuery();

				foreach (string tag in esearch.Query.Tags)
				{
					// Tags are lowercased before matching; with LogicallyOrTags false every tag is
					// required, otherwise any one tag is enough.
					Term tagTerm = new Term(Fields.TagKeyword,tag.ToLower());
					
					//allow for logical OR searching
					if(!esearch.Query.LogicallyOrTags)
						tagQuery.Add(new TermQuery(tagTerm), BooleanClause.Occur.MUST);
					else
						tagQuery.Add(new TermQuery(tagTerm), BooleanClause.Occur.SHOULD);

				}

				fq.Add(tagQuery, BooleanClause.Occur.MUST);
			}

			// setup hub searching
			BooleanQuery hubQuery = new BooleanQuery();

			// The hub clause is always required, and HubSectionID is always one of its options:
			// with HubSectionID 5 and HubIds {7}, a document must have hub section 5 or 7.
			hubQuery.Add(HubQuery(esearch.Query.HubSectionID), BooleanClause.Occur.SHOULD);

			if(esearch.HubIds != null)
			{
				foreach (int hubId in esearch.HubIds)
					hubQuery.Add(HubQuery(hubId), BooleanClause.Occur.SHOULD);
			}
			fq.Add(hubQuery, BooleanClause.Occur.MUST);
			

			return fq;
		}

		/// <summary>
		/// A null or empty id array adds nothing, so that field is left unrestricted; otherwise a
		/// document must match one of the ids.
		/// </summary>
		private static void AddIdList(int[] ids, string field, BooleanQuery bq)
		{
			if (ids != null && ids.Length > 0)
			{
				BooleanQuery bidQuery = new BooleanQuery();

				foreach (int id in ids)
				{
					Term Term = new Term(field, id.ToString());
					bidQuery.Add(new TermQuery(Term), BooleanClause.Occur.SHOULD);
				}

				bq.Add(bidQuery, BooleanClause.Occur.MUST);
			}
		}

		private static TermQuery RoleQuery(string role)
		{		
			Term roleTerm = new Term(Fields.Role, role);

			
			return new TermQuery(roleTerm);
		}

		/// <summary>
		/// Any content inside a certain site is seen as "hubbed" content.
		/// </summary>
		private static TermQuery HubQuery(int hubId)
		{
			Term term = new Term(Fields.HubSectionID, hubId.ToString());


			return new TermQuery(term);
		}

		public override BitArray Bits(Lucene.Net.Index.IndexReader reader)
		{
			// The bit count is MaxDoc rounded up to a multiple of 64: MaxDoc 130 gives 3 × 64 =
			// 192 bits, while 128 stays 128.
			BitArray bits = new BitArray((reader.MaxDoc() % 64 == 0 ? reader.MaxDoc() / 64 : reader.MaxDoc() / 64 + 1) * 64);

			IndexSearcher searcher = null;

			try
			{
				searcher = new IndexSearcher(reader);

				// The collector writes straight into bits, which is returned once the searcher is
				// closed.
				searcher.Search(query, new AnonymousClassHitCollector(bits));
			}
			finally
			{
				if (searcher != null)
					searcher.Close();
			}

			return bits;
		}
		class AnonymousClassHitCollector : HitCollector
		{
			public AnonymousClassHitCollector(BitArray bits)
			{
				InitBlock(bits);
			}
			private void InitBlock(BitArray bits)
			{
				this.bits = bits;
			}
			private BitArray bits;

			public override void Collect(int doc, float score)
			{
				// The score is ignored; only the document number is recorded as passing the
				// filter.
				bits.Set(doc, true);
			}
		}

	}
}
