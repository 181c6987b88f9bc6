/*
 * Module that repairs badly nested HTML in posts before they are saved. Init reads two tag lists
 * from configuration and subscribes to PrePostUpdate. The handler runs CorrectNesting on the
 * formatted body and on any poll description. CorrectNesting walks the tags with a stack of open
 * tag names. It closes tags that were left open, drops stray end tags and closes everything still
 * open at the end. The private Tag class classifies each tag and lowercases its name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace CommunityServer.Components
{
    public class HtmlNestingCorrectionModule : ICSModule
    {
        private enum TagType { Start = 0, End = 1, SelfContained = 2 };

        /// <summary>
        /// Maps a lowercased tag name to its list of parent tags, or to null when no parents were
        /// configured.
        /// </summary>
        private Hashtable closeBeforeNext = new Hashtable();
        /// <summary>
        /// Holds lowercased tag names that are always written as self-closing.
        /// </summary>
        private Hashtable selfContainedTags = new Hashtable();

        public HtmlNestingCorrectionModule()
        {
        }

        public void Init(CSApplication csa, XmlNode node)
        {
            foreach (XmlNode n in node.ChildNodes)
            {
                // A CloseBeforeNext entry needs a Tag attribute; Parents is an optional
                // comma-separated list, and a repeated Tag value makes Hashtable.Add throw.
                if (n.Name == "CloseBeforeNext")
                {
                    ArrayList parents = null;
                    if (n.Attributes["Parents"] != null && !Globals.IsNullorEmpty(n.Attributes["Parents"].Value))
                    {
                        parents = new ArrayList();
                        foreach (string tag in n.Attributes["Parents"].Value.Split(','))
                            parents.Add(tag);
                    }
                    closeBeforeNext.Add(n.Attributes["Tag"].Value.ToLower(), parents);
                }

                if (n.Name == "SelfContained")
                    selfContainedTags.Add(n.Attributes["Tag"].Value.ToLower(), true);
            }

            // The handler is attached only after both tables are filled.
            csa.PrePostUpdate += new CSPostEventHandler(csa_PrePostUpdate);
        }

        private void csa_PrePostUpdate(IContent content, CSPostEventArgs e)
        {
            Post post = content as Post;
            // Comments, non-Post content and states other than Create or Update pass through
            // unchanged.
            if (post == null || post.PostType == PostContentType.Comment || (e.State != ObjectState.Create && e.State != ObjectState.Update))
                return;

            post.FormattedBody = CorrectNesting(post.FormattedBody);

            if (post.HasPoll)
                post.PollDescription = CorrectNesting(post.PollDescription);
        }

        public string CorrectNesting(string html)
        {
            Stack tags = new Stack();
            int prevMatch = 0;
            StringBuilder correctedHtml = new StringBuilder();

            Match m = CSRegex.HtmlNestingCorrectionRegex().Match(html);
            // The loop ends when the regex finds no further tag.
            while (m.Value != String.Empty)
            {
                //Append stuff that does not match between tags
                if (prevMatch != m.Index)
                    correctedHtml.Append(html.Substring(prevMatch, m.Index - prevMatch));

                Tag tag = new Tag(m.Value, selfContainedTags);
                switch (tag.Type)
                {
                    // Example with Tag="li" and Parents="ul,ol": "<li>a<li>b" becomes
                    // "<li>a</li><li>b</li>", but in "<li><ul><li>" the ul between them stops the
                    // first li from being closed.
                    case TagType.Start:
                        //Close tags that did not have a closing
                        if (closeBeforeNext.ContainsKey(tag.TagName) && tags.Contains(tag.TagName) && RequiresClose(tags, tag.TagName))
                        {
                            // Every tag opened above the earlier instance is closed first,
                            // innermost first, so the output stays properly nested.
                            while (tags.Peek().ToString() != tag.TagName)
                            {
                                correctedHtml.Append("</");
                                correctedHtml.Append(tags.Pop().ToString());
                                correctedHtml.Append(">");
                            }
                            correctedHtml.Append("</");
                            correctedHtml.Append(tags.Pop().ToString());
                            correctedHtml.Append(">");
                        }

                        tags.Push(tag.TagName);
                        correctedHtml.Append(tag.OuterHtml);
                        break;
                    // An end tag that is not open anywhere on the stack is dropped from the
                    // output.
                    case TagType.End:
                        //Close tags that did not have a closing
                        if (tags.Count > 0 && tags.Peek().ToString() == tag.TagName)
                        {
                            tags.Pop();
                            correctedHtml.Append(tag.OuterHtml);
                        }
                        else if (tags.Contains(tag.TagName))
                        {
                            // Here the end tag is dropped, because a configured parent lies
                            // between it and the open tag it would close.
                            if (closeBeforeNext.ContainsKey(tag.TagName) && !RequiresClose(tags, tag.TagName))
                                break;

                            // For "<b><i>x</b>", this emits "</i>" before "</b>".
                            while (tags.Peek().ToString() != tag.TagName)
                            {
                                correctedHtml.Append("</");
                                correctedHtml.Append(tags.Pop().ToString());
                                correctedHtml.Append(">");
                            }
                            tags.Pop();
                            correctedHtml.Append(tag.OuterHtml);
                        }
                        break;
                    // Self-contained tags never touch the stack.
                    case TagType.SelfContained:
                        correctedHtml.Append(tag.OuterHtml);
                        break;
                }

                // The next search starts just after this tag, so text between tags is copied only
                // once.
                prevMatch = m.Index + m.Length;

                m = CSRegex.HtmlNestingCorrectionRegex().Match(html, prevMatch);
            }

            //Append any remaining content
            if (prevMatch < html.Length)
                correctedHtml.Append(html.Substring(prevMatch));
            
            //Close remaining tags
            while (tags.Count > 0)
            {
                correctedHtml.Append("</");
                correctedHtml.Append(tags.Pop().ToString());
                correctedHtml.Append(">");
            }
            
            return correctedHtml.ToString();
        }

        /// <summary>
        /// Reports whether an open tagName may be closed, walking down from the top of the stack
        /// and returning false if a configured parent is found first. The caller must ensure that
        /// tagName is on the stack. The stack is cloned so the walk does not pop the real tags.
        /// </summary>
        private bool RequiresClose(Stack tags, string tagName)
        {
            ArrayList parents = (ArrayList)closeBeforeNext[tagName];
            // With no parents configured, a repeated or mismatched tag always forces a close.
            if (parents == null || parents.Count == 0)
                return true;
            tags = (Stack)tags.Clone();
            while (tags.Peek().ToString() != tagName)
            {
                if (parents.Contains(tags.Pop().ToString()))
                    return false;
            }
            return true;
        }

        private class Tag
        {
            private TagType _type;
            private string _tagName;
            private string _tag;

            public Tag(string tag, Hashtable selfContainedTags)
            {
                _tag = tag;

                // An end tag is recognised by a leading "</" and a self-closing one by a trailing
                // "/>"; anything else counts as a start tag.
                if (tag.Substring(0, 2) == "</")
                    _type = TagType.End;
                else if (tag.Substring(tag.Length - 2, 2) == "/>")
                    _type = TagType.SelfContained;
                else
                    _type = TagType.Start;

                Match m = CSRegex.HtmlNestingCorrectionTagRegex().Match(tag);
                // The name is lowercased and written back into the tag text, so stack comparisons
                // and output use one case.
                _tagName = m.Value.ToLower();
                if (m.Value != String.Empty)
                    _tag = _tag.Substring(0, m.Index) + _tagName + _tag.Substring(m.Index + m.Length);

                if (selfContainedTags.ContainsKey(_tagName) && _type != TagType.SelfContained)
                {
                    // For example, a configured "<br>" becomes "<br />"; every ">" in the tag text
                    // is replaced.
                    _tag = _tag.Replace(">", " />");
                    _type = TagType.SelfContained;
                }
            }

            public string TagName { get { return _tagName; } }
            public TagType Type { get { return _type; } }

            public string OuterHtml { get { return _tag; } }
        }
    }
}
