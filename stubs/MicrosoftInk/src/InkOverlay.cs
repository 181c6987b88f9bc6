// Stand-in for the Tablet PC ink library (Microsoft.Ink): the InkOverlay, which collects ink
// written with the mouse on a control and draws it there; in Delete mode it erases and in Select
// mode it selects strokes by dragging a rectangle. The mouse has no eraser end and no gesture
// recognizer exists here, so CursorInRange always reports a pen and Gesture is never raised.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Ink
{
    public enum InkOverlayEditingMode
    {
        Ink = 0,
        Delete = 1,
        Select = 2
    }

    public enum InkOverlayEraserMode
    {
        StrokeErase = 0,
        PointErase = 1
    }

    public enum CollectionMode
    {
        InkOnly = 0,
        GestureOnly = 1,
        InkAndGesture = 2
    }

    public enum ApplicationGesture
    {
        AllGestures = 0,
        NoGesture = 0xF000,
        Scratchout = 0xF001
    }

    public class Cursor
    {
        internal Cursor(string name, bool inverted)
        {
            Name = name;
            Inverted = inverted;
        }

        public string Name { get; private set; }
        /// <summary>True for a pen's eraser end.</summary>
        public bool Inverted { get; private set; }
    }

    public class Gesture
    {
        internal Gesture(ApplicationGesture id)
        {
            Id = id;
        }

        public ApplicationGesture Id { get; private set; }
    }

    public class InkCollectorStrokeEventArgs : EventArgs
    {
        public InkCollectorStrokeEventArgs(Cursor cursor, Stroke stroke, bool cancel)
        {
            Cursor = cursor;
            Stroke = stroke;
            Cancel = cancel;
        }

        public Cursor Cursor { get; private set; }
        public Stroke Stroke { get; private set; }
        public bool Cancel { get; set; }
    }

    public class InkCollectorCursorInRangeEventArgs : EventArgs
    {
        public InkCollectorCursorInRangeEventArgs(Cursor cursor, bool newCursor)
        {
            Cursor = cursor;
            NewCursor = newCursor;
        }

        public Cursor Cursor { get; private set; }
        public bool NewCursor { get; private set; }
    }

    public class InkCollectorGestureEventArgs : EventArgs
    {
        public InkCollectorGestureEventArgs(Cursor cursor, Strokes strokes, Gesture[] gestures)
        {
            Cursor = cursor;
            Strokes = strokes;
            Gestures = gestures;
        }

        public Cursor Cursor { get; private set; }
        public Strokes Strokes { get; private set; }
        public Gesture[] Gestures { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void InkCollectorStrokeEventHandler(object sender, InkCollectorStrokeEventArgs e);
    public delegate void InkCollectorCursorInRangeEventHandler(object sender, InkCollectorCursorInRangeEventArgs e);
    public delegate void InkCollectorGestureEventHandler(object sender, InkCollectorGestureEventArgs e);
    public delegate void InkOverlaySelectionChangedEventHandler(object sender, EventArgs e);

    public class InkOverlay : IDisposable
    {
        private readonly Cursor _mouse = new Cursor("Mouse", false);
        private readonly HashSet<ApplicationGesture> _gestures = new HashSet<ApplicationGesture>();
        private readonly Renderer _renderer = new Renderer();
        private Ink _ink = new Ink();
        private Strokes _selection;
        private bool _enabled;
        private List<Point> _points;
        private Point _dragStart;

        public InkOverlay(Control attachedControl)
        {
            AttachedControl = attachedControl;
            DefaultDrawingAttributes = new DrawingAttributes();
            EraserWidth = 53;
            _selection = _ink.CreateStrokes();
            // Ink is drawn over what the control's other Paint handlers draw, so the handler is
            // added once the control exists on screen, after theirs.
            if (attachedControl.IsHandleCreated)
                attachedControl.Paint += Control_Paint;
            else
                attachedControl.HandleCreated += Control_HandleCreated;
        }

        public event InkCollectorStrokeEventHandler Stroke;
        public event InkCollectorCursorInRangeEventHandler CursorInRange;
        public event InkCollectorGestureEventHandler Gesture;
        public event InkOverlaySelectionChangedEventHandler SelectionChanged;

        public Control AttachedControl { get; private set; }
        public DrawingAttributes DefaultDrawingAttributes { get; set; }
        public InkOverlayEditingMode EditingMode { get; set; }
        public InkOverlayEraserMode EraserMode { get; set; }
        /// <summary>Eraser width in ink space.</summary>
        public int EraserWidth { get; set; }
        public CollectionMode CollectionMode { get; set; }

        public Ink Ink
        {
            get { return _ink; }
            set
            {
                if (_enabled)
                    throw new InvalidOperationException("The ink can only be replaced while the overlay is disabled.");
                _ink = value;
                _selection = _ink.CreateStrokes();
                AttachedControl.Invalidate();
            }
        }

        public Strokes Selection
        {
            get { return _selection; }
            set
            {
                _selection = value ?? _ink.CreateStrokes();
                if (SelectionChanged != null)
                    SelectionChanged(this, EventArgs.Empty);
                AttachedControl.Invalidate();
            }
        }

        /// <summary>While enabled, mouse input on the control writes, erases or selects ink.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled)
                    return;
                _enabled = value;
                if (value)
                {
                    AttachedControl.MouseDown += Control_MouseDown;
                    AttachedControl.MouseMove += Control_MouseMove;
                    AttachedControl.MouseUp += Control_MouseUp;
                    AttachedControl.MouseEnter += Control_MouseEnter;
                }
                else
                {
                    AttachedControl.MouseDown -= Control_MouseDown;
                    AttachedControl.MouseMove -= Control_MouseMove;
                    AttachedControl.MouseUp -= Control_MouseUp;
                    AttachedControl.MouseEnter -= Control_MouseEnter;
                    _points = null;
                }
            }
        }

        /// <summary>Which gestures to report; they take effect with a gesture recognizer.</summary>
        public void SetGestureStatus(ApplicationGesture gesture, bool listen)
        {
            if (listen)
                _gestures.Add(gesture);
            else
                _gestures.Remove(gesture);
        }

        private Point ToInkSpace(Point pixel)
        {
            using (Graphics g = AttachedControl.CreateGraphics())
                _renderer.PixelToInkSpace(g, ref pixel);
            return pixel;
        }

        private void Control_HandleCreated(object sender, EventArgs e)
        {
            AttachedControl.HandleCreated -= Control_HandleCreated;
            AttachedControl.Paint += Control_Paint;
        }

        private void Control_Paint(object sender, PaintEventArgs e)
        {
            _renderer.Draw(e.Graphics, _ink.Strokes);
            if (_selection.Count > 0)
            {
                Rectangle box = _selection.GetBoundingBox();
                Point topLeft = box.Location, bottomRight = new Point(box.Right, box.Bottom);
                _renderer.InkSpaceToPixel(e.Graphics, ref topLeft);
                _renderer.InkSpaceToPixel(e.Graphics, ref bottomRight);
                using (Pen dashed = new Pen(Color.Gray) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                    e.Graphics.DrawRectangle(dashed, Rectangle.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y));
            }
        }

        private void Control_MouseEnter(object sender, EventArgs e)
        {
            if (CursorInRange != null)
                CursorInRange(this, new InkCollectorCursorInRangeEventArgs(_mouse, false));
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            _dragStart = e.Location;
            _points = new List<Point>();
            _points.Add(ToInkSpace(e.Location));
            if (EditingMode == InkOverlayEditingMode.Delete)
                Erase(_points[0]);
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (_points == null)
                return;
            Point point = ToInkSpace(e.Location);
            if (EditingMode == InkOverlayEditingMode.Delete)
            {
                Erase(point);
                return;
            }
            _points.Add(point);
            if (EditingMode == InkOverlayEditingMode.Ink && _points.Count > 1)
            {
                // Draw the new piece at once; the whole stroke is drawn on the next paint.
                Stroke preview = new Ink().AddStroke(_points.GetRange(_points.Count - 2, 2), DefaultDrawingAttributes.Clone());
                using (Graphics g = AttachedControl.CreateGraphics())
                    _renderer.Draw(g, new Strokes(preview.Ink, new[] { preview }));
            }
        }

        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            if (_points == null)
                return;
            List<Point> points = _points;
            _points = null;
            if (EditingMode == InkOverlayEditingMode.Ink)
            {
                Stroke stroke = _ink.AddStroke(points, DefaultDrawingAttributes.Clone());
                InkCollectorStrokeEventArgs args = new InkCollectorStrokeEventArgs(_mouse, stroke, false);
                if (Stroke != null)
                    Stroke(this, args);
                if (args.Cancel)
                    _ink.DeleteStrokes(new Strokes(_ink, new[] { stroke }));
            }
            else if (EditingMode == InkOverlayEditingMode.Select)
            {
                // Select mode here only picks the strokes with at least half their points inside
                // the dragged rectangle; unlike the real InkOverlay, it draws no selection handles
                // and offers no dragging to move or resize the selected strokes.
                Point a = ToInkSpace(_dragStart), b = ToInkSpace(e.Location);
                Rectangle area = Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X) + 1, Math.Max(a.Y, b.Y) + 1);
                Selection = _ink.HitTest(area, 50f);
            }
            AttachedControl.Invalidate();
        }

        /// <summary>Stroke erase deletes whole strokes under the eraser; point erase only their points there.</summary>
        private void Erase(Point point)
        {
            float radius = EraserWidth / 2f;
            Strokes hit = _ink.HitTest(point, radius);
            if (hit.Count == 0)
                return;
            if (EraserMode == InkOverlayEraserMode.PointErase)
            {
                Rectangle area = new Rectangle(point.X - (int)radius, point.Y - (int)radius, (int)(2 * radius) + 1, (int)(2 * radius) + 1);
                Strokes emptied = _ink.CreateStrokes();
                foreach (Stroke stroke in hit)
                {
                    List<Point> kept = new List<Point>();
                    foreach (Point p in stroke.GetPoints())
                        if (!area.Contains(p))
                            kept.Add(p);
                    // Point erase here drops only the points inside the eraser's square and keeps
                    // the rest as one stroke, so erasing the middle of a line leaves its two ends
                    // joined by a straight segment; the real InkOverlay's point erase cuts the
                    // stroke into separate pieces at the erased spot.
                    stroke.SetPoints(kept);
                    if (kept.Count == 0)
                        emptied.Add(stroke);
                }
                hit = emptied;
            }
            _ink.DeleteStrokes(hit);
            AttachedControl.Invalidate();
        }

        public void Dispose()
        {
            Enabled = false;
            AttachedControl.Paint -= Control_Paint;
            AttachedControl.HandleCreated -= Control_HandleCreated;
        }
    }
}
