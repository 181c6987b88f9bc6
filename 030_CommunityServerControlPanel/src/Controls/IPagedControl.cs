namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// Allows for a control that implements it to be paged.
	/// </summary>
	public interface IPagedControl
	{
		#region Properties


		/// <summary>
		/// The current page
		/// </summary>
		int PageIndex
		{ get; set; }

		/// <summary>
		/// The total number of records that will be requested.  Generally will be cached before rendering takes place
		/// so it can be reused after the data is returned.
		/// </summary>
		int TotalRecords
		{ get; set; }

		/// <summary>
		/// The number of items to showm per page
		/// </summary>
		int PageSize
		{get; set;}

		/// <summary>
		/// Required if display should be hidden
		/// </summary>
		bool Visible
		{get; set;}
		#endregion
	}
}
