using CommunityServer.Components;

namespace CommunityServer.SqlDataProvider
{
	/// <summary>
	/// The thread query builders of this assembly filter by permission on Section objects; the
	/// SQL is built by CommunityServer.Data's BaseThreadQueryBuilder&lt;TSection&gt;.
	/// </summary>
	public abstract class BaseThreadQueryBuilder : CommunityServer.Data.BaseThreadQueryBuilder<Section>
	{
		protected BaseThreadQueryBuilder(ThreadQuery query, string databaseOwner)
			: base(query, databaseOwner)
		{
		}

		protected override Section SectionOf(int sectionID)
		{
			return Sections.GetSection(sectionID, ApplicationType.Unknown);
		}

		protected override int SectionIDOf(Section section)
		{
			return section.SectionID;
		}
	}
}
