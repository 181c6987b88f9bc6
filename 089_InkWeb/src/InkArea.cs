/*
 * Provides a Windows Forms control where the user draws ink over an optional background image, or
 * types into a multiline text box when ink input is not available. The constructor picks the
 * surface through PlatformDetection and places it between the toolbar and the status bar; OnResize
 * keeps it there. Each opaque stroke joins a recognizer context whose background Recognition
 * result becomes TextData and the status bar text. When strokes are deleted, the recognizer's
 * stroke set is rebuilt. A temporary URL area, either recognized ink or a plain text box, tags the
 * selected strokes with an href; these tags are kept in extended properties and custom strokes on
 * the Ink, and can be rendered as an HTML image map. Background images are downloaded, composed to
 * the surface size, and can be embedded in the serialized ink.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

using Microsoft.Ink;

namespace InkWeb
{
	/// <summary>
	/// Summary description for InkArea.
	/// </summary>
	public partial class InkArea : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.StatusBar _statusBar;
		private InkToolBar _inkToolBar;
		/// <summary>
		/// Keys for extended properties. HASMAPGUID holds the space-separated link list that starts
		/// with "HREFS". MAPNAMEGUID holds the map name (PostID). HYPERLINKHREFGUID is set on each
		/// link stroke. BACKGROUNDIMAGEURL and BACKGROUNDIMAGE hold the image URL and the GIF bytes
		/// of the image.
		/// </summary>
		static private Guid HASMAPGUID = new Guid("{80143E12-3DC9-4c47-B29F-167B62E2E6B8}");
		static private Guid MAPNAMEGUID = new Guid("{1428AE1B-8BBE-4b10-8063-0DE756E62246}");
		static private Guid HYPERLINKHREFGUID = new Guid("{53675F98-EDC1-4715-A9D8-42BE8BB26483}");
		static private Guid BACKGROUNDIMAGEURL = new Guid("{386BD061-3C8A-4b02-A545-2578B60D34EF}");
		static private Guid BACKGROUNDIMAGE = new Guid("{9651870D-EC73-43fb-9D58-56131BA13317}");
		private System.Windows.Forms.Control _urlControl;
		private BackgroundImageStyle _backgroundImageStyle;
		private string _backgroundImageURL;
		private System.Drawing.Image _backgroundImage;
		/// <summary>
		/// Strokes written in the URL area. This collection is shared as the Strokes of
		/// _urlRecognizerContext and is set to null when the URL area closes.
		/// </summary>
		private Microsoft.Ink.Strokes _urlStrokes;
		private Microsoft.Ink.RecognizerContext _urlRecognizerContext;
		private System.Windows.Forms.TextBox _urlCorrectionBox;
		/// <summary>
		/// Main-ink strokes that the default recognizer works on, shared as
		/// _defaultRecognizerContext.Strokes and rebuilt whenever ink is deleted.
		/// </summary>
		private Strokes _inkAreaStrokes;

		/// <summary>
		/// Construct an InkArea
		/// Make it readonly or not
		/// </summary>
		/// <param name="readOnly"></param>
		public InkArea(bool readOnly) :
			this(Color.Black)
		{
			// The chained constructor has already built the overlay with _readOnly false. Only the
			// field is set here; the ReadOnly property setter is the path that also toggles the
			// overlay and toolbar.
			_readOnly = readOnly;
		}

		public InkArea() : this(Color.Black)
		{
			_readOnly = false;
		}

		/// <summary>
		/// Construct an InkArea with the given ink color
		/// </summary>
		/// <param name="inkForeColor"></param>
		public InkArea(Color inkForeColor)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Starting style is Center. The BackgroundImageStyle setter falls back to Tile for any
			// value outside 1..4.
			_backgroundImageStyle = InkWeb.BackgroundImageStyle.Center;

			// if client is not based on CE, enable the Tablet.
			_inkEnabled = PlatformDetection.IsClientInkEnabled();

			// A FileNotFoundException thrown while building the ink surface or the recognizer
			// drops the control back to the plain text surface.
			try
			{
				if (_inkEnabled == true)
				{
					// create Ink Collection Control on which to write
					_inputArea = _CreateInkCollectionSurface(inkForeColor);
					// set default Recognizer
					_defaultRecognizer = PlatformDetection.GetDefaultRecognizer();
					// Without a recognizer, no context is created. TextData then stays empty, and
					// the stroke and deletion handlers skip recognition because they test this
					// context for null.
					if (_defaultRecognizer != null)
					{
						_defaultRecognizerContext = _defaultRecognizer.CreateRecognizerContext();
						_defaultRecognizerContext.Recognition += new RecognizerContextRecognitionEventHandler(_defaultRecognizerContext_Recognition);

						// This starts as an empty collection on the overlay's Ink;
						// _inkOverlay_Stroke adds each new opaque stroke to it.
						_inkAreaStrokes = _inkOverlay.Ink.CreateStrokes();
						_defaultRecognizerContext.Strokes = _inkAreaStrokes;
					}
				}
				else
				{
					// use Text box control on which to write.
					_inputArea = _CreateTextSurface();
				}
			}
			catch(FileNotFoundException)
			{
				_inputArea = _CreateTextSurface();
			}
			// Layout places the surface below the toolbar and above the status bar. With the
			// designer sizes (control 500 high, toolbar 32, status bar 16) the surface is 452
			// high.
			_inputArea.Location = new System.Drawing.Point(0, _inkToolBar.Bottom);
			_inputArea.Size = new System.Drawing.Size(this.Width, this.Height - _inkToolBar.Height - _statusBar.Height);
			// Only the Panel ink surface gets a background painted; inputArea_Paint ignores the
			// text box.
			_inputArea.Paint+=new PaintEventHandler(inputArea_Paint);
			this.Controls.Add(_inputArea );
		}
		private IContainer components = null;
		private System.Windows.Forms.Control _inputArea = null;
		private InkOverlay _inkOverlay = null;
		private bool _inkEnabled = false;
		/// <summary>
		/// Left empty until the PostID getter first reads it and fills it from the current tick
		/// count.
		/// </summary>
		private string _postID = string.Empty;
		private string _textData = string.Empty;
		private bool _readOnly = false;
		private Recognizer _defaultRecognizer = null;
		private RecognizerContext _defaultRecognizerContext = null;
		/// <summary>
		/// Set when the background image changes, so that the next Paint first clears with
		/// BackColor before drawing the new image.
		/// </summary>
		private bool _repaintBackground = false;

		public bool InkEnabled
		{
			get
			{
				return _inkEnabled;
			}
		}
		

		/// <summary>
		/// The setter changes the toolbar and overlay only in ink mode; in text mode it only
		/// records the flag.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}
			set
			{
				_readOnly = value;
				if (InkEnabled == true)
				{
					_inkToolBar.Enabled = !value;
					_inkOverlay.Enabled = !value;
				}
			}
		}

		public string PostID
		{
			get
			{
				// Generated once and then kept, so every later read returns the same value.
				// _AddHyperLinkArea uses it as the map name.
				if (_postID == string.Empty)
				{
					_postID = System.DateTime.Now.Ticks.ToString();
				}
				return _postID;
			}
			set
			{
				_postID = value;
			}
		}

		public bool HasHyperLink
		{
			get
			{
				// True only in ink mode and only once _AddHyperLinkArea has stored the link list
				// on the current Ink.
				return InkEnabled && (_inkOverlay != null) && _inkOverlay.Ink.ExtendedProperties.Contains(HASMAPGUID);
			}
		}
		public string HyperLinkMapText
		{
			get
			{
				// Reading this has side effects, because _GetHyperlinkMap rewrites the stored link
				// list and custom strokes.
				if (HasHyperLink == true)
					return _GetHyperlinkMap();
				else
					return string.Empty;
			}
		}

		public string InkData
		{
			get
			{
				if (InkEnabled)
				{
					// Base64 of the GIF-persisted, clipped ink, or empty when there are no
					// strokes.
					return _SerializeInkData();
				}
				else
				{
					return string.Empty;
				}
			}
			set
			{
				// Assignments are ignored on the text surface and while read-only.
				if ((InkEnabled == true) && (_readOnly == false))
				{
					try
					{
						Ink _tempInk = new Ink();
						// A bad base64 string throws here, before the overlay is disabled, so the
						// current ink is left as it was.
						byte[] drawing = Convert.FromBase64String(value);
						_tempInk.Load(drawing);
						// The overlay is switched off while its Ink object is replaced, and
						// switched back on below.
						_inkOverlay.Enabled = false;
						_inkOverlay.Ink = _tempInk;
						// The InkDeleted subscription belongs to the Ink object, so it has to be
						// attached again to the new one. The overlay's own events stay attached.
						_inkOverlay.Ink.InkDeleted += new StrokesEventHandler(InkAreaInk_InkDeleted);
						// This collection starts empty, so loaded strokes reach the recognizer
						// only when a later deletion rebuilds the set.
						_inkAreaStrokes = _tempInk.CreateStrokes();
						if (_defaultRecognizerContext != null)
						{
							_defaultRecognizerContext.Strokes = _inkAreaStrokes;
						}
						_inkOverlay.Enabled = !_readOnly;
						this.Refresh();
					}
					catch(Exception exc)
					{
						// Only a COMException with a non-empty value, raised after the overlay was
						// disabled, turns the overlay back on. Any other failure returns with no
						// change.
						if ((exc.GetType() == typeof(COMException)) && (value.Length > 0) && (_inkOverlay.Enabled == false))
							_inkOverlay.Enabled = !_readOnly;
					}
				}
			}
		}

		public string TextData
		{
			get
			{
				// In ink mode this is the last background recognition result; otherwise it is
				// whatever was typed.
				if (InkEnabled == true)
				{
					return _textData;
				}
				else
				{
					return ((TextBox)_inputArea).Text;
				}
			}
		}

		public string BackgroundImageURL
		{
			get
			{
				return _backgroundImageURL;
			}
			set
			{
				_backgroundImageURL = value;
				// _GetImageFromURL returns null only for an empty or null URL. On a download error
				// it returns a placeholder bitmap and resets _backgroundImageURL to empty. In that
				// case the branch below removes any stored URL property, and the placeholder
				// becomes the background.
				System.Drawing.Image _MyImage = _GetImageFromURL(_backgroundImageURL);
				// An empty URL yields null here, so neither the stored property nor the current
				// background is changed.
				if (_MyImage != null)
				{
					if ((_inkEnabled == true) && (_inkOverlay != null))
					{
						if (_backgroundImageURL == string.Empty)
						{
							if (_inkOverlay.Ink.ExtendedProperties.DoesPropertyExist(BACKGROUNDIMAGEURL))
							{
								_inkOverlay.Ink.ExtendedProperties.Remove(BACKGROUNDIMAGEURL);
							}
						}
						else
						{
							_inkOverlay.Ink.ExtendedProperties.Add(BACKGROUNDIMAGEURL, _backgroundImageURL);
						}
					}
					this.BackgroundImage = _MyImage;
				}
			}
		}

		/// <summary>
		/// The getter always returns null, so the base control never draws the image itself. The
		/// setter only stores the image and schedules a repaint of the ink surface, which composes
		/// it in inputArea_Paint.
		/// </summary>
		public override System.Drawing.Image BackgroundImage
		{
			get
			{
				return null;
			}
			set
			{
				_repaintBackground = true;
				_inputArea.Invalidate();
				_backgroundImage = value;
			}
		}

		public int BackgroundImageStyle
		{
			get
			{
				return (int)_backgroundImageStyle;
			}
			set
			{
				// Values 1 to 4 map onto the enum. Anything else, such as 0 or 5, becomes Tile
				// (2).
				if ((value > 0) && (value < 5))
				{
					_backgroundImageStyle = (InkWeb.BackgroundImageStyle)value;
				}
				else
				{
					_backgroundImageStyle = InkWeb.BackgroundImageStyle.Tile;
				}
			}
		}

		public System.Drawing.Image CombinedImage
		{
			get
			{
				if (InkEnabled)
				{
					// The background is composed at the surface's current size; the result is null
					// when no background image is set.
					System.Drawing.Image _MyImage = _CreateBackgroundImage(_backgroundImage, _inputArea.Size, _backgroundImageStyle);
					return _CombineInkAndImage(_inkOverlay.Ink, _MyImage, true);
				}
				else
				{
					return null;
				}
			}
		}
		public string InkWithEmbeddedCombinedImageInkString
		{
			get
			{
				// _ImageInkData writes the image into the live overlay Ink as an extended property
				// before serializing it.
				return _ImageInkData(this.CombinedImage, _inkOverlay.Ink);
			}
		}

		public string InkWithEmbeddedImageString
		{
			get
			{
				// Same as above, but it embeds the uncomposed background image.
				return _ImageInkData(_backgroundImage, _inkOverlay.Ink);
			}
		}

		public void ClearInk()
		{
			if (InkEnabled)
			{
				// Removes every stroke plus all extended properties (link list, map name, image
				// URL, image) and all link stroke groups.
				_inkOverlay.Ink.DeleteStrokes();
				_inkOverlay.Ink.ExtendedProperties.Clear();
				_inkOverlay.Ink.CustomStrokes.Clear();
				_inputArea.Invalidate();
			}
		}

		/// <summary>
		/// Works on a separate Ink, so the overlay is untouched. It returns base64 of the embedded
		/// BACKGROUNDIMAGE bytes, or an empty string when the property is missing or the input
		/// fails to decode or load.
		/// </summary>
		public string ImageFromInk(string combinedImageInkData)
		{
			Ink _MyInk = new Ink();
			try
			{
				_MyInk.Load(Convert.FromBase64String(combinedImageInkData));
				if (_MyInk.ExtendedProperties.DoesPropertyExist(BACKGROUNDIMAGE))
				{
					byte[] _MybyteArr = (byte[])_MyInk.ExtendedProperties[BACKGROUNDIMAGE].Data;
                    _MyInk.Dispose();
					return Convert.ToBase64String(_MybyteArr);
				}
				else
				{
                    _MyInk.Dispose();
					return string.Empty;
				}
			}
			catch
			{
                _MyInk.Dispose();
				return string.Empty;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (_inkOverlay != null)
                {
                    _inkOverlay.Dispose();
                }
                if (_urlStrokes != null)
                {
                    _urlStrokes.Dispose();
                }
                if (components != null) 
				{
					components.Dispose();
                }
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._inkToolBar = new InkWeb.InkToolBar();
            this._statusBar = new System.Windows.Forms.StatusBar();
            this.SuspendLayout();
            // 
            // _inkToolBar
            // 
            this._inkToolBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this._inkToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this._inkToolBar.ButtonSize = new System.Drawing.Size(32, 32);
            this._inkToolBar.Dock = System.Windows.Forms.DockStyle.None;
            this._inkToolBar.DropDownArrows = true;
            this._inkToolBar.Enabled = false;
            this._inkToolBar.InkOverlay = null;
            this._inkToolBar.LinkButtonEnabled = false;
            this._inkToolBar.Location = new System.Drawing.Point(0, 0);
            this._inkToolBar.Name = "inkToolBar";
            this._inkToolBar.ShowToolTips = true;
            this._inkToolBar.Size = new System.Drawing.Size(600, 32);
            this._inkToolBar.TabIndex = 2;
            this._inkToolBar.Wrappable = false;
            this._inkToolBar.ShowRecoButtonPressed += new System.EventHandler(this.inkToolBar_ShowRecoButtonPressed);
            this._inkToolBar.LinkButtonPressed += new System.EventHandler(this.inkToolBar_LinkButtonPressed);
            // 
            // _statusBar
            // 
            this._statusBar.Location = new System.Drawing.Point(0, 484);
            this._statusBar.Name = "statusBar";
            this._statusBar.Size = new System.Drawing.Size(560, 16);
            this._statusBar.TabIndex = 1;
            // 
            // InkArea
            // 
            this.Controls.Add(this._statusBar);
            this.Controls.Add(this._inkToolBar);
            this.Name = "InkArea";
            this.Size = new System.Drawing.Size(560, 500);
            this.ResumeLayout(false);

		}
		#endregion
		protected override void OnResize(EventArgs e)
		{
			if (_inputArea != null)
			{
				// Repeats the constructor's layout so the surface keeps filling the space between
				// the toolbar and the status bar.
				_inputArea.Location = new System.Drawing.Point(0, _inkToolBar.Bottom);
				_inputArea.Size = new System.Drawing.Size(this.Width, this.Height - _inkToolBar.Height - _statusBar.Height);
			}
		}
		private void inputArea_Paint(object sender, PaintEventArgs e)
		{
			if (sender.GetType() == typeof(Panel))
			{
				// The one-time clear wipes the previous image, for example a larger one behind a
				// smaller centered one, before the new image is drawn.
				if (_repaintBackground)
				{
					e.Graphics.Clear(this.BackColor);
					_repaintBackground = false;
				}
				if (_backgroundImage != null)
				{
					// A fresh composed bitmap is built on every paint, at the surface's current
					// size.
					System.Drawing.Image _MyImage = _CreateBackgroundImage(_backgroundImage, _inputArea.Size, _backgroundImageStyle);
					if (_MyImage != null)
					{
						e.Graphics.DrawImage(_MyImage, 0, 0);
					}
				}
			}
		}
		private void insertBtn_Click(object sender, EventArgs e)
		{
			string hrefText = string.Empty;
			// In the inked URL area this text is the recognizer's result, which the user may have
			// edited; in the text URL area it is what was typed.
			hrefText = _urlCorrectionBox.Text;
			_AddMapFromUI(hrefText);
		}

		private void cancelBtn_Click(object sender, EventArgs e)
		{
			_RemoveURLArea();
			_inkToolBar.SwitchToInking();
		}

		private void InkingArea_Gesture(object sender, Microsoft.Ink.InkCollectorGestureEventArgs e)
		{
			// Only a Scratchout gesture whose first stroke is opaque erases ink. This handler
			// serves both the main overlay and the URL overlay.
			if ((e.Strokes[0].DrawingAttributes.Transparency == 0) && (e.Gestures[0].Id == ApplicationGesture.Scratchout))
			{
				Rectangle scratchoutRect = e.Strokes.GetBoundingBox();
				Ink _ink = e.Strokes.Ink;
				// Every stroke that the hit test finds inside the scratch-out's bounding box, with
				// a zero percent threshold, is deleted.
				Strokes _deletedStrokes = _ink.HitTest(scratchoutRect, 0.0F);
				_ink.DeleteStrokes(_deletedStrokes);
                _deletedStrokes.Dispose();
				// This local shadows the field, so the selection reset and repaint apply to
				// whichever overlay raised the gesture.
				InkOverlay _inkOverlay = (InkOverlay)sender;
				_inkOverlay.Selection = _inkOverlay.Ink.CreateStrokes();
				_inkOverlay.AttachedControl.Invalidate();
				_inkOverlay.AttachedControl.Update();
			}
		}

		private void InkingArea_CursorInRange(object sender, Microsoft.Ink.InkCollectorCursorInRangeEventArgs e)
		{
            // While the toolbar is in inking mode, the inverted end of the pen switches to Delete
            // mode and the normal tip switches back to Ink. This handler is shared with the URL
            // overlay.
            if (_inkToolBar.InInkingMode == true)
            {
                InkOverlay inkOverlay = (InkOverlay)sender;

                if (e.Cursor.Inverted == true)
                {
                    inkOverlay.EditingMode = InkOverlayEditingMode.Delete;
                }
                else
                {
                    inkOverlay.EditingMode = InkOverlayEditingMode.Ink;
                }
            }
		}

		private void urlOverlay_Stroke(object sender, Microsoft.Ink.InkCollectorStrokeEventArgs e)
		{
			// The first stroke triggers a repaint that removes the watermark. urlPanel_Paint runs
			// later, after _urlStrokes has gained this stroke.
			if (e.Stroke.Ink.Strokes.Count == 1)
			{
				((InkOverlay)sender).AttachedControl.Invalidate();
			}
			_urlStrokes.Add(e.Stroke);
            // Recognition is restarted so that the result covers every URL stroke written so far.
            _urlRecognizerContext.StopBackgroundRecognition();
            _urlRecognizerContext.BackgroundRecognize();
			
		}

		private void urlRecognizerContext_Recognition(object sender, Microsoft.Ink.RecognizerContextRecognitionEventArgs e)
		{
			_urlCorrectionBox.Text = e.Text;
		}

		private void urlPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Panel _myPanel = (Panel)sender;
			if (_urlStrokes.Count == 0)
			{
				string MyWaterMark = "Write URL Here";
				System.Drawing.Font MyFont = new Font(_myPanel.Font.Name, 28f);
				SolidBrush MyBrush = new SolidBrush(Color.DarkGray);
				Point myPoint = new Point(10, 10);
				e.Graphics.DrawString(MyWaterMark, MyFont, MyBrush, myPoint);
			}
			Pen _myPen = new Pen(Color.Black, 1.0f);
			e.Graphics.DrawLine(_myPen, new Point(0, _myPanel.Height - 25), new Point(_myPanel.Width, _myPanel.Height - 25));
		}

		private void Ink_InkDeleted(object sender, Microsoft.Ink.StrokesEventArgs e)
		{
			Ink _ink = (Ink)sender;
            // Recognition stops before the stroke set is swapped, and then restarts on all of the
            // strokes left in the URL ink.
            _urlRecognizerContext.StopBackgroundRecognition();
			_urlRecognizerContext.Strokes = null;
			_urlStrokes = null;
			_urlStrokes = _ink.Strokes;
			_urlRecognizerContext.Strokes = _urlStrokes;
			_urlRecognizerContext.BackgroundRecognize();
		}

		private void InkAreaInk_InkDeleted(object sender, Microsoft.Ink.StrokesEventArgs e)
		{
			// This trims deleted strokes out of the selection collection itself. With nothing left
			// selected, the link button is disabled.
			Strokes _trimmedStrokes = _TrimDeletedStrokes(_inkOverlay.Selection);
			if (_trimmedStrokes.Count == 0)
			{
				_inkToolBar.LinkButtonEnabled = false;
			}
			Ink _ink = (Ink)sender;
			if (_defaultRecognizerContext != null)
			{
                _defaultRecognizerContext.StopBackgroundRecognition();
				_defaultRecognizerContext.Strokes = null;
				_inkAreaStrokes = null;
				// The recognizer's stroke set is rebuilt from the remaining strokes, leaving out
				// transparent ones.
				_inkAreaStrokes = _GetNonTransparentStrokes(_ink.Strokes);
				_defaultRecognizerContext.Strokes = _inkAreaStrokes;
				_defaultRecognizerContext.BackgroundRecognize();
			}
		}
		private void _inkOverlay_Stroke(object sender, Microsoft.Ink.InkCollectorStrokeEventArgs e)
		{
			// Only opaque strokes drawn in Ink mode are recognized. Recognition is restarted so
			// the result covers the full set.
			if ((e.Stroke.DrawingAttributes.Transparency == (byte)0) && (_defaultRecognizerContext != null) && _inkOverlay.EditingMode == InkOverlayEditingMode.Ink)
			{
				_defaultRecognizerContext.Strokes.Add(e.Stroke);
                _defaultRecognizerContext.StopBackgroundRecognition();
				_defaultRecognizerContext.BackgroundRecognize();
			}
		}
		private void _defaultRecognizerContext_Recognition(object sender, RecognizerContextRecognitionEventArgs e)
		{
			_textData = e.Text;

			// TextData returns _textData in ink mode, so the status bar shows the latest result.
			_statusBar.Text = this.TextData;
		}

		private void inkToolBar_LinkButtonPressed(object sender, EventArgs e)
		{
			int left = 0;
			// The URL area opens at the left edge, 5 px below the pixel bottom of the selection;
			// _ShowURLArea moves it up if it would overflow.
			int top = _GetBottomOfStrokes(_inkOverlay.Selection) + 5;
			Point insertionPoint = new Point(left, top);
			_ShowURLArea(insertionPoint);
		}

		private void inkToolBar_ShowRecoButtonPressed(object sender, EventArgs e)
		{
			_statusBar.Visible = _inkToolBar.ShowRecoButtonPushed;
		}

		#region utility methods

		//
		//
		// Create Surfaces 
		//
		// ink collection surface
		private Control _CreateInkCollectionSurface(Color inkForeColor)
		{
			// The overlay is stored in the field and handed to the toolbar. The bare rethrow lets
			// a FileNotFoundException reach the constructor's fallback.
			try
			{
				// panel on which we write
				Panel inkingArea = new Panel();
				// create overlay
				_inkOverlay = new InkOverlay(inkingArea);

				// connect it to the ink tool bar
				_inkToolBar.InkOverlay = _inkOverlay;
				
				// particular attributes for this overlay
				_inkOverlay.DefaultDrawingAttributes.Color = inkForeColor;

				// hook up some event handlers
				_inkOverlay.Ink.InkDeleted += new StrokesEventHandler(InkAreaInk_InkDeleted);
				_inkOverlay.Stroke += new Microsoft.Ink.InkCollectorStrokeEventHandler(_inkOverlay_Stroke);
				_inkOverlay.CursorInRange += new Microsoft.Ink.InkCollectorCursorInRangeEventHandler(this.InkingArea_CursorInRange);
				// gesture support (client based only)
				if (PlatformDetection.IsClientGestureRecognizerEnabled() == true)
				{
					// Gestures are enabled only where the platform reports gesture recognition,
					// and Scratchout is the only one switched on.
					_inkOverlay.Gesture += new InkCollectorGestureEventHandler(InkingArea_Gesture);
					_inkOverlay.CollectionMode = CollectionMode.InkAndGesture;
					_inkOverlay.SetGestureStatus(ApplicationGesture.Scratchout, true);
				}

				// During construction _readOnly is still false at this point, so the overlay
				// starts enabled.
				_inkOverlay.Enabled = !_readOnly;
				return inkingArea;
			}
			catch
			{
				throw;
			}
		}

		// text area 
		private Control _CreateTextSurface()
		{
			TextBox textArea = new TextBox();
			textArea.Multiline = true;
			return textArea;
		}
		//
		//
		// Ink data serialization
		//
		//
		private string _SerializeInkData()
		{
			if (InkEnabled)
			{
				Ink dataToSave = _inkOverlay.Ink;
				// Clipping uses the surface's client rectangle.
				byte[] serializedStrokes = _SerializeInkToBytes(dataToSave, _inputArea.ClientRectangle);
				if (serializedStrokes != null)
				{
					return Convert.ToBase64String(serializedStrokes);
				}
				else
				{
					return string.Empty;
				}
			}
			else
			{
				return string.Empty;
			}
		}

		private byte[] _SerializeInkToBytes(Ink ink, Rectangle clipRectangle)
		{
			// Works on a clone, so clipping and saving leave the displayed ink alone. With no
			// strokes it returns null, which callers turn into an empty string.
			Ink _ink = ink.Clone();
			Strokes _tempStrokes = _ink.Strokes;
			if (_tempStrokes.Count > 0)
			{
				_ink = _ClipInkToRectangle(_ink, clipRectangle);
				byte[] _bytes = _ink.Save(PersistenceFormat.Gif);
				_tempStrokes.Dispose();
				_ink.Dispose();
				return _bytes;
			}
			else
			{
				_ink.Dispose();
				_tempStrokes.Dispose();
				return null;
			}
		}
		
		private byte[] _SerializeInkToBytes(Ink ink)
		{
			// Passes a zero-sized rectangle as the clip bounds.
			return _SerializeInkToBytes(ink, new Rectangle(0, 0, 0, 0));
		}

		private Strokes _GetNonTransparentStrokes(Strokes strokes)
		{
			// Returns a new collection on the same Ink holding only strokes with Transparency 0.
			Strokes returnVal = strokes.Ink.CreateStrokes();
			foreach (Stroke s in strokes)
			{
				if (s.DrawingAttributes.Transparency == 0)
				{
					returnVal.Add(s);
				}
			}
			return returnVal;
		}

		private string _RecognizeInkData()
		{
			Ink inkForReco = _inkOverlay.Ink;
			Strokes strokesToRecognize = inkForReco.Strokes;
			// The result of this call is discarded; recognition below uses the _defaultRecognizer
			// field.
			PlatformDetection.GetDefaultRecognizer();
			if ((strokesToRecognize.Count > 0) && (_defaultRecognizer != null))
			{
				RecognizerContext myRecognizerContext = _defaultRecognizer.CreateRecognizerContext();
				try
				{
					string _recognizedText = "";
					Divider _myDivider = new Divider(strokesToRecognize, myRecognizerContext);
					DivisionResult divisionResult = _myDivider.Divide();
					DivisionUnits words  = divisionResult.ResultByType(InkDivisionType.Segment);
					foreach (DivisionUnit word in words)
					{
						// Segment texts are joined with a trailing space each, for example two
						// segments "ink" and "web" give "ink web ".
						_recognizedText = _recognizedText + word.RecognitionString + " ";						
					}
					return _recognizedText;
				}
				catch
				{
					// If division throws, the fallback recognizes all strokes at once and returns
					// the top string when there is no error.
					myRecognizerContext.Strokes = strokesToRecognize;
					RecognitionStatus status;
					RecognitionResult result = myRecognizerContext.Recognize(out status);
					if ((status == RecognitionStatus.NoError) && (result != null))
					{
						return result.TopString;
					}
				}
			}
			return string.Empty;
		}
		//
		//
		// Background Imaging
		//
		//
		private System.Drawing.Image _GetImageFromURL(string url)
		{
			try
			{
				// Empty returns null directly. A null URL makes WebRequest.Create throw
				// ArgumentNullException, which the catch also turns into null.
				if (url == string.Empty)
				{
					return null;
				}
				System.Net.WebRequest _myWebRequest = System.Net.WebRequest.Create(url);
				System.Net.WebResponse _myWebResponse = _myWebRequest.GetResponse();
				System.Drawing.Image _tempImage = System.Drawing.Image.FromStream(_myWebResponse.GetResponseStream());
				return _tempImage;
			}
			catch(Exception ex)
			{
				Type exType = ex.GetType();
				string error = "";
				// Every other failure clears the stored URL and returns a control-sized
				// placeholder bitmap with a short message. UriFormatException and
				// NotSupportedException, SecurityException, and all other exceptions each get
				// different message text.
				_backgroundImageURL = string.Empty;
				if (exType == typeof(ArgumentNullException))
				{
					return null;
				}
				else if ((exType == typeof(UriFormatException)) || (exType == typeof(NotSupportedException)))
				{
					error = "Invalid URL";
				}
				else if (exType == typeof(System.Security.SecurityException))
				{
					error = "Image must exist on host server";	
				}
				System.Drawing.Image _tempImage = new Bitmap(this.Width, this.Height);
				//erase the rectangle
				Graphics _MyGraphics = Graphics.FromImage(_tempImage);
				_MyGraphics.Clear(this.BackColor);
				SolidBrush _MyBrush = new SolidBrush(this.ForeColor);
				_MyGraphics.DrawString("IMAGE NOT AVAILABLE - " + error, this.Font, _MyBrush, _inputArea.Height / 2 - this.Font.Height * 2, _inputArea.Width / 2 - 50);
				_MyGraphics.Dispose();
				_MyBrush.Dispose();
				return _tempImage;
			}
		}

		private Ink _CombineInkAndImageToInk(Ink ink, System.Drawing.Image backgroundImage)
		{
			MemoryStream _MyMemoryStream = new MemoryStream();
			// The image is GIF-encoded into the given Ink's extended property. The same Ink object
			// is changed in place and returned.
			backgroundImage.Save(_MyMemoryStream, ImageFormat.Gif);
			byte[] _MyByteArray = _MyMemoryStream.GetBuffer();
			ink.ExtendedProperties.Add(BACKGROUNDIMAGE, _MyByteArray);
			return ink;
		}

		private System.Drawing.Image _CreateBackgroundImage(System.Drawing.Image image, Size size, InkWeb.BackgroundImageStyle style)
		{
			System.Drawing.Image _tempImage = null;
			if (image != null)
			{
				// Each style maps to one composer; the result is null when no image is given.
				switch (style)
				{
					case InkWeb.BackgroundImageStyle.Center:
						_tempImage = _CenterImage(image, size);
						break;
					case InkWeb.BackgroundImageStyle.Stretch:
						_tempImage = _StretchImage(image, size);
						break;
					case InkWeb.BackgroundImageStyle.Tile:
						_tempImage = _TileImage(image, size);
						break;
					case InkWeb.BackgroundImageStyle.TopLeft:
						_tempImage = _TopLeftImage(image, size);
						break;
				}
			}
			return _tempImage;
		}

		private System.Drawing.Image _StretchImage(System.Drawing.Image image, Size size)
		{
			System.Drawing.Image _outImage = new Bitmap(size.Width, size.Height);
			Graphics _MyGraphics = Graphics.FromImage(_outImage);
			// Scales the image to fill the target size exactly.
			_MyGraphics.DrawImage(image, 0, 0, size.Width, size.Height);
			_MyGraphics.Dispose();
			return _outImage;
		}

		private System.Drawing.Image _TopLeftImage(System.Drawing.Image image, Size size)
		{
			System.Drawing.Image _outImage = new Bitmap(size.Width, size.Height);
			Graphics _MyGraphics = Graphics.FromImage(_outImage);
			// Draws the image at its native size from the origin; any part beyond the target is
			// cut off.
			_MyGraphics.DrawImage(image, 0, 0, image.Width, image.Height);
			_MyGraphics.Dispose();
			return _outImage;
		}

		private System.Drawing.Image _CenterImage(System.Drawing.Image image, Size size)
		{
			Point centerBlockPoint = new Point(size.Width / 2, size.Height / 2);
			// Example: target 400x300 and image 100x50 give center (200,150) and origin (150,125).
			// An image larger than the target gets a negative origin and is cropped on both sides.
			Point requiredOrigin = new Point(centerBlockPoint.X - image.Width / 2, centerBlockPoint.Y - image.Height / 2);
			System.Drawing.Image _outImage = new Bitmap(size.Width, size.Height);
			Graphics _MyGraphics = Graphics.FromImage(_outImage);
			_MyGraphics.DrawImage(image, requiredOrigin.X, requiredOrigin.Y, image.Width, image.Height);
			_MyGraphics.Dispose();
			return _outImage;
		}

		private System.Drawing.Image _TileImage(System.Drawing.Image image, Size size)
		{
			System.Drawing.Image _outImage = new Bitmap(size.Width, size.Height);
			Graphics _MyGraphics = Graphics.FromImage(_outImage);
			// Tiles from (0,0), stepping by the image size. Example: a 100x60 image in 250x130 is
			// drawn at x 0, 100, 200 and y 0, 60, 120, nine times, with the last column and row
			// cropped.
			for (int i = 0; i < _outImage.Height; i+= image.Height)
			{
				for (int j = 0; j < _outImage.Width; j+= image.Width)
				{
					_MyGraphics.DrawImage(image, j, i);
				}
			}
			_MyGraphics.Dispose();
			return _outImage;
		}

		private string _ImageInkData(System.Drawing.Image image, Microsoft.Ink.Ink ink)
		{
			if (InkEnabled)
			{
				Ink _tempInk;
				// With an image, it is embedded into the passed Ink, which callers supply as the
				// live overlay Ink. Without one, the overlay Ink is serialized as it stands.
				if (image != null)
				{
					_tempInk = _CombineInkAndImageToInk(ink, image);
				}
				else
				{
					_tempInk = _inkOverlay.Ink;
				}
				byte[] _bytes = _SerializeInkToBytes(_tempInk);
				if (_bytes == null)
				{
					return string.Empty;
				}
				return Convert.ToBase64String(_bytes);
			}
			else
			{
				return string.Empty;
			}
		}
		//
		//
		// Image Mapping
		//
		//
		private string _GetHyperlinkMap()
		{
			// The link list is split on spaces, and each name after "HREFS" is looked up in
			// CustomStrokes. Groups that still have live strokes are split by the Divider into one
			// AREA per segment, or produce one AREA for the whole group if division throws. Groups
			// with no strokes left are removed.
			string mapName = (string)_inkOverlay.Ink.ExtendedProperties[MAPNAMEGUID].Data;
			string _mapData = "<MAP NAME=\"" + WebUtility.HtmlEncode(mapName) + "\">\r\n";
			string _propData = (string)_inkOverlay.Ink.ExtendedProperties[HASMAPGUID].Data;
			string splitChar = " ";
			string[] _tempStringArray = _propData.Split(splitChar.ToCharArray());
			ArrayList _arrayListOfStoredHrefs = new ArrayList(_tempStringArray.Length);
			foreach (string _hrefText in _tempStringArray)
			{
				if (_hrefText != "HREFS")
				{
					Strokes _tempStrokes = _inkOverlay.Ink.CustomStrokes[_hrefText];
					_tempStrokes = _TrimDeletedStrokes(_tempStrokes);
					if (_tempStrokes.Count > 0)
					{
						try
						{
							//use the Divider class to group link strokes into separate link areas
							Divider _MyDivider = new Divider(_tempStrokes);
							DivisionResult tempDivisonResult = _MyDivider.Divide();
							foreach (DivisionUnit _tempDivisionUnit in tempDivisonResult.ResultByType(InkDivisionType.Segment))
							{
								_mapData += _GetAreaFromSegment(_tempDivisionUnit.Strokes, _hrefText);
							}
						}
						catch
						{
							_mapData += _GetAreaFromSegment(_tempStrokes, _hrefText);
						}
						_arrayListOfStoredHrefs.Add(_hrefText);
					}
					else
					{
						_inkOverlay.Ink.CustomStrokes.Remove(_hrefText);
					}
				}
			}
			if (_arrayListOfStoredHrefs.Count > 0)
			{
				string _propText = "HREFS";
				foreach (object _storedntry in _arrayListOfStoredHrefs)
				{
					_propText = _propText + " " + _storedntry.ToString();
				}
				// The link list is rewritten to hold only the names that still have strokes.
				_inkOverlay.Ink.ExtendedProperties.Add(HASMAPGUID, _propText);
				_mapData += "</MAP>\r\n";
			}
			else
			{
				// With no links left, every extended property is cleared, including the background
				// URL and image, and an empty string is returned.
				_inkOverlay.Ink.ExtendedProperties.Clear();
				_mapData = string.Empty;
			}
			return _mapData;
		}
		
		private Strokes _TrimDeletedStrokes(Strokes strokes)
		{
			// Deleted strokes are collected first and removed afterwards, so the collection is not
			// changed while it is being enumerated. The passed collection itself is modified and
			// returned.
			Strokes _tempStrokesToRemove = strokes.Ink.CreateStrokes();
			foreach (Stroke _tempStroke in strokes)
			{
				if (_tempStroke.Deleted)
				{
					_tempStrokesToRemove.Add(_tempStroke);
				}
			}
			strokes.Remove(_tempStrokesToRemove);
			return strokes;
		}

		private void _AddHyperLinkArea(Strokes strokes, string hrefText)
		{	
			// A blank or whitespace-only href is ignored.
			hrefText = hrefText.Trim();
			if (hrefText != string.Empty)
			{
				Ink _inkOverlay_ink = _inkOverlay.Ink;
				ExtendedProperty _mapNamesProp = null;
				// The first link creates the list "HREFS" and stores PostID as the map name.
				if (_inkOverlay_ink.ExtendedProperties.Contains(HASMAPGUID) == false)
				{
					_mapNamesProp = _inkOverlay_ink.ExtendedProperties.Add(HASMAPGUID, "HREFS");
					_inkOverlay_ink.ExtendedProperties.Add(MAPNAMEGUID, PostID);
				}
				else
				{
					_mapNamesProp = _inkOverlay_ink.ExtendedProperties[HASMAPGUID];
				}
				// Only the color changes to blue; the other default attributes carry over through
				// the clone.
				DrawingAttributes _hyperLinkAttributes = _inkOverlay.DefaultDrawingAttributes.Clone();
				_hyperLinkAttributes.Color = Color.Blue;
				strokes.ModifyDrawingAttributes(_hyperLinkAttributes);
				ExtendedProperty _LinkProp = null;
				foreach (Stroke _MyStroke in strokes)
				{
					// A stroke that already had a link is removed from its old href's group and
					// retagged, so each stroke belongs to one link.
					if (_MyStroke.ExtendedProperties.DoesPropertyExist(HYPERLINKHREFGUID))
					{
						_LinkProp = _MyStroke.ExtendedProperties[HYPERLINKHREFGUID];
						string _oldhref = (string)_LinkProp.Data;
						Strokes _oldHrefStrokes = _inkOverlay_ink.CustomStrokes[_oldhref];
						_oldHrefStrokes.Remove(_MyStroke);
						_LinkProp.Data = hrefText;
					}
					else
					{
						_MyStroke.ExtendedProperties.Add(HYPERLINKHREFGUID, hrefText);
					}
				}
				// Example: href " my page " is trimmed to "my page". The list gains "my_page",
				// while the stroke group is registered under "my page".
				_mapNamesProp.Data = _mapNamesProp.Data + " " + hrefText.Replace(' ', '_');
				_inkOverlay_ink.CustomStrokes.Add(hrefText, strokes);
			}
		}

		private string _GetAreaFromSegment(Strokes strokes, string hrefText)
		{
			Renderer _MyRenderer = new Renderer();
			Rectangle _inkOverlay_rectangle = strokes.Ink.Strokes.GetBoundingBox();
			Rectangle _segmentRect = strokes.GetBoundingBox();
			// Corners are taken relative to the top-left of the bounding box of all strokes in the
			// Ink, then converted from ink space to pixels. Example: ink bounds at (1000,500) and
			// segment 1500..3500 by 800..1800 give (500,300) and (2500,1300) before conversion.
			Point _leftCoord = new Point(_segmentRect.Left - _inkOverlay_rectangle.Left, _segmentRect.Top - _inkOverlay_rectangle.Top);
			Point _rightCoord = new Point(_segmentRect.Right - _inkOverlay_rectangle.Left, _segmentRect.Bottom - _inkOverlay_rectangle.Top);

			_MyRenderer.InkSpaceToPixel(_inputArea.CreateGraphics(), ref _leftCoord);
			_MyRenderer.InkSpaceToPixel(_inputArea.CreateGraphics(), ref _rightCoord);

			// The href is HTML-encoded and used as both HREF and TITLE.
			string _encodedHref = WebUtility.HtmlEncode(hrefText);
			return "<AREA SHAPE=RECT COORDS=\"" + _leftCoord.X + "," + _leftCoord.Y + "," + _rightCoord.X +
			"," + _rightCoord.Y + "\" HREF=\"" + _encodedHref + "\" TITLE=\"" + _encodedHref + "\">\r\n";
		}

		private void _AddMapFromUI(string hrefText)
		{
			// Links the current selection, clears the selection, closes the URL area, and returns
			// the toolbar to inking.
			_AddHyperLinkArea(_inkOverlay.Selection, hrefText);
			_inkOverlay.Selection = _inkOverlay.Ink.CreateStrokes();
			_RemoveURLArea();
			_inkToolBar.SwitchToInking();
		}

		//Show URL area that allows user to enter message link
		private void _ShowURLArea(Point insertionPoint)
		{
			//no recognition when url area is up.
			_inkOverlay.Enabled = false;

			// This local shadows the field, and each URL area gets a fresh recognizer context.
			// Without a recognizer, a plain text box is used instead.
			Recognizer _defaultRecognizer = PlatformDetection.GetDefaultRecognizer();
			if (_defaultRecognizer != null)
			{
				_urlControl = _CreateURLInkingArea(_defaultRecognizer.CreateRecognizerContext());
			}
			else
			{
				_urlControl = _CreateURLTextArea();
			}

			//check for cases like inset being too close to the bottom of the layout
			if ((insertionPoint.Y + _urlControl.Height) > _inputArea.Height)
			{
				// Clamps the area to the surface. Example: surface 452 high, insertion Y 420 and
				// area 80 high give Y 372.
				insertionPoint.Y = _inputArea.Height - _urlControl.Height;
			}

			_urlControl.Location = insertionPoint;

			//add cancel button
			Button _cancelButton = new Button();
			_cancelButton.Text = "X";
			_cancelButton.TextAlign = ContentAlignment.MiddleCenter;
			_cancelButton.Width = 35;
			// The cancel button sits 5 px from the right edge.
			_cancelButton.Left = _urlControl.Width - _cancelButton.Width - 5;
			_cancelButton.Top = _urlControl.Height / 2 - _cancelButton.Height / 2;
			_urlControl.Controls.Add((Control)_cancelButton);
			_cancelButton.Click += new EventHandler(cancelBtn_Click);

			//add submit button
			Button _insertButton = new Button();
			_insertButton.Text = "->";
			//insert button is to the left of the cancel button
			_insertButton.Width = 40;
			// With a 560-wide area, cancel starts at 520 and insert at 560-40-35-5 = 480, so the
			// two buttons touch.
			_insertButton.Left = _urlControl.Width - _insertButton.Width - _cancelButton.Width - 5;
			_insertButton.Top = _urlControl.Height / 2 - _insertButton.Height / 2;
			_urlControl.Controls.Add((Control)_insertButton);
			_insertButton.Click += new EventHandler(insertBtn_Click);
			_insertButton.Visible=true;

			_urlControl.Visible = true;

			//add the URL area to the input area		
			_inputArea.Controls.Add(_urlControl);
		}

		private void _RemoveURLArea()
		{
			// Detaches the recognition handler and drops the URL references. The URL control is
			// hidden rather than removed from _inputArea's controls, and main inking resumes
			// unless read-only.
			_urlRecognizerContext.Recognition -= new RecognizerContextRecognitionEventHandler(urlRecognizerContext_Recognition);
			_urlRecognizerContext = null;
			_urlCorrectionBox.Visible = false;
			_urlCorrectionBox = null;
			_urlStrokes = null;
			_urlControl.Visible = false;
			_urlControl = null;
			_inkOverlay.Enabled = !_readOnly;
		}

		private Control _CreateURLTextArea()
		{
			_urlCorrectionBox = new TextBox();
			_urlCorrectionBox.Height = 30;
			_urlCorrectionBox.Width = _inputArea.Width;			
			return _urlCorrectionBox;
		}

		private Control _CreateURLInkingArea(RecognizerContext recognizerContext)
		{
			Panel urlPanel = new Panel();
			urlPanel.Height = 80;
			// An 80-high panel with a borderless correction box along its bottom edge, tinted to
			// match the panel.
			urlPanel.BackColor = Color.Salmon;
			urlPanel.Width = _inputArea.Width;
			urlPanel.Paint += new PaintEventHandler(urlPanel_Paint);

			_urlCorrectionBox = new TextBox();
			_urlCorrectionBox.Height = 10;
			_urlCorrectionBox.Location = new Point(1, urlPanel.Height - _urlCorrectionBox.Height);
			_urlCorrectionBox.Width = urlPanel.Width;
			_urlCorrectionBox.BorderStyle = BorderStyle.None;
			_urlCorrectionBox.BackColor = urlPanel.BackColor;
			Font _urlCorrectionFont = new Font(urlPanel.Font.Name, 10);
			_urlCorrectionBox.Font = _urlCorrectionFont;
			
			
			_urlCorrectionBox.Visible = true;
			urlPanel.Controls.Add(_urlCorrectionBox);
			// The URL overlay shares the gesture and cursor handlers with the main overlay, and
			// has its own deletion and stroke handlers.
			InkOverlay urlOverlay = new InkOverlay(urlPanel);
			//gesture support (client based only)
			if (PlatformDetection.IsClientGestureRecognizerEnabled() == true)
				{
				urlOverlay.CollectionMode = CollectionMode.InkAndGesture;
				urlOverlay.SetGestureStatus(ApplicationGesture.Scratchout, true);
				urlOverlay.Gesture += new InkCollectorGestureEventHandler(this.InkingArea_Gesture);
			}
			urlOverlay.CursorInRange += new InkCollectorCursorInRangeEventHandler(this.InkingArea_CursorInRange);
			urlOverlay.Ink.InkDeleted += new Microsoft.Ink.StrokesEventHandler(this.Ink_InkDeleted);
			urlOverlay.Stroke += new InkCollectorStrokeEventHandler(urlOverlay_Stroke);	
			_urlStrokes = urlOverlay.Ink.CreateStrokes();
			if (_urlRecognizerContext != null)
			{
				_urlRecognizerContext = null;
			}
			_urlRecognizerContext = recognizerContext;
			// The URL factoid combined with Coerce forces recognition results into the factoid's
			// form.
			_urlRecognizerContext.Factoid = "(!IS_URL)";
			_urlRecognizerContext.RecognitionFlags = RecognitionModes.Coerce;
			_urlRecognizerContext.Recognition += new RecognizerContextRecognitionEventHandler(this.urlRecognizerContext_Recognition);
			_urlRecognizerContext.Strokes = _urlStrokes;
			// The URL overlay is enabled even though the main overlay stays disabled while this
			// area is open.
			urlOverlay.Enabled = true;
			return urlPanel;
		}

		private int _GetBottomOfStrokes(Strokes strokes)
		{
			Rectangle _strokeBoundingBoxRect = strokes.GetBoundingBox();
			Renderer _MyRenderer = new Renderer();
			// Converts the bottom-left corner of the strokes' bounding box from ink space to
			// pixels and returns its Y value.
			Point _alignPoint = new Point(_strokeBoundingBoxRect.Left, _strokeBoundingBoxRect.Bottom);
			//align the hot spot with the corner of the box
			_MyRenderer.InkSpaceToPixel(_inputArea.CreateGraphics(), ref _alignPoint);
			return _alignPoint.Y;
		}

		#endregion
	}
	#region enum definitions

	// enum for image style 

	public enum BackgroundImageStyle
	{
		/// <summary>
		/// Numbering starts at 1, which matches the 1..4 range accepted by the BackgroundImageStyle
		/// setter.
		/// </summary>
		TopLeft = 1,
		Tile = 2,
		Stretch = 3,
		Center = 4
	}

	#endregion
}
