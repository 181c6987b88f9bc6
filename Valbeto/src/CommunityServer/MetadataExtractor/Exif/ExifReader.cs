/*
 * Parses the EXIF block of a JPEG APP1 segment, a TIFF structure behind a six-byte header, into an
 * ExifDirectory. Read checks the header and the byte order mark, then ReadIfd walks the entries of
 * the first IFD and follows the EXIF sub-IFD pointer recursively. For every other entry, ReadValue
 * decodes the value by its TIFF format code into an int, string, DateTime, byte array, Rational or
 * double, or an array of these, and passes it to SetObject. Offsets count from the TIFF start and
 * are read in the byte order Read sets; entries that fail the range checks are skipped without
 * error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Valbeto.CommunityServer.MetadataExtractor.Lang;

namespace Valbeto.CommunityServer.MetadataExtractor.Exif
{
    /// <summary>
    /// Reads the EXIF block of a JPEG APP1 segment ("Exif\0\0" and a TIFF structure) into an
    /// ExifDirectory: the entries of the main image IFD and of the EXIF sub-IFD it points to.
    /// </summary>
    internal class ExifReader
    {
        /// <summary>
        /// The value of this tag is the offset of the EXIF sub-IFD, so ReadIfd follows it instead
        /// of storing it.
        /// </summary>
        private const int TagExifSubIfdOffset = 0x8769;
        /// <summary>
        /// Bytes per component, indexed by TIFF format code 1 to 12; ReadIfd rejects code 0 and
        /// codes of 13 or more.
        /// </summary>
        private static readonly int[] FormatSizes = { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8 };

        private readonly byte[] data;
        private readonly int tiffStart;
        /// <summary>
        /// Set by Read before any multi-byte read; false means big-endian ("MM").
        /// </summary>
        private bool littleEndian;
        /// <summary>
        /// Offsets of IFDs already read, so an IFD that points back to itself or to an earlier IFD
        /// is read once and the recursion ends.
        /// </summary>
        private readonly HashSet<int> visited = new HashSet<int>();

        private ExifReader(byte[] data, int tiffStart)
        {
            this.data = data;
            this.tiffStart = tiffStart;
        }

        /// <summary>Whether an APP1 segment holds EXIF data.</summary>
        public static bool IsExif(byte[] segment)
        {
            // The 14 bytes cover the 6-byte header and the 8-byte TIFF header that Read reads
            // without range checks, so callers must call this first.
            return segment.Length >= 14 && Encoding.ASCII.GetString(segment, 0, 6) == "Exif\0\0";
        }

        /// <summary>Reads the segment into directory; malformed entries are skipped.</summary>
        public static void Read(byte[] segment, ExifDirectory directory)
        {
            // A tiffStart of 6 skips "Exif\0\0", and every later offset counts from the TIFF
            // header, as TIFF offsets do.
            ExifReader reader = new ExifReader(segment, 6);
            string order = Encoding.ASCII.GetString(segment, 6, 2);
            // "II" is little-endian and "MM" big-endian; any other mark leaves the directory
            // untouched.
            if (order == "II")
                reader.littleEndian = true;
            else if (order != "MM")
                return;
            // 42 is the TIFF magic number, read in the chosen byte order: the bytes 2A 00 give 42
            // under "II".
            if (reader.UInt16(2) != 42)
                return;
            // Offset of the first IFD; only that IFD and sub-IFDs reached through 0x8769 are read,
            // because the next-IFD link after the entries is never followed.
            reader.ReadIfd((int)reader.UInt32(4), directory);
        }

        private bool InRange(int offset, int length)
        {
            // Offsets above int.MaxValue turn negative when cast to int, and the offset >= 0 test
            // turns them away.
            return offset >= 0 && length >= 0 && tiffStart + offset + length <= data.Length;
        }

        private int UInt16(int offset)
        {
            int a = data[tiffStart + offset], b = data[tiffStart + offset + 1];
            // Under "II" the bytes 34 12 give 0x1234; under "MM" the bytes 12 34 do.
            return littleEndian ? (b << 8) | a : (a << 8) | b;
        }

        private uint UInt32(int offset)
        {
            uint a = data[tiffStart + offset], b = data[tiffStart + offset + 1], c = data[tiffStart + offset + 2], d = data[tiffStart + offset + 3];
            return littleEndian ? (d << 24) | (c << 16) | (b << 8) | a : (a << 24) | (b << 16) | (c << 8) | d;
        }

        private void ReadIfd(int offset, ExifDirectory directory)
        {
            // An IFD needs at least its two-byte entry count, and an offset already visited
            // returns at once.
            if (!InRange(offset, 2) || !visited.Add(offset))
                return;
            int count = UInt16(offset);
            for (int i = 0; i < count; i++)
            {
                // Each entry is 12 bytes: tag (2), format (2), component count (4), and the value
                // or its offset (4).
                int entry = offset + 2 + i * 12;
                // A cut-off entry list ends the IFD; the entries read before it stay in the
                // directory.
                if (!InRange(entry, 12))
                    return;
                int tag = UInt16(entry);
                int format = UInt16(entry + 2);
                uint components = UInt32(entry + 4);
                // Capping components at int.MaxValue / 8 keeps byteCount from overflowing, since 8
                // bytes is the largest format size.
                if (format < 1 || format >= FormatSizes.Length || components > int.MaxValue / 8)
                    continue;
                int byteCount = (int)components * FormatSizes[format];
                // Values of up to four bytes sit inline at entry + 8. Three SHORTs (6 bytes) are
                // read at the offset stored there, while two SHORTs (4 bytes) are read inline.
                int valueOffset = byteCount <= 4 ? entry + 8 : (int)UInt32(entry + 8);
                if (!InRange(valueOffset, byteCount))
                    continue;

                if (tag == TagExifSubIfdOffset)
                {
                    // The sub-IFD offset is read as a 32-bit word at entry + 8 whatever the
                    // entry's format; visited keeps a self-referencing pointer from looping.
                    ReadIfd((int)UInt32(entry + 8), directory);
                    continue;
                }
                object value = ReadValue(tag, format, (int)components, valueOffset);
                if (value != null)
                    directory.SetObject(tag, value);
            }
        }

        /// <summary>
        /// A count of one yields a scalar, a larger count an array, and a count of zero an empty
        /// array (or an empty string for ASCII).
        /// </summary>
        private object ReadValue(int tag, int format, int count, int offset)
        {
            switch (format)
            {
                case 2: // ASCII
                    string text = Encoding.ASCII.GetString(data, tiffStart + offset, count);
                    // TIFF strings end at the first NUL; bytes above 0x7F decode as '?' under
                    // ASCII.
                    int nul = text.IndexOf('\0');
                    if (nul >= 0)
                        text = text.Substring(0, nul);
                    text = text.Trim();
                    DateTime date;
                    // Only the three date tags are parsed, and only in the EXIF form "yyyy:MM:dd
                    // HH:mm:ss"; a blank or unparsable date stays a string.
                    if ((tag == ExifDirectory.TagDateTime || tag == ExifDirectory.TagDateTimeOriginal || tag == ExifDirectory.TagDateTimeDigitized)
                        && DateTime.TryParseExact(text, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        return date;
                    return text;
                case 7: // UNDEFINED
                    byte[] bytes = new byte[count];
                    Array.Copy(data, tiffStart + offset, bytes, 0, count);
                    return bytes;
                case 5: // RATIONAL
                case 10: // SRATIONAL
                    Rational[] rationals = new Rational[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Each rational is two 32-bit words, numerator then denominator, so 8
                        // bytes per component.
                        uint n = UInt32(offset + i * 8), d = UInt32(offset + i * 8 + 4);
                        // SRATIONAL reinterprets the same words as signed: 0xFFFFFFFF becomes -1.
                        rationals[i] = format == 5 ? new Rational(n, d) : new Rational((int)n, (int)d);
                    }
                    return count == 1 ? (object)rationals[0] : rationals;
                case 11: // FLOAT
                case 12: // DOUBLE
                    double[] doubles = new double[count];
                    for (int i = 0; i < count; i++)
                    {
                        byte[] raw = new byte[format == 11 ? 4 : 8];
                        Array.Copy(data, tiffStart + offset + i * raw.Length, raw, 0, raw.Length);
                        // BitConverter uses the machine's byte order, so the bytes are reversed
                        // when the file's order differs.
                        if (littleEndian != BitConverter.IsLittleEndian)
                            Array.Reverse(raw);
                        doubles[i] = format == 11 ? BitConverter.ToSingle(raw, 0) : BitConverter.ToDouble(raw, 0);
                    }
                    return count == 1 ? (object)doubles[0] : doubles;
                // Covers format codes 1, 3, 4, 6, 8 and 9.
                default: // BYTE, SBYTE, SHORT, SSHORT, LONG, SLONG
                    int[] ints = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        switch (format)
                        {
                            case 1: ints[i] = data[tiffStart + offset + i]; break;
                            // SBYTE and SSHORT are sign-extended: 0xFF gives -1, and so does
                            // 0xFFFF.
                            case 6: ints[i] = (sbyte)data[tiffStart + offset + i]; break;
                            case 3: ints[i] = UInt16(offset + i * 2); break;
                            case 8: ints[i] = (short)UInt16(offset + i * 2); break;
                            // LONG (4) and SLONG (9) both take this branch and are read as one
                            // 32-bit word.
                            default: ints[i] = (int)UInt32(offset + i * 4); break;
                        }
                    }
                    return count == 1 ? (object)ints[0] : ints;
            }
        }
    }
}
