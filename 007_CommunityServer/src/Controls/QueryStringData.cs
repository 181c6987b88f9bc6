/*
 * Data control that reads named values from the current request's query string, or from an
 * assigned name-value collection, for display.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using System.Collections.Specialized;

namespace CommunityServer.Controls
{
	public class QueryStringData : ObjectDataBase
	{
		/// <summary>
		/// Filled on the first DataSource read, so the context lookup happens once for each control
		/// instance unless a collection is assigned.
		/// </summary>
		private NameValueCollection _queryString;

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			// Unset encoding defaults to HTML here, so bound values use HTML encoding unless
			// another encoding was chosen.
			if(this.Encoding == ContentEncoding.None)
				this.Encoding = ContentEncoding.HTML;

			base.BindDefaultContent(control, dataItemContainer);
		}

		protected override object GetPropertyValue(string property)
		{
			if(!string.IsNullOrEmpty(property) && this.DataSource != null)
			{
				// Lookup is by key in the collection; a missing key gives null.
				return ((NameValueCollection)this.DataSource)[property];
			}

			return null;
		}

		/// <summary>
		/// Returns null, so query-string values are never wrapped in a link.
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			return null;
		}

        public override object  DataSource
        {
			get 
			{
				if(_queryString == null)
				{
					_queryString = CSControlUtility.Instance().GetCurrentCSContext(this.Page).QueryString;
				}

				return _queryString;
			}
            set
			{
				if(value is NameValueCollection)
				{
					_queryString = (NameValueCollection)value;
				}
				else
				{
					// Any other type, null included, is rejected.
					throw new InvalidCastException("DataSource must be a valid NameValueCollection object");
				}
			}
        }
	}
}
