using System;
using CommunityServer.Components;
using System.Xml.Serialization;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// An individual link/category
	/// </summary>
	public class CategoryTag
	{
		/// <summary>
		/// Wraps a post category. All values except Link are read through from it, so the category
		/// must not be null.
		/// </summary>
		PostCategory _pc;
		string _link;

		/// <summary>
		/// Constructor
		/// </summary>
		public CategoryTag(PostCategory pc)
		{
			_pc = pc;
		}

		/// <summary>
		/// The Category name
		/// </summary>
		public string Name
		{
			get { return _pc.Name; }
		}

		/// <summary>
		/// The category description
		/// </summary>
		public string Description
		{
			get { return _pc.Description; }
		}

		/// <summary>
		/// The ID of the category
		/// </summary>
		public int CategoryID
		{
			get { return _pc.CategoryID; }
		}

		/// <summary>
		/// Link to the category
		/// </summary>
		public string Link
		{
			// Link is not derived from the category; callers must set it.
			get { return _link; }
			set { _link = value; }
		}

		/// <summary>
		/// The number of posts in the category
		/// </summary>
		public int Count
		{
			get { return _pc.TotalThreads; }
		}

		/// <summary>
		/// UTC DateTime of the most recent post
		/// </summary>
		public DateTime Updated
		{
			get { return _pc.MostRecentPostDate; }
		}
	}
}
