using System.Web.UI;
using CommunityServer.Components;
using Valbeto.Components;

namespace CommunityServer.Controls
{
	public class IndexPostQueryWithPager : IndexPostQuery
	{
		private IPager _pager;

		/// <summary>
		/// Gets or sets the page index.
		/// </summary>
		public new int PageIndex
		{
			get { return base.PageIndex; }
			set 
			{
				base.PageIndex = value;
				if (this.Pager != null)
				{
					this.Pager.PageIndex = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the pager id.
		/// </summary>
		public string PagerID
		{
			get { return ViewState["PagerID"] as string ?? string.Empty; }
			set { ViewState["PagerID"] = value; }
		}

		/// <summary>
		/// Gets the pager.
		/// </summary>
		public IPager Pager
		{
			get
			{
				if (_pager == null)
				{
					if (!string.IsNullOrEmpty(PagerID))
					{
						_pager = CSControlUtility.Instance().FindControl(this, PagerID) as IPager;
					}
				}

				return _pager;
			}
			set
			{
				_pager = value;
				// The ID is stored in view state so the pager can be found again by ID after a
				// postback.
				PagerID = ((Control)_pager).ID;
			}
		}

		#region Overrides

		/// <summary>
		/// Applies the query overrides.
		/// </summary>
		/// <param name="query"></param>
		public override void ApplyQueryOverrides(SearchQuery query)
		{
			if (this.Pager != null)
			{
				// The pager's page index is copied in before the base applies overrides, so the
				// query uses the page the user picked.
				PageIndex = this.Pager.PageIndex;
			}

			base.ApplyQueryOverrides(query);
		}


		#endregion
	}
}
