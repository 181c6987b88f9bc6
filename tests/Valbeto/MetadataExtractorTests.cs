/*
 * Checks the JPEG metadata reader and the image format sniffer against a photo built in memory. A
 * JPEG from System.Drawing gets an EXIF APP1 segment and a comment segment right after its start
 * marker. The EXIF data is a hand-written little-endian TIFF block, so the expected tag values,
 * descriptions and order are known exactly. A PNG checks the refusal paths, and a last test checks
 * rational parsing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Valbeto.CommunityServer.MetadataExtractor;
using Valbeto.CommunityServer.MetadataExtractor.Exif;
using Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg;
using Valbeto.CommunityServer.MetadataExtractor.Jpeg;
using Valbeto.CommunityServer.MetadataExtractor.Lang;
using Xunit;

namespace Tests.Valbeto
{
    public class MetadataExtractorTests
    {
        /// <summary>A real 8x6 JPEG (System.Drawing) with an EXIF APP1 segment written in after SOI.</summary>
        private static byte[] PhotoWithExif()
        {
            byte[] jpeg;
            using (Bitmap bitmap = new Bitmap(8, 6))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.CornflowerBlue);
                bitmap.Save(ms, ImageFormat.Jpeg);
                jpeg = ms.ToArray();
            }

            // TIFF, little-endian: IFD0 at 8 (Make, Orientation, pointer to the EXIF sub-IFD),
            // sub-IFD (DateTimeOriginal, ExposureTime, FNumber), then the values that do not fit.
            List<byte> tiff = new List<byte>();
            // These append 16- and 32-bit values low byte first, matching the II byte order.
            Action<int> u16 = v => { tiff.Add((byte)v); tiff.Add((byte)(v >> 8)); };
            Action<int> u32 = v => { u16(v & 0xFFFF); u16(v >> 16); };
            byte[] make = Encoding.ASCII.GetBytes("TestCam\0");
            byte[] date = Encoding.ASCII.GetBytes("2009:01:05 10:15:00\0");
            // Each IFD is a 2-byte count, 3 entries of 12 bytes and a 4-byte next offset, 42 bytes
            // in all: IFD0 is at 8, the sub-IFD at 50, and values start at 92.
            int ifd0 = 8, sub = ifd0 + 2 + 3 * 12 + 4, values = sub + 2 + 3 * 12 + 4;
            // The out-of-line values follow one another: make at 92 (8 bytes), date at 100 (20
            // bytes), exposure at 120 (8 bytes), F-number at 128.
            int makeAt = values, dateAt = makeAt + make.Length, exposureAt = dateAt + date.Length, fnumberAt = exposureAt + 8;
            // TIFF header: byte order, the value 42, then the offset of IFD0.
            tiff.AddRange(Encoding.ASCII.GetBytes("II")); u16(42); u32(ifd0);
            u16(3);
            // Each entry is tag, type, count, then the value or its offset. Type 2 is ASCII, type
            // 3 a short stored inline, type 4 a long holding the sub-IFD offset, and type 5 a
            // rational reached by offset.
            u16(0x010F); u16(2); u32(make.Length); u32(makeAt);
            u16(0x0112); u16(3); u32(1); u32(6);
            u16(0x8769); u16(4); u32(1); u32(sub);
            // A next-IFD offset of zero ends the chain.
            u32(0);
            u16(3);
            u16(0x829A); u16(5); u32(1); u32(exposureAt);
            u16(0x829D); u16(5); u32(1); u32(fnumberAt);
            u16(0x9003); u16(2); u32(date.Length); u32(dateAt);
            u32(0);
            tiff.AddRange(make); tiff.AddRange(date);
            // Rationals are numerator then denominator: 1/125 for the exposure and 28/10 for the
            // F-number, which are described as 1/125 sec and F2.8.
            u32(1); u32(125); u32(28); u32(10);

            List<byte> app1 = new List<byte>(Encoding.ASCII.GetBytes("Exif\0\0"));
            app1.AddRange(tiff);
            // The APP1 marker follows SOI, and its big-endian length counts its own 2 bytes plus
            // the payload.
            List<byte> result = new List<byte> { 0xFF, 0xD8, 0xFF, 0xE1, (byte)((app1.Count + 2) >> 8), (byte)(app1.Count + 2) };
            result.AddRange(app1);
            byte[] comment = Encoding.ASCII.GetBytes("Sunset at the pier");
            // A comment segment with the same length rule, carrying the text ImageInfo should
            // report.
            result.AddRange(new byte[] { 0xFF, 0xFE, (byte)((comment.Length + 2) >> 8), (byte)(comment.Length + 2) });
            result.AddRange(comment);
            // Starting at 2 skips the original SOI, since one was already written.
            for (int i = 2; i < jpeg.Length; i++)
                result.Add(jpeg[i]);
            return result.ToArray();
        }

        [Fact]
        public void ExifFieldsAndFrameSizeAreReadFromAPhoto()
        {
            Metadata metadata = JpegMetadataReader.ReadMetadata(new MemoryStream(PhotoWithExif()));

            ExifDirectory exif = (ExifDirectory)metadata.GetDirectory(typeof(ExifDirectory));
            JpegDirectory frame = (JpegDirectory)metadata.GetDirectory(typeof(JpegDirectory));
            // Exactly two directories result: EXIF and the JPEG frame directory.
            Assert.Equal(2, metadata.GetDirectoryCount());
            Assert.Equal("TestCam", exif.GetString(ExifDirectory.TagMake));
            // GetObject turns the stored date text into a DateTime.
            Assert.Equal(new DateTime(2009, 1, 5, 10, 15, 0), exif.GetObject(ExifDirectory.TagDateTimeOriginal));
            Assert.Equal("1/125 sec", exif.GetDescription(ExifDirectory.TagExposureTime));
            Assert.Equal("F2.8", exif.GetDescription(ExifDirectory.TagFNumber));
            // Orientation value 6 is described as a 90 degree clockwise rotation.
            Assert.Equal("Right side, top (Rotate 90 CW)", exif.GetDescription(ExifDirectory.TagOrientation));
            Assert.Equal(8, frame.GetObject(JpegDirectory.TagImageWidth));
            Assert.Equal(6, frame.GetObject(JpegDirectory.TagImageHeight));

            List<string> names = new List<string>();
            System.Collections.IEnumerator tags = exif.GetTagIterator();
            while (tags.MoveNext())
                names.Add(((Tag)tags.Current).GetTagName());
            // Tags come out in the order they were read, IFD0 first, then the sub-IFD; the sub-IFD
            // pointer itself is not listed.
            Assert.Equal(new[] { "Make", "Orientation", "Exposure Time", "F-Number", "Date/Time Original" }, names.ToArray());
        }

        [Fact]
        public void ImageInfoTellsFormatSizeAndCommentsOfThePhoto()
        {
            ImageInfo info = new ImageInfo(new MemoryStream(PhotoWithExif()));
            // Set before Check, so the comment segment is gathered while checking.
            info.CollectComments = true;

            Assert.True(info.Check());
            Assert.Equal(ImageInfo.FORMAT_JPEG, info.Format);
            Assert.Equal("image/jpeg", info.MimeType);
            Assert.Equal(8, info.Width);
            Assert.Equal(6, info.Height);
            Assert.Equal(new[] { "Sunset at the pier" }, info.Comments);
        }

        [Fact]
        public void DataThatIsNoJpegIsRefused()
        {
            byte[] png;
            using (Bitmap bitmap = new Bitmap(3, 2))
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                png = ms.ToArray();
            }
            ImageInfo info = new ImageInfo(new MemoryStream(png));
            // The sniffer recognises the PNG, while the JPEG metadata reader throws on it.
            Assert.True(info.Check());
            Assert.Equal(ImageInfo.FORMAT_PNG, info.Format);

            Assert.Throws<JpegProcessingException>(() => JpegMetadataReader.ReadMetadata(new MemoryStream(png)));
            // Three bytes hold only SOI and the start of a marker, too little for Check to
            // succeed.
            Assert.False(new ImageInfo(new MemoryStream(new byte[] { 0xFF, 0xD8, 0xFF })).Check());
        }

        [Fact]
        public void RationalRoundTripsThroughItsText()
        {
            // Simplify divides out the common factor 10, giving 1/4, and DoubleValue gives 0.25.
            Rational r = new Rational("10/40");
            Assert.Equal("1/4", r.Simplify().ToString());
            Assert.Equal(0.25, r.DoubleValue());
        }
    }
}
