/*
 * Draws a bar chart of label and value pairs as a GIF, with the bars rising from a horizontal
 * axis, and writes the image straight to the page response instead of HTML. The constructor does
 * all the layout arithmetic up front (value ceiling, grid step, column width, font size, plotting
 * rectangle) and stores it in fields. OnPreRender then creates the bitmap, keeps its Graphics in a
 * field and calls DrawChart, which reads that shared state to draw the axes, grid, labels and
 * bars. DrawChart therefore works only after OnPreRender has set the graphics field.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.CP.common.widgets
{
	/// <summary>
	/// Creates an image of a horizontal bar chart
	/// </summary>
	class BarChartImage : WebControl
	{
#region Instance variables
        /// <summary>
        /// Grid step between horizontal lines, a power of ten picked by CalculateUnit.
        /// </summary>
        public double unit;
        public Color barcolor;
        public double barPortion;
        private int numCols;
        private int numRows;
        private int colWidth;
        private int rowHeight;
        /// <summary>
        /// Largest value rounded up to a whole number of units; this value maps to the full height
        /// of the bar area.
        /// </summary>
        private double cap;
        Graphics graphics;
        //width of the image
        private int width;
        //height of the image
        private int height;
        /// <summary>
        /// Each element must be a Pair whose First is a string label and whose Second is a boxed
        /// double; a boxed int or any other type makes the (double) unbox cast throw
        /// InvalidCastException.
        /// </summary>
        protected IList _data;
        private const int _minFontSize = 7;
        private const int _defaultFontSize = 10;
        private Font _xFont;
        private Font _yFont;
        private int _xTextAreaHeight;
        private Rectangle _barArea;
#endregion
        /// <summary>
        /// Field initializers run before the constructor body, so the fonts are built with this
        /// default; assigning FontFamily after construction does not change them.
        /// </summary>
        public String FontFamily = "Arial";

        #region Public Methods
        public BarChartImage(int lclWidth, int lclHeight, IList data)
        {
            // Scans for the largest value; cap starts at 0, so negative or all-zero data leaves it
            // at 0.
            foreach (Pair p in data)
            {
                double d = (double)(p.Second);
                if(cap < d)
                    cap = d;				
            }
            // A zero ceiling would break CalculateUnit and the row count, so 1 is used instead.
            if(cap == 0)
                cap = 1;
            unit = CalculateUnit(cap);
            // Rounds cap up to a multiple of the unit so the top grid line lands exactly on it;
            // for example, a maximum of 37 gives unit 10, and 37 % 10 = 7, so cap becomes
            // ceil(3.7)*10 = 40 and numRows is 4.
            if(cap%unit != 0)
            {
                cap = (Math.Ceiling(cap/unit))*unit;
            }

            numRows = (int)(cap/unit);

            // width keeps the full image width, while lclWidth is cut to the 90% used for columns;
            // the left 10% is kept for the value labels.
            width = lclWidth;
            lclWidth = Convert.ToInt32(lclWidth*(0.90));
            // There is one column more than there are items. For example, width 400 with 3 items
            // gives lclWidth 360, numCols 4, colWidth 90 and a font size of 90/10 = 9, which lies
            // inside the 7 to 10 clamp.
            numCols = data.Count+1;
            colWidth = lclWidth/numCols;
            int fontSize = colWidth/_defaultFontSize;
            fontSize = Math.Max(fontSize, _minFontSize);
            fontSize = Math.Min(fontSize, _defaultFontSize);
            _xFont = new Font(FontFamily, fontSize, FontStyle.Bold, GraphicsUnit.Pixel);
            // Room for two lines of text is kept both above and below the bars, for the amount
            // labels and the keys.
            _xTextAreaHeight = _xFont.Height*2;
            // The plotting rectangle starts at 10% of the width, below the top text band, and its
            // height leaves out both text bands.
            _barArea = new Rectangle(Convert.ToInt32(width*(0.1)), _xTextAreaHeight, lclWidth, lclHeight-(2*_xTextAreaHeight));
            // This is integer division, so numRows*rowHeight can fall short of the bar area
            // height, and the top grid line may then sit slightly below the area's top.
            rowHeight = _barArea.Height/numRows;
            height = lclHeight;
            _data = data;
            barcolor = Color.Green;
            barPortion = 0.6;
            _yFont = new Font(FontFamily, _defaultFontSize, FontStyle.Bold, GraphicsUnit.Pixel);
        }
 
        ////	Calculates Proper Unit of measurement according to Data Read
        private double CalculateUnit(double max)
        {
            // Picks the power of ten at or above a tenth of the maximum, which gives at most ten
            // grid rows. For example, a maximum of 37 gives 3.7, Log10 of about 0.57, a ceiling of
            // 1 and unit 10; a maximum of 100 gives Log10(10) = 1, unit 10 and ten rows.
            double exp = Math.Ceiling(Math.Log10(max/10));
            return Math.Pow(10.0,exp);
        }
        #endregion

#region Overwritten functions
        protected override void OnPreRender(System.EventArgs e)
        {
            // The content type is switched to GIF and the bitmap is written to the response
            // stream, so the response carries the image rather than markup.
            Page.Response.ContentType = "image/gif";
            //create the bitmap
            Bitmap bitmap = new Bitmap(width, height);
            // Kept in a field because DrawChart draws through it; it is disposed after the image
            // is saved.
            graphics = Graphics.FromImage(bitmap);
            //improving the picture
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            graphics.FillRectangle(Brushes.White, 0, 0, width+42, height);
            DrawChart();
            //now stream the image out
            bitmap.Save(Page.Response.OutputStream,ImageFormat.Gif);
            graphics.Dispose();
            bitmap.Dispose();
        }
#endregion

        #region Drawing functions
        private void DrawChart()
        {
            //draw the axes
            Pen pen = new Pen(Brushes.Black);

            Point intersection = new Point(_barArea.Left, _barArea.Bottom);
            // The vertical axis runs from the top of the image down to the bar area's bottom-left
            // corner, and the horizontal axis runs from there to the right edge.
            graphics.DrawLine(pen, new Point(intersection.X, 0), intersection);
            graphics.DrawLine(pen, intersection, new Point(width, intersection.Y));
                //draw horizontal lines and label them
                Pen pen2 = new Pen(Brushes.LightGray);

                // The inclusive bound draws numRows+1 lines, from the zero baseline up to the cap
                // line, each labelled with unit*i.
                for (int i=0; i<=numRows; i++)
                {
                    int y = _barArea.Bottom-(rowHeight*i);
                    graphics.DrawLine(pen2, new Point(intersection.X, y), new Point(width, y));
                    String text = (unit*i).ToString();
                    // Roughly right-aligns the label against the 10% margin by counting each
                    // character as one font size wide; the result is clamped to x = 1, so long
                    // labels start at the left edge.
                    int xPosText = Convert.ToInt32(Convert.ToInt32(width*(0.1))-(text.Length*_yFont.Size));
                    if(xPosText < 1)
                        xPosText = 1;
                    // Moves the label up by half a font size so it sits centred on its grid line.
                    graphics.DrawString(text, _yFont, Brushes.Black, new Point(xPosText, (int)(y-(_yFont.Size/2))));
                }

                // Bars take 60% of the column width and are centred in it, because rect.X adds
                // half of the leftover width.
                int barWidth = (int)(colWidth*barPortion);
                _data.GetEnumerator();
                for(int i=0; i<_data.Count; i++)
                {
                    Pair p = (Pair)_data[i];
                    String key = (String)p.First;
                    double val = (double)(p.Second);

                    // Column i starts at the vertical axis plus i column widths; the extra column
                    // counted in numCols stays empty at the right.
                    int x = intersection.X+(colWidth*i);
                    // Height scales with val/cap, so a value equal to cap fills the bar area; for
                    // example, an area height of 200, cap 40 and val 30 give 150 pixels.
                    int barHt = (int)((_barArea.Height)*val/cap);
                    Rectangle rect = new Rectangle();
                    int y = _barArea.Bottom-barHt;
                    rect.X = x+((colWidth-barWidth)/2);
                    rect.Y = y;
                    rect.Width = barWidth;
                    rect.Height = barHt;

                    //fill the bar
                    graphics.FillRectangle(new SolidBrush(barcolor), rect);
                    //stroke the bar
                    graphics.DrawRectangle(new Pen(Brushes.Black), rect);

                    //draw the amount above the bar
                    String amount = val.ToString();
                    // Centres the amount over the column with the same one-font-size-per-character
                    // estimate; a negative offset for long text is clamped to the column's left
                    // edge.
                    int xPos = (int)(colWidth-(amount.Length*_xFont.Size))/2;
                    if(xPos < 0)
                        xPos = 0;
                    graphics.DrawString(amount, _xFont, Brushes.Black, new Point(x+xPos, y-(int)(_xFont.Size)-1));

                    //draw the key below the bar
                    String k = key;
                    xPos = (int)(colWidth-(k.Length*_xFont.Size))/2;
                    if(xPos < 0)
                        xPos = 0;
                    // y+barHt equals the bar area bottom, so every key is drawn just below the
                    // horizontal axis whatever the bar height.
                    graphics.DrawString(k, _xFont, Brushes.Black, new Point(x+xPos, y+barHt+1));
                }
        }

#endregion
	}
}
