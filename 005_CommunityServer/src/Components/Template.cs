/*
 * A template read from an XML node that has id and type attributes, title and body children, and
 * an optional sortOrder attribute. Templates sort by sort order, then by ID.
 */
using System;

namespace CommunityServer.Components
{
	public class Template : IComparable
	{
		private TemplateType type;
		private int id;
		private string title;
		private string body;
		private int sortOrder;

		public Template(System.Xml.XmlNode node)
		{
			// A missing id, type, title or body makes construction throw, since each is read
			// without a check, and type must name a TemplateType member.
			this.id = int.Parse(node.Attributes["id"].Value);
			this.type = (TemplateType)Enum.Parse(typeof(TemplateType), node.Attributes["type"].Value);
			this.title = node.SelectSingleNode("title").InnerText;
			this.body = node.SelectSingleNode("body").InnerText;
			if(node.Attributes["sortOrder"] != null)
				this.sortOrder = int.Parse(node.Attributes["sortOrder"].Value);
		}

		public TemplateType Type
		{
			get {return this.type;}
		}

		public int TemplateID
		{
			get {return this.id;}
		}

		public string Title
		{
			get {return this.title;}
		}

		public string Body
		{
			get {return this.body;}
		}

		public int SortOrder
		{
			get {return this.sortOrder;}
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			if(obj is Template)
			{
				var t = (Template)obj;
				// Ties on sort order fall back to ID: two templates with order 0 and IDs 5 and 3
				// put ID 3 first.
				if(this.SortOrder.CompareTo(t.SortOrder) == 0)
					return this.TemplateID.CompareTo(t.TemplateID);
				else
					return this.SortOrder.CompareTo(t.SortOrder);
			}
			else
				throw new ArgumentException("object is not a Template");
		}

		#endregion

	}

}
