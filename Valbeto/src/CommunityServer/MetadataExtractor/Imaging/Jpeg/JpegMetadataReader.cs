/*
 * Reads a JPEG's metadata into a Metadata object. JpegSegmentReader returns the segments before
 * the image data; EXIF APP1 segments go through ExifReader into the ExifDirectory, and
 * start-of-frame segments fill the JpegDirectory. Other segments are ignored, and
 * JpegProcessingException from the segment reader passes to the caller.
 */
using System.Collections.Generic;
using System.IO;
using Valbeto.CommunityServer.MetadataExtractor.Exif;
using Valbeto.CommunityServer.MetadataExtractor.Jpeg;

namespace Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg
{
    /// <summary>Reads the metadata of a JPEG image: its EXIF block and its frame header.</summary>
    public static class JpegMetadataReader
    {
        /// <summary>
        /// Reads from the current position of stream. Throws JpegProcessingException when the
        /// data is no JPEG.
        /// </summary>
        public static Metadata ReadMetadata(Stream stream)
        {
            Metadata metadata = new Metadata();
            foreach (KeyValuePair<byte, byte[]> segment in JpegSegmentReader.ReadSegments(stream))
            {
                byte marker = segment.Key;
                byte[] content = segment.Value;
                // IsExif also guarantees the 14 bytes ExifReader.Read relies on, and every EXIF
                // segment writes into the same directory.
                if (marker == JpegSegmentReader.MarkerApp1 && ExifReader.IsExif(content))
                {
                    ExifDirectory exif = (ExifDirectory)metadata.GetDirectory(typeof(ExifDirectory));
                    ExifReader.Read(content, exif);
                }
                else if (IsStartOfFrame(marker) && content.Length >= 6)
                    ReadFrame(marker, content, (JpegDirectory)metadata.GetDirectory(typeof(JpegDirectory)));
            }
            return metadata;
        }

        public static Metadata ReadMetadata(string fileName)
        {
            // The file stream is closed after reading, even when ReadMetadata throws.
            using (FileStream stream = File.OpenRead(fileName))
                return ReadMetadata(stream);
        }

        private static bool IsStartOfFrame(byte marker)
        {
            // The same frame test ImageInfo uses: C4, C8 and CC are not frames.
            return marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
        }

        private static void ReadFrame(byte marker, byte[] content, JpegDirectory directory)
        {
            // Marker 0xC2 gives 2, which JpegDirectory describes as "Progressive, Huffman".
            directory.SetObject(JpegDirectory.TagCompressionType, marker - 0xC0);
            directory.SetObject(JpegDirectory.TagDataPrecision, (int)content[0]);
            directory.SetObject(JpegDirectory.TagImageHeight, (content[1] << 8) | content[2]);
            directory.SetObject(JpegDirectory.TagImageWidth, (content[3] << 8) | content[4]);
            // The count from byte 5 is stored even when fewer component entries follow.
            int components = content[5];
            directory.SetObject(JpegDirectory.TagNumberOfComponents, components);
            // Only four component tags exist, and each 3-byte entry must lie wholly in the
            // content: three components need 15 bytes, the last at indexes 12 to 14. The tag for
            // component i is TagComponentData1 + i.
            for (int i = 0; i < components && i < 4 && 6 + i * 3 + 2 < content.Length; i++)
                directory.SetObject(JpegDirectory.TagComponentData1 + i, new JpegComponent(content[6 + i * 3], content[7 + i * 3], content[8 + i * 3]));
        }
    }
}
