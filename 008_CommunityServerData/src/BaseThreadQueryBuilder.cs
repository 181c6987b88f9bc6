using System;
using System.Collections.Generic;
using System.Text;
using CommunityServer.Components;

namespace CommunityServer.Data
{
	/// <summary>
	/// Builds the text of a thread query: a select of the PostIDs that match a ThreadQuery, which the
	/// data providers hand to cs_shared_Threads_GetThreadSet as @sqlPopulate (and, built as a count
	/// query without the sort, as @sqlPopulateCount). P is cs_Posts, S cs_Sections, T cs_Threads
	/// and PC the post categories (outer-joined for UncategorizedOnly). The sections the user may
	/// see come from FilterByUserPermission, as section IDs or as Section objects (TSection), and
	/// go to SQL Server as an XML list like SectionQueryBuilder's.
	/// </summary>
	public abstract class BaseThreadQueryBuilder<TSection>
	{
		private ThreadQuery query;
		protected string databaseOwner;
		protected StringBuilder sb;
		protected bool shouldBuildCountQuery;

		protected BaseThreadQueryBuilder(ThreadQuery query, string databaseOwner)
		{
			this.query = query;
			this.databaseOwner = databaseOwner;
			sb = new StringBuilder();
		}

		public string BuildQuery()
		{
			sb.Append("SET Transaction Isolation Level Read UNCOMMITTED\n");

			// With permissions applied, a given section is checked like any other; without one,
			// every section the user may see is listed.
			List<TSection> sections = null;
			if (!query.IgnorePermissions)
			{
				if (query.SectionID > 0)
					sections = FilterByUserPermission(new List<TSection>(new TSection[] { SectionOf(query.SectionID) }));
				else
					sections = FilterByUserPermission();
				ApplySqlXmlSetupSql(sections);
			}

			sb.Append("select ");
			if (query.FirstPageOnly && !shouldBuildCountQuery)
				sb.AppendFormat("top {0} ", query.PageSize);
			sb.AppendFormat("P.PostID from {0}.cs_Posts P join {0}.cs_Sections S on S.SectionID = P.SectionID ", databaseOwner);

			AddAditionalTables();

			if (query.UncategorizedOnly)
				sb.AppendFormat(" left join {0}.cs_Posts_InCategories PC on PC.PostID = P.PostID ", databaseOwner);

			sb.AppendFormat(" where S.SettingsID = {0} ", ProviderHelper.Instance().GetSettingsID());

			if (sections != null)
				sb.Append(" and P.SectionID in ( select sx.SectionID from @sectionIDs sx ) ");
			else if (query.SectionID > 0)
				sb.AppendFormat(" and P.SectionID = {0} ", query.SectionID);

			if (query.GroupID > 0)
				sb.AppendFormat(" and S.GroupID = {0} ", query.GroupID);
			if (query.RequireSectionIsActive)
				sb.Append(" and S.IsActive = 1 ");
			if (query.UserID > 0)
				sb.AppendFormat(" and P.UserID = {0} ", query.UserID);
			if (query.PostID > 0)
				sb.AppendFormat(" and P.PostID = {0} ", query.PostID);
			if (query.MultiplePostIDs != null && query.MultiplePostIDs.Length > 0)
				sb.AppendFormat(" and P.PostID in ({0}) ", string.Join(",", Array.ConvertAll(query.MultiplePostIDs, id => id.ToString())));
			if (query.FilterByPostName)
				sb.AppendFormat(" and P.PostName = N'{0}' ", SectionQueryBuilder.CleanSQLString(query.PostName));

			ApplyCategoryFilter();
			ApplyDateFilter();
			ApplyPublished();
			ApplyPostType();
			ApplySort();

			return sb.ToString();
		}

		/// <summary>
		/// Declares @sectionIDs and fills it from an XML list of the section IDs (empty list: no rows
		/// match).
		/// </summary>
		protected virtual void ApplySqlXmlSetupSql(List<TSection> sections)
		{
			StringBuilder xml = new StringBuilder("<xml><SectionIDs>");
			foreach (TSection section in sections)
				xml.Append("<i>").Append(SectionIDOf(section)).Append("</i>");
			xml.Append("</SectionIDs></xml>");

			sb
				.Append("DECLARE @iXml int\n")
				.Append("DECLARE @sectionIDs table (SectionID int not null primary key)\n")
				.Append("EXECUTE [master].[dbo].[sp_xml_preparedocument] @iXml OUTPUT, N'")
				.Append(xml.ToString())
				.Append("'\n")
				.Append("set nocount on\n")
				.Append("insert into @sectionIDs SELECT a.SectionID FROM OPENXML(@iXml, '/xml/SectionIDs/i', 2) WITH ( SectionID int '.' ) AS a\n")
				.Append("set nocount off\n")
				.Append("EXECUTE [master].[dbo].[sp_xml_removedocument] @iXml\n\n");
		}

		/// <summary>
		/// The threads table; builders that join it only for some sorts replace this.
		/// </summary>
		protected virtual void AddAditionalTables()
		{
			sb.AppendFormat(" join {0}.cs_Threads T on T.ThreadID = P.ThreadID ", databaseOwner);
		}

		/// <summary>
		/// A category, and tags by name: all of them, or any of them with LogicallyOrTags.
		/// </summary>
		protected virtual void ApplyCategoryFilter()
		{
			if (query.CategoryID > 0)
				sb.AppendFormat(" and exists (select * from {0}.cs_Posts_InCategories cx where cx.PostID = P.PostID and cx.CategoryID = {1}) ", databaseOwner, query.CategoryID);

			if (query.FilterByTags)
			{
				string[] names = Array.ConvertAll(query.Tags, tag => "N'" + SectionQueryBuilder.CleanSQLString(tag) + "'");
				sb.AppendFormat(" and (select count(distinct tx.Name) from {0}.cs_Posts_InCategories cx join {0}.cs_Post_Categories tx on tx.CategoryID = cx.CategoryID where cx.PostID = P.PostID and tx.Name in ({1})) {2} ",
					databaseOwner, string.Join(",", names), query.LogicallyOrTags ? "> 0" : "= " + query.Tags.Length);
			}
		}

		protected virtual void ApplyDateFilter()
		{
			if (query.DateFilter != DateTime.MinValue)
				sb.AppendFormat(" and P.PostDate >= '{0:yyyy-MM-ddTHH:mm:ss}' ", query.DateFilter);
		}

		protected virtual void ApplyPublished()
		{
			if (query.OnlyApproved)
				sb.Append(" and P.IsApproved = 1 ");
			else if (query.OnlyUnapproved)
				sb.Append(" and P.IsApproved = 0 ");

			sb.Append(" and P.PostDate <= getdate() ");

			if (query.OnlySearchable)
				sb.Append(" and S.IsSearchable = 1 ");
			if (query.OnlyUnindexed)
				sb.Append(" and P.IsIndexed = 0 ");
		}

		protected virtual void ApplyPostType()
		{
			if (query.ApplicationType != ApplicationType.Unknown)
				sb.AppendFormat(" and S.ApplicationType = {0} ", (int)query.ApplicationType);
		}

		protected virtual void ApplySort()
		{
			ApplySort("P.PostDate");
		}

		/// <summary>
		/// Sorts by the column (the count query is not sorted); with UncategorizedOnly the rows are
		/// grouped by post and sort column so only posts without a category row stay.
		/// </summary>
		protected void ApplySort(string column)
		{
			if (query.UncategorizedOnly)
				sb.Append(" group by P.PostID, " + column + " having count(PC.CategoryID) = 0");
			if (!shouldBuildCountQuery)
				sb.Append(" order by " + column + (query.SortOrder == SortOrder.Ascending ? " asc" : " desc"));
		}

		/// <summary>
		/// The sections of the list that the current user may see.
		/// </summary>
		protected abstract List<TSection> FilterByUserPermission(List<TSection> sections);

		/// <summary>
		/// Every section of the application that the current user may see.
		/// </summary>
		protected abstract List<TSection> FilterByUserPermission();

		protected abstract TSection SectionOf(int sectionID);

		protected abstract int SectionIDOf(TSection section);
	}

	/// <summary>
	/// A thread query builder whose permission filters work on section IDs.
	/// </summary>
	public abstract class BaseThreadQueryBuilder : BaseThreadQueryBuilder<int>
	{
		protected BaseThreadQueryBuilder(ThreadQuery query, string databaseOwner)
			: base(query, databaseOwner)
		{
		}

		protected override int SectionOf(int sectionID)
		{
			return sectionID;
		}

		protected override int SectionIDOf(int section)
		{
			return section;
		}
	}
}
