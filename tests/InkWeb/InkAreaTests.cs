/*
 * Tests the InkArea control: loading ink as Base64 GIF and reading it back, read-only mode,
 * embedding a background image in the ink, and turning linked strokes into an HTML image map.
 * InkArea is a Windows Forms control, so the tests run in the InkWeb collection. That collection
 * shares one DisplayFixture and does not run in parallel with other collections.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Ink;
using InkWeb;
using Xunit;

namespace Tests.InkWeb
{
    /// <summary>
    /// InkArea is a Windows Forms control: it needs an X display. Without one (DISPLAY unset) a
    /// private Xvfb is started, watched by a shell that stops it once this test process has ended
    /// (later Windows Forms users in the process keep the display).
    /// </summary>
    public sealed class DisplayFixture
    {
        /// <summary>
        /// Runs once for the collection. If DISPLAY is already set, that display is used and
        /// nothing is started.
        /// </summary>
        public DisplayFixture()
        {
            if (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            // Next(800) gives 0 to 799, so the display number is between 90 and 889; the random
            // choice makes clashes between runs less likely.
            int display = 90 + new Random().Next(800);
            // The shell starts Xvfb in the background and keeps its pid. It checks every second
            // with kill -0 whether this test process still exists, and kills Xvfb once the process
            // is gone.
            string script = "Xvfb :" + display + " -screen 0 1024x768x24 -nolisten tcp >/dev/null 2>&1 & x=$!; " +
                "while kill -0 " + Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill $x";
            Process.Start(new ProcessStartInfo("sh", "-c \"" + script + "\"") { UseShellExecute = false });
            // DISPLAY is set in this process so that Windows Forms, started later, connects to the
            // new server.
            Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
            // Waits up to 50 × 100 ms = 5 s for the server's socket file to appear, then another
            // 300 ms.
            for (int i = 0; i < 50 && !File.Exists("/tmp/.X11-unix/X" + display); i++)
                System.Threading.Thread.Sleep(100);
            System.Threading.Thread.Sleep(300);
        }
    }

    [CollectionDefinition("InkWeb", DisableParallelization = true)]
    public class InkWebCollection : ICollectionFixture<DisplayFixture> { }

    [Collection("InkWeb")]
    public class InkAreaTests
    {
        // The extended property ids InkArea keeps its links under.
        private static readonly Guid HasMap = new Guid("{80143E12-3DC9-4c47-B29F-167B62E2E6B8}");
        private static readonly Guid MapName = new Guid("{1428AE1B-8BBE-4b10-8063-0DE756E62246}");

        private static Stroke Line(Ink ink, int x1, int y1, int x2, int y2)
        {
            // A two-point stroke in ink coordinates.
            return ink.CreateStroke(new[] { new Point(x1, y1), new Point(x2, y2) });
        }

        private static string Base64(Ink ink)
        {
            // Saved in the GIF persistence format and encoded as Base64, which is the text InkData
            // is given in these tests.
            return Convert.ToBase64String(ink.Save(PersistenceFormat.Gif));
        }

        [Fact]
        public void InkIsHandedOnAsBase64AndLoadsIntoAnotherArea()
        {
            Ink written = new Ink();
            Line(written, 1000, 1000, 3000, 2000);
            // Far outside the 560x500 pixel area: dropped when the area hands its ink on.
            Line(written, 20000, 20000, 21000, 21000);

            using (InkArea area = new InkArea())
            {
                Assert.True(area.InkEnabled);
                area.InkData = Base64(written);
                string handedOn = area.InkData;

                Ink read = new Ink();
                read.Load(Convert.FromBase64String(handedOn));
                // Only the first stroke is kept, and its two points come back unchanged.
                Assert.Equal(1, read.Strokes.Count);
                Assert.Equal(new[] { new Point(1000, 1000), new Point(3000, 2000) }, read.Strokes[0].GetPoints());
            }
        }

        [Fact]
        public void ReadOnlyAreaIgnoresLoadedInk()
        {
            Ink written = new Ink();
            Line(written, 1000, 1000, 3000, 2000);
            // true makes the area read-only; InkData then reads as empty even after ink is
            // assigned.
            using (InkArea area = new InkArea(true))
            {
                area.InkData = Base64(written);
                Assert.Equal(string.Empty, area.InkData);
            }
        }

        [Fact]
        public void BackgroundImageTravelsInsideTheInk()
        {
            // A unique temp file name keeps runs from sharing the picture; the file is deleted in
            // finally.
            string picture = Path.Combine(Path.GetTempPath(), "inkweb-" + Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap background = new Bitmap(40, 30))
                background.Save(picture, ImageFormat.Png);
            Ink written = new Ink();
            Line(written, 100, 100, 500, 500);
            try
            {
                using (InkArea area = new InkArea())
                {
                    area.InkData = Base64(written);
                    // A file URI, so the background is read from the temp file.
                    area.BackgroundImageURL = new Uri(picture).AbsoluteUri;
                    string inkWithImage = area.InkWithEmbeddedImageString;

                    // The embedded background comes back as Base64, and its 40 × 30 size shows it
                    // is the picture. Ink saved without an image gives an empty string.
                    string image = area.ImageFromInk(inkWithImage);
                    using (Image extracted = Image.FromStream(new MemoryStream(Convert.FromBase64String(image))))
                        Assert.Equal(new Size(40, 30), extracted.Size);
                    Assert.Equal(string.Empty, area.ImageFromInk(Base64(written)));
                }
            }
            finally
            {
                File.Delete(picture);
            }
        }

        [Fact]
        public void LinkedInkBecomesAnImageMap()
        {
            Ink written = new Ink();
            Stroke near1 = Line(written, 0, 0, 1000, 1000);
            Stroke near2 = Line(written, 1100, 1100, 2000, 2000);
            Stroke far = Line(written, 20000, 0, 21000, 1000);
            Strokes linked = written.CreateStrokes();
            linked.Add(near1);
            linked.Add(near2);
            linked.Add(far);
            // The link is the name of a custom stroke collection, and the two extended properties
            // name the link and the map; together they mark the ink as linked.
            written.CustomStrokes.Add("http://example.org/", linked);
            written.ExtendedProperties.Add(HasMap, "HREFS http://example.org/");
            written.ExtendedProperties.Add(MapName, "post1");

            using (InkArea area = new InkArea())
            {
                area.InkData = Base64(written);
                Assert.True(area.HasHyperLink);
                string map = area.HyperLinkMapText;

                Assert.StartsWith("<MAP NAME=\"post1\">", map);
                // The two touching strokes make one area, the far one another.
                Assert.Equal(2, map.Split(new[] { "<AREA SHAPE=RECT" }, StringSplitOptions.None).Length - 1);
                Assert.Contains("HREF=\"http://example.org/\"", map);
                Assert.EndsWith("</MAP>\r\n", map);
            }
        }
    }
}
