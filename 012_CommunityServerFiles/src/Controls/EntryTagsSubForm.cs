using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Controls
{
	public class EntryTagsSubForm : PostTagsSubForm
	{
		/// <summary>
		/// Loads the entry's category names into the Entry.Categories property before binding
		/// </summary>
		public override void DataBind()
		{
			// lazy load the categories if they have not already been loaded
            Entry entry = DataSource as Entry;
			// Null Categories marks the categories as not loaded yet. An already filled array,
			// even an empty one, is kept, so the lookup runs at most once per entry.
			if (entry != null && entry.Categories == null)
			{
				List<string> categoryNames = new List<string>();

				List<PostCategory> categories = Entries.GetEntryCategories(entry);
				foreach (PostCategory category in categories)
				    categoryNames.Add(category.Name);

                entry.Categories = categoryNames.ToArray();
			}

			// Categories are filled before the base binding so the tag form sees them.
			base.DataBind ();
		}
	}
}
