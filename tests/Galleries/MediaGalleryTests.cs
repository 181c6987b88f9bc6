/*
 * Tests the media gallery's metadata handling, sorting and cache keys. PhotoWithExif builds a JPEG
 * with a hand-made EXIF segment. PhotoMetadataRoundTrip reads that image with the metadata
 * extractor, turns the result into the provider's XML, feeds the XML back as data rows and
 * rebuilds a Metadata object from them. The sorting and cache key tests need no site.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;
using CommunityServer.Components;
using Tests.Core;
using CommunityServer.MediaGalleries.Components;
using Valbeto.CommunityServer.MetadataExtractor;
using Valbeto.CommunityServer.MetadataExtractor.Exif;
using Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg;
using Valbeto.CommunityServer.MetadataExtractor.Jpeg;
using Xunit;

namespace Tests.Galleries
{
    // Media galleries (018): a photo's EXIF metadata is read from the JPEG and stored and restored as
    // the data provider does; galleries sort and gallery post queries are cached by their own fields.
    [Collection("CoreInfrastructure")]
    public class MediaGalleryTests
    {
        // A 40x30 JPEG drawn with System.Drawing, with an EXIF block (camera make "Acme") put in
        // after its start marker, as a camera writes it.
        private static byte[] PhotoWithExif()
        {
            // Encodes the bitmap as a plain JPEG first, then splices the EXIF segment into a
            // second stream.
            MemoryStream jpeg = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(40, 30))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.SteelBlue);
                bitmap.Save(jpeg, ImageFormat.Jpeg);
            }
            byte[] tiff = { (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0, 1, 0, 0x0F, 0x01, 2, 0, 5, 0, 0, 0, 26, 0, 0, 0, 0, 0, 0, 0,
                            (byte)'A', (byte)'c', (byte)'m', (byte)'e', 0 };
            // The segment length counts its own two length bytes, the six-byte Exif header and the
            // TIFF block, as JPEG segment lengths do.
            int length = 2 + 6 + tiff.Length;
            MemoryStream photo = new MemoryStream();
            byte[] image = jpeg.ToArray();
            // The first two bytes of the encoded image are its start marker. The EXIF segment goes
            // right after them, and the rest of the image follows unchanged from offset 2.
            photo.Write(image, 0, 2);
            // The two marker bytes come first, then the length, high byte first.
            photo.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }, 0, 4);
            photo.Write(Encoding.ASCII.GetBytes("Exif\0\0"), 0, 6);
            photo.Write(tiff, 0, tiff.Length);
            photo.Write(image, 2, image.Length - 2);
            return photo.ToArray();
        }

        [Fact]
        public void PhotoMetadataIsReadStoredAndRestored()
        {
            using (CoreSite site = new CoreSite())
            {
                // the provider's type loads (its SQL provider, 008, is not built): its static helpers are used
                File.WriteAllText(Path.Combine(site.Root, "communityserver.config"), CoreSite.Config.Replace("</providers>",
                    "<add name=\"MediaGalleryDataProvider\" type=\"System.Object\" /></providers>"));
                PhotoMetadataRoundTrip();
            }
        }

        private static void PhotoMetadataRoundTrip()
        {
            MemoryStream stream = new MemoryStream(PhotoWithExif());
            ImageInfo info = new ImageInfo(stream);
            // Check has to succeed and report JPEG before the metadata is read. The stream is then
            // rewound so the reader starts from the first byte.
            Assert.True(info.Check());
            Assert.Equal(ImageInfo.FORMAT_JPEG, info.Format);
            stream.Position = 0;
            Metadata read = JpegMetadataReader.ReadMetadata(stream);

            // stored as the provider's <entries>, restored row by row as from the database
            DataTable rows = new DataTable();
            rows.Columns.Add("MetaKey");
            rows.Columns.Add("MetaType");
            rows.Columns.Add("MetaValue");
            XmlDocument xml = new XmlDocument();
            // ConvertMetadataToXML returns object, hence the cast. Each child element's key, type
            // and value attributes fill the three columns.
            xml.LoadXml((string)MediaGalleryDataProvider.ConvertMetadataToXML(read));
            foreach (XmlElement entry in xml.DocumentElement.ChildNodes)
                rows.Rows.Add(entry.GetAttribute("key"), entry.GetAttribute("type"), entry.GetAttribute("value"));
            Metadata restored = new Metadata();
            using (IDataReader reader = rows.CreateDataReader())
                while (reader.Read())
                    MediaGalleryDataProvider.PopulateMetadataFromIDataRecord(reader, restored);

            // The make comes back from the EXIF segment, and width and height from the JPEG frame,
            // so both directories survive the round trip.
            Assert.Equal("Acme", restored.GetDirectory(typeof(ExifDirectory)).GetString(ExifDirectory.TagMake));
            // The dimensions compare equal to int values, not to the text stored in the rows, so
            // the restore converts each value back from its stored form.
            Assert.Equal(40, restored.GetDirectory(typeof(JpegDirectory)).GetObject(JpegDirectory.TagImageWidth));
            Assert.Equal(30, restored.GetDirectory(typeof(JpegDirectory)).GetObject(JpegDirectory.TagImageHeight));
        }

        [Fact]
        public void GalleriesSortByTheirOwnFields()
        {
            MediaGallery a = new MediaGallery { Name = "a", TotalPosts = 5, DateCreated = new DateTime(2020, 1, 3), MostRecentPostDate = new DateTime(2020, 2, 1) };
            MediaGallery b = new MediaGallery { Name = "b", TotalPosts = 9, DateCreated = new DateTime(2020, 1, 1), MostRecentPostDate = new DateTime(2020, 2, 3) };
            MediaGallery c = new MediaGallery { Name = "c", TotalPosts = 1, DateCreated = new DateTime(2020, 1, 2), MostRecentPostDate = new DateTime(2020, 2, 2) };

            // Traced by hand: TotalResources orders 1, 5, 9 (c, a, b), and CreateDate orders
            // January 1, 2, 3 (b, c, a). Recency's a, c, b matches MostRecentPostDate ascending:
            // February 1, 2, 3.
            Assert.Equal("acb", Sorted(SectionSortBy.Recency, a, b, c));
            Assert.Equal("cab", Sorted(SectionSortBy.TotalResources, a, b, c));
            Assert.Equal("bca", Sorted(SectionSortBy.CreateDate, a, b, c));
        }

        private static string Sorted(SectionSortBy sortBy, params MediaGallery[] galleries)
        {
            List<MediaGallery> list = new List<MediaGallery>(galleries);
            // The sorter compares by the one field it was built with. List.Sort is not stable, but
            // no ties occur here.
            list.Sort(new MediaGallerySorter(sortBy));
            return string.Concat(list.ConvertAll(g => g.Name));
        }

        [Fact]
        public void PostQueriesOfOtherSortOrScopeHaveOtherCacheKeys()
        {
            MediaGalleryThreadQuery recent = new MediaGalleryThreadQuery { SortBy = MediaGalleryPostSortBy.PostDate };
            MediaGalleryThreadQuery bySubject = new MediaGalleryThreadQuery { SortBy = MediaGalleryPostSortBy.Subject };
            MediaGalleryThreadQuery aggregate = new MediaGalleryThreadQuery { SortBy = MediaGalleryPostSortBy.PostDate, IsAggregate = true };

            // The key covers the sort and the aggregate flag: changing either gives a new key,
            // while an equal query gives the same key, so equal queries can share a cache entry.
            string key = recent.Key(1, ApplicationType.MediaGallery);
            Assert.NotEqual(key, bySubject.Key(1, ApplicationType.MediaGallery));
            Assert.NotEqual(key, aggregate.Key(1, ApplicationType.MediaGallery));
            Assert.Equal(key, new MediaGalleryThreadQuery { SortBy = MediaGalleryPostSortBy.PostDate }.Key(1, ApplicationType.MediaGallery));
        }
    }
}
