/*
 * Serves a POP3 mailbox on loopback from one background thread that accepts one connection at a
 * time. Each session keeps its own login state and set of deleted numbers. Messages is the list
 * shared with the test, read and changed without locking. Message numbers are 1-based indexes into
 * Messages. Deletions only mark numbers until a logged-in QUIT removes them from the list. Dispose
 * stops the listener, which ends the accept loop through the exception it raises.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.Mail
{
    /// <summary>
    /// A POP3 mailbox on 127.0.0.1 for the tests (RFC 1939: USER, PASS, STAT, LIST, UIDL, RETR, DELE, NOOP,
    /// RSET, QUIT; deletions take effect at QUIT). Messages holds the raw mails left in the box.
    /// </summary>
    public sealed class Pop3Peer : IDisposable
    {
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Port 0 lets the system choose a free port; Port reads it from the bound endpoint.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string user, password;

        public Pop3Peer(string user, string password)
        {
            this.user = user;
            this.password = password;
            // Started before the thread so Port is readable as soon as the constructor returns.
            listener.Start();
            // A background thread does not keep the test process alive while blocked in
            // AcceptTcpClient.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        private void Serve()
        {
            try
            {
                // Sessions run one after another; a second client waits until the first session
                // ends.
                while (true)
                    using (TcpClient client = listener.AcceptTcpClient())
                        Session(client.GetStream());
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Session(Stream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            HashSet<int> deleted = new HashSet<int>();
            bool userOk = false, loggedIn = false;
            writer.WriteLine("+OK ready");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] words = line.Split(' ');
                string command = words[0].ToUpperInvariant();
                // n is 0 when the argument is missing or not a number, for example "RETR x", so
                // known becomes false.
                int n = words.Length > 1 && int.TryParse(words[1], out n) ? n : 0;
                bool known = n >= 1 && n <= Messages.Count && !deleted.Contains(n);
                if (command == "QUIT")
                {
                    // Removes from the highest number down so earlier removals do not shift later
                    // indexes; with both of two mails deleted, index 1 goes before index 0.
                    if (loggedIn)
                        for (int i = Messages.Count; i >= 1; i--)
                            if (deleted.Contains(i)) Messages.RemoveAt(i - 1);
                    writer.WriteLine("+OK bye");
                    return;
                }
                // PASS compares everything after the five characters "PASS " as the password and
                // needs a matching USER earlier in the session.
                if (command == "USER") { userOk = words.Length > 1 && words[1] == user; writer.WriteLine(userOk ? "+OK" : "-ERR no such user"); }
                else if (command == "PASS") { loggedIn = userOk && line.Length > 5 && line.Substring(5) == password; writer.WriteLine(loggedIn ? "+OK" : "-ERR login failed"); }
                else if (!loggedIn) writer.WriteLine("-ERR");
                else if (command == "STAT") writer.WriteLine("+OK " + (Messages.Count - deleted.Count) + " " + Size());
                else if (command == "NOOP") writer.WriteLine("+OK");
                else if (command == "RSET") { deleted.Clear(); writer.WriteLine("+OK"); }
                else if ((command == "LIST" || command == "UIDL") && words.Length == 1)
                {
                    writer.WriteLine("+OK");
                    for (int i = 1; i <= Messages.Count; i++)
                        if (!deleted.Contains(i)) writer.WriteLine(i + " " + (command == "LIST" ? Messages[i - 1].Length.ToString() : "m" + Messages[i - 1].GetHashCode()));
                    writer.WriteLine(".");
                }
                else if (!known) writer.WriteLine("-ERR no such message");
                else if (command == "LIST") writer.WriteLine("+OK " + n + " " + Messages[n - 1].Length);
                else if (command == "UIDL") writer.WriteLine("+OK " + n + " m" + Messages[n - 1].GetHashCode());
                else if (command == "DELE") { deleted.Add(n); writer.WriteLine("+OK"); }
                else if (command == "RETR")
                {
                    writer.WriteLine("+OK");
                    // Splits on line breaks and doubles a leading dot, so ".dotted line" is sent
                    // as "..dotted line" and cannot be taken for the final "." terminator.
                    foreach (string text in Messages[n - 1].Replace("\r\n", "\n").Split('\n'))
                        writer.WriteLine(text.StartsWith(".") ? "." + text : text);
                    writer.WriteLine(".");
                }
                else writer.WriteLine("-ERR unknown command");
            }
        }

        /// <summary>
        /// Sums the character lengths of every string in Messages.
        /// </summary>
        private int Size()
        {
            int size = 0;
            foreach (string m in Messages) size += m.Length;
            return size;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
