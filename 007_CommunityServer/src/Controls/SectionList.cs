using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Represents a list of Sections in Community Server
	/// </summary>
	public class SectionList : PreTemplatedListBase
	{
		/// <summary>
		/// Owned by this control: the setter adds the current instance to Controls and takes the
		/// previous one out, so only one overrides control stays in the tree at a time.
		/// </summary>
		private SectionQueryWithType _queryOverrides;
		private List<Section> _sections;

		/// <summary>
		/// The query overrides defines how the Section list itemsource is queried. If left 
		/// unset, there is implicit querying performed for the default.
		/// </summary>
		[DefaultValue(null), Description("Overrides from the default implicit query")]
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual SectionQueryWithType QueryOverrides
		{
			get { return _queryOverrides; }
			set
			{
				if (_queryOverrides != null)
				{
					Controls.Remove(_queryOverrides);
				}

				_queryOverrides = value;

				if (_queryOverrides != null)
				{
					Controls.Add(_queryOverrides);
				}
			}
		}

		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null)
			{
				Controls.Add(QueryOverrides);
			}

			base.AddPropertyControls(dataBinding);
		}

		/// <summary>
		/// True while the list is queried from the page context; false once a caller assigns a
		/// list, and then pager changes do not requery.
		/// </summary>
		private bool _isImplicitDataSource = true;

		/// <summary>
		/// Gets or sets the data source that populates this control
		/// </summary>
		public override object DataSource
		{
			get
			{
				// The query runs only once per cached list; assigning null through DataSource or
				// FlagForDataBinding clears the cache and makes the next read requery.
				if (_sections == null)
				{
					CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

					//Setup default queryOverrides
					CommunityServer.Components.SectionQuery defaultQuery = new CommunityServer.Components.SectionQuery();
					// Later filters narrow this default: a current group, then a current section,
					// each replace ApplicationType, so the section's application type wins when
					// both are present.
					defaultQuery.ApplicationType = csContext.ApplicationType;

					//If we're on a Group page make sure we limit sections to the current group
					Group currentGroup = CSControlUtility.Instance().GetCurrentGroup(this);
					if(currentGroup != null)
					{
						defaultQuery.GroupID = currentGroup.GroupID;
						defaultQuery.ApplicationType = currentGroup.ApplicationType;
					}

					//Implicit filtering for current Section
					Section currentSection = CSControlUtility.Instance().GetCurrentSection(this);
					if(currentSection != null)
					{
						defaultQuery.SectionID = currentSection.SectionID;
						defaultQuery.ApplicationType = currentSection.ApplicationType;
					}

					// The query type can be changed only through QueryOverrides; without overrides
					// the default application/group branch is always used.
					SectionQueryType queryType = SectionQueryType.Default;
					if (QueryOverrides != null)
					{
						//Apply local overrides.
						QueryOverrides.ApplyQueryOverrides(defaultQuery);
						queryType = QueryOverrides.QueryType;
					}

					//Create datasource from queryOverride values
					List<Section> allSections = null;
					User u = null;

					switch (queryType)
					{
						case SectionQueryType.AccessingUserFavorites:
							allSections = Favorites.GetSections(csContext.User.UserID);
							break;
						case SectionQueryType.CurrentUserFavorites:

							//Get the page owner
							u = CSControlUtility.Instance().GetCurrentUser(this);
							// FavoritesShared is a bit mask; the page owner's favourite sections
							// are shown only when the Section bit is set, and an empty list is
							// used otherwise.
							if (u != null && (u.FavoritesShared & (int)FavoriteType.Section) == (int)FavoriteType.Section)
							{
								allSections = Favorites.GetSections(u.UserID);
							}
							else
							{
								allSections = new List<Section>();
							}
							break;

						default:
							// ApplicationType.All has no single application entry, so sections
							// from every registered application are merged into one list.
							if (defaultQuery.ApplicationType != ApplicationType.All)
							{
								// A negative GroupID means no group filter; any value of 0 or
								// above restricts sections to that group.
								if (defaultQuery.GroupID < 0)
								{
									allSections = ((ILegacyApplication)ApplicationSet.Applications[defaultQuery.ApplicationType]).Sections();
								}
								else
								{
									allSections = ((ILegacyApplication)ApplicationSet.Applications[defaultQuery.ApplicationType]).Sections().FindAll(s => s.GroupID == defaultQuery.GroupID);
								}
							}
							else
							{
								allSections = new List<Section>();

								foreach (CSApplicationData appData in ApplicationSet.Applications)
								{
									List<Section> appSections = null;
									if (defaultQuery.GroupID < 0)
									{
										appSections = (appData as ILegacyApplication)?.Sections();
									}
									else
									{
										appSections = (appData as ILegacyApplication)?.Sections()?.FindAll(s => s.GroupID == defaultQuery.GroupID);
									}

									// An application may return null instead of an empty list, so
									// null is skipped.
									if (appSections != null)
									{
										foreach (Section a in appSections)
										{
											allSections.Add(a);
										}
									}
								}
							}
							break;
					}
					{
						//After getting the data source filter/sort the results
						int totalRecords = 0;
						// Filtering and paging happen after the full list is loaded, so
						// totalRecords counts every match, not only the current page.
						_sections = Sections.Filter(allSections, defaultQuery, ref totalRecords);

						//Handle local pagers
						if (QueryOverrides != null && QueryOverrides.Pager != null)
						{
							QueryOverrides.Pager.PageIndex = defaultQuery.PageIndex;
							QueryOverrides.Pager.PageSize = defaultQuery.PageSize;
							QueryOverrides.Pager.TotalRecords = totalRecords;
							// The handler is attached each time the list is rebuilt, so it can be
							// attached more than once during a page's life.
							QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
							QueryOverrides.Pager.DataBind();
						}
					}
				}

				return _sections;
			}

			set
			{
				// Only List<Section> or null are accepted; null goes back to implicit querying.
				if (value is List<Section>)
				{
					_sections = value as List<Section>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_sections = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<Section> object");
				}
			}
		}

		/// <summary>
		/// Clearing DataSource first makes the next bind run the query again instead of reusing the
		/// cached list.
		/// </summary>
		public override void FlagForDataBinding()
		{
			//need to reset the data source
			DataSource = null;

			base.FlagForDataBinding();
		}

		/// <summary>
		/// Callback when paging information changes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// A list assigned by the caller is left alone on page changes, because it cannot be
			// requeried here.
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		/// <summary>
		/// Provides default data binding for the item template
		/// </summary>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			Section section = dataItemContainer.DataItem as Section;
			if (section != null)
			{
				SectionData sectionData = new SectionData();
				sectionData.DataSource = section;
				sectionData.Text = section.Name;
				sectionData.LinkTo = SectionLinkTo.SectionHome;
				listItem.Controls.Add(sectionData);
			}
		}
	}
}
