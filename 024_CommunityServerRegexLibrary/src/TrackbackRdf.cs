/*
 * Finds a tag that starts with <rdf: and ignores case, and captures a directly following
 * </rdf:rdf> as group 1. The Regex subclass holds the pattern, options and capture count and
 * supplies a factory. Each runner the factory creates finds candidates with FindFirstChar and
 * checks them in Go. Go lowers each character with the current culture and tests it against the
 * class strings through RegexRunner.CharInClass.
 */
namespace CommunityServer.RegexLibrary
{
    using System;
    using System.Resources;
    using System.Globalization;
    using System.Configuration.Assemblies;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// TrackbackRdf class.
    /// </summary>
    public class TrackbackRdf : System.Text.RegularExpressions.Regex
    {

        
        /// <summary>
        /// Initializes a new instance of the TrackbackRdf class.
        /// </summary>
        public TrackbackRdf()
        {
            this.pattern = @"<rdf:\w+\s[^>]*?>(</rdf:rdf>)?";
            this.roptions = RegexOptions.IgnoreCase;
            this.factory = new TrackbackRdfFactory9();
            this.capsize = 2;
            InitializeReferences();
        }
    }
}
namespace CommunityServer.RegexLibrary
{
    using System;
    using System.Resources;
    using System.Globalization;
    using System.Configuration.Assemblies;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// TrackbackRdfFactory9 class.
    /// </summary>
    internal class TrackbackRdfFactory9 : RegexRunnerFactory
    {

        
        /// <summary>
        /// Initializes a new instance of the TrackbackRdfFactory9 class.
        /// </summary>
        public TrackbackRdfFactory9()
        {
        }
        
        protected override RegexRunner CreateInstance()
        {
            return new TrackbackRdfRunner9();
        }
    }
}
namespace CommunityServer.RegexLibrary
{
    using System;
    using System.Resources;
    using System.Globalization;
    using System.Configuration.Assemblies;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// TrackbackRdfRunner9 class.
    /// </summary>
    internal class TrackbackRdfRunner9 : RegexRunner
    {
        private const string OpeningPrefix = "<rdf:";
        private const string ClosingTag = "</rdf:rdf>";
        /// <summary>
        /// These are class descriptions in RegexRunner's own encoding, read only through
        /// CharInClass.
        /// </summary>
        private const string WordClass = "\u0000\u0000\n\u0000\u0002\u0004\u0005\u0003\u0001\u0006\t\u0013\u0000";
        private const string SpaceClass = "\u0000\u0000\u0001d";
        private const string NotGreaterThanClass = "\u0001\u0002\u0000>?";

        
        /// <summary>
        /// Initializes a new instance of the TrackbackRdfRunner9 class.
        /// </summary>
        public TrackbackRdfRunner9()
        {
        }
        
        /// <summary>
        /// The base RegexRunner reads this value to size its backtracking storage.
        /// </summary>
        protected override void InitTrackCount()
        {
            runtrackcount = 10;
        }
        
        protected override bool FindFirstChar()
        {
            System.String local = runtext;
            int end = runtextend;
            // The loop bound keeps a whole five-character prefix inside the text, so MatchesAt
            // never reads past the end.
            for (int start = runtextpos; start + OpeningPrefix.Length <= end; start++)
            {
                if (MatchesAt(local, start, OpeningPrefix))
                {
                    runtextpos = start;
                    return true;
                }
            }
            // Moving to the end and returning false ends the base scan with no further match.
            runtextpos = runtextend;
            return false;
        }
        
        protected override void Go()
        {
            System.String local = runtext;
            int end = runtextend;
            int start = runtextpos;

            if ((end - start) < OpeningPrefix.Length || !MatchesAt(local, start, OpeningPrefix))
            {
                return;
            }

            int wordStart = start + OpeningPrefix.Length;
            // At least one character after the prefix must be in WordClass, or there is no match
            // at this position.
            if (wordStart >= end || !RegexRunner.CharInClass(Lower(local[wordStart]), WordClass))
            {
                return;
            }

            // wordEnd advances to the first character after the run that fails WordClass.
            int wordEnd = wordStart + 1;
            while (wordEnd < end && RegexRunner.CharInClass(Lower(local[wordEnd]), WordClass))
            {
                wordEnd++;
            }

            // The longest run is tried first, then shorter ones. Each try needs the character at
            // wordEnd to be in SpaceClass, and the loop bound keeps at least one run character
            // before it. If no length works, Go returns with no capture.
            for (; wordEnd > wordStart; wordEnd--)
            {
                if (wordEnd >= end || !RegexRunner.CharInClass(Lower(local[wordEnd]), SpaceClass))
                {
                    continue;
                }

                // From the next character, the scan stops at the first '>' or the first character
                // outside NotGreaterThanClass. Only a '>' lets this length succeed; otherwise the
                // next shorter length is tried.
                int pos = wordEnd + 1;
                while (pos < end && Lower(local[pos]) != '>' && RegexRunner.CharInClass(Lower(local[pos]), NotGreaterThanClass))
                {
                    pos++;
                }
                if (pos >= end || Lower(local[pos]) != '>')
                {
                    continue;
                }
                pos++;

                // For example, with '>' at 40, pos is 41. If the ten characters from 41 lower to
                // </rdf:rdf>, group 1 spans 41 to 51 and the match ends at 51; otherwise group 1
                // stays unset and the match ends at 41.
                if ((end - pos) >= ClosingTag.Length && MatchesAt(local, pos, ClosingTag))
                {
                    Capture(1, pos, pos + ClosingTag.Length);
                    pos += ClosingTag.Length;
                }

                Capture(0, start, pos);
                // The next search begins after this match.
                runtextpos = pos;
                return;
            }
        }

        private static char Lower(char ch)
        {
            return System.Char.ToLower(ch, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Callers check that the literal fits before the end. The literal must be lower case
        /// because only the text side is lowered.
        /// </summary>
        private static bool MatchesAt(string text, int pos, string literal)
        {
            for (int i = 0; i < literal.Length; i++)
            {
                if (Lower(text[pos + i]) != literal[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
