/*
 * Holds optional ExifQuery overrides (property names, sort order, page index, page size) in
 * ViewState and copies only the ones that were actually set onto a query passed to
 * ApplyQueryOverrides. The control can be linked to a pager, either directly or by the pager's ID,
 * which is resolved lazily through GalleryControlUtility. Before overriding, ApplyQueryOverrides
 * reads the page index from that pager, so the query follows whatever page the pager currently
 * shows. Values never set leave the query's own defaults untouched.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
    /// <summary>
    /// Control for overriding the GalleryPostList's query used for retrieving gallery posts.
    /// </summary>
    public class GalleryPostExifQuery : System.Web.UI.Control
    {
        /// <summary>
        /// Cached pager reference. It is not kept in ViewState, so after a postback it is looked up
        /// again from PagerID on first access.
        /// </summary>
        private IPager _pager;

        /// <summary>
        /// Comma delimited collection of property names. This is stored as an array.
        /// <seealso>PropertyNameArray</seealso></summary>
        public string PropertyNames
        {
            get
            {
                return string.Join(",", PropertyNameArray);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // Empty input stores an empty array rather than clearing the key, so
                    // ApplyQueryOverrides still treats the names as set and replaces the query's
                    // names with an empty array.
                    PropertyNameArray = new string[] { };
                }
                else
                {
                    // Split does not trim or drop empties, so "Make, Model" gives "Make" and "
                    // Model", and "a,,b" keeps an empty middle entry.
                    PropertyNameArray = value.Split(new[] { ',' });
                }
            }
        }

        /// <summary>
        /// Property names
        /// </summary>
        public string[] PropertyNameArray
        {
            get
            {
                var result = ViewState["PropertyNameArray"];
                // An unset key reads as an empty array, so this getter cannot tell "unset" from
                // "empty"; only ApplyQueryOverrides, which checks the raw entry, can.
                return result != null ? (string[])result : new string[] { };
            }
            set
            {
                ViewState["PropertyNameArray"] = value;
            }
        }

        public SortOrder SortOrder
        {
            get
            {
                var result = ViewState["SortOrder"];
                return result != null ? (SortOrder)result : default(SortOrder);
            }
            set
            {
                ViewState["SortOrder"] = value;
            }
        }

        public int PageIndex
        {
            get
            {
                var result = ViewState["PageIndex"];
                return result != null ? (int)result : default(int);
            }
            set
            {
                ViewState["PageIndex"] = value;
            }
        }

        public int PageSize
        {
            get
            {
                var result = ViewState["PageSize"];
                // With nothing stored the page size reads as 10, the same initial value
                // ExifQuery.PageSize has.
                return result != null ? (int)result : 10;
            }
            set
            {
                ViewState["PageSize"] = value;
            }
        }

        public string PagerID
        {
            get
            {
                var result = ViewState["PagerID"];
                return result != null ? (string)result : string.Empty;
            }
            set
            {
                ViewState["PagerID"] = value;
            }
        }

        public IPager Pager
        {
            get
            {
                // The lookup runs only when nothing is cached and an ID is present. A missing
                // control, or one that is not an IPager, leaves _pager null, so the search repeats
                // on every access.
                if (_pager == null && !string.IsNullOrEmpty(PagerID))
                {
                    _pager = GalleryControlUtility.Instance().FindControl(this, PagerID) as IPager;
                }

                return _pager;
            }
            set
            {
                _pager = value;
                // Keeps the pager's ID in ViewState so the link can be restored after postback;
                // the pager must be a Control for this cast.
                PagerID = ((System.Web.UI.Control)_pager).ID;
            }
        }

        /// <summary>
        /// Modifies the ExifQuery with the settings specified.
        /// </summary>
        /// <param name="query"></param>
        public void ApplyQueryOverrides(ExifQuery query)
        {
            if (Pager != null)
            {
                // Writing PageIndex stores it in ViewState, so whenever a pager exists the
                // PageIndex check below passes and the pager's page replaces any declared
                // PageIndex.
                PageIndex = Pager.PageIndex;
            }

            // Testing the raw ViewState entry instead of the getters separates "never set" from a
            // default value; for example, an unset SortOrder keeps the query's order rather than
            // resetting it to default(SortOrder).
            if (ViewState["PropertyNameArray"] != null)
                query.PropertyNames = PropertyNameArray;

            if (ViewState["SortOrder"] != null)
                query.SortOrder = SortOrder;

            if (ViewState["PageIndex"] != null)
                query.PageIndex = PageIndex;

            if (ViewState["PageSize"] != null)
                query.PageSize = PageSize;
        }
    }
}
