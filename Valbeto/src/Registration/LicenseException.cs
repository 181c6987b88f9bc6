using System;

namespace Valbeto.Registration
{
    /// <summary>A licence text that is malformed or cannot be verified.</summary>
    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message) { }
        public LicenseException(string message, Exception inner) : base(message, inner) { }
    }
}
