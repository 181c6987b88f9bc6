using System;
using System.Net.Mail;
using System.Xml;
using Valbeto.MailGateway.Common.Components;
using Valbeto.MailGateway.Common.Configuration;

namespace Valbeto.MailGateway.Common.MailRoom
{
    /// <summary>Details of a request of the mail gateway.</summary>
    public class MGEventArgs : EventArgs
    {
    }

    public delegate void SecurityTokenEventHandler(SecurityToken token, ref ProcessingResult result, MGEventArgs e);
    public delegate void SiteConfigurationEventHandler(ref SiteConfiguration config, ref ProcessingResult result, MGEventArgs e);
    public delegate void AddressListEventHandler(ref MailAddressCollection addresses, ref ProcessingResult result, MGEventArgs e);
    public delegate void MailMessageEventHandler(ref MailMessage message, ref ProcessingResult result, MGEventArgs e);
    public delegate void AttachmentEventHandler(ref MessageAttachment attachment, ref MessageAttachmentHandle handle, MGEventArgs e);
    public delegate void AttachmentHandleEventHandler(MessageAttachmentHandle handle, ref ProcessingResult result, MGEventArgs e);

    /// <summary>A module of the site's mail room: it hooks the events of the MailRoomApplication.</summary>
    public interface IMailRoomModule
    {
        void Init(MailRoomApplication mra, XmlNode node);
        void Init();
    }

    /// <summary>
    /// The site side of the mail gateway: each request of the gateway (token check, site
    /// configuration, list of addresses, a received message, attachments) is raised as an event
    /// that the mail room modules handle.
    /// </summary>
    public class MailRoomApplication
    {
        private static readonly MailRoomApplication instance = new MailRoomApplication();

        private MailRoomApplication() { }

        public static MailRoomApplication Instance() { return instance; }

        /// <summary>
        /// Initializes each &lt;add type="..."/&gt; module under modulesNode (the site's mail room
        /// modules); a type that cannot be loaded or is no IMailRoomModule throws.
        /// </summary>
        public void LoadModules(XmlNode modulesNode)
        {
            if (modulesNode == null)
                return;
            foreach (XmlNode node in modulesNode.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element || node.Attributes["type"] == null)
                    continue;
                IMailRoomModule module = Activator.CreateInstance(Type.GetType(node.Attributes["type"].Value, true)) as IMailRoomModule;
                if (module == null)
                    throw new InvalidOperationException("The mail room module type " + node.Attributes["type"].Value + " does not implement IMailRoomModule.");
                module.Init(this, node);
            }
        }

        public event SecurityTokenEventHandler SecurityTokenValidateEvent;
        public event SiteConfigurationEventHandler ConfigurationRequestEvent;
        public event AddressListEventHandler HandleAddressListEvent;
        public event MailMessageEventHandler ProcessMessageEvent;
        public event AttachmentEventHandler HandleAttachmentEvent;
        public event AttachmentHandleEventHandler HandleRemoveAttachmentEvent;

        /// <summary>Whether the gateway's token is accepted; without a handler nothing is accepted.</summary>
        public ProcessingResult ValidateSecurityToken(SecurityToken token)
        {
            ProcessingResult result = new ProcessingResult(false);
            if (SecurityTokenValidateEvent != null)
                SecurityTokenValidateEvent(token, ref result, new MGEventArgs());
            return result;
        }

        public SiteConfiguration GetSiteConfiguration(ref ProcessingResult result)
        {
            SiteConfiguration config = new SiteConfiguration();
            if (ConfigurationRequestEvent != null)
                ConfigurationRequestEvent(ref config, ref result, new MGEventArgs());
            return config;
        }

        public MailAddressCollection GetAddressList(ref ProcessingResult result)
        {
            MailAddressCollection addresses = new MailAddressCollection();
            if (HandleAddressListEvent != null)
                HandleAddressListEvent(ref addresses, ref result, new MGEventArgs());
            return addresses;
        }

        public ProcessingResult ProcessMessage(MailMessage message)
        {
            ProcessingResult result = new ProcessingResult(true);
            if (ProcessMessageEvent != null)
                ProcessMessageEvent(ref message, ref result, new MGEventArgs());
            return result;
        }

        /// <summary>Stores an attachment of a received message; null when no module stores it.</summary>
        public MessageAttachmentHandle HandleAttachment(MessageAttachment attachment)
        {
            MessageAttachmentHandle handle = null;
            if (HandleAttachmentEvent != null)
                HandleAttachmentEvent(ref attachment, ref handle, new MGEventArgs());
            return handle;
        }

        public ProcessingResult RemoveAttachment(MessageAttachmentHandle handle)
        {
            ProcessingResult result = new ProcessingResult(true);
            if (HandleRemoveAttachmentEvent != null)
                HandleRemoveAttachmentEvent(handle, ref result, new MGEventArgs());
            return result;
        }
    }
}
