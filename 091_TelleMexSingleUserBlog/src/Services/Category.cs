/*
 * Reads a category from the attributes of its XML element and writes it back. Fill and Persist
 * first let the base class handle the values it shares with other moderated items, then deal with
 * parentId, categoryType and description. The two methods must use the same attribute names and
 * defaults, so that a saved category reads back unchanged.
 */
using System;
using System.Xml;

namespace TelleMex.SingleUserBlog.Services
{
    /// <summary>
    /// A post category, kept as a Category element of Categories.xml.
    /// </summary>
    [Serializable]
    public class Category : ModeratedItem
    {
        public Category() : base() { }

        public override string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// The id of the parent category; empty for a top-level category.
        /// </summary>
        public string ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        public CategoryType CategoryType
        {
            get { return _categoryType; }
            set { _categoryType = value; }
        }

        /// <summary>
        /// Missing optional attributes leave the defaults: no parent, Unknown type, no description.
        /// </summary>
        public override void Fill(XmlNode node)
        {
            base.Fill(node);
            XmlAttribute attribute = node.Attributes["parentId"];
            ParentId = attribute == null ? String.Empty : attribute.Value;
            attribute = node.Attributes["categoryType"];
            // Enum.Parse here is case-sensitive and throws ArgumentException for a name that is
            // not in CategoryType. A missing attribute gives Unknown, while a newly constructed
            // category starts as Content.
            CategoryType = attribute == null ? CategoryType.Unknown : (CategoryType)Enum.Parse(typeof(CategoryType), attribute.Value);
            attribute = node.Attributes["description"];
            Description = attribute == null ? String.Empty : attribute.Value;
        }

        public override void Persist(XmlNode node)
        {
            base.Persist(node);
            SetAttribute(node, "parentId", ParentId);
            SetAttribute(node, "categoryType", CategoryType.ToString());
            SetAttribute(node, "description", Description);
        }

        private static void SetAttribute(XmlNode node, string name, string value)
        {
            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            // A null property is written as an empty attribute, so Fill reads it back as an empty
            // string, not null.
            attribute.Value = value ?? String.Empty;
            // XmlAttributeCollection.Append replaces any attribute with the same name, so
            // persisting twice onto one node does not duplicate attributes.
            node.Attributes.Append(attribute);
        }

        private string _description = String.Empty;
        private string _parentId = String.Empty;
        private CategoryType _categoryType = CategoryType.Content;
    }
}
