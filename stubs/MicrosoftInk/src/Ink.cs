// Stand-in for the Tablet PC ink library (Microsoft.Ink): the Ink object — the strokes, their
// extended properties and custom strokes — with hit-testing, deleting, clipping, cloning, and
// saving/loading. Saved ink is this stand-in's own binary form; the Gif format is a GIF picture of
// the ink with that data appended after the picture (viewers show the picture, Load reads the ink).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Microsoft.Ink
{
    /// <summary>
    /// Saved ink uses a layout of its own rather than Microsoft's Ink Serialized Format. It holds
    /// the stroke count; then each stroke's drawing attributes, points and extended properties;
    /// then the ink's own properties; then each custom stroke set as indexes into the stroke list.
    /// A length and the trailer close the data. Read finds this block by counting back from the
    /// end, so any bytes in front of it, such as a GIF picture, are skipped. Clone is a save
    /// followed by a read, and Load moves the read ink's strokes into this object.
    /// </summary>
    public enum PersistenceFormat
    {
        InkSerializedFormat = 0,
        Base64InkSerializedFormat = 1,
        Gif = 2,
        Base64Gif = 3
    }

    public class StrokesEventArgs : EventArgs
    {
        public StrokesEventArgs(int[] strokeIds)
        {
            StrokeIds = strokeIds;
        }

        public int[] StrokeIds { get; private set; }
    }

    public delegate void StrokesEventHandler(object sender, StrokesEventArgs e);

    public class Ink : IDisposable
    {
        private const string Trailer = "INKD";
        private List<Stroke> _strokes = new List<Stroke>();
        private int _nextId = 1;

        public Ink()
        {
            ExtendedProperties = new ExtendedProperties();
            CustomStrokes = new CustomStrokes(this);
        }

        /// <summary>Raised after strokes are deleted, with their ids.</summary>
        public event StrokesEventHandler InkDeleted;

        public ExtendedProperties ExtendedProperties { get; private set; }
        public CustomStrokes CustomStrokes { get; private set; }

        /// <summary>A new set holding every stroke of the ink.</summary>
        public Strokes Strokes
        {
            get { return new Strokes(this, _strokes); }
        }

        public Strokes CreateStrokes()
        {
            return new Strokes(this, null);
        }

        public Stroke CreateStroke(Point[] points)
        {
            return AddStroke(points, new DrawingAttributes());
        }

        internal Stroke AddStroke(IEnumerable<Point> points, DrawingAttributes attributes)
        {
            Stroke stroke = new Stroke(this, _nextId++, points, attributes);
            _strokes.Add(stroke);
            return stroke;
        }

        public void DeleteStrokes()
        {
            DeleteStrokes(Strokes);
        }

        public void DeleteStrokes(Strokes strokes)
        {
            List<int> ids = new List<int>();
            foreach (Stroke stroke in strokes)
            {
                if (_strokes.Remove(stroke))
                {
                    stroke.Deleted = true;
                    ids.Add(stroke.Id);
                }
            }
            if (ids.Count > 0 && InkDeleted != null)
                InkDeleted(this, new StrokesEventArgs(ids.ToArray()));
        }

        /// <summary>
        /// Strokes with at least percentIntersect percent of their points inside the rectangle; with
        /// 0, every stroke that touches it.
        /// </summary>
        public Strokes HitTest(Rectangle selectionRectangle, float percentIntersect)
        {
            Strokes hits = CreateStrokes();
            foreach (Stroke stroke in _strokes)
            {
                bool hit = percentIntersect <= 0f
                    ? stroke.PercentInside(selectionRectangle) > 0f || TouchesSegments(stroke, selectionRectangle)
                    : stroke.PercentInside(selectionRectangle) >= percentIntersect;
                if (hit)
                    hits.Add(stroke);
            }
            return hits;
        }

        /// <summary>Strokes passing within radius of the point (both in ink space).</summary>
        public Strokes HitTest(Point point, float radius)
        {
            // The area is a square, not a circle. Its side is 2·radius+1, so strokes near its
            // corners count as hits; Microsoft.Ink tests a circle of that radius. With radius 10
            // at (100,100), the square starts at (90,90) and is 21 units on each side.
            Rectangle area = new Rectangle(point.X - (int)radius, point.Y - (int)radius, (int)(2 * radius) + 1, (int)(2 * radius) + 1);
            return HitTest(area, 0f);
        }

        private static bool TouchesSegments(Stroke stroke, Rectangle rectangle)
        {
            Point[] points = stroke.GetPoints();
            for (int i = 1; i < points.Length; i++)
            {
                // Sample the segment densely enough to meet any rectangle at least one unit wide.
                int steps = Math.Max(Math.Abs(points[i].X - points[i - 1].X), Math.Abs(points[i].Y - points[i - 1].Y));
                for (int s = 0; s <= steps; s++)
                {
                    int x = points[i - 1].X + (points[i].X - points[i - 1].X) * s / Math.Max(steps, 1);
                    int y = points[i - 1].Y + (points[i].Y - points[i - 1].Y) * s / Math.Max(steps, 1);
                    if (rectangle.Contains(x, y))
                        return true;
                }
            }
            return false;
        }

        /// <summary>Drops every point outside the rectangle; strokes left with no point are deleted.</summary>
        public void Clip(Rectangle rectangle)
        {
            // This stub keeps a stroke's inside points as one stroke. A stroke that leaves the
            // rectangle and comes back in is therefore joined straight across the gap.
            // Microsoft.Ink cuts the outside portions away at the rectangle's edge.
            Strokes emptied = CreateStrokes();
            foreach (Stroke stroke in _strokes.ToArray())
            {
                List<Point> kept = new List<Point>();
                foreach (Point p in stroke.GetPoints())
                    if (rectangle.Contains(p))
                        kept.Add(p);
                stroke.SetPoints(kept);
                if (kept.Count == 0)
                    emptied.Add(stroke);
            }
            DeleteStrokes(emptied);
        }

        public Ink Clone()
        {
            return Read(SaveInk());
        }

        public byte[] Save()
        {
            return Save(PersistenceFormat.InkSerializedFormat);
        }

        public byte[] Save(PersistenceFormat format)
        {
            byte[] ink = SaveInk();
            byte[] data;
            // Microsoft.Ink stores the ink data inside the GIF file itself. This stub writes it
            // after the picture's bytes instead.
            if (format == PersistenceFormat.Gif || format == PersistenceFormat.Base64Gif)
            {
                MemoryStream gif = new MemoryStream();
                using (Bitmap picture = RenderPicture())
                    picture.Save(gif, ImageFormat.Gif);
                gif.Write(ink, 0, ink.Length);
                data = gif.ToArray();
            }
            else
            {
                data = ink;
            }
            if (format == PersistenceFormat.Base64Gif || format == PersistenceFormat.Base64InkSerializedFormat)
                data = Encoding.ASCII.GetBytes(Convert.ToBase64String(data));
            return data;
        }

        /// <summary>
        /// Replaces this ink's content with saved ink (any format Save writes). Only an empty ink
        /// may load; throws InvalidOperationException otherwise and FormatException for data that
        /// holds no saved ink.
        /// </summary>
        public void Load(byte[] data)
        {
            if (_strokes.Count > 0)
                throw new InvalidOperationException("Ink can only be loaded into an empty Ink object.");
            // The base64 formats are the other formats' bytes written as base64 text.
            if (!EndsWithTrailer(data))
                data = Convert.FromBase64String(Encoding.ASCII.GetString(data));
            Ink loaded = Read(data);
            _strokes = loaded._strokes;
            foreach (Stroke stroke in _strokes)
                stroke.Ink = this;
            _nextId = loaded._nextId;
            ExtendedProperties = loaded.ExtendedProperties;
            CustomStrokes = new CustomStrokes(this);
            foreach (string name in loaded.CustomStrokes.Names)
                CustomStrokes.Add(name, new Strokes(this, loaded.CustomStrokes[name].ToList()));
        }

        private static bool EndsWithTrailer(byte[] data)
        {
            return data.Length >= 8 && Encoding.ASCII.GetString(data, data.Length - 4, 4) == Trailer;
        }

        private byte[] SaveInk()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(_strokes.Count);
            foreach (Stroke stroke in _strokes)
            {
                DrawingAttributes a = stroke.DrawingAttributes;
                writer.Write(a.Color.ToArgb());
                writer.Write(a.Width);
                writer.Write(a.Height);
                writer.Write(a.Transparency);
                writer.Write(a.IgnorePressure);
                writer.Write((int)a.PenTip);
                writer.Write((int)a.RasterOperation);
                Point[] points = stroke.GetPoints();
                writer.Write(points.Length);
                foreach (Point p in points)
                {
                    writer.Write(p.X);
                    writer.Write(p.Y);
                }
                WriteProperties(writer, stroke.ExtendedProperties);
            }
            WriteProperties(writer, ExtendedProperties);
            writer.Write(CustomStrokes.Count);
            foreach (string name in CustomStrokes.Names)
            {
                writer.Write(name);
                List<Stroke> members = CustomStrokes[name].ToList();
                members.RemoveAll(s => s.Deleted);
                writer.Write(members.Count);
                foreach (Stroke stroke in members)
                    writer.Write(_strokes.IndexOf(stroke));
            }
            int length = (int)stream.Length;
            writer.Write(length);
            writer.Write(Encoding.ASCII.GetBytes(Trailer));
            writer.Flush();
            return stream.ToArray();
        }

        private static Ink Read(byte[] data)
        {
            if (!EndsWithTrailer(data))
                throw new FormatException("The data holds no saved ink.");
            int length = BitConverter.ToInt32(data, data.Length - 8);
            int start = data.Length - 8 - length;
            if (start < 0)
                throw new FormatException("The data holds no saved ink.");
            BinaryReader reader = new BinaryReader(new MemoryStream(data, start, length), Encoding.UTF8);
            Ink ink = new Ink();
            int strokeCount = reader.ReadInt32();
            for (int i = 0; i < strokeCount; i++)
            {
                DrawingAttributes a = new DrawingAttributes();
                a.Color = Color.FromArgb(reader.ReadInt32());
                a.Width = reader.ReadSingle();
                a.Height = reader.ReadSingle();
                a.Transparency = reader.ReadByte();
                a.IgnorePressure = reader.ReadBoolean();
                a.PenTip = (PenTip)reader.ReadInt32();
                a.RasterOperation = (RasterOperation)reader.ReadInt32();
                Point[] points = new Point[reader.ReadInt32()];
                for (int p = 0; p < points.Length; p++)
                    points[p] = new Point(reader.ReadInt32(), reader.ReadInt32());
                Stroke stroke = ink.AddStroke(points, a);
                ReadProperties(reader, stroke.ExtendedProperties);
            }
            ReadProperties(reader, ink.ExtendedProperties);
            int sets = reader.ReadInt32();
            for (int i = 0; i < sets; i++)
            {
                string name = reader.ReadString();
                Strokes members = ink.CreateStrokes();
                int count = reader.ReadInt32();
                for (int m = 0; m < count; m++)
                    members.Add(ink._strokes[reader.ReadInt32()]);
                ink.CustomStrokes.Add(name, members);
            }
            return ink;
        }

        private static void WriteProperties(BinaryWriter writer, ExtendedProperties properties)
        {
            writer.Write(properties.Count);
            foreach (ExtendedProperty property in properties)
            {
                writer.Write(property.Id.ToByteArray());
                object data = property.Data;
                if (data is string) { writer.Write((byte)1); writer.Write((string)data); }
                else if (data is byte[]) { writer.Write((byte)2); writer.Write(((byte[])data).Length); writer.Write((byte[])data); }
                else if (data is int) { writer.Write((byte)3); writer.Write((int)data); }
                else if (data is bool) { writer.Write((byte)4); writer.Write((bool)data); }
                else if (data is long) { writer.Write((byte)5); writer.Write((long)data); }
                else if (data is double) { writer.Write((byte)6); writer.Write((double)data); }
                else throw new NotSupportedException("Extended property data of type " + (data == null ? "null" : data.GetType().Name) + " cannot be saved.");
            }
        }

        private static void ReadProperties(BinaryReader reader, ExtendedProperties properties)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Guid id = new Guid(reader.ReadBytes(16));
                object data;
                switch (reader.ReadByte())
                {
                    case 1: data = reader.ReadString(); break;
                    case 2: data = reader.ReadBytes(reader.ReadInt32()); break;
                    case 3: data = reader.ReadInt32(); break;
                    case 4: data = reader.ReadBoolean(); break;
                    case 5: data = reader.ReadInt64(); break;
                    case 6: data = reader.ReadDouble(); break;
                    default: throw new FormatException("Unknown extended property data.");
                }
                properties.Add(id, data);
            }
        }

        /// <summary>The ink drawn at 96 dpi on white, cropped to its strokes.</summary>
        private Bitmap RenderPicture()
        {
            Rectangle box = Strokes.GetBoundingBox();
            Point size = new Point(box.Width, box.Height);
            Renderer.InkSpaceToPixel(96f, ref size);
            Bitmap picture = new Bitmap(Math.Max(size.X, 1), Math.Max(size.Y, 1));
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.Clear(Color.White);
                new Renderer().Draw(g, Strokes, new Point(-box.Left, -box.Top), 96f);
            }
            return picture;
        }

        public void Dispose()
        {
            _strokes.Clear();
        }
    }
}
