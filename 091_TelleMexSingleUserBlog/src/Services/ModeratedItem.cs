/*
 * Adds an approval flag to ApplicationDataObject and carries it through the XML Fill/Persist round
 * trip as an isApproved attribute, while blanking out the inherited Description.
 */
#region Using Directives

using System;
using System.Xml;

using TelleMex.SingleUserBlog.Common;

#endregion

namespace TelleMex.SingleUserBlog.Services
{
	/// <summary>
	/// Summary description for ModeratedItem
	/// </summary>
	[Serializable]
	public abstract class ModeratedItem : ApplicationDataObject
	{
		#region Constructors

		public ModeratedItem()
		{
		}

		#endregion

		#region Member Variables

		/// <summary>
		/// New items start approved only when Globals.ModerationRequired is false, so with
		/// moderation on they wait for approval.
		/// </summary>
		protected bool _isApproved = !Globals.ModerationRequired;

		#endregion

		#region Public Properties

		public bool IsApproved
		{
			get { return _isApproved; }
			set { _isApproved = value; }
		}

		/// <summary>
		/// Phantom base class member always returns empty string
		/// </summary>
		public override string Description
		{
			get { return string.Empty; }
			set { /* always return empty string */ }
		}

		#endregion

		#region Public Methods

		public override void Fill(XmlNode node)
		{
			base.Fill (node);

			// A node without the attribute gets the same moderation-based default as the field; a
			// present value must parse as a Boolean such as "True" or "False", which is what
			// Persist writes through bool.ToString, or Convert.ToBoolean throws.
			IsApproved = node.Attributes["isApproved"] == null ? !Globals.ModerationRequired : Convert.ToBoolean(node.Attributes["isApproved"].Value);
		}

		public override void Persist(XmlNode node)
		{
			base.Persist (node);

			// The base class persists its data first, and then the attribute is appended,
			// mirroring the order used in Fill.
			XmlAttribute att = node.OwnerDocument.CreateAttribute("isApproved");
			att.Value = IsApproved.ToString();
			node.Attributes.Append(att);
		}
		#endregion
	}
}
