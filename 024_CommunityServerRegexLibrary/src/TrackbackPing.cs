/*
 * Finds a trackback:ping="..." attribute in text, ignoring case, and captures the quoted value as
 * group 1. The Regex subclass stores the pattern, options and group count, and it hands matching
 * to a factory. The factory creates a runner. The runner's FindFirstChar moves to the next place
 * where the lowered text spells the prefix, and Go then reads up to the closing quote and records
 * the captures.
 */
namespace CommunityServer.RegexLibrary
{
    using System;
    using System.Resources;
    using System.Globalization;
    using System.Configuration.Assemblies;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// TrackbackPing class.
    /// </summary>
    public class TrackbackPing : System.Text.RegularExpressions.Regex
    {

        
        /// <summary>
        /// Initializes a new instance of the TrackbackPing class.
        /// </summary>
        public TrackbackPing()
        {
            this.pattern = @"trackback:ping=""([^""]+)""";
            this.roptions = RegexOptions.IgnoreCase;
            this.factory = new TrackbackPingFactory10();
            // There are two capture slots: group 0 for the whole match and group 1 for the quoted
            // value.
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
    /// TrackbackPingFactory10 class.
    /// </summary>
    internal class TrackbackPingFactory10 : RegexRunnerFactory
    {

        
        /// <summary>
        /// Initializes a new instance of the TrackbackPingFactory10 class.
        /// </summary>
        public TrackbackPingFactory10()
        {
        }
        
        protected override RegexRunner CreateInstance()
        {
            return new TrackbackPingRunner10();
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
    /// TrackbackPingRunner10 class.
    /// </summary>
    internal class TrackbackPingRunner10 : RegexRunner
    {
        /// <summary>
        /// The prefix is kept in lower case because MatchesAt lowers only the text side before
        /// comparing.
        /// </summary>
        private const string Prefix = "trackback:ping=\"";

        
        /// <summary>
        /// Initializes a new instance of the TrackbackPingRunner10 class.
        /// </summary>
        public TrackbackPingRunner10()
        {
        }
        
        /// <summary>
        /// The base RegexRunner reads this value to size its backtracking storage.
        /// </summary>
        protected override void InitTrackCount()
        {
            runtrackcount = 6;
        }
        
        protected override bool FindFirstChar()
        {
            System.String local = runtext;
            int end = runtextend;
            // The loop stops while a whole prefix still fits, which keeps MatchesAt from reading
            // past the end of the text.
            for (int start = runtextpos; start + Prefix.Length <= end; start++)
            {
                if (MatchesAt(local, start, Prefix))
                {
                    runtextpos = start;
                    return true;
                }
            }
            // Moving to the end and returning false tells the base scan loop that no further match
            // exists.
            runtextpos = runtextend;
            return false;
        }
        
        protected override void Go()
        {
            System.String local = runtext;
            int end = runtextend;
            int start = runtextpos;

            // Returning without a capture reports no match at this position.
            if ((end - start) < Prefix.Length || !MatchesAt(local, start, Prefix))
            {
                return;
            }

            int valueStart = start + Prefix.Length;
            int pos = valueStart;
            while (pos < end && Lower(local[pos]) != '"')
            {
                pos++;
            }
            // An empty value or a missing closing quote gives no match.
            if (pos == valueStart || pos >= end)
            {
                return;
            }

            Capture(1, valueStart, pos);
            pos++;
            Capture(0, start, pos);
            // Starting after the closing quote makes the next search begin beyond this match.
            runtextpos = pos;
        }

        /// <summary>
        /// Uses the current culture, so case folding follows the thread's culture settings.
        /// </summary>
        private static char Lower(char ch)
        {
            return System.Char.ToLower(ch, System.Globalization.CultureInfo.CurrentCulture);
        }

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
