using System;

namespace Valbeto.MailGateway.Common.Components
{
    /// <summary>The key the mail gateway presents; the site accepts it when it equals its security code.</summary>
    [Serializable]
    public class SecurityToken
    {
        private string key;

        public SecurityToken() { }
        public SecurityToken(string key) { this.key = key; }

        public string Key { get { return key; } set { key = value; } }
    }
}
