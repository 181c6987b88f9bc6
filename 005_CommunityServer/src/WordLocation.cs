namespace CommunityServer
{
	public enum WordLocation : int
	{
		/// <summary>
		/// Where in the content a search word was found.
		/// </summary>
		Section = 0,
		Excerpt = 1,
		Subject = 2,
		Body = 3,
		Author = 4,
		// names the search barrel (006) uses: the first four as above; the tag places are new
		PostName = Author,
		Username = Author,
		PostSubject = Subject,
		PostBody = Body,
		TitleTag = 5,
		HeadingTag = 6,
		BodyTag = 7
	}
}
