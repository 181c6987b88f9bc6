using System;

namespace Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg
{
    /// <summary>JPEG data that cannot be read.</summary>
    public class JpegProcessingException : Exception
    {
        public JpegProcessingException(string message) : base(message) { }
    }
}
