/*
 * Lists the comments of the current file gallery entry, with each item rendered as an
 * EntryCommentData showing the comment body. The data source loads lazily on first read and stays
 * null when there is no current entry or the entry has comments disabled.
 */
namespace CommunityServer.Files.Controls
{
    using CommunityServer.Components;
    using CommunityServer.Controls;
    using CommunityServer.Files.Components;
    using System;
    using System.Collections.Generic;
    using System.Web.UI;

    public class EntryCommentList : CommunityServer.Controls.PreTemplatedListBase
    {
        private List<EntryComment> _comments;

        #region IPreTemplatedListBase Members
        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public override object DataSource
        {
            get
            {
                // Loads only once. The list stays null if the entry is missing or comments are
                // off, so each later read tries again.
                if (null == this._comments)
                {
                    Entry entry = FileControlUtility.Instance().GetCurrentEntry(this);

                    if (null != entry && entry.EnableComments)
                    {
                        this._comments = new List<EntryComment>();
                        // Copies the fetched comments into a List<EntryComment>, the only non-null
                        // type the setter accepts.
                        foreach (EntryComment comment in EntryComments.GetComments(entry.PostID, false))
                        {
                            this._comments.Add(comment);
                        }
                    }
                }
                return this._comments;
            }
            set
            {
                // A list or null replaces the cached comments and marks the control for rebinding.
                // Any other type throws.
                if (value is List<EntryComment>)
                {
                    this._comments = value as List<EntryComment>;
                    this.RequiresDataBinding = true;
                    this.OnDataPropertyChanged();
                }
                else if (null == value)
                {
                    this._comments = null;
                    this.OnDataPropertyChanged();
                    this.RequiresDataBinding = true;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid List<EntryComment> object");
            }
        }

        /// <summary>
        /// Flags for data binding.
        /// </summary>
        public override void FlagForDataBinding()
        {
            // Clears the base class's data source before flagging, so the next bind does not reuse
            // the previous data.
            base.DataSource = null;
            base.FlagForDataBinding();
        }
        #endregion

        #region PreTemplatedListBase Members
        /// <summary>
        /// Binds the default item content.
        /// </summary>
        /// <param name="listItem">The list item.</param>
        /// <param name="dataItemContainer">The data item container.</param>
        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // Items that are not EntryComment objects get no default content.
            EntryComment comment = dataItemContainer.DataItem as EntryComment;

            if (comment != null)
            {
                EntryCommentData commentData = new EntryCommentData();
                commentData.DataSource = comment;
                commentData.Text = comment.RenderedBody(PostTarget.Normal);
                commentData.LinkTo = EntryCommentLinkTo.Nothing;
                listItem.Controls.Add(commentData);
            }
        }
        #endregion
    }
}
