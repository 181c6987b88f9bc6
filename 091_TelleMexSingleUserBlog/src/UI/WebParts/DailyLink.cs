/*
 * A daily link is an application data object whose description is kept as the text content of its
 * XML node, alongside the attributes shared with other objects.
 */
using System;
using System.Web; 
using System.Web.UI;
using System.Web.UI.WebControls; 
using System.Web.UI.WebControls.WebParts; 
using System.ComponentModel;
using System.Xml;

using TelleMex.SingleUserBlog.Services;

namespace TelleMex.SingleUserBlog.UI.WebParts
{
	public class DailyLink : ApplicationDataObject
	{
		#region Constructors
		public DailyLink() : base() { }
		#endregion

		#region Public Properties
		public override string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}
		#endregion

		#region Public Methods
		public override void Fill(XmlNode node)
		{
			base.Fill(node);
			// The node's inner text joins the text of all descendants.
			Description = node.InnerText;
		}
		public override void Persist(XmlNode node)
		{
			base.Persist(node);
			// Setting InnerText replaces any child nodes but leaves the attributes that
			// base.Persist just appended.
			node.InnerText = Description;
		}
		#endregion
		#region Member Variables
		protected string _description = String.Empty;
		#endregion
	}
}
