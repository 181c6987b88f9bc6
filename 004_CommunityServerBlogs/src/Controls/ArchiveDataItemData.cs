/*
 * Control that shows a property of an archive entry, such as its date, and can link to that
 * entry's month page. The entry comes from an assigned DataSource, or is resolved from the page on
 * first read. For hub weblogs the link goes to the hub's month URL.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
    public class ArchiveDataItemData : ObjectDataBase
    {
        ArchiveDataItem _archiveDataItem;

        /// <summary>
        /// Null values and DateTime.MinValue render as empty text. Other dates use
        /// Formatter.FormatDate when FormatString is empty, else DateTime.ToString with it.
        /// Non-dates go to the base formatting.
        /// </summary>
        protected override string FormatProperty(string property, object value)
        {
            if (value == null)
                return string.Empty;

            if (value is DateTime)
            {
                DateTime dt = (DateTime)value;

                if (dt == DateTime.MinValue)
                    return string.Empty;

                if (string.IsNullOrEmpty(FormatString))
                    return Formatter.FormatDate(dt, IncludeTimeInDate, false);

                return dt.ToString(FormatString);
            }

            return base.FormatProperty(property, value);
        }

        /// <summary>
        /// Only MonthPage produces a link; every other LinkTo value, or a DataSource that is not an
        /// ArchiveDataItem, returns null.
        /// </summary>
        protected override HyperLink GetHyperLink()
        {
            HyperLink link = null;

            if (LinkTo != ArchiveDataItemLinkTo.Nothing)
            {
                ArchiveDataItem arundata = DataSource as ArchiveDataItem;
                if (arundata != null)
                {
                    switch (LinkTo)
                    {
                        case ArchiveDataItemLinkTo.MonthPage:
                            link = new HyperLink();
                            if (arundata.Weblog.Hub == null)
                            {
                                link.NavigateUrl = BlogUrls.Instance().MonthPage(arundata.Weblog.ApplicationKey,
                                                                                 arundata.Date);
                            }
                            else
                            {
                                link.NavigateUrl = BlogUrls.Instance().HubMonth(arundata.Weblog.Hub.ApplicationKey,
                                                                                arundata.Date);
                            }
                            break;
                    }
                }
            }

            return link;
        }

        /// <summary>
        /// The Object with the "DataSource" 
        /// </summary>
        public override object DataSource
        {
            // Lazily resolves the current archive item from the surrounding controls on first read
            // and caches it, so later reads skip the lookup.
            get
            {
                if (_archiveDataItem == null)
                    _archiveDataItem = WeblogControlUtility.Instance().GetCurrentArchiveDataItem(this);

                return _archiveDataItem;
            }
            set
            {
                // Null or any non-ArchiveDataItem value throws InvalidCastException.
                if (value is ArchiveDataItem)
                    _archiveDataItem = value as ArchiveDataItem;
                else
                    throw new InvalidCastException("DataSource must be a valid ArchiveDataItem object");

            }
        }

        public ArchiveDataItemLinkTo LinkTo
        {
            // When unset, defaults to Nothing, meaning no hyperlink is built.
            get { return (ArchiveDataItemLinkTo)(ViewState["LinkTo"] ?? ArchiveDataItemLinkTo.Nothing); }
            set { ViewState["LinkTo"] = value; }
        }
    }
}
