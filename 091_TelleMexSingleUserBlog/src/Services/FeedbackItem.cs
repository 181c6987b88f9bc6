/*
 * Reads a reader's comment from its XML element and writes it back. The base class handles the
 * shared moderated-item values first. postId, username and userUrl are attributes, and the comment
 * text is the element's content. Fill mirrors Persist, so a written comment reads back the same.
 */
using System;
using System.Xml;

namespace TelleMex.SingleUserBlog.Services
{
    /// <summary>
    /// A reader's comment on a post, kept as a Comment element of the post's Comments.xml: the
    /// text is the element's content, the rest are attributes.
    /// </summary>
    [Serializable]
    public class FeedbackItem : ModeratedItem
    {
        public FeedbackItem() : base() { }

        public override string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string PostId
        {
            get { return _postId; }
            set { _postId = value; }
        }

        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        public string UserUrl
        {
            get { return _userUrl; }
            set { _userUrl = value; }
        }

        public override void Fill(XmlNode node)
        {
            base.Fill(node);
            // postId is required: a node without it throws NullReferenceException here, while a
            // missing username or userUrl falls back to an empty string.
            PostId = node.Attributes["postId"].Value;
            XmlAttribute attribute = node.Attributes["username"];
            Username = attribute == null ? String.Empty : attribute.Value;
            attribute = node.Attributes["userUrl"];
            UserUrl = attribute == null ? String.Empty : attribute.Value;
            // InnerText joins the text of every descendant, so any markup inside the element comes
            // back as plain text.
            Description = node.InnerText;
        }

        public override void Persist(XmlNode node)
        {
            base.Persist(node);
            SetAttribute(node, "postId", PostId);
            SetAttribute(node, "username", Username);
            SetAttribute(node, "userUrl", UserUrl);
            // This replaces any child content of the node.
            node.InnerText = Description;
        }

        private static void SetAttribute(XmlNode node, string name, string value)
        {
            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            // Null is written as an empty value, and Append replaces an attribute of the same name
            // instead of adding a second one.
            attribute.Value = value ?? String.Empty;
            node.Attributes.Append(attribute);
        }

        private string _description = String.Empty;
        private string _postId = String.Empty;
        private string _username = String.Empty;
        private string _userUrl = String.Empty;
    }
}
