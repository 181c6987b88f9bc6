/*
 * Templated list of forum threads. When no list is assigned, DataSource builds a thread query from
 * the current forum, or from the current group when there is no forum. It then applies the
 * optional QueryOverrides, runs the query, may fill a separate announcements list, and sets up the
 * overrides' pager. Assigning a List<Thread> switches to explicit data, while assigning null or
 * flagging for binding makes the next read run the query again.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ThreadList : CommunityServer.Controls.PreTemplatedListBase
	{
		#region QueryOverrides

		private ThreadQuery _queryOverrides = null;

		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		[DefaultValue(null)]
		[Description("Overrides from the default implicit query")]
		public virtual ThreadQuery QueryOverrides
		{
			get { return _queryOverrides; }
			// Keeps the overrides control in the child collection, removing the old one before
			// adding the new one.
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
			if (QueryOverrides != null)
				Controls.Add(QueryOverrides);

			base.AddPropertyControls(dataBinding);
		}

		#endregion

		#region WrappedContent pattern

		private bool _isImplicitDataSource = true;
		private List<Thread> _threads = null;

		public override object DataSource
		{
			get
			{
				// Results are cached in _threads, and the query runs only while it is null.
				if (_threads == null)
				{
					ForumThreadQuery query = new ForumThreadQuery();

					Forum forum = ForumControlUtility.Instance().GetCurrentForum(this);
					if (forum == null)
					{
						//if this is inside a hub (ThreadList), then don't go use Default constant.
						if (ForumControlUtility.Instance().GetCurrentHub(this) != null)
						{
							// Inside a hub with no forum the result is an empty list, cached like
							// a real result.
							_threads = new List<Thread>();
							return _threads;
						}
						// Without a forum, ForumID is set to -1 and the query is narrowed by group
						// when a current group exists.
						query.ForumID = -1;

						Group group = ForumControlUtility.Instance().GetCurrentGroup(this);
						if (group != null)
							query.GroupID = group.GroupID;
					}
					else
					{
						query.ForumID = forum.SectionID;
						query.SectionID = forum.SectionID;
					}

					// Defaults are set first; QueryOverrides applied below can replace any of
					// them, including the page index and size later given to the pager.
					query.ThreadsNewerThan = ForumControlUtility.Instance().GetCurrentDate(ForumControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.DefaultThreadDateFilter);
					query.PageIndex = 0;
					query.IncludeCategories = false;
					query.PageSize = ForumConfiguration.Instance().ThreadsPerPage;

					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					int totalRecords;
					// A custom query implementation bypasses Threads.GetThreads and the
					// announcements split.
					if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
						_threads = QueryOverrides.QueryImplementation.GetQueryResults<Thread>(query, out totalRecords);
					else
					{
						ThreadSet ts = Threads.GetThreads(query);
						_threads = new List<Thread>();

                        //Customization for Forum And Blog Hubs
                        if (QueryOverrides != null && !string.IsNullOrEmpty(QueryOverrides.AnnouncementsThreadListId))
                        {
                            // When the named announcements list is found it is bound to
                            // ts.Announcements; either way this list keeps only ts.Threads, so
                            // announcements are left out of it.
                            ThreadList _threadsAnnouncmentsList = ForumControlUtility.Instance().FindControl(this, QueryOverrides.AnnouncementsThreadListId) as ThreadList;
                            if (_threadsAnnouncmentsList != null)
                            {
                                List<Thread> threadAnnList = new List<Thread>();
                                foreach (Thread thread in ts.Announcements)
                                {
                                    threadAnnList.Add(thread);
                                }
                                _threadsAnnouncmentsList.DataSource = threadAnnList;
                                _threadsAnnouncmentsList.DataBind();
                            }

                            foreach (Thread thread in ts.Threads)
                            {
                                _threads.Add(thread);
                            }
                        }
                        else
                        {
                            foreach (Thread thread in ts.AllThreads)
                            {
                                _threads.Add(thread);
                            }
                        }
						totalRecords = ts.TotalRecords;
					}

					// The pager gets the possibly overridden page index and size plus the total
					// count, and PageIndexChanged is attached so a page change can run the query
					// again.
					if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}
				return _threads;
			}
			set
			{
				// An explicit list turns off the implicit query, so later page changes no longer
				// rebuild it.
				if (value is List<Thread>)
				{
					_threads = value as List<Thread>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					// Null brings back the implicit query on the next DataSource read.
					_threads = null;
					_isImplicitDataSource = true;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else
					throw new InvalidCastException("DataSource must be a valid List<Thread> object");
			}
		}

		/// <summary>
		/// Clearing DataSource makes the next read run the query again and rebind the announcements
		/// list and pager.
		/// </summary>
		public override void FlagForDataBinding()
		{
			// If this is a custom binding, we want to ensure the default loading of threads (thread sets, etc) is also done
			// This is an unfortunate mechanism, because there are multiple values stored within
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// Only the implicit query reacts to paging; an assigned list is kept.
			if (_isImplicitDataSource)
				FlagForDataBinding();
		}

		/// <summary>
		/// Each thread item renders as a ThreadData control showing the subject and linking to the
		/// thread; non-Thread items render nothing.
		/// </summary>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			Thread thread = dataItemContainer.DataItem as Thread;
			if (thread != null)
			{
				ThreadData data = new ThreadData();
				data.DataSource = thread;
				data.Text = thread.Subject;
				data.LinkTo = ThreadLinkTo.Thread;

				listItem.Controls.Add(data);
			}
		}

		#endregion
	}
}
