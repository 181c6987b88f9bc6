// Stand-in for the Tablet PC ink library (Microsoft.Ink): the Renderer, which converts between
// ink space (HIMETRIC, 0.01 mm) and pixels of a Graphics and draws strokes.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Microsoft.Ink
{
    public class Renderer
    {
        private const float HimetricPerInch = 2540f;

        public void InkSpaceToPixel(Graphics graphics, ref Point point)
        {
            // Both axes are scaled by DpiX alone, while PixelToInkSpace uses DpiX and DpiY, so the
            // two conversions are not inverses on a device whose DPI differs by axis.
            InkSpaceToPixel(graphics.DpiX, ref point);
        }

        public void PixelToInkSpace(Graphics graphics, ref Point point)
        {
            point = new Point((int)Math.Round(point.X * HimetricPerInch / graphics.DpiX), (int)Math.Round(point.Y * HimetricPerInch / graphics.DpiY));
        }

        internal static void InkSpaceToPixel(float dpi, ref Point point)
        {
            point = new Point((int)Math.Round(point.X * dpi / HimetricPerInch), (int)Math.Round(point.Y * dpi / HimetricPerInch));
        }

        /// <summary>Draws the strokes, each with its colour, transparency and pen size.</summary>
        public void Draw(Graphics graphics, Strokes strokes)
        {
            Draw(graphics, strokes, Point.Empty, graphics.DpiX);
        }

        internal void Draw(Graphics graphics, Strokes strokes, Point inkOffset, float dpi)
        {
            SmoothingMode smoothing = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (Stroke stroke in strokes)
            {
                // RasterOperation is ignored and every stroke is drawn with plain alpha blending,
                // unlike the real Renderer, which applies it (MaskPen for highlighter ink, for
                // example).
                DrawingAttributes a = stroke.DrawingAttributes;
                float size = a.PenTip == PenTip.Rectangle ? Math.Max(a.Width, a.Height) : a.Width;
                Color color = Color.FromArgb(255 - a.Transparency, a.Color);
                Point[] points = stroke.GetPoints();
                for (int i = 0; i < points.Length; i++)
                {
                    Point p = new Point(points[i].X + inkOffset.X, points[i].Y + inkOffset.Y);
                    InkSpaceToPixel(dpi, ref p);
                    points[i] = p;
                }
                using (Pen pen = new Pen(color, Math.Max(1f, size * dpi / HimetricPerInch)))
                {
                    pen.StartCap = pen.EndCap = a.PenTip == PenTip.Rectangle ? LineCap.Square : LineCap.Round;
                    pen.LineJoin = LineJoin.Round;
                    if (points.Length == 1)
                        graphics.FillEllipse(new SolidBrush(color), points[0].X - pen.Width / 2, points[0].Y - pen.Width / 2, pen.Width, pen.Width);
                    else if (points.Length > 1)
                        graphics.DrawLines(pen, points);
                }
            }
            graphics.SmoothingMode = smoothing;
        }
    }
}
