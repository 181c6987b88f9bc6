// Stand-in for the Tablet PC ink library (Microsoft.Ink): handwriting recognition and ink
// division. No recognizer engine exists on this platform, so Recognizers lists none and no
// Recognizer or RecognizerContext can be made; Divider still splits strokes into segments
// (groups of strokes that touch or lie close together).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace Microsoft.Ink
{
    public enum RecognitionStatus
    {
        NoError = 0,
        Interrupted = 1
    }

    [Flags]
    public enum RecognitionModes
    {
        None = 0,
        Coerce = 2
    }

    public enum InkDivisionType
    {
        Segment = 0
    }

    /// <summary>The recognizers installed on the machine: none here.</summary>
    public class Recognizers : IEnumerable
    {
        private readonly List<Recognizer> _recognizers = new List<Recognizer>();

        public int Count
        {
            get { return _recognizers.Count; }
        }

        /// <summary>The first installed recognizer, or null when none is installed.</summary>
        public Recognizer GetDefaultRecognizer()
        {
            return _recognizers.Count > 0 ? _recognizers[0] : null;
        }

        public IEnumerator GetEnumerator()
        {
            return _recognizers.GetEnumerator();
        }
    }

    /// <summary>An installed recognizer engine: turns strokes into text.</summary>
    public class Recognizer
    {
        private readonly Func<Strokes, string> _engine;

        internal Recognizer(string name, Func<Strokes, string> engine)
        {
            Name = name;
            _engine = engine;
        }

        public string Name { get; private set; }

        public RecognizerContext CreateRecognizerContext()
        {
            return new RecognizerContext(this);
        }

        internal string Recognize(Strokes strokes)
        {
            return _engine(strokes);
        }
    }

    public class RecognitionResult
    {
        internal RecognitionResult(string topString)
        {
            TopString = topString;
        }

        public string TopString { get; private set; }
    }

    public class RecognizerContextRecognitionEventArgs : EventArgs
    {
        public RecognizerContextRecognitionEventArgs(string text, RecognitionStatus status)
        {
            Text = text;
            RecognitionStatus = status;
        }

        public string Text { get; private set; }
        public RecognitionStatus RecognitionStatus { get; private set; }
    }

    public delegate void RecognizerContextRecognitionEventHandler(object sender, RecognizerContextRecognitionEventArgs e);

    /// <summary>Recognizes a set of strokes with one recognizer, on demand or in the background.</summary>
    public class RecognizerContext
    {
        private readonly Recognizer _recognizer;
        private int _generation;

        internal RecognizerContext(Recognizer recognizer)
        {
            _recognizer = recognizer;
        }

        public event RecognizerContextRecognitionEventHandler Recognition;

        public Strokes Strokes { get; set; }
        /// <summary>The kind of text expected, e.g. "(!IS_URL)".</summary>
        public string Factoid { get; set; }
        public RecognitionModes RecognitionFlags { get; set; }

        /// <summary>
        /// Factoid and RecognitionFlags are stored but never passed to the engine, and the status
        /// is always NoError, unlike the real context, which applies the factoid and flags when
        /// recognizing.
        /// </summary>
        public RecognitionResult Recognize(out RecognitionStatus status)
        {
            status = RecognitionStatus.NoError;
            return new RecognitionResult(_recognizer.Recognize(Strokes));
        }

        /// <summary>Recognizes on a worker thread and raises Recognition unless stopped first.</summary>
        public void BackgroundRecognize()
        {
            int generation = Interlocked.Increment(ref _generation);
            Strokes strokes = Strokes;
            ThreadPool.QueueUserWorkItem(delegate
            {
                string text = _recognizer.Recognize(strokes);
                RecognizerContextRecognitionEventHandler handler = Recognition;
                if (generation == _generation && handler != null)
                    handler(this, new RecognizerContextRecognitionEventArgs(text, RecognitionStatus.NoError));
            });
        }

        public void StopBackgroundRecognition()
        {
            Interlocked.Increment(ref _generation);
        }
    }

    /// <summary>Splits strokes into segments: strokes whose boxes, widened by a gap, meet.</summary>
    public class Divider
    {
        // 5 mm in ink space.
        private const int Gap = 500;
        private readonly Strokes _strokes;
        private readonly RecognizerContext _context;

        public Divider(Strokes strokes) : this(strokes, null) { }

        public Divider(Strokes strokes, RecognizerContext recognizerContext)
        {
            _strokes = strokes;
            _context = recognizerContext;
        }

        public DivisionResult Divide()
        {
            List<List<Stroke>> groups = new List<List<Stroke>>();
            List<Rectangle> boxes = new List<Rectangle>();
            foreach (Stroke stroke in _strokes)
            {
                Rectangle box = stroke.GetBoundingBox();
                box.Inflate(Gap, Gap);
                List<Stroke> group = new List<Stroke>();
                group.Add(stroke);
                // Merge every earlier group this stroke reaches.
                for (int i = groups.Count - 1; i >= 0; i--)
                {
                    if (boxes[i].IntersectsWith(box))
                    {
                        group.AddRange(groups[i]);
                        box = Rectangle.Union(box, boxes[i]);
                        groups.RemoveAt(i);
                        boxes.RemoveAt(i);
                    }
                }
                groups.Add(group);
                boxes.Add(box);
            }
            List<DivisionUnit> units = new List<DivisionUnit>();
            foreach (List<Stroke> group in groups)
                units.Add(new DivisionUnit(new Strokes(_strokes.Ink, group), _context));
            return new DivisionResult(units);
        }
    }

    public class DivisionResult
    {
        private readonly List<DivisionUnit> _segments;

        internal DivisionResult(List<DivisionUnit> segments)
        {
            _segments = segments;
        }

        public DivisionUnits ResultByType(InkDivisionType divisionType)
        {
            return new DivisionUnits(_segments);
        }
    }

    public class DivisionUnits : IEnumerable
    {
        private readonly List<DivisionUnit> _units;

        internal DivisionUnits(List<DivisionUnit> units)
        {
            _units = units;
        }

        public int Count
        {
            get { return _units.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return _units.GetEnumerator();
        }
    }

    public class DivisionUnit
    {
        private readonly RecognizerContext _context;

        internal DivisionUnit(Strokes strokes, RecognizerContext context)
        {
            Strokes = strokes;
            _context = context;
        }

        public Strokes Strokes { get; private set; }

        /// <summary>The segment's text by the divider's recognizer; null without one.</summary>
        public string RecognitionString
        {
            get
            {
                if (_context == null)
                    return null;
                RecognitionStatus status;
                RecognizerContext context = _context;
                context.Strokes = Strokes;
                return context.Recognize(out status).TopString;
            }
        }
    }
}
