/*
 * Renders an admin editor for the link categories of a section and for the links inside each
 * category, with create, save, delete and reorder actions. The skin supplies a repeater of
 * categories, and each category item holds a nested repeater of links that sets its own data
 * source from the parent item's category while binding. Buttons carry their action in CommandName
 * and the target IDs in CommandArgument. The two ItemCommand handlers parse those values back,
 * call the Components layer, and then reload the page through CleanData. Subclasses choose the
 * section and the title resource through the two abstract properties.
 */
namespace CommunityServer.Controls
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using CommunityServer.Components;
	
	[ParseChildren(false)]
	public abstract class ManageLinksAdmin : TemplatedWebControl
	{
		/// <summary>
		/// Set in AttachChildControls. DataBind uses it without a null check, so the skin must
		/// contain a Repeater with this ID.
		/// </summary>
		private Repeater LinkCategoriesList;
		private Button CreateNewLinkCategory;

		protected override string ExternalSkinFileName
		{
			get { return "Skin-ManageLinksAdmin.ascx"; }
		}

		protected override void OnLoad(EventArgs e)
		{
			// Binds on the first request. It also binds on every request when view state is off,
			// because the repeaters then have no saved items to rebuild from.
			if(!Page.IsPostBack || !EnableViewState)
			{
				DataBind();
			}
			base.OnLoad(e);
		}


		/// <summary>
		/// Handlers are attached before any binding so that ItemCreated fires for each category
		/// item, including items recreated from view state on postback. Each lookup is optional
		/// here, but DataBind still needs LinkCategoriesList.
		/// </summary>
		protected override void AttachChildControls()
		{
			LinkCategoriesList = Control.FindControl("LinkCategoriesList") as Repeater;
			if(LinkCategoriesList != null)
			{
				LinkCategoriesList.ItemCreated += new RepeaterItemEventHandler(LinkCategoriesList_ItemCreated);
				LinkCategoriesList.ItemDataBound += new RepeaterItemEventHandler(LinkCategoriesList_ItemDataBound);
				LinkCategoriesList.ItemCommand += new RepeaterCommandEventHandler(LinkCategoriesList_ItemCommand);				
			}

			CreateNewLinkCategory = Control.FindControl("CreateNewLinkCategory") as Button;
			if(CreateNewLinkCategory != null)
			{
				CreateNewLinkCategory.Click += new EventHandler(CreateNewLinkCategory_Click);
				CreateNewLinkCategory.Text = ResourceManager.GetString("ManageLinks_CreateNewLinkCategory");
			}

			ResourceLabel LinksTitle = Control.FindControl("LinksTitle") as ResourceLabel;
			// The title keeps the resource set in the skin unless the subclass returns a name.
			if(LinksTitle != null && ResourceName != null)
			{
				LinksTitle.ResourceName = ResourceName;
			}
		}

		/// <summary>
		/// Section whose categories are listed; it also scopes the category load, reorder, save and
		/// delete calls.
		/// </summary>
		protected abstract Section CurrentSection
		{
			get;
		}

		/// <summary>
		/// Resource key for the title label; null leaves the skin's own key.
		/// </summary>
		protected abstract string ResourceName
		{
			get;
		}

		/// <summary>
		/// Binds the control tree first, then loads the section's categories into the outer
		/// repeater. Binding that repeater raises ItemCreated and ItemDataBound for each category,
		/// and each nested LinksList pulls its own links as it binds.
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();

			LinkCategoriesList.DataSource = Components.LinkCategories.GetCategories(CurrentSection.SectionID, true, false);
			LinkCategoriesList.DataBind();
		}

		/// <summary>
		/// After any change, redirects to the same URL so the page is rebuilt from fresh data by a
		/// GET. Passing true ends the response, so nothing after the call in the handler runs. With
		/// no HTTP context it rebinds in place instead.
		/// </summary>
		private void CleanData()
		{
			HttpContext context = System.Web.HttpContext.Current;
			if(context != null)
			{
				context.Response.Redirect(context.Request.RawUrl, true);
			}
			else 
			{
				DataBind();
			}
		}

		#region LinkCategoriesList Events

		/// <summary>
		/// Runs for each category item both when binding and when items are recreated on postback,
		/// so the nested repeater's and the button's handlers exist before postback events are
		/// raised. Header, footer and separator items are skipped.
		/// </summary>
		private void LinkCategoriesList_ItemCreated(object sender, RepeaterItemEventArgs  e)
		{
			switch (e.Item.ItemType)
			{
				case ListItemType.Item:
				case ListItemType.AlternatingItem:
				case ListItemType.SelectedItem:
					Repeater LinksList = e.Item.FindControl("LinksList") as Repeater;
					if(LinksList != null)
					{
						// LinksList chooses its data source during its own DataBinding, reading
						// the parent item's category.
						LinksList.DataBinding += new EventHandler(LinksList_DataBinding);
						LinksList.ItemDataBound += new RepeaterItemEventHandler(LinksList_ItemDataBound);
						LinksList.ItemCommand += new RepeaterCommandEventHandler(LinksList_ItemCommand);
					}
					Button CreateNewLink = e.Item.FindControl("CreateNewLink") as Button;
					if(CreateNewLink != null)
					{
						CreateNewLink.Click += new EventHandler(CreateNewLink_Click);
						CreateNewLink.Text = ResourceManager.GetString("ManageLinks_CreateNewLink");
					}
					break;
			}
		}

		/// <summary>
		/// Copies the category's fields into the row's inputs and gives each action button its
		/// command name and the category ID. For example, a category with LinkCategoryID 7 gives
		/// Delete the argument "7", which LinkCategoriesList_ItemCommand parses back.
		/// </summary>
		private void LinkCategoriesList_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			switch (e.Item.ItemType)
			{
				case ListItemType.Item:
				case ListItemType.AlternatingItem:
				case ListItemType.SelectedItem:					
					LinkCategory category = e.Item.DataItem as LinkCategory;

					TextBox LinkCategoryName = e.Item.FindControl("LinkCategoryName") as TextBox;
					if(LinkCategoryName != null)
					{
						LinkCategoryName.Text = category.Name;
					}

					TextBox LinkCategoryDescription = e.Item.FindControl("LinkCategoryDescription") as TextBox;
					if(LinkCategoryDescription != null)
					{
						LinkCategoryDescription.Text = category.Description;
					}

					CheckBox LinkCategoryIsEnabled = e.Item.FindControl("LinkCategoryIsEnabled") as CheckBox;
					if(LinkCategoryIsEnabled != null)
					{
						LinkCategoryIsEnabled.Checked = category.IsEnabled;
					}

					Button SaveLinkCategory = e.Item.FindControl("SaveLinkCategory") as Button;
					if(SaveLinkCategory != null)
					{
						SaveLinkCategory.Text = ResourceManager.GetString("Save");
						SaveLinkCategory.CommandName = "SaveLinkCategory";
						SaveLinkCategory.CommandArgument = category.LinkCategoryID.ToString();
					}

					Button DeleteLinkCategory = e.Item.FindControl("DeleteLinkCategory") as Button;
					if(DeleteLinkCategory != null)
					{
						DeleteLinkCategory.Text = ResourceManager.GetString("Delete");
						DeleteLinkCategory.CommandName = "DeleteLinkCategory";
						// The browser's confirm dialog cancels the postback when the user
						// declines.
						DeleteLinkCategory.Attributes.Add("onclick", String.Format("return confirm('{0}');", ResourceManager.GetString("ManageLinks_ConfirmDeleteCategory")));
						DeleteLinkCategory.CommandArgument = category.LinkCategoryID.ToString();
					} 

					ThemedImageButton MoveCategoryUp = e.Item.FindControl("MoveCategoryUp") as ThemedImageButton;
					if(MoveCategoryUp != null)
					{
						MoveCategoryUp.CommandName = "MoveUp";
						MoveCategoryUp.CommandArgument = category.LinkCategoryID.ToString();
					}

					ThemedImageButton MoveCategoryDown = e.Item.FindControl("MoveCategoryDown") as ThemedImageButton;
					if(MoveCategoryDown != null)
					{
						MoveCategoryDown.CommandName = "MoveDown";
						MoveCategoryDown.CommandArgument = category.LinkCategoryID.ToString();
					}

					// CreateNewLink raises Click rather than a command, so CreateNewLink_Click
					// reads this argument itself.
					Button CreateNewLink = e.Item.FindControl("CreateNewLink") as Button;
					if(CreateNewLink != null)
					{
						CreateNewLink.CommandArgument = category.LinkCategoryID.ToString();
					}

					break;
			}
		}

		/// <summary>
		/// Every category button sends the category ID, so it is parsed before branching; int.Parse
		/// throws on a non-numeric argument.
		/// </summary>
		private void LinkCategoriesList_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			int linkCategoryID = int.Parse(e.CommandArgument.ToString());
			
			switch (e.CommandName)
			{
				case "MoveUp":
					MoveCategoryUp(linkCategoryID);
					break;
				case "MoveDown":
					MoveCategoryDown(linkCategoryID);
					break;
				case "SaveLinkCategory":
					// The button's naming container is its repeater item, so the save reads the
					// edited values from that row.
					SaveLinkCategory(linkCategoryID, ((Control)e.CommandSource).NamingContainer);
					break;
				case "DeleteLinkCategory":
					DeleteLinkCategory(linkCategoryID);
					break;
			}
			// Reloads even for an unknown command name or a save skipped because the name was
			// blank.
			CleanData();
		}
		#endregion

		#region LinksList Events

		/// <summary>
		/// Raised just before the nested repeater binds. At that moment the parent RepeaterItem
		/// still holds its LinkCategory as DataItem, so the nested list loads that category's
		/// links. DataItem is set only while the outer repeater binds, so this handler relies on
		/// being reached from that binding.
		/// </summary>
		private void LinksList_DataBinding(object sender, EventArgs e)
		{
			Repeater LinksList = (Repeater)sender;
			RepeaterItem CategoryReflectRepeaterItem = (RepeaterItem)LinksList.NamingContainer;
			LinkCategory ParentLinkCategory = (LinkCategory)CategoryReflectRepeaterItem.DataItem;

			LinksList.DataSource = Components.Links.GetLinks(ParentLinkCategory.LinkCategoryID, true, false);

		}

		/// <summary>
		/// Each link's buttons get the argument "LinkID:LinkCategoryID" because the link helpers
		/// need both IDs. For example, link 12 in category 7 gives "12:7".
		/// </summary>
		private void LinksList_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			switch (e.Item.ItemType)
			{
				case ListItemType.Item:
				case ListItemType.AlternatingItem:
				case ListItemType.SelectedItem:					
					Link link = e.Item.DataItem as Link;
					string linkAndCategoryIDs = String.Format("{0}:{1}", 
							link.LinkID.ToString(), 
							link.LinkCategoryID.ToString()
						);

					TextBox LinkTitle = e.Item.FindControl("LinkTitle") as TextBox;
					if(LinkTitle != null)
					{
						LinkTitle.Text = link.Title;
					}

					TextBox LinkUrl = e.Item.FindControl("LinkUrl") as TextBox;
					if(LinkUrl != null)
					{
						LinkUrl.Text = link.Url;
					}

					CheckBox LinkIsEnabled = e.Item.FindControl("LinkIsEnabled") as CheckBox;
					if(LinkIsEnabled != null)
					{
						LinkIsEnabled.Checked = link.IsEnabled;
					}

					Button SaveLink = e.Item.FindControl("SaveLink") as Button;
					if(SaveLink != null)
					{
						SaveLink.Text = ResourceManager.GetString("Save");
						SaveLink.CommandName = "SaveLink";
						SaveLink.CommandArgument = linkAndCategoryIDs;
					}

					Button DeleteLink = e.Item.FindControl("DeleteLink") as Button;
					if(DeleteLink != null)
					{
						DeleteLink.Text = ResourceManager.GetString("Delete");
						DeleteLink.Attributes.Add("onclick", String.Format("return confirm('{0}');", ResourceManager.GetString("ManageLinks_ConfirmDeleteLink")));						
						DeleteLink.CommandName = "DeleteLink";
						DeleteLink.CommandArgument = linkAndCategoryIDs;
					} 

					ThemedImageButton MoveLinkUp = e.Item.FindControl("MoveLinkUp") as ThemedImageButton;
					if(MoveLinkUp != null)
					{
						MoveLinkUp.CommandName = "MoveUp";
						MoveLinkUp.CommandArgument = linkAndCategoryIDs;
					}

					ThemedImageButton MoveLinkDown = e.Item.FindControl("MoveLinkDown") as ThemedImageButton;
					if(MoveLinkDown != null)
					{
						MoveLinkDown.CommandName = "MoveDown";
						MoveLinkDown.CommandArgument = linkAndCategoryIDs;
					}
					break;
			}
		}

		/// <summary>
		/// The nested repeater handles commands from its own items, so link buttons can reuse the
		/// MoveUp and MoveDown names without reaching the category handler. For example, "12:7"
		/// gives linkID 12 and linkCategoryID 7. An argument without exactly one colon returns
		/// early, with no reload.
		/// </summary>
		private void LinksList_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			string[] linkAndCategoryIDs = e.CommandArgument.ToString().Split(':');
			if(linkAndCategoryIDs.Length != 2)
			{
				return;
			}

			int linkID = int.Parse(linkAndCategoryIDs[0]);
			int linkCategoryID = int.Parse(linkAndCategoryIDs[1]);

			switch (e.CommandName)
			{
				case "MoveUp":
					MoveLinkUp(linkID, linkCategoryID);
					break;
				case "MoveDown":
					MoveLinkDown(linkID, linkCategoryID);
					break;
				case "SaveLink":
					SaveLink(linkID, linkCategoryID, ((Control)e.CommandSource).NamingContainer);
					break;
				case "DeleteLink":
					DeleteLink(linkID, linkCategoryID);
					break;
			}
			CleanData();
		}
		#endregion

		/// <summary>
		/// Reads the new category's fields from the button's naming container, then reloads.
		/// </summary>
		private void CreateNewLinkCategory_Click(object sender, EventArgs e)
		{
 			CreateLinkCategory(((Button)sender).NamingContainer);
			CleanData();
		}

		/// <summary>
		/// The category ID comes from the CommandArgument set in LinkCategoriesList_ItemDataBound.
		/// The new title and URL are read from that same category item.
		/// </summary>
		private void CreateNewLink_Click(object sender, EventArgs e)
		{
			Button createNewLink = sender as Button;
			int linkCategoryID = int.Parse(createNewLink.CommandArgument.ToString());

			CreateLink(linkCategoryID, createNewLink.NamingContainer);
			CleanData();
		}

		#region Helpers

		/// <summary>
		/// The link and category move helpers differ only in the boolean passed: true for the Up
		/// methods, false for the Down methods.
		/// </summary>
		void MoveLinkUp(int linkID, int linkCategoryID)
		{
			Components.Links.ChangeLinkSortOrder(linkID, linkCategoryID, true);
		}

		void MoveLinkDown(int linkID, int linkCategoryID)
		{
			Components.Links.ChangeLinkSortOrder(linkID, linkCategoryID, false);
		}

		void MoveCategoryUp(int linkCategoryID)
		{			
			LinkCategories.ChangeCategorySortOrder(linkCategoryID, CurrentSection.SectionID, true);
		}

		void MoveCategoryDown(int linkCategoryID)
		{			
			LinkCategories.ChangeCategorySortOrder(linkCategoryID, CurrentSection.SectionID, false);
		}

		/// <summary>
		/// Ignores a name that is blank after trimming. The new category is enabled, belongs to the
		/// current section, gets SortOrder 0 and keeps the untrimmed text.
		/// </summary>
		void CreateLinkCategory(Control namingContainer)
		{
			TextBox newLinkCategoryName = namingContainer.FindControl("NewLinkCategoryName") as TextBox;
			TextBox newLinkCategoryDescription = namingContainer.FindControl("NewLinkCategoryDescription") as TextBox;

			if(newLinkCategoryName.Text.Trim().Length == 0)
			{
				return;
			}

			Components.LinkCategory linkCategory = new Components.LinkCategory();
			linkCategory.Name = newLinkCategoryName.Text;
			linkCategory.Description = newLinkCategoryDescription.Text;
			linkCategory.SectionID = CurrentSection.SectionID;
			linkCategory.IsEnabled = true;
			linkCategory.SortOrder = 0;

			Components.LinkCategories.CreateCategory(linkCategory);
		}

		/// <summary>
		/// Loads the stored category and overwrites only its name, description and enabled flag, so
		/// the object's other fields keep the values loaded. A blank name skips the save.
		/// </summary>
		void SaveLinkCategory(int linkCategoryID, Control namingContainer)
		{
			TextBox LinkCategoryName = namingContainer.FindControl("LinkCategoryName") as TextBox;
			TextBox LinkCategoryDescription = namingContainer.FindControl("LinkCategoryDescription") as TextBox;
			CheckBox LinkCategoryIsEnabled = namingContainer.FindControl("LinkCategoryIsEnabled") as CheckBox;

			if(LinkCategoryName.Text.Trim().Length == 0)
			{
				return;
			}

			Components.LinkCategory linkCategory = Components.LinkCategories.GetCategory(linkCategoryID, CurrentSection.SectionID, true);
			linkCategory.Name = LinkCategoryName.Text;
			linkCategory.Description = LinkCategoryDescription.Text;
			linkCategory.IsEnabled = LinkCategoryIsEnabled.Checked;

			Components.LinkCategories.UpdateCategory(linkCategory);
		}

		void DeleteLinkCategory(int linkCategoryID)
		{
			Components.LinkCategories.DeleteCategory(linkCategoryID, CurrentSection.SectionID);
		}

		/// <summary>
		/// A link needs both a title and a URL containing non-whitespace text. The stored values
		/// are the untrimmed text.
		/// </summary>
		bool ValidateLink(TextBox title, TextBox url)
		{
			return (title.Text.Trim().Length > 0 && url.Text.Trim().Length > 0);
		}

		/// <summary>
		/// New links start enabled, with SortOrder 0, in the category passed in.
		/// </summary>
		void CreateLink(int linkCategoryID, Control namingContainer)
		{
			TextBox title = namingContainer.FindControl("NewLinkTitle") as TextBox;
			TextBox url = namingContainer.FindControl("NewLinkUrl") as TextBox;

			if(!ValidateLink(title, url))
			{
				return;
			}

			Components.Link link = new Components.Link();
			link.Title = title.Text;
			link.Url = url.Text;
			link.LinkCategoryID = linkCategoryID;
			link.IsEnabled = true;
			link.SortOrder = 0;
			
			Components.Links.CreateLink(link);
		}

		/// <summary>
		/// Follows the same load-then-overwrite pattern as SaveLinkCategory, using both IDs to load
		/// the link.
		/// </summary>
		void SaveLink(int linkID, int linkCategoryID, Control namingContainer)
		{
			TextBox title = namingContainer.FindControl("LinkTitle") as TextBox;
			TextBox url = namingContainer.FindControl("LinkUrl") as TextBox;
			CheckBox enabled = namingContainer.FindControl("LinkIsEnabled") as CheckBox;

			if(!ValidateLink(title, url))
			{
				return;
			}

			Components.Link link = Components.Links.GetLink(linkID, linkCategoryID, true);
			link.Title = title.Text;
			link.Url = url.Text;
			link.IsEnabled = enabled.Checked;			
			
			Components.Links.UpdateLink(link);
		}

		void DeleteLink(int linkID, int linkCategoryID)
		{
			Components.Links.DeleteLink(linkID, linkCategoryID);
		}
		#endregion
	}
}
