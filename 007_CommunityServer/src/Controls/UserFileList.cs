/*
 * Templated list of a user's files. The DataSource getter builds a file query from the current
 * folder, file or user, lets an optional QueryOverrides control adjust it, runs it and syncs that
 * control's pager. Results stay cached until FlagForDataBinding or a null assignment clears them.
 * A pager page change re-flags binding only while the data comes from this implicit query, not
 * from a list the caller supplied.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class UserFileList : PreTemplatedListBase
    {
        /// <summary>
        /// Child control that can adjust the implicit query and may supply its own query
        /// implementation and pager.
        /// </summary>
        private UserFileQuery _queryOverrides = null;
        private List<UserFile> _userFiles = null;
        /// <summary>
        /// True while results come from the built-in query; false once a caller assigns a list.
        /// </summary>
        private bool _isImplicitDataSource = true;

        public override void DataBind()
        {
            base.DataBind();
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
            // Binding runs first, and the control is then hidden when the site disables user file
            // storage.
            if (!csContext.SiteSettings.EnableUserFileStorage)
                this.AutomatedVisible = false;
        }

        /// <summary>
        /// Overrides from the default implicit query
        /// </summary>
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty)]
            [Description("Overrides from the default implicit query")]
        [Browsable(false)]
        public virtual UserFileQuery QueryOverrides
        {
            get
            {
                return _queryOverrides;
            }
            set
            {
                // The overrides control lives in this control's child collection, so the old one
                // is removed before the new one is added.
                if (_queryOverrides != null)
                    this.Controls.Remove(_queryOverrides);

                _queryOverrides = value;

                if (_queryOverrides != null)
                    this.Controls.Add(_queryOverrides);
            }
        }


        protected override void AddPropertyControls(bool dataBinding)
        {
            if (QueryOverrides != null)
                this.Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        public override object DataSource
        {
            get
            {
                if (_userFiles == null)
                {
                    CommunityServer.Components.UserFileQuery query = new CommunityServer.Components.UserFileQuery();
                    UserFolder folder = CSControlUtility.Instance().GetCurrentUserFolder(this);
                    // A current folder scopes the query to that folder's path and owner, and
                    // narrows it to one file name when a current file exists. Without a folder,
                    // only the current user's ID is set.
                    if (folder != null)
                    {
                        query.FolderPath = folder.Path;
                        query.UserID = folder.UserID;

                        UserFile file = CSControlUtility.Instance().GetCurrentUserFile(this);

                        if (file != null)
                        {
                            query.FileName = file.Name;
                        }
                    }
                    else
                    {
                        User user = CSControlUtility.Instance().GetCurrentUser(this);
                        if (user != null)
                        {
                            query.UserID = user.UserID;
                        }
                    }


                    // Overrides are applied after the context values, so they can replace them.
                    if (this.QueryOverrides != null)
                        this.QueryOverrides.ApplyQueryOverrides(query);

                    int totalRecords = 0;
                    if (this.QueryOverrides != null
                        && this.QueryOverrides.HasQueryImplementation)
                    {
                        _userFiles = QueryOverrides.QueryImplementation.GetQueryResults<UserFile>(query, out totalRecords);
                    }
                    else if (query.UserID > 0)
                    {
                        _userFiles = UserFiles.GetUserFiles(UserFiles.GetUserFolder(query.UserID, query.FolderPath));
                        _userFiles = UserFiles.Filter(_userFiles, query, ref totalRecords);
                    }
                    else
                    {
                        _userFiles = new List<UserFile>();
                    }

                    if (this.QueryOverrides != null
                        && this.QueryOverrides.Pager != null)
                    {
                        // The pager receives the query's final page index and page size plus the
                        // total count, then rebinds. Its page-change event is wired to
                        // PageIndexChanged.
                        this.QueryOverrides.Pager.PageIndex = query.PageIndex;
                        this.QueryOverrides.Pager.PageSize = query.PageSize;
                        this.QueryOverrides.Pager.TotalRecords = totalRecords;
                        this.QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(this.PageIndexChanged);
                        this.QueryOverrides.Pager.DataBind();
                    }
                }
                return _userFiles;
            }
            set
            {
                // A supplied list switches off the implicit query. Null restores the implicit
                // query and clears the cache, so the next read re-runs it. Any other type throws.
                if (value is List<UserFile>)
                {
                    _userFiles = value as List<UserFile>;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    _userFiles = null;
                    _isImplicitDataSource = true;
                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid List<UserFile> object");
                }
            }
        }


        public override void FlagForDataBinding()
        {
            // Clearing DataSource drops the cached list, so the next DataSource read runs the
            // query again.
            DataSource = null;
            base.FlagForDataBinding();
        }

        /// <summary>
        /// Re-call databind when the pager's index changes
        /// </summary>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            if (_isImplicitDataSource)
            {
                FlagForDataBinding();
            }
        }

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // The default item content is a download link labeled with the file name; items that
            // are not a UserFile add nothing.
            UserFile file = dataItemContainer.DataItem as UserFile;
            if (file != null)
            {
                UserFileData text = new UserFileData();
                text.DataSource = file;
                text.Text = file.Name;
                text.LinkTo = UserFileLinkTo.Download;

                listItem.Controls.Add(text);
            }
        }
    }
}
