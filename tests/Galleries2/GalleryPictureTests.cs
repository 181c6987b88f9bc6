/*
 * Builds small JPEG pictures in memory with System.Drawing and checks the gallery scaling code and
 * two EXIF readers against them. Jpeg makes the base picture. ExifSegment hand-builds a
 * little-endian TIFF block whose IFD0 points to an EXIF sub-IFD. WithExif splices that block in as
 * an APP1 segment. The EXIF tests need all three helpers, while the scaling tests use only Jpeg
 * and the settings object, which GetMaintainedRatio changes in place.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;
using Valbeto.CommunityServer.MetadataExtractor;
using Valbeto.CommunityServer.MetadataExtractor.Exif;
using Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg;
using Xunit;

namespace Tests.Galleries2
{
	/// <summary>Picture scaling (ImageHandling) and EXIF reading on pictures made here.</summary>
	public class GalleryPictureTests
	{
		/// <summary>
		/// Returns the encoded JPEG bytes, which begin with the two-byte start-of-image marker that
		/// WithExif keeps in front of the inserted segment.
		/// </summary>
		static byte[] Jpeg(int width, int height)
		{
			using (Bitmap bitmap = new Bitmap(width, height))
			using (MemoryStream stream = new MemoryStream())
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(Color.SteelBlue);
				bitmap.Save(stream, ImageFormat.Jpeg);
				return stream.ToArray();
			}
		}

		/// <summary>An APP1 "Exif" segment body (little-endian TIFF): Make in IFD0, DateTimeOriginal in the EXIF sub-IFD.</summary>
		static byte[] ExifSegment()
		{
			MemoryStream tiff = new MemoryStream();
			BinaryWriter w = new BinaryWriter(tiff);
			byte[] make = Encoding.ASCII.GetBytes("Acme\0");
			byte[] date = Encoding.ASCII.GetBytes("2021:06:01 10:20:30\0");
			// The TIFF header is byte order "II" (little-endian, as BinaryWriter writes), magic
			// 42, and offset 8 to IFD0, which follows the 8-byte header directly.
			w.Write(Encoding.ASCII.GetBytes("II")); w.Write((ushort)42); w.Write(8);
			// IFD0 at 8: two entries (Make, ExifOffset), then next-IFD 0; data after it at 38
			w.Write((ushort)2);
			// Each 12-byte entry is tag, type, count and value-or-offset, and type 2 is ASCII. The
			// Make text is stored at 38 = 8 header + 2 count + 2×12 entries + 4 next-IFD link.
			w.Write((ushort)0x010F); w.Write((ushort)2); w.Write(make.Length); w.Write(38);
			// Type 4 is LONG with count 1, so the value field holds the offset of the EXIF sub-IFD
			// itself, placed straight after the Make bytes.
			w.Write((ushort)0x8769); w.Write((ushort)4); w.Write(1); w.Write(38 + make.Length);
			w.Write(0);
			w.Write(make);
			// EXIF IFD: one entry (DateTimeOriginal)
			int exifIfd = 38 + make.Length;
			w.Write((ushort)1);
			// The date lies after this IFD's 2-byte count, its one 12-byte entry and the 4-byte
			// next-IFD link, hence exifIfd + 18.
			w.Write((ushort)0x9003); w.Write((ushort)2); w.Write(date.Length); w.Write(exifIfd + 18);
			w.Write(0);
			w.Write(date);
			byte[] body = tiff.ToArray();
			// The six-byte "Exif\0\0" header comes before the TIFF data, and all offsets written
			// above count from the TIFF start, not from the segment start.
			byte[] segment = new byte[6 + body.Length];
			Encoding.ASCII.GetBytes("Exif\0\0").CopyTo(segment, 0);
			body.CopyTo(segment, 6);
			return segment;
		}

		/// <summary>
		/// Inserts the segment as an APP1 marker (FF E1) right after the first two bytes. The
		/// big-endian two-byte length counts the segment plus the two length bytes themselves, so
		/// the segment must stay under 65534 bytes.
		/// </summary>
		static byte[] WithExif(byte[] jpeg, byte[] segment)
		{
			MemoryStream result = new MemoryStream();
			result.Write(jpeg, 0, 2);
			result.WriteByte(0xFF); result.WriteByte(0xE1);
			int length = segment.Length + 2;
			result.WriteByte((byte)(length >> 8)); result.WriteByte((byte)length);
			result.Write(segment, 0, segment.Length);
			result.Write(jpeg, 2, jpeg.Length - 2);
			return result.ToArray();
		}

		[Fact]
		public void ScalePicture_WritesAJpegFittedInsideTheBoxKeepingTheRatio()
		{
			PostAttachment picture = new PostAttachment("p.jpg", "image/jpeg", new MemoryStream(Jpeg(600, 400)));
			GalleryImageSettings settings = new GalleryImageSettings(GalleryImageType.Thumbnail, 200, 200, 80);
			// The first argument is the height and the second the width, as the next test's
			// asserts show. In the 200×200 box the wider side sets the scale: 600 becomes 200, so
			// 400 becomes 400×200/600 = 133.
			ImageHandling.GetMaintainedRatio(400, 600, settings);
			string file = Path.Combine(Path.GetTempPath(), "g2-scaled-" + Guid.NewGuid() + ".jpg");
			try
			{
				// The gallery is passed as null, and the result is read back from the file to
				// check its size and that its format is JPEG.
				ImageHandling.ScalePicture(file, (Gallery)null, picture, settings);
				using (Image scaled = Image.FromFile(file))
				{
					Assert.Equal(200, scaled.Width);
					Assert.Equal(133, scaled.Height);
					Assert.Equal(ImageFormat.Jpeg.Guid, scaled.RawFormat.Guid);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void GetMaintainedRatio_WithoutUpScale_KeepsTheSmallerOriginal()
		{
			// A 400-wide by 300-high original in an 800×800 box is not enlarged. The settings keep
			// the original size and mark OriginalSize.
			GalleryImageSettings settings = new GalleryImageSettings(800, 800, 90, true);
			ImageHandling.GetMaintainedRatio(300, 400, settings);
			Assert.Equal(400, settings.Width);
			Assert.Equal(300, settings.Height);
			Assert.True(settings.OriginalSize);
		}

		[Fact]
		public void JpegMetadataReader_ReadsMakeAndCaptureDateOfAJpeg()
		{
			// The 40×30 picture with the spliced-in EXIF segment must still pass ImageInfo's
			// check, and the reader then gets a fresh stream over the same bytes.
			byte[] jpeg = WithExif(Jpeg(40, 30), ExifSegment());
			Assert.True(new ImageInfo(new MemoryStream(jpeg)).Check());
			Metadata metadata = JpegMetadataReader.ReadMetadata(new MemoryStream(jpeg));
			global::Valbeto.CommunityServer.MetadataExtractor.Directory exif = metadata.GetDirectory(typeof(ExifDirectory));
			Assert.Equal("Acme", exif.GetString(ExifDirectory.TagMake));
			Assert.Equal("2021:06:01 10:20:30", exif.GetString(ExifDirectory.TagDateTimeOriginal));
		}

		[Fact]
		public void ExifMetadataProcessor_FollowsTheExifPointer()
		{
			Hashtable values = new Hashtable();
			// The processor takes the segment including its six-byte header and fills the
			// hashtable keyed by ExifProperty. The date is reachable only by following the pointer
			// entry in IFD0.
			new ExifMetadataProcessor(ExifSegment(), values).Extract();
			Assert.Equal("Acme", values[ExifProperty.Make]);
			Assert.Equal("2021:06:01 10:20:30", values[ExifProperty.DateTimeOriginal]);
		}
	}
}
