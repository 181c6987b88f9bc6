/*
 * Wires a sort-order drop-down to a ForumPostList found by ID, so that changing the selection
 * posts back and re-sorts the posts by date. On first load the selection comes from a per-thread
 * cookie, or else from the user's saved sort order. On postback the chosen value is stored in that
 * cookie. Apply copies the selection into the list's query overrides and flags the list to rebind.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ForumPostListFilterForm : WrappedFormBase, IPostBackEventHandler
	{
		public string PostAgeSortOrderDropDownListId
		{
			get { return (string)ViewState["PostAgeSortOrderDropDownListId"] ?? string.Empty ; }
			set { ViewState["PostAgeSortOrderDropDownListId"] = value ; }
		}

		public string ForumPostListId
		{
			get { return (string)ViewState["ForumPostListId"] ?? string.Empty ; }
			set { ViewState["ForumPostListId"] = value ; }
		}

		protected DropDownList PostAgeSortOrderDropDownList;
		protected ForumPostList ForumPostList;
		
		protected override void AttachChildControls()
		{
			// The drop-down is optional, but the post list is required.
			PostAgeSortOrderDropDownList = ForumControlUtility.Instance().FindControl(this, PostAgeSortOrderDropDownListId) as DropDownList;
			
			ForumPostList = ForumControlUtility.Instance().FindControl(this, ForumPostListId) as ForumPostList;
			if(ForumPostList == null)
				throw new InvalidOperationException("ForumPostListId must reference a valid ForumPostList control to render a ForumPostListFilterForm");

			PostBackOptions postBackOptions = new PostBackOptions(this);
			
			if(PostAgeSortOrderDropDownList != null)
			{
				ForumControlUtility.Instance().PopulateWithPostSortBys(PostAgeSortOrderDropDownList);
				// The postback runs from a zero-delay timeout. The postback reference is
				// JavaScript-encoded so that it fits inside the quoted string.
				PostAgeSortOrderDropDownList.Attributes["onchange"] = "window.setTimeout('" + CommunityServer.Components.JavaScript.Encode(Page.ClientScript.GetPostBackEventReference(postBackOptions, false)) + "',0)";
			}
		}

		public void RaisePostBackEvent(string eventArgument)
		{
			Discussions.Components.Thread thread = ForumControlUtility.Instance().GetCurrentThread(this) ;
			if(thread != null)
			{
				// Each thread gets its own cookie, named PostSortOrder plus the thread ID. An
				// expiry of DateTime.MinValue leaves it a session cookie.
				HttpCookie cookie = new HttpCookie("PostSortOrder" + thread.ThreadID, PostAgeSortOrderDropDownList.SelectedValue);
				cookie.Expires = DateTime.MinValue;
				Context.Response.Cookies.Set(cookie);
			}

			Apply();
		}

		protected virtual void Apply()
		{
			CSContext cs = ForumControlUtility.Instance().GetCurrentCSContext(Page);

			// Created on demand, so Apply also works when no overrides were set on the list.
			if(ForumPostList.QueryOverrides == null)
				ForumPostList.QueryOverrides = new ForumPostQuery() ;

			if(PostAgeSortOrderDropDownList != null)
			{
				ForumPostList.QueryOverrides.SortBy = ForumPostSortBy.PostDate;
				// The selected value is parsed as the integer value of a SortOrder member.
				ForumPostList.QueryOverrides.SortOrder = (SortOrder)int.Parse(PostAgeSortOrderDropDownList.SelectedValue);
			}

			ForumPostList.FlagForDataBinding();
		}
		
		public override void DataBind()
		{
			base.DataBind ();

			// This runs only on first load. On postbacks the selection comes from the posted form,
			// and RaisePostBackEvent applies it.
			if(PostAgeSortOrderDropDownList != null && !Page.IsPostBack)
			{
				CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
				Thread thread = ForumControlUtility.Instance().GetCurrentThread(this) ;
				if(thread != null && Context.Request.Cookies["PostSortOrder" + thread.ThreadID] != null)
				{
					// FindByValue must return an item here, so the cookie value has to match one
					// of the list's values.
					PostAgeSortOrderDropDownList.Items.FindByValue(Context.Request.Cookies["PostSortOrder" + thread.ThreadID].Value).Selected = true;
				}
				else
				{
					PostAgeSortOrderDropDownList.Items.FindByValue(((int)csContext.User.PostSortOrder).ToString()).Selected = true;
				}

				Apply();
			}
		}
	}
}
