/*
 * A web control that replaces the page response with a GIF of a pseudo-3D pie chart during
 * OnPreRender. The graphics field is created there and disposed after the image is saved, and
 * every drawing helper paints through it. DrawPieChart turns each slice's fraction into a circle
 * angle. GetEllipseAngle maps that angle onto the flattened ellipse. DrawPie paints a darker
 * extruded edge under each slice's top face. Slices are drawn in an order that paints the front
 * ones last.
 */
using System;

using System.Web;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Controls;

namespace Minonex.CP.common.widgets
{
    /// <summary>
    /// PieChartImage.
    /// </summary>
    /// <remarks>
    /// The PieChartImage class encapsulates all information required 
    /// for generating a pie chart. 
    /// </remarks>
    internal class PieChartImage : WebControl
    {
        /// <summary>
        /// Only valid while OnPreRender runs; the helpers assume it has been assigned.
        /// </summary>
        private Graphics graphics;

        private int width;
        private int height;
        private int chartWidth;
        private int legendWidth;

        private int thickness;

        /// <summary>
        /// Each Pie's percentage is a fraction of the whole, not a percent: 0.25 gives a 90 degree
        /// slice.
        /// </summary>
        private Pie[] pies;

        public PieChartImage(int width, int height, int thickness, Pie[] pies)
        {
            this.width = width;
            this.height = height;
            this.thickness = thickness;
            this.chartWidth = width;
            this.legendWidth = width - this.width;

            this.pies = pies;
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.Page.Response.ContentType = "image/gif";

            // The ellipse uses height minus thickness, so the extruded rim fits inside this
            // bitmap.
            Bitmap bitmap = (Bitmap) new Bitmap(this.width, this.height);
            graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            SolidBrush brush;

            // Fill bitmap with white
            brush = new SolidBrush(Color.White);
            graphics.FillRectangle(brush, 0, 0, this.chartWidth, this.height);

            this.DrawPieChart();
            
            // Save
            bitmap.Save(this.Page.Response.OutputStream, ImageFormat.Gif);
            this.graphics.Dispose();
            bitmap.Dispose();
        }

        /// <summary>
        /// GDI+ angles run clockwise from the positive x-axis with y pointing down, so -180 is the
        /// left edge, -90 the top and 90 the bottom. The first loop goes clockwise from the left
        /// over the back half. It stops at the slice that would pass the bottom. The second loop
        /// then walks back from the last slice, starting at 180, down to that stopping slice, so
        /// the slice at the bottom is painted over its neighbours.
        /// </summary>
        private void DrawPieChart()
        {
            int x = 0, y = 0, sweepAngle;

            //	Going in clockwise direction
            //	Angles are flipped so that angles are measured in counter clockwise direction

            int prevCircleAngle = -180;
            int startEllipseAngle = -180;
            int endCircleAngle, endEllipseAngle, sweep;
            Pie p;
            int currentIndex = 0;
            for (; currentIndex < this.pies.Length; currentIndex++)
            {
                p = this.pies[currentIndex];

                // A fraction of 0.1 gives Math.Round(36.0) = 36. Rounding gaps collect in the
                // slice where the two loops meet, because the second loop measures from 180 and
                // not from the first loop's end.
                sweepAngle = (int)Math.Round(p.percentage * 360);

                endCircleAngle = prevCircleAngle + sweepAngle;
                endEllipseAngle = this.GetEllipseAngle(endCircleAngle);

                sweep = endEllipseAngle - startEllipseAngle;

                // Either the previous slice ended exactly at the bottom, or this one crosses it.
                // In both cases the slice and every slice after it are left for the second loop,
                // which starts at currentIndex.
                if (startEllipseAngle == 90 || endEllipseAngle > 90)
                {
                    break;
                }

                // Slices ending at a non-negative angle are drawn with thickness
                if (endEllipseAngle >= 0)
                    DrawPie(p.color, x, y, chartWidth, this.height - this.thickness, startEllipseAngle, sweep, this.thickness);
                else
                    DrawPie(p.color, x, y, chartWidth, this.height - this.thickness, startEllipseAngle, sweep, 0);

                startEllipseAngle = endEllipseAngle;
                prevCircleAngle = endCircleAngle;
            }

            endCircleAngle = 180;
            endEllipseAngle = 180;

            // If the first loop never broke, currentIndex equals the slice count and this loop
            // draws nothing.
            for (int i = this.pies.Length - 1; i >= currentIndex; i--)
            {
                p = this.pies[i];

                sweepAngle = (int)Math.Round(360d * p.percentage);

                prevCircleAngle = endCircleAngle - sweepAngle;
                startEllipseAngle = this.GetEllipseAngle(prevCircleAngle);

                sweep = endEllipseAngle - startEllipseAngle;

                DrawPie(p.color, x, y, chartWidth, this.height - this.thickness, startEllipseAngle, sweep, this.thickness);

                endCircleAngle = prevCircleAngle;
                endEllipseAngle = startEllipseAngle;
            }
        }

        /// <summary>
        /// Returns the angle, on the squashed ellipse, of the point the circle angle lands on after
        /// scaling the circle vertically by k. Multiples of 90 lie on an axis and map to
        /// themselves. Other angles are reduced to an acute angle, converted, and put back into
        /// their quadrant. With height 110, thickness 10 and width 200, k is 0.5, so 45 becomes
        /// atan(0.5) ≈ 27 and -45 becomes -27.
        /// </summary>
        private int GetEllipseAngle(int circleAngle)
        {
            if ((circleAngle % 90) == 0)
                return circleAngle;

            // Find angle wrt x-axis
            int x = 0;

            // Radius of circle 
            double r = this.width / 2;

            // Ratio of height to the diameter of the ellipse
            double k = (1d * (this.height - this.thickness)) / this.chartWidth;

            if (circleAngle < -90)
                x = 180 + circleAngle;
            else if (circleAngle < 0)
                x = -1 * circleAngle;
            else if (circleAngle < 90)
                x = circleAngle;
            else if (circleAngle > 90 && circleAngle < 180)
                x = 180 - circleAngle;

            // Find corresponding y and x points of radius side
            double xPoint, yPoint;
            xPoint = r * Math.Cos((Math.PI * x) / 180);
            yPoint = r * Math.Sin((Math.PI * x) / 180);

            // r cancels out in yPoint / xPoint, so only k and the angle decide the result.
            int ellipseAngle = (int)Math.Round(Math.Atan((yPoint * k) / xPoint) * 180d / Math.PI);

            if (circleAngle < -90)
                return ellipseAngle - 180;
            else if (circleAngle < 0)
                return ellipseAngle * -1;
            else if (circleAngle > 90 && circleAngle < 180)
                return 180 - ellipseAngle;
            else
                return ellipseAngle;
        }

        #region Other functions

        private void DrawPie(Color color, int x, int y, int width, int height, int startAngle, int sweepAngle, int thickness)
        {
            Color bottomColor;
            bottomColor = this.GetDarkColor(color, 75);

            this.DrawPie(bottomColor, color, x, y, width, height, startAngle, sweepAngle, thickness);
        }

        /// <summary>
        /// Paints thickness-1 copies in the bottom colour, shifted down by 1 to thickness-1 pixels,
        /// then the top face at y. A thickness of 0 or 1 paints only the top face.
        /// </summary>
        private void DrawPie(Color bottomColor, Color topColor, int x, int y, int width, int height, int startAngle, int sweepAngle, int thickness)
        {
            for (int i = 1; i < thickness; i++)
            {
                SolidBrush solidBrush = new SolidBrush(bottomColor);
                this.graphics.FillPie(solidBrush, x, y + i, width, height, startAngle, sweepAngle);
            }
            this.graphics.FillPie(new SolidBrush(topColor), x, y, width, height, startAngle, sweepAngle);
        }

        /// <summary>
        /// Subtracts intensity from each channel and clamps at 0: (200, 100, 50) with 75 gives
        /// (125, 25, 0). Alpha is dropped, so the result is opaque.
        /// </summary>
        private Color GetDarkColor(Color c, int intensity)
        {
            int red = 0, green = 0, blue = 0;

            if (c.R > intensity)
                red = c.R - intensity;

            if (c.G > intensity)
                green = c.G - intensity;

            if (c.B > intensity)
                blue = c.B - intensity;

            return Color.FromArgb(red, green, blue);
        }

        private void DrawLegend()
        {
            //	Legend color
            //	Name , percentage

            int legendSize;
            int count = this.pies.Length;
            // Each legend row gets an equal share of the image height. An empty pies array makes
            // this integer division throw.
            legendSize = this.height / count;

            //	Ratio of legend text to color box
            int boxSize = (int)Math.Round(legendSize * 0.8);
            Font f = new Font("Verdana", (float)(boxSize / 2));

            int x = this.chartWidth + legendSize, y = 0;

            for (int i = 0; i < this.pies.Length; i++)
            {
                //	Color box
                this.graphics.FillRectangle(new SolidBrush(this.pies[i].color), x, y, boxSize / 2, boxSize);

                //	Text
                this.graphics.DrawString(
                    this.pies[i].name + " " + (this.pies[i].percentage * 100d) + "%",
                    f,
                    new SolidBrush(Color.Black),
                    x + boxSize,
                    y);

                y = y + legendSize;
            }
        }

        #endregion
    }
}
