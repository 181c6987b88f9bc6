using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// A named piece of site content (article, ad or other editable part of a page), stored by
	/// the data provider; Body is the text as entered, FormattedBody the HTML shown.
	/// </summary>
	[Serializable]
	public class Content
	{
		public Content()
		{
			ID = -1;
			Name = string.Empty;
			Date = DateTime.Now;
		}

		public Content(int id, string name, string title, string body, string formattedBody, DateTime date, bool hidden)
		{
			ID = id;
			Name = name ?? string.Empty;
			Title = title;
			Body = body;
			FormattedBody = formattedBody;
			Date = date;
			Hidden = hidden;
		}

		public int ID { get; set; }

		public string Name { get; set; }

		public string Title { get; set; }

		public string Body { get; set; }

		public string FormattedBody { get; set; }

		public DateTime Date { get; set; }

		/// <summary>When the content was last saved (its Date).</summary>
		public DateTime LastModified { get { return Date; } }

		public bool Hidden { get; set; }

		/// <summary>
		/// Whether the content is stored (has an ID); a name with no stored content gives a new,
		/// not existing one.
		/// </summary>
		public bool Exists
		{
			get { return ID > 0; }
		}

		/// <summary>
		/// The HTML shown for the target: the formatted body (the body when it has none).
		/// </summary>
		public string RenderedBody(PostTarget target)
		{
			if (string.IsNullOrEmpty(FormattedBody))
				return Body ?? string.Empty;
			return FormattedBody;
		}
	}
}
