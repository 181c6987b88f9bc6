using System;
using System.Globalization;

namespace Valbeto.CommunityServer.MetadataExtractor.Lang
{
    /// <summary>A fraction as EXIF stores it (numerator/denominator).</summary>
    [Serializable]
    public class Rational
    {
        private readonly long numerator;
        private readonly long denominator;

        public Rational(long numerator, long denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        /// <summary>Reads "n/d" (as ToString writes it) or a whole number "n".</summary>
        public Rational(string value)
        {
            string[] parts = value.Trim().Split('/');
            numerator = long.Parse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture);
            denominator = parts.Length > 1 ? long.Parse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture) : 1;
        }

        public long Numerator { get { return numerator; } }
        public long Denominator { get { return denominator; } }

        /// <summary>The value as a number; 0 for a zero denominator.</summary>
        public double DoubleValue()
        {
            return denominator == 0 ? 0 : (double)numerator / denominator;
        }

        /// <summary>The fraction in lowest terms, e.g. 10/40 gives 1/4.</summary>
        public Rational Simplify()
        {
            long a = Math.Abs(numerator), b = Math.Abs(denominator);
            while (b != 0) { long t = a % b; a = b; b = t; }
            return a <= 1 ? this : new Rational(numerator / a, denominator / a);
        }

        public override string ToString()
        {
            return numerator.ToString(CultureInfo.InvariantCulture) + "/" + denominator.ToString(CultureInfo.InvariantCulture);
        }
    }
}
