/*
 * Identifies a power tool by four strings; equality and hashing both derive from those fields, so
 * keys behave consistently as dictionary keys.
 */
using System;

namespace Minonex.Services.PowerTools
{
	#region PowerToolKey

	[Serializable]
	public struct PowerToolKey
	{
		public string ShortName;
		public string Version;
		public string DAPIVersion;
		public string DAPIRelease;

		public override string ToString()
		{
			// A null field formats as empty text.
			return string.Format("{0}:{1}:{2}:{3}",
									this.ShortName,
									this.Version,
									this.DAPIVersion,
									this.DAPIRelease);
		}

		public static bool operator == (PowerToolKey left, PowerToolKey right)
		{
			// Fields are compared with ordinal string equality, returning false at the first
			// mismatch.
			if ( left.ShortName != right.ShortName ) {
				return false;
			}
			if ( left.Version != right.Version) {
				return false;
			}
			if ( left.DAPIVersion != right.DAPIVersion) {
				return false;
			}
			if ( left.DAPIRelease != right.DAPIRelease ) {
				return false;
			}
			return true;
		}

		public static bool operator != (PowerToolKey left, PowerToolKey right)
		{
			return (!(left == right));
		}

		public override bool Equals(object obj)
		{
			if ( obj == null ) { return false; }
			// Rejects other types before the unboxing cast below could throw.
			if ( this.GetType() != obj.GetType() ) { return false; }

			PowerToolKey right = (PowerToolKey) obj;
			return (this == right);
		}

		public override int GetHashCode()
		{
			// Equal keys format identically, so their hashes match.
			return this.ToString().GetHashCode();
		}
	}

	#endregion
}
