/*
 * Serializable settings for one mailbox: host, port, user name, password and an enabled flag. Each
 * is a plain field behind a get/set property.
 */
using System;

namespace Valbeto.MailGateway.Common.Components
{
    /// <summary>A mailbox the mail gateway collects the site's mail from.</summary>
    [Serializable]
    public class MailAccount
    {
        private string hostname;
        /// <summary>
        /// An account whose values were never set gets port 110 and IsEnabled true.
        /// </summary>
        private int port = 110;
        private string username;
        private string password;
        private bool isEnabled = true;

        public string Hostname { get { return hostname; } set { hostname = value; } }
        public int Port { get { return port; } set { port = value; } }
        public string Username { get { return username; } set { username = value; } }
        public string Password { get { return password; } set { password = value; } }
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }
    }
}
