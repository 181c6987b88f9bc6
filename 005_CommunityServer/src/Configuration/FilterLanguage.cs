namespace CommunityServer.Configuration
{
	/// <summary>
	/// A content language users can filter out (a section's DefaultLanguage is one of these keys);
	/// listed in the filterLanguages node of the Core section: &lt;add key="en-US" name="English" /&gt;.
	/// </summary>
	public class FilterLanguage
	{
		private readonly string key;
		private readonly string name;

		public FilterLanguage(string key, string name)
		{
			this.key = key;
			this.name = name;
		}

		public string Key
		{
			get { return key; }
		}

		public string Name
		{
			get { return name; }
		}
	}
}
