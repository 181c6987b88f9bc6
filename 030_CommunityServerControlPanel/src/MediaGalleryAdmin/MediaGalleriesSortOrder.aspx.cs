/*
 * Page for reordering media galleries and their groups in a two-level tree, and for moving
 * galleries between groups. DataBind lists the groups by name as top-level nodes with values
 * "g:ID", and each group's galleries as leaves with values "s:ID", so the two kinds can be told
 * apart. Two Ajax methods persist the results: one moves a gallery to a group and position, the
 * other repositions a group. With more than 250 gallery sections, the tree is hidden and a warning
 * is shown instead.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Valbeto.Glow;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.ControlPanel.MediaGalleryAdmin
{
	public class MediaGalleriesSortOrder : BaseMediaGalleryAdminPage
	{
		#region Protected
		protected Valbeto.Glow.Tree theTree;
		protected System.Web.UI.WebControls.PlaceHolder TreeWrapper;
		protected CommunityServer.ControlPanel.Controls.StatusMessage Status;

		protected override void OnInit(EventArgs e)
		{
			// Over the limit, neither the Ajax registration nor the Load handler is set up, so the
			// tree is never filled.
			if (((ILegacyApplication)ApplicationSet.Applications[ApplicationType.MediaGallery]).SectionCount > 250)
			{
				Status.Visible = true;
				Status.Success = false;
				Status.ResourceName = "CP_MediaGalleryAdmin_Reorder_TooMany";
				TreeWrapper.Visible = false;
			}
			else
			{
				AjaxManager.Register(this, "MediaGalleriesSortOrder");
				Load += new System.EventHandler(Page_Load);
			}
			base.OnInit(e);
		}
		#endregion

		#region Private

		private CSContext csContext = CSContext.Current;
		/// <summary>
		/// Field initialisers run when the page object is built, so isAdmin reflects the current
		/// user and decides which groups and galleries are fetched.
		/// </summary>
		private bool isAdmin = CSContext.Current.User.IsMediaGalleryAdministrator;
		
		/// <summary>
		/// Handles the Load event of the Page control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				DataBind();
			}
		}

		public override void DataBind()
		{
			base.DataBind();

			// create top level tree for groups
			List<CommunityServer.Components.Group> parentGroups = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleryGroups(false, isAdmin, true);
			parentGroups.Sort(new GroupSorter(GroupSortBy.Name, SortOrder.Ascending));
			TreeNode node;
			foreach (CommunityServer.Components.Group g in parentGroups)
			{
				node = new TreeNode();
				node.Text = g.Name;
				node.Html = "<b>" + node.Text + "</b>";
				node.Value = String.Format("g:{0}", g.GroupID);
				node.IsExpanded = false;
				node.CanHaveChildren = true;
				theTree.Nodes.Add(node);
				// A group with no galleries is shown expanded instead of collapsed.
				if (!AddMediaGalleries(g.GroupID, node.Nodes)) node.IsExpanded = true;
			}
		}

		private bool AddMediaGalleries(int groupID, TreeNodeCollection nodes)
		{
			PagedSet<MediaGallery> mediaGalleries = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleriesByGroupID(groupID, isAdmin, false, true);
			List<MediaGallery> mediaGalleryList = new List<MediaGallery>();

			// A null paged set is treated as no galleries.
			if(mediaGalleries != null)
			{
				foreach (MediaGallery mediaGallery in mediaGalleries.Items)
					mediaGalleryList.Add(mediaGallery);
			}

			mediaGalleryList.Sort(new MediaGallerySorter(SectionSortBy.Name, SortOrder.Ascending));

			if (mediaGalleryList.Count == 0)
				return false;

			TreeNode node;
			foreach (MediaGallery FileGallery in mediaGalleryList)
			{
				node = new TreeNode();
				node.Text = FileGallery.Name;
				if (!FileGallery.IsActive)
				{
					// Inactive galleries are drawn in red; active ones keep their plain text.
					node.Html = "<span style=\"color: #f00;\">" + node.Text + "</span>";
				}
				node.Value = String.Format("s:{0}", FileGallery.SectionID);
				node.IsExpanded = true;
				node.CanHaveChildren = false;
				nodes.Add(node);
			}

			return true;
		}

		#endregion

		[AjaxMethod(IncludeControlValuesWithCallBack = false)]
		public string MoveOrderMediaGallery(int sectionID, int toGroupId, int index)
		{
			MediaGallery mediaGallery = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(sectionID, false);

			// When the target group differs, the gallery's group is updated first, then its
			// position is set within that group.
			if (mediaGallery.GroupID != toGroupId)
			{
				mediaGallery.GroupID = toGroupId;
				CommunityServer.MediaGalleries.Components.MediaGalleries.Update(mediaGallery);
			}

			// The index is raised by one when the item's current sort order is below it. A sort
			// order of 2 dropped at index 5 is passed on as 6, while a sort order of 7 at index 5
			// stays 5.
			if (mediaGallery.SortOrder < index)
				index++;

			Sections.MoveOrReOrder(toGroupId, sectionID, index);

			return "success";
		}

		[AjaxMethod(IncludeControlValuesWithCallBack = false)]
		public string OrderGroups(int groupId, int index)
		{
			CommunityServer.Components.Group mediaGalleryGroup = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleryGroup(groupId, false, isAdmin);

			// This applies the same index adjustment as for galleries, using the group's own sort
			// order.
			if (mediaGalleryGroup.SortOrder < index)
				index++;

			Groups.ReOrder(groupId, index);

			return "success";
		}
	}
}
