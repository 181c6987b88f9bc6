/*
 * StringWriter over a supplied StringBuilder that reports the encoding given to its constructor
 * instead of UTF-16, so an XML writer over it declares that encoding.
 */
using System.IO;
using System.Text;

namespace QuariFen.CommunityServerStuff.Utilities
{
    internal class EncodedStringWriter : StringWriter
    {
        private Encoding _encoding;

        internal EncodedStringWriter(StringBuilder sb, Encoding encoding)
            : base(sb)
        {
            _encoding = encoding;
        }

        public override Encoding Encoding
        {
            get { return _encoding; }
        }
    }
}
