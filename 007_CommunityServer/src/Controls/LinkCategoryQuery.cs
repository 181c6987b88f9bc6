using System;
using System.Web;
using System.Web.UI;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A query control used in querying for items <see cref="CommunityServer.Components.LinkCategory"/>s.
	/// </summary>
	/// <remarks>
	/// This control must be a child (or grand-child) control of a <see cref="LinkCategoryList"/> control.
	/// It may also be assigned to the <see cref="LinkCategoryList.QueryOverrides"/> property, to declare
	/// explicitly for cases where the assigning the query to a child of the <see cref="LinkCategoryList"/> 
	/// Control would be inefficient.
	/// </remarks>
	/// <example>
	/// The following example shows how to change the sort order of a <see cref="LinkCategoryList"/> 
	/// by supplying a query control instance as a Child object.
	/// <code>
	/// <![CDATA[
	/// <csuc:LinkCategoryList id="List" runat="Server">
	///     <QueryOverrides SortOrder="Descending" />
	///      
	///     <ItemTemplate>
	///         <%# Eval("Name") %>
	///     </ItemTemplate>
	/// </csuc:LinkCategoryList>
	/// ]]>
	/// </code>
	/// </example>
	public class LinkCategoryQuery : QueryOverrideBase
	{
		/// <summary>
		/// Gets or sets the page index.
		/// </summary>
		/// <value>The page index.</value>
		public int PageIndex
		{
			get 
			{
				object o = ViewState["PageIndex"];
				if (o != null)
					return ((int)o);

				return -1;
			}
			set 
			{
				ViewState["PageIndex"] = value;

				if (Pager != null)
					Pager.PageIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets the size of the page.
		/// </summary>
		/// <value>The size of the page.</value>
		public int PageSize
		{
			get 
			{
				object o = ViewState["PageSize"];
				if (o != null)
					return ((int)o);

				return -1;
			}
			set { ViewState["PageSize"] = value; }
		}

		/// <summary>
		/// Gets or sets the sort order.
		/// </summary>
		/// <value>The sort order.</value>
		public SortOrder SortOrder
		{
			get 
			{
				object o = ViewState["SortOrder"];
				if (o != null)
					return ((SortOrder)o);
				
				return (SortOrder.Descending );
			}
			set { ViewState["SortOrder"] = value; }
		}

		/// <summary>
		/// Gets or sets the sort property.
		/// </summary>
		/// <value>The sort property.</value>
		public LinkCategorySortBy SortBy
		{
			get
			{
				object o = ViewState["SortBy"];
				if (o != null)
					return ((LinkCategorySortBy)o);
				
				return (LinkCategorySortBy.SortOrder );
			}
			set { ViewState["SortBy"] = value; }
		}
		IPager _pager;

		/// <summary>
		/// Gets or sets the pager ID.
		/// </summary>
		/// <value>The pager ID.</value>
		public string PagerID
		{
			get { return((string)ViewState["PagerID"] ?? string.Empty); }
			set { ViewState["PagerID"] = value; }
		}

		/// <summary>
		/// Gets or sets the pager.
		/// </summary>
		/// <value>The pager.</value>
		public IPager Pager
		{
			get
			{
				if (_pager == null && !String.IsNullOrEmpty(PagerID))
					_pager =CSControlUtility.Instance().FindControl(this, PagerID) as IPager;

				return (_pager);
			}
			set
			{
				_pager = value;
				PagerID = ((Control)_pager).ID;
			}
		}

		public override void ApplyQueryOverrides(object query)
		{
			ApplyQueryOverrides(query as CommunityServer.Components.LinkCategoryQuery);
		}

		/// <summary>
		/// Applies the query overrides.
		/// </summary>
		/// <param name="query">The query.</param>
		public virtual void ApplyQueryOverrides(CommunityServer.Components.LinkCategoryQuery query)
		{
			if (Pager != null)
				this.PageIndex = Pager.PageIndex;
			
			if (ViewState["PageIndex"] != null)
				query.PageIndex = this.PageIndex;
			
			if (ViewState["PageSize"] != null)
				query.PageSize = this.PageSize;

			if (ViewState["SortOrder"] != null)
				query.SortOrder = this.SortOrder;

			if (ViewState["SortBy"] != null)
				query.SortBy = this.SortBy;
		}
	}
}
