using System;
using System.Collections;
using System.Text.RegularExpressions;
using CommunityServer.Components;

namespace CommunityServer.Components
{
    /// <summary>
    /// Wraps one bracketed token such as "[name:value]"; the outer characters are dropped and the
    /// inner text is split on ':'.
    /// </summary>
    public class TextPart : IEnumerable
    {

        private string _part;
        private string[] _parameters;

        internal TextPart(string part)
        {
            if(part == null)
            {
                throw new ArgumentNullException("Part", "The parameter part can not be null");
            }
            // Three characters is the minimum: two brackets and one inner character.
            if(part.Length < 3)
            {
                throw new ArgumentOutOfRangeException("Part", "The parameter part must be at least 3 characters long");
            }
            _part = part;
            _parameters = part.Substring(1, part.Length - 2).Split(new char[] { ':' });
        }

        public string Part
        {
            get { return _part; }
        }

        public int Count
        {
            get { return _parameters.Length; }
        }

        public string Name
        {
            get { return Get(0); }
        }

        public string Value
        {
            get { return Get(1); }
        }

        public string this[int index]
        {
            get { return Get(index); }
        }

        public virtual string Get(int index)
        {

            if(index < 0)
            {
                throw new ArgumentOutOfRangeException("Index value must be zero or greater");
            }
            // An index past the end returns null instead of throwing.
            if(index >= Count)
            {
                return null;
            }
            else
            {
                return _parameters[index];
            }
        }

        /// <summary>
        /// Both converters return the default, false or 0, for a missing or unparsable parameter.
        /// </summary>
        public bool ConvertToBoolean(int index)
        {
            try
            {
                return bool.Parse(Get(index));
            }
            catch
            {
                return false;
            }
        }

        public int ConvertToInt(int index)
        {
            try
            {
                return int.Parse(Get(index));
            }
            catch
            {
                return 0;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _parameters.GetEnumerator();
        }

        public string Replace(string oldText, string newValue)
        {
            // Rebuilds the token text from the parameters and replaces every bracketed occurrence,
            // ignoring case.
            return Regex.Replace(oldText, @"\[" + Regex.Escape(string.Join(":", _parameters)) + @"\]", newValue, RegexOptions.IgnoreCase);
        }
    }

    public class TextPartSet : IEnumerable
    {
        private ArrayList list;
        /// <summary>
        /// The count only presizes the list.
        /// </summary>
        internal TextPartSet(int count)
        {
            list = new ArrayList(count);
        }

        internal void Add(TextPart part)
        {
            list.Add(part);
        }

        public int Count
        {
            get { return list.Count; }
        }

        public TextPart this[int index]
        {
            get { return Get(index); }
        }

        public TextPart Get(int index)
        {
            return list[index] as TextPart;
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    
    public class TextPartManager
    {
        private TextPartManager()
        {
        }

        public static TextPart CreatePart(string part)
        {
            return new TextPart(part);
        }


        /// <summary>
        /// Each regex match becomes one part, in text order.
        /// </summary>
        public static TextPartSet Parse(string text)
        {
            MatchCollection mc = CSRegex.TextPartRegex().Matches(text);
            TextPartSet tps = new TextPartSet(mc.Count);
            foreach(Match match in mc)
            {
                tps.Add(CreatePart(match.ToString()));
            }
            return tps;
        }
    }
}
