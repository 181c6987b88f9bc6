/*
 * Serializable tag name with a usage count, exposed through ITag with the count serving as the
 * related-content count.
 */
namespace CommunityServer.Components
{
	using System;

	[Serializable]
	public class Tag : CommunityServer.Components.ITag
	{
		private string _name;
		private int _totalCount;

		public Tag()
		{}

		public Tag(string name, int totalCount)
		{
			_name = name;
			_totalCount = totalCount;
		}

		#region Public Properties
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		public int TotalCount
		{
			get { return _totalCount; }
			set { _totalCount = value; }
		}

		/// <summary>
		/// Explicit ITag members forward to the public properties, so both views agree.
		/// </summary>
		int ITag.RelatedContentCount {
			get { return TotalCount; }
		}

		string ITag.Name {
			get { return Name; }
		}


		#endregion
	}
}
