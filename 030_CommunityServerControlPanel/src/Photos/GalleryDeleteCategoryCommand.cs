/*
 * Deletes one post category from the current gallery. Message and Action both look up the category
 * from the CategoryID query-string value, scoped to the current gallery's section.
 */
namespace CommunityServer.ControlPanel.Photos
{
	using System;
	using CommunityServer.Components;

	public class GalleryDeleteCategoryCommand : GalleryCommand
	{
		public override string Message(GalleryCommandPage page)
		{
			PostCategory pc = GetCategory(page);
			return "Are you sure you want to the category <strong>" + pc.Name + "</strong>? This action can not be undone.";
		}
		
		public override void Action(GalleryCommandPage page)
		{
			PostCategory pc = GetCategory(page);
			PostCategories.DeleteCategory(pc.CategoryID, pc.SectionID);
	 	}		
		/// <summary>
		/// Shared lookup for Message and Action. A category whose SectionID differs from the
		/// current gallery's raises CSException, so a category from another section is neither
		/// shown nor deleted here.
		/// </summary>
		protected CommunityServer.Components.PostCategory GetCategory(GalleryCommandPage page)
		{
			// int.Parse throws when CategoryID is missing from the query string or is not a
			// number.
			PostCategory pc = PostCategories.GetCategory(int.Parse(page.Request.QueryString["CategoryID"]), page.CurrentGallery.SectionID, true);
			if (pc.SectionID != page.CurrentGallery.SectionID)
			{
				throw new CSException(CSExceptionType.UnknownError);
			}
			
			return pc;		
		}
		
		public override string Title
		{
			get { return "Delete Category"; }
		}
	}
}
