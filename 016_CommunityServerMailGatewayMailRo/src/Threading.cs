/*
 * Recovers the forum post that an incoming MailMessage answers, from its References header, its
 * In-Reply-To header or quoted body text. Each of these lookups returns -1 when its source is
 * absent or fails to parse, and catches the parse exceptions. FindBySubject instead returns the
 * subject text after a reply prefix, without the list tag, HTML-encoded.
 */
using System;
using System.Text.RegularExpressions;
using System.Net.Mail;
using CommunityServer.Components;
using Valbeto.Common.Components;
using Valbeto.MailGateway.Common.MailRoom;
using Valbeto.MailGateway.Common.Components;

namespace CommunityServer.MailGateway.MailRoom
{
    public class Threading
    {

        public static int FindByReferenceHeader(MailMessage message)
        {
            // Without a References header there is nothing to search, so -1 is returned before any
            // string work.
            if (message.Headers["References"] == null)
                return -1;

            string references = message.Headers["References"];

            // find the post id
            int pos = references.LastIndexOf("CSForumsPostID") + 1;

            // extract the number and return
            try
            { 
                return Int32.Parse(references.Substring(pos, pos - references.IndexOf("@", pos) - 1)); 
            }
            catch { return -1; }
        }

        public static int FindByInReplyToHeader(MailMessage message)
        {
            if (message.Headers["In-Reply-To"] == null)
                return -1;

            // The marker is <CSForumsPostID, then digits, @, a dotted host and >, in any letter
            // case; Int32.Parse rejects commas in the digits, which gives -1.
            Match m = Regex.Match(message.Headers["In-Reply-To"],"<CSForumsPostID([0-9,]+)@(\\w+.)*\\w+.\\w+>",RegexOptions.IgnoreCase | RegexOptions.Compiled);

            if (m.Groups.Count != 2)
                return -1;

            try 
            {
                return Int32.Parse(m.Groups[1].Value);
            }
            catch { return -1; }
        }

        public static int FindByMessageBody(MailMessage message)
        {
            string body = message.Body;

            // Stripping HTML first keeps tags from splitting the marker.
            body = Formatter.RemoveHtml(body);

            // the reply stuff is usually added at the end of the message,
            // so find the last one and take the immediate preceding two blocks
            // can be implemented better if we implement an email parser
            int lastDelim = body.LastIndexOf("--");

            if (lastDelim != -1)
            {

                int nextToLastDelim = body.LastIndexOf("--", lastDelim);

                if (nextToLastDelim != -1)
                {

                    string test = body.Substring(nextToLastDelim, lastDelim - nextToLastDelim);

                    Match m = Regex.Match(test, "<.*?(?:CommunityServer|CS)PostID:(\\d+)>|(?:CommunityServer|CS)PostID:(\\d+)|\"(\\d+)\\s*|(\\d+)CommunityServer", RegexOptions.IgnoreCase | RegexOptions.Compiled);


                    if (m.Success)
                    {
                        // Only the angle-bracket alternative, such as <CSPostID:42> in any case,
                        // fills group 1; any other alternative leaves it empty, so the parse
                        // throws and -1 results.
                        string s = m.Groups[1].Value;
                        try
                        {
                            return Int32.Parse(s);
                        }
                        catch { return -1; }
                    }
                }
            }

            return -1;
        }

        public static string FindBySubject(MailMessage message, MailingList list)
        {
            // remove any from the front
            string subject = message.Subject.Replace("[" + list.ListName + "]", "").Trim();

            // For "[Dev] RE: Hello", group 1 is " Hello": the text after the first RE and colon,
            // with its leading space kept.
            Match m = Regex.Match(subject, "(?:RE\\s*|FW\\s*|FWD\\s*)*RE\\s*:(.*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            if (m.Groups.Count != 2)
                return null;

            // fine a /re: and return the rest
            return Globals.HtmlEncode(m.Groups[1].Value);
        }

    }
}
