using System;

namespace QuaviRa
{
	/// <summary>
	/// A master licence key that does not decode or decrypt.
	/// </summary>
	[Serializable]
	public class InValidMLKException : Exception
	{
		public InValidMLKException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Licence data or its key that does not encrypt or decrypt.
	/// </summary>
	[Serializable]
	public class InValidLicenseDataException : Exception
	{
		public InValidLicenseDataException(string message) : base(message)
		{
		}
	}
}
