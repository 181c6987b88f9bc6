/*
 * Models a confirmation dialog for blog control-panel actions. A BlogCommand supplies the dialog
 * title, the button captions, the confirmation message and the action to run, and each of these
 * receives the hosting BlogCommandPage. DeleteLinkCategoryCommand reads CategoryID from the query
 * string and finds that category within the current weblog's section. It deletes the category and
 * passes the ID on when the modal closes.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;   
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer;
using CommunityServer.Configuration;
using CommunityServer.Components; 
using CommunityServer.Blogs.Components;



namespace CommunityServer.ControlPanel.Blogs
{
	public abstract class BlogCommand
	{
		public virtual string OK
		{
			get { return ResourceManager.GetString("OK"); }
		}

		public virtual string Cancel
		{
			get { return ResourceManager.GetString("Cancel"); }
		}

		public virtual string Title
		{
			get { return "Blog Command"; }
		}

		public abstract string Message(BlogCommandPage page);

		public virtual void CloseScript(BlogCommandPage page)
		{
			Modal.ClosePage(page);
		}

		public abstract void Action(BlogCommandPage page);
	}



	public class DeleteLinkCategoryCommand : BlogCommand
	{
		public DeleteLinkCategoryCommand()
			: base()
		{

		}
		
		public override string Message(BlogCommandPage page)
		{
			// int.Parse throws when CategoryID is absent or not numeric; the lookup is limited to
			// the current weblog's SectionID, so a category ID from another blog counts as
			// missing.
			LinkCategory cat = LinkCategories.GetCategory(int.Parse(page.Request.QueryString["CategoryID"]), page.CurrentWeblog.SectionID, true);
			if(cat == null)
				throw new Exception("Category does not exist");
			return "Are you sure you want to delete <strong>" + cat.Name + "</strong>? All of it's child links will be deleted as well.";
		}



		public override void Action(BlogCommandPage page)
		{

			// Looks the category up again instead of reusing Message's result, so a category that
			// vanished between prompt and confirm raises an exception before any delete.
			LinkCategory cat = LinkCategories.GetCategory(int.Parse(page.Request.QueryString["CategoryID"]), page.CurrentWeblog.SectionID, true);
			if(cat == null)
				throw new Exception("Category does not exist");
			LinkCategories.DeleteCategory(cat.LinkCategoryID, page.CurrentWeblog.SectionID);
		}

		public override void CloseScript(BlogCommandPage page)
		{
			// Hands the raw CategoryID query value to Modal.ClosePage along with the page.
			Modal.ClosePage(page, page.Request.QueryString["CategoryID"]);
		}


		public override string Title
		{
			get { return "Delete Link Category"; }
		}


	}
}
