/*
 * Three control-panel controls for the current gallery's categories: a tree of them, each linking
 * to the category manager; a form that creates or edits one; and a list of the galleries the user
 * may moderate. The tree and the form both work on CurrentGallery's SectionID and on the category
 * CategoryID. The tree only marks that category, while the form loads and saves it. Saving the
 * form redirects to the manager page of the saved category.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Galleries.Components;

namespace CommunityServer.ControlPanel.Photos
{
	/// <summary>The current gallery's categories as a tree; each links to its page in the category manager.</summary>
	public class ManageCategoriesTreeControl : BaseGalleryControl
	{
		protected ComponentArt.Web.UI.TreeView Tree;

		public int CategoryID { get; set; }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			Tree.Nodes.Clear();
			// Top-level categories have ParentID 0, so the walk starts there and recurses down.
			AddNodes(PostCategories.GetCategories(CurrentGallery.SectionID, false, true), 0, Tree.Nodes);
		}

		private void AddNodes(List<PostCategory> categories, int parentID, TreeViewNodeCollection nodes)
		{
			foreach (PostCategory category in categories)
			{
				// Each level scans the whole list. For example, under parent 3 only categories
				// with ParentID 3 are kept. A category whose ParentID is its own id is skipped,
				// because otherwise it would recurse into itself forever.
				if (category.ParentID != parentID || category.CategoryID == parentID)
					continue;
				TreeViewNode node = new TreeViewNode();
				node.ID = category.CategoryID.ToString();
				node.Text = category.Name;
				node.NavigateUrl = GalleryUrls.Instance().ControlPanel_Photos_CategoryManager_Category(CurrentGallery.SectionID, category.CategoryID);
				node.Expanded = true;
				// Only the category named by CategoryID gets the tree's selected-node style.
				if (category.CategoryID == CategoryID)
					node.CssClass = Tree.SelectedNodeCssClass;
				nodes.Add(node);
				// The category's children go under its own node, which nests them one level
				// deeper.
				AddNodes(categories, category.CategoryID, node.Nodes);
			}
		}
	}

	/// <summary>Edits the category CategoryID of the current gallery (0: a new one) and saves it.</summary>
	public class ManageCategoryDetailsControl : BaseGalleryControl
	{
		protected TextBox CategoryName;
		protected TextBox CategoryDesc;
		protected YesNoRadioButtonList ynIsEnabled;
		protected ParentCategoryDropDown ParentCategory;
		protected ResourceButton SaveButton;

		public int CategoryID { get; set; }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			SaveButton.Click += new EventHandler(SaveButton_Click);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// On a postback the posted field values are kept instead of being reloaded.
			if (Page.IsPostBack)
				return;
			// The parent list is bound first, because the parent lookup below searches its items.
			ParentCategory.SectionID = CurrentGallery.SectionID;
			ParentCategory.DataBind();
			PostCategory category = CategoryID > 0 ? PostCategories.GetCategory(CategoryID, CurrentGallery.SectionID, true) : null;
			// A new category (CategoryID 0, or no match in this gallery) starts as enabled.
			ynIsEnabled.SelectedValue = category == null || category.IsEnabled;
			if (category == null)
				return;
			CategoryName.Text = category.Name;
			CategoryDesc.Text = category.Description;
			// The parent is selected only when it is in the list; otherwise the list keeps its
			// default selection.
			ListItem parent = ParentCategory.Items.FindByValue(category.ParentID.ToString());
			if (parent != null)
				ParentCategory.SelectedValue = parent.Value;
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;
			// The category is reloaded at save time. When CategoryID finds nothing in this
			// gallery, a new category is created instead.
			PostCategory category = CategoryID > 0 ? PostCategories.GetCategory(CategoryID, CurrentGallery.SectionID, true) : null;
			bool isNew = category == null;
			if (isNew)
				category = new PostCategory();
			category.SectionID = CurrentGallery.SectionID;
			category.Name = CategoryName.Text.Trim();
			category.Description = CategoryDesc.Text.Trim();
			category.IsEnabled = ynIsEnabled.SelectedValue;
			// Any negative selection becomes 0, the top-level value that the tree starts from.
			category.ParentID = Math.Max(0, ParentCategory.SelectedCategoryID);
			if (isNew)
				PostCategories.CreateCategory(category);
			else
				PostCategories.UpdateCategory(category);
			// The redirect leaves the postback and opens the saved category's page in the manager.
			Response.Redirect(GalleryUrls.Instance().ControlPanel_Photos_CategoryManager_Category(CurrentGallery.SectionID, category.CategoryID));
		}
	}

	/// <summary>The galleries the user may manage, each linking to its control panel (switch.aspx).</summary>
	public class SwitchControl : BaseGalleryControl
	{
		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			// Only galleries on which the current user holds ModerateThread_Access are listed.
			List<Section> galleries = Sections.FilterByAccessControl(CommunityServer.Galleries.Galleries.GetGalleries(true, false), Permission.ModerateThread_Access, CSContext.Current.User);
			writer.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Ul);
			foreach (Section gallery in galleries)
			{
				writer.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Li);
				writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Href, GalleryUrls.Instance().ControlPanel_Photos_Gallery(gallery.SectionID));
				writer.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.A);
				// The name is HTML-encoded on output.
				writer.WriteEncodedText(gallery.Name);
				writer.RenderEndTag();
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
		}
	}
}
