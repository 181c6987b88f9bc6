/*
 * Identifies an image as JPEG, GIF, PNG or BMP from its first bytes and reads its pixel size, plus
 * the JPEG comment segments when asked. Check resets the state, picks a format from the first two
 * bytes and hands over to the matching Check method. That method reads the rest of the header and
 * sets format, width and height, which the properties report afterwards. The stream is read
 * forward from its current position and never rewound, and CollectComments only takes effect if
 * set before Check.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg
{
    /// <summary>
    /// Tells the format and size of an image (JPEG, GIF, PNG or BMP) from its header, reading the
    /// stream from its current position (rewind it before reading the image again).
    /// </summary>
    public class ImageInfo
    {
        public const int FORMAT_JPEG = 0;
        public const int FORMAT_GIF = 1;
        public const int FORMAT_PNG = 2;
        public const int FORMAT_BMP = 3;

        /// <summary>
        /// Indexed by the FORMAT_ constants, so their values and this order must match.
        /// </summary>
        private static readonly string[] MimeTypes = { "image/jpeg", "image/gif", "image/png", "image/bmp" };

        private readonly Stream stream;
        /// <summary>
        /// Stays -1 until a Check finds a format, which makes MimeType return null.
        /// </summary>
        private int format = -1;
        private int width;
        private int height;
        private bool collectComments;
        private List<string> comments;

        public ImageInfo(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>One of the FORMAT_ constants once Check succeeded; -1 before or when it failed.</summary>
        public int Format { get { return format; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public string MimeType { get { return format < 0 ? null : MimeTypes[format]; } }

        /// <summary>Whether Check also gathers the comments (JPEG comment segments) of the image.</summary>
        public bool CollectComments { get { return collectComments; } set { collectComments = value; } }

        /// <summary>The comments gathered by Check; null when none were (or none were asked for).</summary>
        public string[] Comments { get { return comments == null || comments.Count == 0 ? null : comments.ToArray(); } }

        /// <summary>Reads the header; false when the data is no image of a known format or is cut short.</summary>
        public bool Check()
        {
            // Resetting first means a failed Check leaves none of an earlier Check's values
            // behind.
            format = -1;
            width = height = 0;
            comments = collectComments ? new List<string>() : null;
            // Fewer than two bytes gives null, so Check returns false.
            byte[] head = Read(2);
            if (head == null)
                return false;
            if (head[0] == 0xFF && head[1] == 0xD8)
                return CheckJpeg();
            // Only the first two bytes are matched here; each Check method verifies the rest of
            // the signature.
            if (head[0] == 'G' && head[1] == 'I')
                return CheckGif();
            if (head[0] == 0x89 && head[1] == 'P')
                return CheckPng();
            if (head[0] == 'B' && head[1] == 'M')
                return CheckBmp();
            return false;
        }

        /// <summary>
        /// Walks the marker segments after the start-of-image marker until the first start-of-frame
        /// segment gives the size. Every other exit returns whether a frame was already found, so
        /// data cut short after the frame still counts as a JPEG.
        /// </summary>
        private bool CheckJpeg()
        {
            while (true)
            {
                int b = stream.ReadByte();
                // A byte that is not a marker ends the walk.
                if (b != 0xFF)
                    return format == FORMAT_JPEG;
                int marker;
                // Extra 0xFF fill bytes before a marker are skipped.
                do { marker = stream.ReadByte(); } while (marker == 0xFF);
                // End of stream, end of image and start of scan end the walk, so no size is taken
                // from the scan data.
                if (marker == -1 || marker == 0xD9 || marker == 0xDA)
                    return format == FORMAT_JPEG;
                // TEM and RST markers stand alone without a length field.
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                    continue;
                byte[] len = Read(2);
                if (len == null)
                    return format == FORMAT_JPEG;
                // The big-endian length counts its own two bytes, so the content is length - 2
                // bytes; a length under 2 cannot be valid.
                int length = (len[0] << 8) | len[1];
                if (length < 2)
                    return format == FORMAT_JPEG;
                // SOF markers run from C0 to CF without C4, C8 and CC. Only the first frame sets
                // the size; a later one is read as plain content.
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC && format != FORMAT_JPEG)
                {
                    byte[] frame = Read(length - 2);
                    if (frame == null || frame.Length < 5)
                        return false;
                    // frame[0] is the sample precision, followed by height and width as big-endian
                    // 16-bit values.
                    height = (frame[1] << 8) | frame[2];
                    width = (frame[3] << 8) | frame[4];
                    format = FORMAT_JPEG;
                    // The size is known; only comments can still follow.
                    if (!collectComments)
                        return true;
                    continue;
                }
                // Other segments are read whole only to move past them; their content is kept only
                // for comments.
                byte[] content = Read(length - 2);
                if (content == null)
                    return format == FORMAT_JPEG;
                if (marker == 0xFE && collectComments)
                    comments.Add(Encoding.GetEncoding("iso-8859-1").GetString(content).TrimEnd('\0'));
            }
        }

        private bool CheckGif()
        {
            byte[] rest = Read(8);
            // Accepts "GIF87a" and "GIF89a"; the screen width and height follow as little-endian
            // 16-bit values.
            if (rest == null || rest[0] != 'F' || rest[1] != '8' || (rest[2] != '7' && rest[2] != '9') || rest[3] != 'a')
                return false;
            width = rest[4] | (rest[5] << 8);
            height = rest[6] | (rest[7] << 8);
            format = FORMAT_GIF;
            return true;
        }

        private bool CheckPng()
        {
            byte[] rest = Read(22);
            // Only "NG" and the IHDR chunk type are checked; width and height follow as big-endian
            // 32-bit values.
            if (rest == null || rest[0] != 'N' || rest[1] != 'G' || rest[10] != 'I' || rest[11] != 'H' || rest[12] != 'D' || rest[13] != 'R')
                return false;
            width = (rest[14] << 24) | (rest[15] << 16) | (rest[16] << 8) | rest[17];
            height = (rest[18] << 24) | (rest[19] << 16) | (rest[20] << 8) | rest[21];
            format = FORMAT_PNG;
            return true;
        }

        private bool CheckBmp()
        {
            byte[] rest = Read(24);
            if (rest == null)
                return false;
            // Width and height are little-endian 32-bit values at file offsets 18 and 22, in the
            // BMP info header.
            width = rest[16] | (rest[17] << 8) | (rest[18] << 16) | (rest[19] << 24);
            int h = rest[20] | (rest[21] << 8) | (rest[22] << 16) | (rest[23] << 24);
            // A negative height marks a top-down bitmap, so -600 gives a height of 600.
            height = h < 0 ? -h : h;
            format = FORMAT_BMP;
            return true;
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so this loops until count bytes arrive;
        /// it returns null at end of stream and an empty array for a count of 0.
        /// </summary>
        private byte[] Read(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }
    }
}
