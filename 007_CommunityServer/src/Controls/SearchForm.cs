using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Search box whose child controls are located by QueryTextBoxId and SubmitButtonId; submitting
	/// sends the entered text to the search results page (applications override RedirectToSearchResults).
	/// </summary>
	public class SearchForm : WrappedFormBase
	{
		protected TextBox QueryTextBox;
		protected IButton SubmitButton;

		public string QueryTextBoxId
		{
			get { object obj = ViewState["QueryTextBoxId"]; return (obj == null) ? string.Empty : (string)obj; }
			set { ViewState["QueryTextBoxId"] = value; }
		}

		public string SubmitButtonId
		{
			get { object obj = ViewState["SubmitButtonId"]; return (obj == null) ? string.Empty : (string)obj; }
			set { ViewState["SubmitButtonId"] = value; }
		}

		protected override void AttachChildControls()
		{
			QueryTextBox = CSControlUtility.Instance().FindControl(this, QueryTextBoxId) as TextBox;
			SubmitButton = CSControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
			if (QueryTextBox == null || SubmitButton == null)
				throw new InvalidOperationException("QueryTextBoxId and SubmitButtonId must be valid controls to render a SearchForm");
			SubmitButton.Click += new EventHandler(SubmitButton_Click);
		}

		void SubmitButton_Click(object sender, EventArgs e)
		{
			SearchQuery query = new SearchQuery();
			query.QueryText = QueryTextBox.Text;
			RedirectToSearchResults(query);
		}

		protected virtual void RedirectToSearchResults(SearchQuery query)
		{
			HttpContext.Current.Response.Redirect(SiteUrls.Instance().SearchForText(SearchProvider.Instance().SearchQueryString(query)));
		}

		/// <summary>
		/// Offers a search restricted to the section (query string "s=ID").
		/// </summary>
		public static void AddSectionToSearch(int sectionID, string label, HttpContext context)
		{
			if (context != null)
				Components.SearchForm.GetSearchFilters(context).Add(new KeyValuePair<string, string>(label, "s=" + sectionID));
		}

		/// <summary>
		/// Offers a search restricted to the group (query string "g=ID").
		/// </summary>
		public static void AddGroupToSearch(int groupID, string label, HttpContext context)
		{
			if (context != null)
				Components.SearchForm.GetSearchFilters(context).Add(new KeyValuePair<string, string>(label, "g=" + groupID));
		}
	}
}
