using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// An implementation of a SectionQuery that allows specifying a type of query to run
	/// </summary>
	public class SectionQueryWithType : SectionQuery
	{
		public SectionQueryType QueryType
		{
			// When nothing is stored, this falls back to SectionQueryType.Default instead of the
			// enum's zero value.
			get { return (SectionQueryType)(ViewState["QueryType"] ?? SectionQueryType.Default); }
			set { ViewState["QueryType"] = value; }
		}
	}
}
