/*
 * Streams an indented RSS document into the response. With a categoryID query value it uses that
 * category's posts; otherwise it uses the feed list. Both are capped at 10 posts.
 */
using System;
using System.Web;

namespace TelleMex.SingleUserBlog.UI
{
	public class RssFeedHandler : IHttpHandler
	{
		public void ProcessRequest(HttpContext context)
		{
			context.Response.ContentType = "text/xml";
			System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(context.Response.Output);
			xmlWriter.Formatting = System.Xml.Formatting.Indented;

			
			
			RssFeedWriter writer = new RssFeedWriter();

			if (context.Request.QueryString["categoryID"] != null)
			{
				string id = context.Request.QueryString["categoryID"];
				TelleMex.SingleUserBlog.Services.PostCollection posts = TelleMex.SingleUserBlog.Services.DataLayer.Instance.ListPostsByCategory(id,10);
				// Only the category list is sorted here. The other list goes to the writer in the
				// order the data layer returns it.
				posts.Sort(false);
				writer.WriteFeed(xmlWriter, posts);
			}
			else
				writer.WriteFeed(xmlWriter, TelleMex.SingleUserBlog.Services.DataLayer.Instance.ListPostByRssFeed(10));

			
		}
		
		public bool IsReusable 
		{
			get
			{
				return false;
			}
		}
	}
}
