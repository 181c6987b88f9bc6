/*
 * Splits a JPEG stream into its marker segments up to the start of scan. It checks the
 * start-of-image marker first, then reads each length-prefixed segment whole and returns them in
 * stream order for JpegMetadataReader to pick from.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg
{
    /// <summary>Walks the marker segments of a JPEG stream up to the image data.</summary>
    internal static class JpegSegmentReader
    {
        public const byte MarkerApp1 = 0xE1;
        public const byte MarkerSos = 0xDA;
        public const byte MarkerEoi = 0xD9;

        /// <summary>
        /// The segments (marker, content without the length bytes) before the start of scan.
        /// Throws JpegProcessingException when the stream is no JPEG or ends inside a segment.
        /// </summary>
        public static List<KeyValuePair<byte, byte[]>> ReadSegments(Stream stream)
        {
            List<KeyValuePair<byte, byte[]>> segments = new List<KeyValuePair<byte, byte[]>>();
            // Anything but FF D8 as the first two bytes is rejected.
            if (stream.ReadByte() != 0xFF || stream.ReadByte() != 0xD8)
                throw new JpegProcessingException("The data is no JPEG image (no start-of-image marker).");
            while (true)
            {
                int b = stream.ReadByte();
                // An end of stream between segments returns the list without error, unlike an end
                // inside a segment.
                if (b == -1)
                    return segments;
                if (b != 0xFF)
                    throw new JpegProcessingException("Expected a JPEG marker.");
                int marker;
                do { marker = stream.ReadByte(); } while (marker == 0xFF);
                if (marker == -1)
                    return segments;
                // SOS begins the entropy-coded data, which has no length field, so the walk stops
                // there; EOI ends the image.
                if (marker == MarkerSos || marker == MarkerEoi)
                    return segments;
                // TEM and RST markers stand alone without a length field.
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                    continue;
                int hi = stream.ReadByte(), lo = stream.ReadByte();
                if (hi == -1 || lo == -1)
                    throw new JpegProcessingException("The JPEG data ends inside a segment header.");
                // The length counts its own two bytes, so 16 means 14 content bytes.
                int length = (hi << 8) | lo;
                if (length < 2)
                    throw new JpegProcessingException("A JPEG segment has an invalid length.");
                byte[] content = new byte[length - 2];
                int read = 0;
                // Stream.Read may return fewer bytes than asked, so this loops until the content
                // is full.
                while (read < content.Length)
                {
                    int n = stream.Read(content, read, content.Length - read);
                    if (n <= 0)
                        throw new JpegProcessingException("The JPEG data ends inside a segment.");
                    read += n;
                }
                // Segments keep their stream order, and repeated markers are all kept.
                segments.Add(new KeyValuePair<byte, byte[]>((byte)marker, content));
            }
        }
    }
}
