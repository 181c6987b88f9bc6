namespace CommunityServer.RegexLibrary
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Base of the runners that match with the framework's interpreter: the owning Regex's own
    /// pattern, options and timeout are parsed once per runner, FindFirstChar finds the next match
    /// from runtextpos within runtextbeg..runtextend, and Go reports it and every group's captures.
    /// </summary>
    internal abstract class InterpretedRegexRunner : RegexRunner
    {
        private Regex interpreted;
        private Match found;
        private int offset;

        protected override bool FindFirstChar()
        {
            if (interpreted == null)
                interpreted = new Regex(runregex.ToString(), runregex.Options, runregex.MatchTimeout);
            // A bounded search (Match(input, beginning, length)) sees only its slice, anchors included.
            string text = runtext;
            offset = 0;
            if (runtextbeg != 0 || runtextend != runtext.Length)
            {
                text = runtext.Substring(runtextbeg, runtextend - runtextbeg);
                offset = runtextbeg;
            }
            found = interpreted.Match(text, runtextpos - offset);
            if (!found.Success)
            {
                runtextpos = runtextend;
                return false;
            }
            runtextpos = found.Index + offset;
            return true;
        }

        protected override void Go()
        {
            // Group numbers are taken by name, so they agree with the owning Regex's capnames.
            foreach (int number in interpreted.GetGroupNumbers())
            {
                int slot = runregex.GroupNumberFromName(interpreted.GroupNameFromNumber(number));
                foreach (Capture capture in found.Groups[number].Captures)
                    Capture(slot, capture.Index + offset, capture.Index + capture.Length + offset);
            }
            runtextpos = found.Index + found.Length + offset;
        }

        protected override void InitTrackCount()
        {
            // Nothing is pushed on runtrack/runstack: the interpreter backtracks on its own storage.
            runtrackcount = 1;
        }
    }
}
