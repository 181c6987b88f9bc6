/*
 * List of taggable content that queries tagged content itself on the first read of DataSource
 * unless given an explicit list. The implicit query is scoped to the current hub and adjusted by
 * QueryOverrides. It runs through the overrides' query implementation when one exists, or the
 * default tagged-content lookup otherwise. Results are cached in _content. When the overrides
 * carry a pager, its paging and total are set from the query, and its page changes clear the cache
 * so the next bind queries again. Each item renders as a title linking to its view.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class TaggableContentList : PreTemplatedListBase
	{
		/// <summary>
		/// Setter keeps this object in Controls, removing the previous one.
		/// </summary>
		TaggableContentQuery _queryOverrides = null;


		#region Properties

		private List<ITaggableContent> _content = null;

		/// <summary>
		/// False once an explicit list is assigned, so pager page changes then leave the data
		/// alone.
		/// </summary>
		private bool _isImplicitDataSource = true;

        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        [Description("Overrides from the default implicit query")]
		public virtual TaggableContentQuery QueryOverrides
		{
			get { return _queryOverrides; }
			set
			{
				if (_queryOverrides != null)
					Controls.Remove(_queryOverrides);
				_queryOverrides = value;
				if (_queryOverrides != null)
					Controls.Add(_queryOverrides);
			}
		}

		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null) Controls.Add(QueryOverrides);
			base.AddPropertyControls(dataBinding);
		}


		#endregion

		#region PreTemplatedListBase

		public override object DataSource
		{
			get
			{
				// A null cache means the query must run; FlagForDataBinding and the null setter
				// both reset it.
				if (_content == null)
				{
					CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
					CommunityServer.Components.TaggableContentQuery query = new CommunityServer.Components.TaggableContentQuery();

					var hub = CSControlUtility.Instance().GetCurrentHub(this);
					if (hub != null)
					{
						query.Hub = hub;
					}

					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					int totalRecords;

					// Both paths yield the list and the total record count used for the pager.
					if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
					{
						_content = QueryOverrides.QueryImplementation.GetQueryResults<ITaggableContent>(query, out totalRecords);
					}
					else
					{
						PagedSet<ITaggableContent> results = AggregateTags.GetTaggedContent(query);
						totalRecords = results.TotalItems;
						_content = Globals.MakeList<ITaggableContent>(results.Items);
					}

					// here we need to  update the total records in our pager
					if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						// Paging values come from the query after overrides were applied, and the
						// total from the results; binding then refreshes the pager display.
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
						QueryOverrides.Pager.DataBind();
					}


				}
				return _content;
			}
			set
			{
				// An explicit list turns implicit querying off, null turns it back on and clears
				// the cache, and any other value throws.
				if (value is List<ITaggableContent>)
				{
					_content = value as List<ITaggableContent>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();

				}
				else if (value == null)
				{
					//we assume the user is telling us to reevaluate the implicit. 
					//We could do the work here, but this simplifies things and improves performance and state 
					_content = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<ITaggableContent> object");
				}
			}
		}

		public override void FlagForDataBinding()
		{
			// Clearing DataSource makes the next read run the query again.
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// Only implicitly queried data reloads on a page change.
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		protected override void BindDefaultItemContent(PreTemplatedListBase.ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			ITaggableContent taggableContent = dataItemContainer.DataItem as ITaggableContent;

			// Items not implementing ITaggableContent produce no output.
			if (taggableContent != null)
			{
				TaggableContentData socialContentData = new TaggableContentData();
				socialContentData.DataSource = taggableContent;
				socialContentData.Text = taggableContent.TitleHtml(PostTarget.OutsideCommunity);
				socialContentData.LinkTo = ViewableContentLinkTo.View;
				listItem.Controls.Add(socialContentData);
			}
		}


		#endregion

	}
}
