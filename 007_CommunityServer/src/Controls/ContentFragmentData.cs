/*
 * Exposes a content fragment to templates. Lookups of "FragmentHeader" and "FragmentMoreUrl" are
 * answered by the fragment itself, with this control passed in. A link can also be built to the
 * fragment's "more" URL. The fragment comes from the current context unless one is assigned.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Configuration;


namespace CommunityServer.Controls
{
	public class ContentFragmentData : ObjectDataBase
	{
		/// <summary>
		/// Cached fragment, set by the DataSource setter or filled lazily from the current context.
		/// </summary>
		private IContentFragment _dataSource = null;
        protected override object GetPropertyValue(string property)
        {
            if (DataSource != null && !string.IsNullOrEmpty(property))
            {
                // Names are matched case-insensitively. Unmatched names, an empty name and a
                // missing fragment all fall through to the base lookup.
                switch (property.ToLower())
                {
                    case "fragmentheader":
                        return ((IContentFragment)this.DataSource).GetFragmentHeader(this);
                    case "fragmentmoreurl":
                        return ((IContentFragment)this.DataSource).GetFragmentMoreUrl(this);
                }
            }

            return base.GetPropertyValue(property);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the data source
        /// </summary>
        public override object DataSource
		{
			get
			{
				if(_dataSource == null)
				{
					// A null result is not cached, so the context is queried again on the next
					// read.
					_dataSource = CSControlUtility.Instance().GetCurrent<IContentFragment>(this);
				}

				return _dataSource;
			}
			set
			{
				if(value is IContentFragment)
				{
                    _dataSource = value as IContentFragment;
					return;
				}

				// Null and non-fragment values both throw, so a bound fragment cannot be cleared
				// this way.
				throw new InvalidCastException("DataSource must be a valid IContentFragment object");
			}
		}

		/// <summary>
		/// Returns a HyperLink to the object or null 
		/// </summary>
		/// <returns>Returns a HyperLink to the object or null if there is no link relevant</returns>
		protected override HyperLink GetHyperLink()
		{
            IContentFragment contentFragment = DataSource as IContentFragment;
            if (contentFragment == null)
                return null;

			HyperLink linkTo = null;

			ContentFragmentLinkTo linkToVal = this.LinkTo;
			// Only LinkTo = More produces a link; the default, Nothing, returns null.
			if(linkToVal == ContentFragmentLinkTo.More)
			{
                string urlString = contentFragment.GetFragmentMoreUrl(this);
				if(!String.IsNullOrEmpty(urlString))
				{
					linkTo = new HyperLink();
					linkTo.NavigateUrl =urlString;
				}
				else
				{
					// An empty "more" URL hides the whole control instead of rendering an unlinked
					// value.
					this.AutomatedVisible =false;
				}
			}
			return linkTo;
		}

		/// <summary>
		/// Gets or sets what linked page to use.
		/// </summary>
		public ContentFragmentLinkTo LinkTo
		{
			get
			{
				// Falls back to Nothing when no value has been stored.
				return (ContentFragmentLinkTo)(ViewState["LinkTo"] ?? ContentFragmentLinkTo.Nothing);
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}

		#endregion
	}
}
