using System;
using System.Web;
using System.Text.RegularExpressions;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Pager whose links reload the page with the page number in the query string
	/// ("PageIndex=N", N from 1), as the site's url rewriting and the RSS links expect.
	/// </summary>
	public class Pager : PreTemplatedPagerBase
	{
		/// <summary>
		/// Whether choosing a page validates the form first (050 PostView sets false). The pager's
		/// page links are plain urls (QueryStringProperty), so no validation runs either way.
		/// </summary>
		public virtual bool CausesValidation
		{
			get { return (bool)(ViewState["CausesValidation"] ?? true); }
			set { ViewState["CausesValidation"] = value; }
		}

		/// <summary>
		/// The query string key that carries the page number (default "PageIndex").
		/// </summary>
		public virtual string QueryStringProperty
		{
			get { return ViewState["QueryStringProperty"] as string ?? "PageIndex"; }
			set { ViewState["QueryStringProperty"] = value; }
		}

		protected override string GetPageNavigateUrl(int pageIndex)
		{
			string url = Context != null ? Context.Request.RawUrl : string.Empty;
			return CSControlUtility.Instance().ApplyUrlModification(url, QueryStringProperty + "=" + pageIndex, null);
		}

		/// <summary>
		/// The page named by the request's query string (1-based there), else 0.
		/// </summary>
		protected override int GetInitialPageIndex()
		{
			if (Context == null)
				return 0;

			string value = Context.Request.QueryString[QueryStringProperty];
			if (value == null && QueryStringProperty == "PageIndex")
			{
				// Rewritten urls may carry the value in the path part only.
				Match match = CSRegex.PagerRegex().Match(Context.Request.RawUrl);
				if (match.Success)
					value = match.Groups[1].Value;
			}

			double page;
			if (!string.IsNullOrEmpty(value) && double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out page) && page >= 1)
				return (int)page - 1;

			return 0;
		}
	}
}
