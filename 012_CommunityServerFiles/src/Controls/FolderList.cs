using System;
using System.Web.UI;
using System.ComponentModel;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Files.Components;
using SectionQuery = CommunityServer.Controls.SectionQuery;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// A dynamically templated list of folders
	/// </summary>
	public class FolderList : PreTemplatedListBase
	{
		#region QueryOverrides

		private SectionQuery _queryOverrides;
		[
		Browsable(false),
		PersistenceMode(PersistenceMode.InnerProperty),
		DefaultValue(null),
		Description("Overrides from the default implicit query")
		]
		public virtual SectionQuery QueryOverrides { get { return _queryOverrides; } set { if(_queryOverrides != null) Controls.Remove(_queryOverrides); _queryOverrides = value; if(_queryOverrides != null) Controls.Add(_queryOverrides); } }
		#endregion

		#region AddPropertyControls()
		protected override void AddPropertyControls(bool dataBinding)
		{
			if(QueryOverrides != null)
				Controls.Add(QueryOverrides);

			base.AddPropertyControls (dataBinding);
		}
		#endregion

		#region DataSource

		/// <summary>
		/// Stays true only while the list is built from the query; an explicit list turns it false,
		/// so paging does not refetch over it.
		/// </summary>
		private bool _isImplicitDataSource = true;		// is the implicit query being used to generate the DataSource?
		private List<Section> _sections;

		public override object DataSource
		{
			get
			{
				if(_sections == null)
				{
					CSContext ctx = FileControlUtility.Instance().GetCurrentCSContext(Page);
					CommunityServer.Components.SectionQuery query = new CommunityServer.Components.SectionQuery();
					query.ApplicationType = ApplicationType.FileGallery;
				
					Group group = FileControlUtility.Instance().GetCurrentGroup(this);
					if (group != null)
						query.GroupID = group.GroupID;
				
					Folder folder = FileControlUtility.Instance().GetCurrentFolder(this);
					if (folder != null)
						query.SectionID = folder.SectionID;
				
					if(QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					// get the list of folders
					List<Section> sections;
					// A negative GroupID, meaning no group from the context or overrides, lists
					// every folder instead of one group's.
					if (query.GroupID < 0)
						sections = Folders.GetFolders();
					else
						sections = Folders.GetFoldersByGroupID(query.GroupID, false, true, false);

					int recordCount = 0;
					// Filter applies the query's remaining criteria and paging, and returns the
					// total before paging in recordCount for the pager.
					_sections = Sections.Filter(sections, query, ref recordCount);

					// data pager
					if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = recordCount;
						// The handler is attached each time the implicit list is built, i.e. after
						// each reset of _sections.
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}
				return _sections;
			}
			set
			{
				if(value is List<Section>)
				{
					_sections = value as List<Section>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					// Unset the datasource
					_sections = null;
					// Assigning null resets to the implicit query, so the next read refetches.
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
					throw new InvalidCastException("DataSource must be a valid List<Section> object");
			}
		}
		#endregion

		/// <summary>
		/// When the list of folders is changed the datasource needs to be refreshed
		/// </summary>
		public override void FlagForDataBinding()
		{
			// Clearing first makes the next DataSource read rebuild from the query using the new
			// page index.
			this.DataSource = null;
			base.FlagForDataBinding();
		}

		/// <summary>
		/// Fires when the pager's PageIndex changes.  This is important in the case of the implicit query
		/// since it will re-fetch the data from the database.
		/// </summary>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (_isImplicitDataSource)
				FlagForDataBinding();
		}

		/// <summary>
		/// Default binding logic. Bind the current folder to the item.
		/// </summary>
		/// <param name="listItem"></param>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultItemContent(PreTemplatedListBase.ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			Folder folder = dataItemContainer.DataItem as Folder;
			if (folder != null)
			{
				FolderData f = new FolderData();
				f.DataSource = folder;
                f.Text = folder.Name;
				f.LinkTo = FolderLinkTo.FolderHome;
				listItem.Controls.Add(f);
			}
		}
	}
}
