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
	public class PageTagEditableList : TaggableContentTagEditableList
	{
        #region Wired Properties

        /// <summary>
        /// Gets or sets the PageTagEditableList's data source as a Page
        /// </summary>
        /// <exception cref="InvalidCastException">Cannot cast the value assigned to this property to a Page</exception>
        public override object DataSource
        {
            get
            {
                // Falls back to the page from context when nothing was assigned.
                if (_page == null)
                {
                    _page = WikiControlUtility.Instance().GetCurrentPage(this);
                }

                return _page;
            }
            set
            {
                Page wp = value as Page;
                if (wp != null)
                    _page = wp;
                else
                    throw new InvalidCastException(@"DataSource must be a valid Page object");
            }
        }

		/// <summary>
		/// Gets or sets whether the list is ReadOnly or not.
		/// </summary>
		/// <value></value>
		/// <remarks>Unless set explicitly, ReadOnly follows whether the page is locked.</remarks>
		/// <exception cref="T:System.InvalidOperationException">
		/// <para>
		/// The get accessor is invoked and <see cref="P:CommunityServer.Controls.EditableContent.DataSource"/> has not been set.
		/// </para>
		/// </exception>
        /// <exception cref="T:System.InvalidCastException">
        /// The get accessor is invoked and <see cref="P:CommunityServer.Controls.EditableContent.DataSource"/> has not been initialized to a collection of valid <see cref="IPreTemplatedContentTemplateDataItem" />s.
        /// </exception>
		public override bool ReadOnly
		{
			get
			{
				object o = ViewState["ReadOnly"];
				// Unless set explicitly, a locked page gives read-only tags. This throws when
				// there is no current page, because the null is unboxed through a cast.
				return (o != null) ? (bool)o : ((Page)DataSource).IsLocked;
			}
			set { ViewState["ReadOnly"] = value; }
		}

        #endregion
        
        #region Instance Fields
		
		private Page _page;
		#endregion

    }
}
