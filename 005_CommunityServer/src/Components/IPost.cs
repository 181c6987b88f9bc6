/*
 * Declares a post's editable fields, its section, its read-only author and body rendering for a
 * chosen PostTarget, on top of IViewableContent.
 */
using System;

namespace CommunityServer.Components
{
    public interface IPost : IViewableContent
	{
		int PostID {get;set;}

		string Subject {get;set;}

		string FormattedBody {get;set;}

        PostContentType PostType { get; set; }

		string Body {get;set;}

		int SectionID {get;set;}

		DateTime PostDate {get;set;}

		Section Section {get;set;}

		User User {get;}

        string RenderedBody(PostTarget email);
	}
}
