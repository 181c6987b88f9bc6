using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Renders a list of user folders associated with the current user or from a specified user folder
	/// </summary>
	/// <example>
	/// <para> Unordered List with sort applied </para>
	/// <code>
	/// <![CDATA[
	/// <cs:UserFolderList runat="server">
	///   <QueryOverrides SortBy="name" SortOrder="descending"/>
	///   <UnorderedListTemplate>
	///     <ul>
	///        <cs:ItemPlaceHolder runat="server"/>
	///     </ul>
	///   </UnorderedListTemplate>
	///   <ListItemTemplate>
	///      <li>
	///        <cs:UserFolderData runat="server"/>
	///      </li>
	///   </ListItemTemplate>
	/// </cs:UserFolderList>
	/// ]]>
	/// </code>
	/// <para> Filter by FolderPath property. In this case, it is being set programmatically to a static folder path. For
	/// dynamic functionality, this could have been implicitly bound by registering the userFolders fragment
	/// as a SecondaryContentFragment and setting the FolderPath to something like
	/// <![CDATA[<%# Eval("DynamicProperties.value.path") %>]]>
	/// </para>
	/// <code>
	/// <![CDATA[
	/// <cs:UserFolderList runat="server" id="UserFolderList1">
	///   <QueryOverrides FolderPath="mydocs/subfolder"/>
	///   <UnorderedListTemplate>
	///     <ul>
	///        <cs:ItemPlaceHolder runat="server"/>
	///     </ul>
	///   </UnorderedListTemplate>
	///   <ListItemTemplate>
	///      <li>
	///        <cs:UserFolderData runat="server"/>
	///      </li>
	///   </ListItemTemplate>
	///   <OnLoad>
	///   <![CDATA[<cs:SetComponentProperty 
	///           runat="server" 
	///           ControlId="UserFolderList1" 
	///           PropertyExpression='[QueryOverrides.folderPath]' 
	///           PropertyValueExpression='mydocs/anotherfolder' />]]>
	///   </OnLoad>
	/// </cs:UserFolderList>
	/// ]]>
	/// </code>
	/// </example>
	public class UserFolderList : PreTemplatedListBase
	{
		/// <summary>
		/// True while the list comes from the current context; false once a list is assigned, which
		/// stops page changes from discarding it.
		/// </summary>
		private bool _isImplicitDataSource = true;
		private UserFolderQuery _queryOverrides;
		private List<UserFolder> _userFolders = null;
	   
		/// <summary>
		/// Binds the data for the control
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();

			// When user file storage is disabled the list is hidden after binding, whatever data
			// it holds.
			if(!CSControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.EnableUserFileStorage)
				AutomatedVisible = false;
		}

		/// <summary>
		/// Gets/sets the UserFolderQuery that defines the query to be performed.
		/// </summary>
		[
			PersistenceMode(PersistenceMode.InnerProperty),
			DefaultValue(null),
			System.ComponentModel.Browsable(false),
			Description("Overrides from the default implicit query")
		]
		public virtual UserFolderQuery QueryOverrides
		{
			get { return this._queryOverrides; } 
			set
			{
				if(this._queryOverrides != null)
					Controls.Remove(this._queryOverrides);
				this._queryOverrides = value;
				if(this._queryOverrides != null)
					Controls.Add(this._queryOverrides);
			}
		}

		/// <summary>
		/// Adds the property controls.
		/// </summary>
		/// <param name="dataBinding">if set to <see langword="true"/> [data binding].</param>
		protected override void AddPropertyControls(bool dataBinding)
		{
			if(QueryOverrides != null)
				Controls.Add(QueryOverrides);
			base.AddPropertyControls(dataBinding);
		}

		/// <summary>
		/// Gets or sets the data source for the control.
		/// Supported DataSource is
		/// List {@link CommunityServer.Components.UserFolder}
		/// </summary>
		public override object DataSource
		{
			get
			{
				// The query runs once and the result is reused until DataSource is set to null,
				// which FlagForDataBinding does.
				if(_userFolders == null)
				{
					CommunityServer.Components.UserFolderQuery userFolderQuery = new CommunityServer.Components.UserFolderQuery();

					// get path from current folder first
					CommunityServer.Components.UserFolder cuf = CSControlUtility.Instance().GetCurrentUserFolder(this);
					// A current folder supplies both path and owner; otherwise only the current
					// user's ID is set and the path keeps its default.
					if(cuf != null)
					{
						userFolderQuery.FolderPath = cuf.Path;
						userFolderQuery.UserID = cuf.UserID;
					}
					else
					{
						CommunityServer.Components.User u = CSControlUtility.Instance().GetCurrentUser(this);
						if(u != null)
						{
							userFolderQuery.UserID = u.UserID;
						}
					}

					if(QueryOverrides != null)
					{
						// Overrides are applied after the context defaults, so a FolderPath or
						// UserID given in markup wins.
						QueryOverrides.ApplyQueryOverrides(userFolderQuery);
					}
					int totalRecords = 0; 
					// if query implementation is available, use it instead of the default query
					if(QueryOverrides != null && QueryOverrides.HasQueryImplementation)
					{
						// A custom query implementation replaces the built-in lookup entirely,
						// even when UserID is 0.
						this._userFolders = QueryOverrides.QueryImplementation.GetQueryResults<CommunityServer.Components.UserFolder>(userFolderQuery,out totalRecords);
					}
					else if(userFolderQuery.UserID > 0)
					{
						// Fetches the sub-folders of the folder at the query path; Filter then
						// sorts and pages them and writes the count to totalRecords.
						this._userFolders = CommunityServer.Components.UserFiles.GetUserFolders(CommunityServer.Components.UserFiles.GetUserFolder(userFolderQuery.UserID,userFolderQuery.FolderPath));
						this._userFolders = CommunityServer.Components.UserFiles.Filter(_userFolders,userFolderQuery,ref totalRecords);
					}
					else
					{
						// Without a user or a query implementation the list is empty and
						// totalRecords stays 0.
						this._userFolders = new List<UserFolder>();						
					}

					if(QueryOverrides != null && QueryOverrides.Pager != null)
					{
						// The pager gets the same index, size and total as the query, so its page
						// links match this result.
						QueryOverrides.Pager.PageIndex = userFolderQuery.PageIndex;
						QueryOverrides.Pager.PageSize = userFolderQuery.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}
				return this._userFolders;
			}
			set
			{
				// An assigned list counts as explicit, so PageIndexChanged no longer resets it.
				if(value is List<UserFolder>)
				{
					this._userFolders = value as List<UserFolder>;
					this._isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if(value == null)
				{
					// Null returns to the implicit source; the next read of DataSource queries
					// again.
					this._userFolders = null;
					this._isImplicitDataSource = true;
					OnDataPropertyChanged();
				    RequiresDataBinding = true;
				}
				else
				{
					throw new System.InvalidCastException("DataSource must be a valid List<UserFolder> object");
				}
			}
		}
		
		 /// <summary>
		 /// Flag for data binding
		 /// </summary>
		 public override void FlagForDataBinding()
		 {
			 DataSource = null;
			 base.FlagForDataBinding();
		 }

		/// <summary>
		/// Handles the pageindex changed on the query overrides controls
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// An explicitly assigned list is kept across page changes; only the implicit source is
			// queried again.
			if(_isImplicitDataSource)
			{
				this.FlagForDataBinding();
			}
		}


		/// <summary>
		/// Binds the default item content.
		/// </summary>
		/// <param name="listItem">The list item.</param>
		/// <param name="dataItemContainer">The data item container.</param>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			// Items that are not a UserFolder add no content.
			UserFolder folder = dataItemContainer.DataItem as UserFolder;
			if(folder != null)
			{
				UserFolderData uc = new UserFolderData();
				uc.DataSource = folder;
				uc.Text = folder.Name;
				uc.LinkTo = UserFolderLinkTo.View;
				listItem.Controls.Add(uc);
			}
		}
	}
}
