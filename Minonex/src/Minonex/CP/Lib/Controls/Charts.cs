/*
 * Two web controls render charts as inline SVG that is built in a StringBuilder and written in
 * RenderContents. BarChart scales every bar to the largest value. PieChart gives each non-negative
 * value its share of a full turn, drawn as a ring sector or a whole ring, and adds a colour-keyed
 * legend line per value. Coordinates are formatted with the invariant culture so SVG attributes
 * keep "." as the decimal point, and label text is HTML-encoded. Pie is a separate serializable
 * holder for one slice.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.CP.Lib.Controls
{
	/// <summary>Bars of labelled values (usage per day/month), drawn as inline SVG scaled to the largest value.</summary>
	public class BarChart : WebControl
	{
		/// <summary>
		/// labels and values are parallel lists that Add and Clear keep in step, because rendering
		/// reads labels[i] for values[i].
		/// </summary>
		private ArrayList labels = new ArrayList();
		private ArrayList values = new ArrayList();

		public BarChart() : base(HtmlTextWriterTag.Div) { }

		public void Add(string label, double value)
		{
			labels.Add(label);
			values.Add(value);
		}

		public void Clear()
		{
			labels.Clear();
			values.Clear();
		}

		public int Count
		{
			get { return values.Count; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// An empty Width or Height falls back to 300 by 120 pixels.
			int width = Width.IsEmpty ? 300 : (int)Width.Value;
			int height = Height.IsEmpty ? 120 : (int)Height.Value;
			// max starts at 0, so with no values or only zeros it stays 0 and every bar height
			// becomes 0.
			double max = 0;
			foreach (double v in values)
				max = Math.Max(max, v);
			int labelHeight = 14;
			// Each value gets an equal slot, for example 300 px over 4 values gives 75 px; with no
			// values the slot is 0, which avoids dividing by zero.
			double slot = values.Count == 0 ? 0 : (double)width / values.Count;
			StringBuilder svg = new StringBuilder();
			svg.AppendFormat(CultureInfo.InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\">", width, height);
			for (int i = 0; i < values.Count; i++)
			{
				double v = (double)values[i];
				// The drawable height excludes the 14 px label strip and a 2 px gap: with height
				// 120, max 50 and v 25, h = 25/50 × 104 = 52.
				double h = max <= 0 ? 0 : v / max * (height - labelHeight - 2);
				// Each bar fills the middle 70% of its slot; with a 75 px slot, bar 0 starts at x
				// 11.25 and is 52.5 wide, and y = 120 − 14 − 52 = 54 keeps it standing on the
				// label strip.
				svg.AppendFormat(CultureInfo.InvariantCulture, "<rect class=\"bar\" x=\"{0:0.#}\" y=\"{1:0.#}\" width=\"{2:0.#}\" height=\"{3:0.#}\"><title>{4}</title></rect>",
					i * slot + slot * 0.15, height - labelHeight - h, slot * 0.7, h, HttpUtility.HtmlEncode(v.ToString("N0")));
				// The label is centred in its slot, 2 px above the bottom edge.
				svg.AppendFormat(CultureInfo.InvariantCulture, "<text x=\"{0:0.#}\" y=\"{1}\" font-size=\"10\" text-anchor=\"middle\">{2}</text>",
					i * slot + slot / 2, height - 2, HttpUtility.HtmlEncode((string)labels[i]));
			}
			svg.Append("</svg>");
			writer.Write(svg.ToString());
		}
	}

	/// <summary>
	/// Shares of a whole (used / available space) as a ring drawn in inline SVG, with a legend beside it:
	/// chartWidthPercentage of the width is the chart, thicknessPercentage of its radius the ring.
	/// </summary>
	public class PieChart : WebControl
	{
		private ArrayList labels = new ArrayList();
		private ArrayList values = new ArrayList();
		private int width;
		private int height;
		/// <summary>
		/// This share of the width holds the ring; the legend is drawn to its right.
		/// </summary>
		public double chartWidthPercentage = 0.5;
		/// <summary>
		/// 1.0 gives an inner radius of 0, so the ring becomes a full pie.
		/// </summary>
		public double thicknessPercentage = 1.0;

		/// <summary>
		/// Colours repeat by index modulo 6, so the seventh value reuses the first colour.
		/// </summary>
		private static readonly string[] Colors = { "#3366cc", "#dc3912", "#ff9900", "#109618", "#990099", "#0099c6" };

		public PieChart(int width, int height) : base(HtmlTextWriterTag.Div)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>A chart of the given values (label -> number).</summary>
		public PieChart(int width, int height, IDictionary data) : this(width, height)
		{
			if (data != null)
				foreach (DictionaryEntry e in data)
					Add(Convert.ToString(e.Key), Convert.ToDouble(e.Value));
		}

		public void Add(string label, double value)
		{
			labels.Add(label);
			values.Add(value);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			double total = 0;
			foreach (double v in values)
				total += Math.Max(0, v);
			double chartWidth = width * chartWidthPercentage;
			// With width 300, height 100 and the default share, chartWidth is 150, r = 49 and the
			// centre is at (50, 50).
			double r = Math.Min(chartWidth, height) / 2 - 1;
			double inner = r * (1 - thicknessPercentage);
			double cx = r + 1, cy = height / 2.0;
			StringBuilder svg = new StringBuilder();
			svg.AppendFormat(CultureInfo.InvariantCulture, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\">", width, height);
			// Drawing starts at the top, at −π/2; because SVG's y axis points down, growing angles
			// run clockwise.
			double angle = -Math.PI / 2;
			for (int i = 0; i < values.Count; i++)
			{
				double v = Math.Max(0, (double)values[i]);
				string color = Colors[i % Colors.Length];
				// Zero or negative values draw no slice and do not move the angle, but they still
				// get a legend row.
				if (total > 0 && v > 0)
				{
					double sweep = v / total * 2 * Math.PI;
					// A slice that covers the whole turn would be an arc whose endpoints coincide,
					// which draws nothing. It is therefore drawn as a circle at the mid radius
					// with a stroke of width r − inner, and the 1e-9 margin absorbs rounding.
					if (sweep >= 2 * Math.PI - 1e-9)
						svg.AppendFormat(CultureInfo.InvariantCulture, "<circle cx=\"{0:0.##}\" cy=\"{1:0.##}\" r=\"{2:0.##}\" fill=\"none\" stroke=\"{3}\" stroke-width=\"{4:0.##}\"/>",
							cx, cy, (r + inner) / 2, color, r - inner);
					else
						svg.AppendFormat(CultureInfo.InvariantCulture, "<path d=\"{0}\" fill=\"{1}\"/>", Sector(cx, cy, r, inner, angle, angle + sweep), color);
					angle += sweep;
				}
				// Legend rows sit 14 px apart, with each 10 px swatch ending 1 px above its text
				// baseline.
				double ly = 12 + i * 14;
				svg.AppendFormat(CultureInfo.InvariantCulture, "<rect x=\"{0:0.##}\" y=\"{1:0.##}\" width=\"10\" height=\"10\" fill=\"{2}\"/><text x=\"{3:0.##}\" y=\"{4:0.##}\" font-size=\"11\">{5}</text>",
					chartWidth + 6, ly - 9, color, chartWidth + 20, ly, HttpUtility.HtmlEncode((string)labels[i] + " (" + (total > 0 ? (v * 100 / total).ToString("0") : "0") + "%)"));
			}
			svg.Append("</svg>");
			writer.Write(svg.ToString());
		}

		private static string Sector(double cx, double cy, double r, double inner, double a0, double a1)
		{
			// The large-arc flag is set when the sweep exceeds π, so the arc takes the long way
			// round.
			int large = a1 - a0 > Math.PI ? 1 : 0;
			// The path traces the outer arc clockwise (sweep flag 1), then a line inward, then the
			// inner arc back counter-clockwise (flag 0), and closes; with an inner radius of 0 the
			// inner arc collapses to the centre and leaves a wedge.
			return String.Format(CultureInfo.InvariantCulture,
				"M{0:0.##},{1:0.##} A{2:0.##},{2:0.##} 0 {3} 1 {4:0.##},{5:0.##} L{6:0.##},{7:0.##} A{8:0.##},{8:0.##} 0 {3} 0 {9:0.##},{10:0.##} Z",
				cx + r * Math.Cos(a0), cy + r * Math.Sin(a0), r, large, cx + r * Math.Cos(a1), cy + r * Math.Sin(a1),
				cx + inner * Math.Cos(a1), cy + inner * Math.Sin(a1), inner, cx + inner * Math.Cos(a0), cy + inner * Math.Sin(a0));
		}
	}
}

namespace Minonex.CP.Lib.Controls
{
	/// <summary>One slice of a pie chart image: its name, its share of the whole (0..1) and its colour.</summary>
	[System.Serializable]
	public class Pie
	{
		public string name;
		public double percentage;
		public System.Drawing.Color color;
	}
}
