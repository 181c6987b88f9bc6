/*
 * Provides a base dashboard laid out as a table with three top-aligned columns of 33, 33 and 34
 * percent, each holding a full-width Panel, plus an IgniteControl appended to the right column.
 * CreateChildControls builds the layout and calls the Create*Panel hooks, and OnLoad calls the
 * PrepareDataFor*Panel hooks on the first request. OnPreRender applies the title and visibility
 * rules, and Render adds a line break after the table. Subclasses fill the columns by overriding
 * the empty virtual hooks, which receive both the cell and its panel.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.CP.Lib.Controls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.I18N;
using Minonex;

namespace Minonex.Services.WebHosting.Frontend.OrgAdmin
{
    /// <summary>
    /// DashboardSection is a parent class for any Dashboard that utilizes
    /// the three column look.  Panels are created in CreateChildControls()
    /// and filled through empty virtual methods.
    /// </summary>
	class DashboardSection : MinonexTable
	{
        /// <summary>
        /// Caches the culture name behind Language and stays null until the first read.
        /// </summary>
        private string _lang;

        // if set to false, only the ignite widget is displayed to the user
        protected bool HasDashboard;

        protected TableCell _leftCell;
        protected Panel _leftPanel;

        protected TableCell _centerCell;
        protected Panel _centerPanel;

        protected TableCell _rightCell;
        protected Panel _rightPanel;

        protected IgniteControl _ignitePanel;

        /// <summary>
        /// Calls EnsureChildControls so callers get the created IgniteControl even before the
        /// layout is built; the Dashboard page uses it this way during OnLoad.
        /// </summary>
        public IgniteControl IgniteControl {
            get {
                EnsureChildControls();
                return _ignitePanel;
            }
        }

        // Filter ignite widgets by this category
        public string[] IgniteCategories = new string[] {};

        private string Language {
            get {
                if (_lang == null) {
                    // Built lazily from the current culture name with hyphens replaced by
                    // underscores, so "en-US" becomes "en_US".
                    _lang = GlobalStrings.GetCurrentCultureInfo().Name;
                    _lang = _lang.Replace( "-", "_" );
                }
                return _lang;
            }
        }

        public virtual string Title 
        {
            get { 
                // Kept in ViewState so the title survives postbacks; when unset it reads as null.
                return ViewState["Title"] as string; 
            }
            set { 
                ViewState["Title"] = value; 
            }
        }

        // calls to this instance in inline html tags must have
        // a return value type, hence the use of bool
        public bool HasIgnite 
        {
            // HasIgnite must be assigned in this request, or restored from view state, before it
            // is read. Unboxing a missing entry throws a NullReferenceException, and OnPreRender
            // always reads it.
            get { return (bool) ViewState["HasIgnite"]; }
            set { ViewState["HasIgnite"] = value; }
        }

		/// <summary>
		/// The parameterless form shows the full dashboard.
		/// </summary>
		public DashboardSection() : this( true ) {}

        public DashboardSection(bool hasDashboard)
        {
            HasDashboard = hasDashboard;
        }

        #region Setup..
        /// <summary>
        /// Runs once per control lifetime through EnsureChildControls. The hooks run after all
        /// three panels are attached, so each hook can reference any panel.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            TableRow topRow = new TableRow();
            Rows.Add(topRow);

            // Dashboard is 100% width
            TableCell dashboardCell = new TableCell();
            topRow.Cells.Add(dashboardCell);

            Table dashboard = new Table();
            dashboard.Width = Unit.Percentage( 100 );
            dashboard.CssClass = "text-normal";
            dashboardCell.Controls.Add( dashboard );

            TableRow dashboardRow = new TableRow();
            dashboard.Rows.Add(dashboardRow);

            // Left Cell is 33% Width
            _leftCell = new TableCell();
            _leftCell.Width = Unit.Percentage( 33 );
            _leftCell.VerticalAlign = VerticalAlign.Top;
            dashboardRow.Cells.Add( _leftCell );

            _leftPanel = new Panel();
            _leftPanel.CssClass = "portal-section-column";
            _leftPanel.Width = Unit.Percentage( 100 );
            _leftCell.Controls.Add( _leftPanel );

            // Center Cell is 33%
            _centerCell = new TableCell();
            _centerCell.Width = Unit.Percentage( 33 );
            _centerCell.VerticalAlign = VerticalAlign.Top;
            dashboardRow.Cells.Add( _centerCell );

            _centerPanel = new Panel();
            _centerPanel.CssClass = "portal-section-column";
            _centerPanel.Width = Unit.Percentage( 100 );
            _centerCell.Controls.Add( _centerPanel );
                
            _rightCell = new TableCell();
            _rightCell.Width = Unit.Percentage( 34 );
            _rightCell.VerticalAlign = VerticalAlign.Top;
            dashboardRow.Cells.Add( _rightCell );

            _rightPanel = new Panel();
            _rightPanel.CssClass = "portal-section-column";
            _rightPanel.Width = Unit.Percentage( 100 );
            _rightCell.Controls.Add( _rightPanel );

            CreateLeftPanel(_leftCell, _leftPanel);
            CreateCenterPanel(_centerCell, _centerPanel);
            CreateRightPanel(_rightCell, _rightPanel);

            // The ignite control receives the inverse of HasDashboard. It is added after the right
            // panel, so it renders below that panel in the right column.
            _ignitePanel = new IgniteControl( !HasDashboard );
            _ignitePanel.CssClass = "text-normal windowBorder-dashbardContent";
            _rightCell.Controls.Add( _ignitePanel );
        }

        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );
            
            // Skipped when there is no Page. Hooks prepare data only on the first request, after
            // EnsureChildControls has ensured that the panels exist.
            if ( Page != null && !Page.IsPostBack)
            {
                EnsureChildControls();
                PrepareDataForLeftPanel(_leftCell, _leftPanel);
                PrepareDataForCenterPanel(_centerCell, _centerPanel);
                PrepareDataForRightPanel(_rightCell, _rightPanel);
            }
        }
        #endregion

        #region Callback methods for overhead

        protected virtual void CreateLeftPanel( TableCell parentCell, Panel parentPanel )
        {}

        protected virtual void PrepareDataForLeftPanel( TableCell parentCell, Panel parentPanel )
        {}

        protected virtual void CreateCenterPanel( TableCell parentCell, Panel parentPanel )
        {}

        protected virtual void PrepareDataForCenterPanel( TableCell parentCell, Panel parentPanel )
        {}

        protected virtual void CreateRightPanel( TableCell parentCell, Panel parentPanel )
        {}

        protected virtual void PrepareDataForRightPanel( TableCell parentCell, Panel parentPanel )
        {}

        #endregion

        #region Rendering

        protected override void OnPreRender(EventArgs e)
        {
            // These modifications should be performed before any rendering function
            TitleRow.Text = _( Title );

            // Handle Options that effect rendering
            if ( HasDashboard == false )
            {
                // Disable dashboard
                _leftCell.Visible = false;
                _centerCell.Visible = false;
                // Only the right panel is hidden, not the right cell, so the ignite control in
                // that cell can still show.
                _rightPanel.Visible = false;
            }

            // The ignite control shows only when HasIgnite is true and it has ignite types.
            if ( HasIgnite && _ignitePanel.IgniteTypes != null )
                _ignitePanel.Visible = true;
            else
                _ignitePanel.Visible = false;

            // Visibility is settled before base.OnPreRender runs.
            base.OnPreRender (e);
        }

        /// <summary>
        /// Renders a line break following the dashboard
        /// </summary>
        /// <remarks>
        /// This function should be called after any other rendering operations 
        /// </remarks>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // The trailing break is written only when the section itself is visible.
            if ( this.Visible == true ) 
                writer.WriteLine( "<br>" );
        } 

        #endregion
    }   
}
