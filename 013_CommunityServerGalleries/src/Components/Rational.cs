using System;

namespace CommunityServer.Galleries.Components
{
	public class Rational
	{
		private Int32 numerator;
		private Int32 denominator;

		public Rational(){}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rational"/> class.
		/// </summary>
		/// <param name="numerator">The numerator.</param>
		/// <param name="denominator">The denominator.</param>
		public Rational(Int32 numerator, Int32 denominator)
		{
			this.numerator = numerator;
			this.denominator = denominator;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Rational"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		public Rational(string value)
		{
			// the value is in 2/3 style
			numerator = Int32.Parse(value.Substring(0, value.IndexOf("/")));
			denominator = Int32.Parse(value.Substring(value.IndexOf("/") + 1));
		}

		/// <summary>
		/// Gets or sets the numerator.
		/// </summary>
		/// <value>The numerator.</value>
		public Int32 Numerator{ set{ numerator = value; } get{ return numerator; } }

		public Int32 Denominator{ set{ denominator = value; } get{ return denominator; } }

		/// <summary>
		/// Gets the reciprocal.
		/// </summary>
		/// <value>The reciprocal.</value>
		public Rational Reciprocal
		{
			// A zero numerator gives a zero denominator, which ToString prints as just the
			// numerator.
			get{ return new Rational(this.denominator, this.numerator); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is integer.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is integer; otherwise, <c>false</c>.
		/// </value>
		public bool IsInteger
		{
			get
			{
				// 0/0 counts as an integer. Any other value over zero does not.
				return ((this.denominator == 1) || (this.denominator != 0) && ((this.numerator % this.denominator) == 0)) || ((this.denominator == 0) && (this.numerator == 0));
			}
		}

		/// <summary>
		/// Converts to double.
		/// </summary>
		/// <returns>This Rational as a Double.</returns>
		public double ToDouble()
		{
			return ((double)this.numerator / (double)this.denominator);
		}

		public float ToFloat()
		{
			return ((float)this.numerator / (float)this.denominator);
		}

		public byte ToByte()
		{
			return ((byte)(this.ToDouble()));
		}

		public Int32 ToInt()
		{
			// Integer division truncates toward zero, for example 7/2 gives 3. A zero denominator
			// throws DivideByZeroException.
			return (this.numerator / this.denominator);
		}

		public Int64 ToLong()
		{
			return this.ToInt();
		}

		public override string ToString()
		{
			return this.ToString(PropertyFormat.Fraction);
		}

		public string ToString(PropertyFormat format)
		{
			if (format == PropertyFormat.Decimal)
			{
				return this.ToDouble().ToString("0.0#");
			}
			if (this.denominator == 0)
			{
				return this.numerator.ToString();
			}
			// Mutates this instance in place, so after formatting, Numerator and Denominator
			// return the reduced pair. For example, 10/4 becomes 5/2.
			Simplify(ref this.numerator, ref this.denominator);
			if (this.numerator == 0)
			{
				return "0";
			}
			if (this.denominator == 1)
			{
				return this.numerator.ToString();
			}
			return (this.numerator + "/" + this.denominator);
		}

		public string ToDatabase()
		{
			return this.numerator + "/" + this.denominator;
		}

		private static void Simplify(ref Int32 numerator, ref Int32 denominator)
		{
			if (numerator != 0)
			{
				// The subtraction loop needs both values positive. A negative denominator never
				// terminates, and 0 only stops the loop when it equals the other value.
				int gcd = GCD(Math.Abs(numerator), denominator);
				numerator = numerator / gcd;
				denominator = denominator / gcd;
			}
		}

		private static int GCD(int num1, int num2)
		{
			while (num1 != num2)
			{
				if (num1 > num2)
				{
					num1 -= num2;
				}
				else
				{
					num2 -= num1;
				}
			}
			return num1;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (obj == this)
			{
				return true;
			}
			if (!(obj is Rational))
			{
				return false;
			}
			Rational rational = (Rational) obj;
			// Compares by value, so 1/2 equals 2/4. Hash codes come from the same double, which
			// keeps them consistent with Equals.
			return (this.ToDouble() == rational.ToDouble());
		}

		public override int GetHashCode()
		{
			return this.ToDouble().GetHashCode();
		}
	}
}
