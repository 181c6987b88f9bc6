// Stand-in for the Tablet PC ink library (Microsoft.Ink): strokes (points in ink space, HIMETRIC
// units of 0.01 mm), stroke collections and drawing attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.Ink
{
    public enum PenTip
    {
        Ball = 0,
        Rectangle = 1
    }

    public enum RasterOperation
    {
        Black = 1,
        CopyPen = 13,
        MaskPen = 9,
        White = 16
    }

    public class DrawingAttributes
    {
        public DrawingAttributes()
        {
            Color = Color.Black;
            Width = 53f;
            Height = 1f;
            PenTip = PenTip.Ball;
            RasterOperation = RasterOperation.CopyPen;
        }

        public Color Color { get; set; }
        /// <summary>Pen width in ink space.</summary>
        public float Width { get; set; }
        /// <summary>Pen height in ink space (used by the rectangle tip).</summary>
        public float Height { get; set; }
        /// <summary>0 is opaque, 255 fully transparent.</summary>
        public byte Transparency { get; set; }
        public bool IgnorePressure { get; set; }
        public PenTip PenTip { get; set; }
        public RasterOperation RasterOperation { get; set; }

        public DrawingAttributes Clone()
        {
            return (DrawingAttributes)MemberwiseClone();
        }
    }

    public class Stroke
    {
        private readonly List<Point> _points;

        internal Stroke(Ink ink, int id, IEnumerable<Point> points, DrawingAttributes attributes)
        {
            Ink = ink;
            Id = id;
            _points = new List<Point>(points);
            DrawingAttributes = attributes;
            ExtendedProperties = new ExtendedProperties();
        }

        public Ink Ink { get; internal set; }
        public int Id { get; private set; }
        public DrawingAttributes DrawingAttributes { get; set; }
        public ExtendedProperties ExtendedProperties { get; private set; }
        /// <summary>True once the stroke has been deleted from its ink.</summary>
        public bool Deleted { get; internal set; }

        public Point[] GetPoints()
        {
            return _points.ToArray();
        }

        internal void SetPoints(IEnumerable<Point> points)
        {
            _points.Clear();
            _points.AddRange(points);
        }

        /// <summary>The box around the points, widened by half the pen on each side.</summary>
        public Rectangle GetBoundingBox()
        {
            if (_points.Count == 0)
                return Rectangle.Empty;
            int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
            foreach (Point p in _points)
            {
                left = Math.Min(left, p.X);
                top = Math.Min(top, p.Y);
                right = Math.Max(right, p.X);
                bottom = Math.Max(bottom, p.Y);
            }
            int pen = (int)Math.Ceiling(Math.Max(DrawingAttributes.Width, DrawingAttributes.PenTip == PenTip.Rectangle ? DrawingAttributes.Height : 0f) / 2);
            return Rectangle.FromLTRB(left - pen, top - pen, right + pen + 1, bottom + pen + 1);
        }

        /// <summary>The share (0-100) of the stroke's points inside the rectangle.</summary>
        internal float PercentInside(Rectangle rectangle)
        {
            if (_points.Count == 0)
                return 0f;
            int inside = 0;
            foreach (Point p in _points)
                if (rectangle.Contains(p))
                    inside++;
            return inside * 100f / _points.Count;
        }
    }

    /// <summary>
    /// A set of strokes of one ink. Changing the set never changes the ink itself.
    /// </summary>
    public class Strokes : IEnumerable, IDisposable
    {
        private readonly List<Stroke> _strokes = new List<Stroke>();

        internal Strokes(Ink ink, IEnumerable<Stroke> strokes)
        {
            Ink = ink;
            if (strokes != null)
                _strokes.AddRange(strokes);
        }

        public Ink Ink { get; private set; }

        public int Count
        {
            get { return _strokes.Count; }
        }

        public Stroke this[int index]
        {
            get { return _strokes[index]; }
        }

        public void Add(Stroke stroke)
        {
            if (stroke.Ink != Ink)
                throw new ArgumentException("The stroke belongs to another ink.");
            if (!_strokes.Contains(stroke))
                _strokes.Add(stroke);
        }

        public void Add(Strokes strokes)
        {
            foreach (Stroke stroke in strokes)
                Add(stroke);
        }

        public void Remove(Stroke stroke)
        {
            _strokes.Remove(stroke);
        }

        public void Remove(Strokes strokes)
        {
            foreach (Stroke stroke in strokes.ToList())
                _strokes.Remove(stroke);
        }

        public Rectangle GetBoundingBox()
        {
            Rectangle box = Rectangle.Empty;
            foreach (Stroke stroke in _strokes)
                box = box.IsEmpty ? stroke.GetBoundingBox() : Rectangle.Union(box, stroke.GetBoundingBox());
            return box;
        }

        public void ModifyDrawingAttributes(DrawingAttributes attributes)
        {
            foreach (Stroke stroke in _strokes)
                stroke.DrawingAttributes = attributes.Clone();
        }

        internal List<Stroke> ToList()
        {
            return new List<Stroke>(_strokes);
        }

        public IEnumerator GetEnumerator()
        {
            return _strokes.ToArray().GetEnumerator();
        }

        public void Dispose()
        {
            _strokes.Clear();
        }
    }
}
