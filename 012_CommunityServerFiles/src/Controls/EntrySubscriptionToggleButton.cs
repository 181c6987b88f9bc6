/*
 * Provides a thread subscription toggle button for a file gallery entry. The entry is taken from
 * the current request unless one is assigned, and only Entry objects can be assigned.
 */
namespace CommunityServer.Files.Controls
{
    using CommunityServer.Controls;
    using CommunityServer.Files.Components;
    using System;

    public class EntrySubscriptionToggleButton : CommunityServer.Controls.ThreadSubscriptionToggleButton
    {

        #region Public Members
        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        /// <exception cref="InvalidCastException">Datasource must be a valid Entry object</exception>
        public override object DataSource
        {
            get
            {
                // Looked up once and cached. A null result is not cached, so it is looked up again
                // on the next read.
                if (null == this._entry)
                    this._entry = FileControlUtility.Instance().GetCurrentEntry(this);
                return this._entry;
            }
            set
            {
                if (value is Entry)
                {
                    this._entry = value as Entry;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid Entry object");
            }
        }
        #endregion

        #region Private Members
        Entry _entry;
        #endregion
    }
}
