/*
 * Builds a panel of service entries, where each entry has a caption, a description and optional
 * Manage and Add links that open in a new window. The caller must call PrepareData before child
 * controls are created. PrepareData stores the partner info, the two link lists and a flattened
 * list of entries in ViewState, so they survive postbacks. CreateChildControls then lays the
 * entries out either three to a table row or stacked in the panel. A link's URL comes from the
 * entry itself if it has one; otherwise it is built from the partner's base URL plus a language,
 * partner id and service name query.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.WebHosting.Frontend.OrgAdmin
{
    internal class IgniteControl : Panel, IGlobalization
    {
        /// <summary>
        /// Cache for the culture name in underscore form. It is filled on first read of Language.
        /// </summary>
        private string _lang;
	
        public string _(string str)
        {
            return GlobalStrings.GetString( str );
        }

        private string Language
        {
            get
            {
                if(_lang == null)
                {
                    // For example, "en-US" becomes "en_US" on the next line, which is the form
                    // placed in the lang query value.
                    _lang = GlobalStrings.GetCurrentCultureInfo().Name;
                    _lang = _lang.Replace("-", "_");
                }
                return _lang;
            }
        }
        
        public IDictionary[] IgniteTypes
        {
            get { return (IDictionary[])ViewState["IgniteTypes"]; }
            set { ViewState["IgniteTypes"] = value; }
        }

        public string[] AddLinks
        {
            get { return (string[])ViewState["AddLinks"]; }
            set { ViewState["AddLinks"] = value; }
        }

        public string[] ManageLinks
        {
            get { return (string[])ViewState["ManageLinks"]; }
            set { ViewState["ManageLinks"] = value; }
        }

        public IDictionary IgniteInfo
        {
            get { return (IDictionary) ViewState["IgniteInfo"]; }
            set { ViewState["IgniteInfo"] = value; }
        }

        protected string IgniteAddUrl
        {
            get { return IgniteInfo["IgniteAddURL"] as string; }
        }

        protected string IgniteManageUrl
        {
            get { return IgniteInfo["IgniteManageURL"] as string; }
        }

        protected int IgnitePartnerID
        {
            // An unboxing cast, so PartnerID must be stored as a boxed int.
            get { return (int) IgniteInfo["PartnerID"]; }
        }

        /// <summary>
        /// True lays entries out in a three-column table. False stacks them vertically in this
        /// panel.
        /// </summary>
        bool _renderHorizontal = true;

        public IgniteControl(bool renderHorizontal)
        {
            _renderHorizontal = renderHorizontal;
        }

        /// <summary>
        /// Entries are collected in the order of igniteCategories. A category that is missing, or
        /// whose value is not an ArrayList, adds nothing. For example, categories ["a","b"] with
        /// a→[x,y] and b→[z] give [x,y,z]. A null igniteConfig leaves any earlier AddLinks and
        /// ManageLinks unchanged.
        /// </summary>
        public void PrepareData( EDictionary igniteConfig, IDictionary igniteInfo, IDictionary igniteTypes, string[] igniteCategories )
        {
            IgniteInfo = igniteInfo;

            if( igniteConfig != null )
            {
                AddLinks = (string[])igniteConfig["AddLinks"];
                ManageLinks = (string[])igniteConfig["ManageLinks"];
            }
            ArrayList ret = new ArrayList();
            foreach( string cat in igniteCategories )
            {
                ArrayList list = igniteTypes[cat] as ArrayList;
                if ( list != null )
                {
                    foreach ( IDictionary ids in list )
                    {
                        ret.Add( ids );
                    }
                }
            }
            // ToArray with the element type builds a real IDictionary[], so the cast holds. No
            // matches give an empty array.
            IgniteTypes = (IDictionary[]) ret.ToArray(typeof(IDictionary));
        }

        protected override void CreateChildControls()
        {
            if ( _renderHorizontal )
            {
                Table table = new Table();
                table.Width = Unit.Percentage( 100 );
                table.CellPadding = 0;
                table.CellSpacing = 0;
                table.CssClass="text-normal service-section2";
                Controls.Add( table );

                TableRow row = new TableRow();
                foreach( IDictionary itdata in IgniteTypes )
                {
                    // A row joins the table only when its first cell is placed, so a row started
                    // after a full one stays out of the table until it has content.
                    if( row.Cells.Count == 0 )
                    {
                        table.Rows.Add( row );
                    }
                    TableCell cell = new TableCell();
                    row.Cells.Add( cell );
                    cell.VerticalAlign = VerticalAlign.Top;
                    cell.Controls.Add( CreateServiceSection( itdata ) );
                    
                    if( row.Cells.Count == 3 )
                    {
                        row = new TableRow();
                    }
                }
                // Pads the last row to three cells with blank panels. For example, 4 entries leave
                // one real cell and two fillers in the second row. When the count is a multiple of
                // three, including zero, the pending row was never added to the table, so these
                // fillers are not rendered.
                for( int i = row.Cells.Count; i < 3; i++ )
                {
                    TableCell cell = new TableCell();
                    row.Cells.Add( cell );
                    Panel pan = CreateServiceSectionPanel();
                    pan.Controls.Add( HtmlUtil.nbsp() );
                    cell.Controls.Add( pan );
                }
            }
            else
            {
                this.CssClass="text-normal windowBorder-dashbardContent";
                foreach( IDictionary itdata in IgniteTypes )
                {
                    Controls.Add( CreateServiceSection( itdata ) );
                }
            }
        }

        private Panel CreateServiceSectionPanel()
        {
            Panel pan = new Panel();
            // In the horizontal layout the table carries service-section2, so the panels do not
            // repeat it.
            if ( !_renderHorizontal )
            {
                pan.CssClass = "service-section2";
            }
            pan.Width = Unit.Percentage( 100 );
            return pan;
        }

        private Control CreateServiceSection( IDictionary itdata )
        {
            string service = itdata["AspID"] as string;
            string addURL = itdata["AddURL"] as string;
            string manageURL = itdata["ManageURL"] as string;
          
            Panel section = CreateServiceSectionPanel();
            section.Controls.Add( new EncLabel( itdata["Caption"] as string, "marketing-subhead2" ));
            section.Controls.Add( new LiteralControl( " " ) );
            section.Controls.Add( new EncLabel( itdata["Description"] as string,  "service-description" ));
            
            Panel actions = new Panel();
            section.Controls.Add( actions );
            actions.CssClass = "service-actions";
            // A link is shown only when the entry's AspID appears in the matching list. An
            // explicit ManageURL or AddURL on the entry overrides the generated one.
            if( HasManageLink( service ) )
            {
                HyperLink manage = new HyperLink();
                manage.Text = _("MSGID_WVH_2A0C39EF");
                if ( manageURL != null )
                {
                    manage.NavigateUrl = manageURL;
                }
                else
                {
                    manage.NavigateUrl = FormatIgniteManageURL( service );
                }
                manage.Target = "_new";
                actions.Controls.Add( manage );
            }
            if( HasAddLink( service ) )
            {
                // The spacer is added before the Add link whether or not a Manage link precedes
                // it.
                actions.Controls.Add( HtmlUtil.nbsp( 4 ) );
                HyperLink add = new HyperLink();
                add.Text = _("MSGID_WVH_1AB72AD5");
                if ( addURL != null )
                {
                    add.NavigateUrl = addURL;
                }
                else
                {
                    add.NavigateUrl = FormatIgniteAddURL( service );
                }
                add.Target = "_new";
                actions.Controls.Add( add );
            }
            return section;
        }

        /// <summary>
        /// With Language "en_US", partner 12 and service "blog", the base URL gets the query
        /// lang=en_US&amp;epid=12&amp;sn=blog. Setting Query replaces any query already on the base
        /// URL.
        /// </summary>
        private string FormatIgniteAddURL( string service )
        {
            string path = "lang={0}&epid={1}&sn={2}";
            UriBuilder urib = new UriBuilder( IgniteAddUrl );
            urib.Query = String.Format( path, Language, IgnitePartnerID, service );
            return urib.Uri.AbsoluteUri;
        }

        private string FormatIgniteManageURL( string service )
        {
            string path = "lang={0}&epid={1}&sn={2}";
            UriBuilder urib = new UriBuilder( IgniteManageUrl );
            urib.Query = String.Format( path, Language, IgnitePartnerID, service );
            return urib.Uri.AbsoluteUri;
        }

        /// <summary>
        /// Exact, case-sensitive string match with a linear scan of the list.
        /// </summary>
        private bool HasAddLink( string service )
        {
            foreach( string ids in AddLinks )
            {
                if( ids == service )
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasManageLink( string service )
        {
            foreach( string ids in ManageLinks )
            {
                if( ids == service )
                {
                    return true;
                }
            }
            return false;
        }
    }
}
