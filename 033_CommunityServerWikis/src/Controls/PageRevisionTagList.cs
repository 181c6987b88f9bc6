using System;
using System.ComponentModel;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	/// <summary>
    /// Specialized TagEditableList for managing page tags
	/// </summary>
	public class PageRevisionTagList : TaggableContentTagEditableList
	{
        #region Wired Properties

        /// <summary>
        /// Gets or sets the PageRevisionTagEditableList's data source as a PageRevision
        /// </summary>
        /// <exception cref="InvalidCastException">Cannot cast the value assigned to this property to a PageRevision</exception>
        public override object DataSource
        {
            get
            {
                // Falls back to the revision from context when nothing was assigned.
                if (_pageRevision == null)
                {
                    _pageRevision = WikiControlUtility.Instance().GetCurrentPageRevision(this);
                }

                return _pageRevision;
            }
            set
            {
                PageRevision wp = value as PageRevision;
                if (wp != null)
                    _pageRevision = wp;
                else
                    throw new InvalidCastException(@"DataSource must be a valid PageRevision object");
            }
        }

		/// <summary>
		/// Gets or sets whether the list is ReadOnly or not.
		/// </summary>
		/// <value></value>
		/// <remarks>A page revision is never editable, so ReadOnly is always true.</remarks>
		public override bool ReadOnly
		{
			get
			{
                // Always true; the setter only stores view state that this getter ignores.
                return true;
			}
            set { ViewState["ReadOnly"] = value; }
		}

        #endregion

        private PageRevision _pageRevision;
				
	}
}
