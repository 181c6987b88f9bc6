/*
 * Provides a Windows Forms toolbar that switches a Microsoft.Ink InkOverlay between pen,
 * highlighter, eraser and selection modes, and sets ink color and thickness. The toolbar keeps two
 * DrawingAttributes objects, one for the pen and one for the highlighter. _SwitchToInking hands
 * one of them to the overlay and records which in _inPenMode, and the color dialog and the
 * InkOverlay setter read that flag back. Button clicks are dispatched by each button's string Tag,
 * while drop-down items set modes or sizes and keep one checked item per menu. The Link and
 * ShowReco buttons only raise events for the host.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Ink;

namespace InkWeb
{
    /// <summary>
    /// Implements a toolbar that enables various inking functions with InkOverlay
    /// </summary>
    public class InkToolBar : ToolBar
    {
        // Inking presets
        private const int thinInk = 50;
		/// <summary>
		/// The medium and thick presets serve as pen widths and, multiplied by three, as
		/// highlighter heights; the thin pen is paired with an unscaled medium highlighter.
		/// </summary>
		private const int mediumInk = 150;
        private const int thickInk = 250;

        private System.ComponentModel.IContainer components;
        private Microsoft.Ink.InkOverlay _inkOverlay;
        private Microsoft.Ink.DrawingAttributes _highlighterStyle;
        private Microsoft.Ink.DrawingAttributes _penStyle;
        private System.Windows.Forms.ToolBarButton tbrWrite;
        private System.Windows.Forms.ToolBarButton tbrErase;
        private System.Windows.Forms.ToolBarButton tbrSelect;
        private System.Windows.Forms.ToolBarButton tbrColor;
        private System.Windows.Forms.ToolBarButton tbrLink;
        private System.Windows.Forms.ToolBarButton tbrShowReco;
        private System.Windows.Forms.ContextMenu inkDropMenu;
        private System.Windows.Forms.MenuItem PenMenuItem;
        private System.Windows.Forms.MenuItem HighlighterMenuItem;
        private System.Windows.Forms.ContextMenu eraserDropDown;
        private System.Windows.Forms.ContextMenu thicknessDropDown;
        private System.Windows.Forms.MenuItem StrokeEraseMenuItem;
        private System.Windows.Forms.MenuItem PointEraseMenuItem;
        private System.Windows.Forms.MenuItem thinMenuItem;
        private System.Windows.Forms.MenuItem mediumMenuItem;
        private System.Windows.Forms.MenuItem thickMenuItem;
        private System.Windows.Forms.ToolBarButton tbrSize;
        private System.Windows.Forms.ToolBarButton toolBarSep1;
        private System.Windows.Forms.ToolBarButton toolBarSep2;
        private System.Windows.Forms.ImageList imageList1;
		
		// True while the pen (not the highlighter) is the active inking style
		bool _inPenMode = true;

        // Event declarations
        public event EventHandler LinkButtonPressed;
        public event EventHandler ShowRecoButtonPressed;

        public InkToolBar()
        {
            //
            // Initialize all default attributes:
            //
            InitializeComponent();

            // The pen keeps the other DrawingAttributes defaults, and only its width is set, to
            // the thin preset, matching the Thin menu item that starts checked.
            _penStyle = new DrawingAttributes();
            _penStyle.Width = thinInk;

            // The highlighter uses a rectangular tip, ignores pressure and draws with the MaskPen
            // raster operation; its Height, not its Width, is what the size menu changes.
            _highlighterStyle = new DrawingAttributes();
            _highlighterStyle.Color = Color.Yellow;
            _highlighterStyle.Transparency = 200;
            _highlighterStyle.IgnorePressure = true;
            _highlighterStyle.Height = mediumInk;
            _highlighterStyle.PenTip = Microsoft.Ink.PenTip.Rectangle;
            _highlighterStyle.RasterOperation = RasterOperation.MaskPen;

            _inPenMode = true;

            // When this constructor runs on its own, no overlay has been assigned yet, so the
            // toolbar starts disabled until the InkOverlay setter supplies one.
            if(null == _inkOverlay)
            {
                Enabled = false;
            }
			else
			{
				_inkOverlay.DefaultDrawingAttributes = _penStyle;
			}
        }

        /// <summary>
        /// The chained parameterless constructor runs first, building the buttons and styles and
        /// disabling the toolbar; this body then wires the overlay and re-enables the toolbar when
        /// the argument is not null.
        /// </summary>
        public InkToolBar(Microsoft.Ink.InkOverlay inkOverlay)
            : this()
        {
            _inkOverlay = inkOverlay;
            if(_inkOverlay != null)
            {
                this._inkOverlay.SelectionChanged += new Microsoft.Ink.InkOverlaySelectionChangedEventHandler(_inkOverlay_SelectionChanged);
                _inkOverlay.DefaultDrawingAttributes = _penStyle;
                Enabled = true;
            }
        }

        /// <summary>
        /// Forces a change back to inking
        /// </summary>
        public void SwitchToInking()
        {
            _SwitchToInking( false );
        }

        public Microsoft.Ink.InkOverlay InkOverlay
        {
            get { return _inkOverlay; }
            // The setter reapplies whichever style _inPenMode marks as active, so replacing the
            // overlay keeps the current pen or highlighter choice; a null value disables the
            // toolbar.
            set 
            {
                _inkOverlay = value;
                if(_inkOverlay != null)
                {
                    this._inkOverlay.SelectionChanged += new Microsoft.Ink.InkOverlaySelectionChangedEventHandler(_inkOverlay_SelectionChanged);
					if(_inPenMode)
						_inkOverlay.DefaultDrawingAttributes = _penStyle;
					else 
						_inkOverlay.DefaultDrawingAttributes = _highlighterStyle;

					Enabled = true;
                }//if _inkOverlay
				else
					Enabled = false;
            }
        }

        /// <summary>
        /// Returns the Ink or Link button status
        /// </summary>
        public bool InInkingMode
        {
            // Both the Write button and the Link button count as inking here.
            get { return tbrWrite.Pushed || tbrLink.Pushed; }
        }

        /// <summary>
        /// Sets the status of the Link button
        /// </summary>
        public bool LinkButtonEnabled
        {
            get { return tbrLink.Enabled; }
            set { tbrLink.Enabled = value; }
        }

        /// <summary>
        /// Returns the status of the ShowReco button
        /// </summary>
        public bool ShowRecoButtonPushed
        {
            get { return tbrShowReco.Pushed; }
        }

        private void PenMenuItem_Click(object sender, System.EventArgs e)
        {
            // Buttons[0] is tbrWrite, given the AddRange order in InitializeComponent; resetting
            // its Tag to Ink makes a later click on the button body return to the pen.
            ToolBarButton tbrb = Buttons[0];
            tbrb.ImageIndex = 0;
            tbrb.Tag = "Ink";
            _CheckMenuItem( (MenuItem)sender );
            _SwitchToInking( false );
        }

        private void HighlighterMenuItem_Click(object sender, System.EventArgs e)
        {
            ToolBarButton tbrb = Buttons[0];
            tbrb.ImageIndex = 1;
            tbrb.Tag = "Highlighter";
            _CheckMenuItem( (MenuItem)sender );
            _SwitchToInking( true );
        }

        /// <summary>
        /// Choosing an erase style also switches into erasing at once, so picking Stroke or Point
        /// takes effect without a second click.
        /// </summary>
        private void StrokeEraseMenuItem_Click(object sender, System.EventArgs e)
        {
            _inkOverlay.EraserMode = InkOverlayEraserMode.StrokeErase;
            _SwitchToEraser();
            _CheckMenuItem( (MenuItem)sender );
        }

        private void PointEraseMenuItem_Click(object sender, System.EventArgs e)
        {
            _inkOverlay.EraserMode = InkOverlayEraserMode.PointErase;
            _SwitchToEraser();
            _CheckMenuItem( (MenuItem)sender );
        }

        /// <summary>
        /// Thin: the pen width becomes 50, the highlighter height 150 and the eraser width 100.
        /// Buttons[5] is tbrSize, and its image changes to show the choice.
        /// </summary>
        private void thinMenuItem_Click(object sender, System.EventArgs e)
        {
            _highlighterStyle.Height = mediumInk;
            _penStyle.Width = thinInk;
			_inkOverlay.EraserWidth = 100;

            ToolBarButton tbrb = Buttons[5];
            tbrb.ImageIndex = 8;

            _CheckMenuItem( (MenuItem)sender );
        }

        /// <summary>
        /// Medium: the pen width becomes 150, the highlighter height 150 × 3 = 450 and the eraser
        /// width 300.
        /// </summary>
        private void mediumMenuItem_Click(object sender, System.EventArgs e)
        {
            _highlighterStyle.Height = mediumInk * 3;
            _penStyle.Width = mediumInk;
			_inkOverlay.EraserWidth = 300;

            ToolBarButton tbrb = Buttons[5];
            tbrb.ImageIndex = 7;

            _CheckMenuItem( (MenuItem)sender );
        }

        /// <summary>
        /// Thick: the pen width becomes 250, the highlighter height 250 × 3 = 750 and the eraser
        /// width 500.
        /// </summary>
        private void thickMenuItem_Click(object sender, System.EventArgs e)
        {
            _highlighterStyle.Height = thickInk * 3;
            _penStyle.Width = thickInk;
			_inkOverlay.EraserWidth = 500;

			ToolBarButton tbrb = Buttons[5];
			tbrb.ImageIndex = 6;

			_CheckMenuItem( (MenuItem)sender );
        }

        private void _inkOverlay_SelectionChanged(object sender, System.EventArgs e)
        {
            // The Link button can be used only while at least one stroke is selected; an empty
            // selection disables it again.
            if(_inkOverlay.Selection.Count > 0)
            {
                tbrLink.Enabled = true;
            }
            else
            {
                tbrLink.Enabled = false;
            }
        }

        private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Dispatch goes by the Tag string set in InitializeComponent or changed by the pen
            // menu handlers; a button with no Tag matches no case.
            switch((string)e.Button.Tag)
            {
                case "Erase":
                    _SwitchToEraser();
                    break;
                case "Select":
                    // Select mode disables Color and Size, and _SwitchToInking re-enables both.
                    _inkOverlay.EditingMode = InkOverlayEditingMode.Select;
                    tbrSelect.Pushed = true;
                    tbrErase.Pushed = false;
                    tbrWrite.Pushed = false;
                    tbrColor.Pushed = false;
                    tbrColor.Enabled = false;
                    tbrLink.Pushed = false;
                    tbrSize.Pushed = false;
                    tbrSize.Enabled = false;
                    break;
                case "Ink":
                    _SwitchToInking( false );
                    break;
                case "Highlighter":
                    _SwitchToInking( true );
                    break;
                case "Color":
                    // A new dialog is created on each click, so it does not open on the previously
                    // chosen color.
                    ColorDialog _inkDialog = new ColorDialog();
                    if(DialogResult.OK == _inkDialog.ShowDialog())
                    {
                        if (Color.Empty != _inkDialog.Color)
                        {
							if(null != _inkOverlay)
							{
								// The color goes to the active drawing attributes and also to the
								// stored style chosen by _inPenMode, so switching back to that
								// mode later reapplies the new color.
								_inkOverlay.DefaultDrawingAttributes.Color = _inkDialog.Color;
								if(_inPenMode)
									this._penStyle.Color = _inkDialog.Color;
								else
									this._highlighterStyle.Color = _inkDialog.Color;
							}
                        }
                    }
                    
                    // Color is a toggle button used as a one-shot action, so it is released
                    // whether or not the dialog was confirmed.
                    tbrColor.Pushed = false;
                    break;
                case "Link":
                    // Link pushes only its own button and leaves the overlay's editing mode as it
                    // is; the host reacts through LinkButtonPressed.
                    tbrWrite.Pushed = false;
                    tbrSelect.Pushed = false;
                    tbrErase.Pushed = false;
                    tbrColor.Pushed = false;
                    tbrLink.Pushed = true;
                    tbrSize.Pushed = false;
                    // Notify the client app - ink a link
                    if (LinkButtonPressed != null)
                        LinkButtonPressed(this, new System.EventArgs()); 
                    break;
                // ShowReco is a toggle button, and the host can read its pushed state through
                // ShowRecoButtonPushed.
                case "ShowReco":
                    // Notify the client app
                    if (ShowRecoButtonPressed != null)
                        ShowRecoButtonPressed(this, new System.EventArgs());
                    break;
                // The Size button works only through its drop-down items, so a click on the button
                // itself does nothing.
                case "Size":
                    break;
            }//switch
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The order passed to Buttons.AddRange fixes the indices that the menu handlers rely on: 0
		/// is tbrWrite and 5 is tbrSize. Pen, Stroke and Thin start checked to match the initial
		/// pen style.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(InkToolBar));
			this.tbrWrite = new System.Windows.Forms.ToolBarButton();
			this.inkDropMenu = new System.Windows.Forms.ContextMenu();
			this.PenMenuItem = new System.Windows.Forms.MenuItem();
			this.HighlighterMenuItem = new System.Windows.Forms.MenuItem();
			this.tbrErase = new System.Windows.Forms.ToolBarButton();
			this.eraserDropDown = new System.Windows.Forms.ContextMenu();
			this.StrokeEraseMenuItem = new System.Windows.Forms.MenuItem();
			this.PointEraseMenuItem = new System.Windows.Forms.MenuItem();
			this.tbrSelect = new System.Windows.Forms.ToolBarButton();
			this.toolBarSep1 = new System.Windows.Forms.ToolBarButton();
			this.tbrColor = new System.Windows.Forms.ToolBarButton();
			this.tbrSize = new System.Windows.Forms.ToolBarButton();
			this.thicknessDropDown = new System.Windows.Forms.ContextMenu();
			this.thinMenuItem = new System.Windows.Forms.MenuItem();
			this.mediumMenuItem = new System.Windows.Forms.MenuItem();
			this.thickMenuItem = new System.Windows.Forms.MenuItem();
			this.toolBarSep2 = new System.Windows.Forms.ToolBarButton();
			this.tbrLink = new System.Windows.Forms.ToolBarButton();
			this.tbrShowReco = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			// 
			// tbrWrite
			// 
			this.tbrWrite.DropDownMenu = this.inkDropMenu;
			this.tbrWrite.ImageIndex = 0;
			this.tbrWrite.Pushed = true;
			this.tbrWrite.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbrWrite.Tag = "Ink";
			// 
			// inkDropMenu
			// 
			this.inkDropMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.PenMenuItem,
																						this.HighlighterMenuItem});
			// 
			// PenMenuItem
			// 
			this.PenMenuItem.Checked = true;
			this.PenMenuItem.Index = 0;
			this.PenMenuItem.Text = "Pen";
			this.PenMenuItem.Click += new System.EventHandler(this.PenMenuItem_Click);
			// 
			// HighlighterMenuItem
			// 
			this.HighlighterMenuItem.Index = 1;
			this.HighlighterMenuItem.Text = "Highlighter";
			this.HighlighterMenuItem.Click += new System.EventHandler(this.HighlighterMenuItem_Click);
			// 
			// tbrErase
			// 
			this.tbrErase.DropDownMenu = this.eraserDropDown;
			this.tbrErase.ImageIndex = 2;
			this.tbrErase.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbrErase.Tag = "Erase";
			// 
			// eraserDropDown
			// 
			this.eraserDropDown.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.StrokeEraseMenuItem,
																						   this.PointEraseMenuItem});
			// 
			// StrokeEraseMenuItem
			// 
			this.StrokeEraseMenuItem.Checked = true;
			this.StrokeEraseMenuItem.Index = 0;
			this.StrokeEraseMenuItem.Text = "Stroke";
			this.StrokeEraseMenuItem.Click += new System.EventHandler(this.StrokeEraseMenuItem_Click);
			// 
			// PointEraseMenuItem
			// 
			this.PointEraseMenuItem.Index = 1;
			this.PointEraseMenuItem.Text = "Point";
			this.PointEraseMenuItem.Click += new System.EventHandler(this.PointEraseMenuItem_Click);
			// 
			// tbrSelect
			// 
			this.tbrSelect.ImageIndex = 3;
			this.tbrSelect.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbrSelect.Tag = "Select";
			// 
			// toolBarSep1
			// 
			this.toolBarSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbrColor
			// 
			this.tbrColor.ImageIndex = 4;
			this.tbrColor.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbrColor.Tag = "Color";
			// 
			// tbrSize
			// 
			this.tbrSize.DropDownMenu = this.thicknessDropDown;
			this.tbrSize.ImageIndex = 8;
			this.tbrSize.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.tbrSize.Tag = "Size";
			// 
			// thicknessDropDown
			// 
			this.thicknessDropDown.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.thinMenuItem,
																							  this.mediumMenuItem,
																							  this.thickMenuItem});
			// 
			// thinMenuItem
			// 
			this.thinMenuItem.Checked = true;
			this.thinMenuItem.Index = 0;
			this.thinMenuItem.Text = "Thin";
			this.thinMenuItem.Click += new System.EventHandler(this.thinMenuItem_Click);
			// 
			// mediumMenuItem
			// 
			this.mediumMenuItem.Index = 1;
			this.mediumMenuItem.Text = "Medium";
			this.mediumMenuItem.Click += new System.EventHandler(this.mediumMenuItem_Click);
			// 
			// thickMenuItem
			// 
			this.thickMenuItem.Index = 2;
			this.thickMenuItem.Text = "Thick";
			this.thickMenuItem.Click += new System.EventHandler(this.thickMenuItem_Click);
			// 
			// toolBarSep2
			// 
			this.toolBarSep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbrLink
			// 
			this.tbrLink.Enabled = false;
			this.tbrLink.ImageIndex = 5;
			this.tbrLink.Tag = "Link";
			// 
			// tbrShowReco
			// 
			this.tbrShowReco.ImageIndex = 9;
			this.tbrShowReco.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbrShowReco.Tag = "ShowReco";
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(24, 24);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Red;
			// 
			// InkToolBar
			// 
			this.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																			   this.tbrWrite,
																			   this.tbrErase,
																			   this.tbrSelect,
																			   this.toolBarSep1,
																			   this.tbrColor,
																			   this.tbrSize,
																			   this.toolBarSep2,
																			   this.tbrLink,
																			   this.tbrShowReco});
			this.ButtonSize = new System.Drawing.Size(32, 32);
			this.Dock = System.Windows.Forms.DockStyle.None;
			this.ImageList = this.imageList1;
			this.Size = new System.Drawing.Size(552, 32);
			this.TabIndex = 1;
			this.Wrappable = false;
			this.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);

		}

        /// <summary>
        /// Forces the InkOverlay object to switch to a non-eraser inking object
        /// </summary>
        private void _SwitchToInking( bool highlighter )
        {
            // Records the active style in _inPenMode, returns the overlay to Ink editing mode and
            // resets the buttons, re-enabling Color and Size.
            if( highlighter )
            {
				_inPenMode = false;
				_inkOverlay.DefaultDrawingAttributes = _highlighterStyle;
            }
            else
            {
				_inPenMode = true;
				_inkOverlay.DefaultDrawingAttributes = _penStyle;
            }
            _inkOverlay.EditingMode = InkOverlayEditingMode.Ink;
            
            tbrWrite.Pushed = true;
            tbrSelect.Pushed = false;
            tbrErase.Pushed = false;
            tbrColor.Pushed = false;
            tbrColor.Enabled = true;
            tbrLink.Pushed = false;
            tbrSize.Enabled = true;
        }

        /// <summary>
        /// Forces the InkOverlay object to switch to an eraser object
        /// </summary>
        private void _SwitchToEraser()
        {
            // Delete mode uses whichever EraserMode the drop-down last set, and Color is disabled
            // while erasing.
            _inkOverlay.EditingMode = InkOverlayEditingMode.Delete;

            tbrErase.Pushed = true;
            tbrSelect.Pushed = false;
            tbrWrite.Pushed = false;
            tbrColor.Pushed = false;
            tbrColor.Enabled = false;
            tbrLink.Pushed = false;
            tbrSize.Pushed = false;
        }
		
		/// <summary>
		/// Verify that only this item is checked in the menu group.
		/// </summary>
		private void _CheckMenuItem( MenuItem menuItem )
		{
			// Unchecks every other item in the parent menu and then checks the chosen one, so each
			// drop-down behaves like a radio group; the item must belong to a menu.
			foreach( MenuItem item in menuItem.Parent.MenuItems )
			{
				if(item != menuItem)
				{
					item.Checked = false;
				}
			}
			menuItem.Checked = true;
		}
	}// class
}// namespace
