/*
 * Lets a user switch a hub's weblog on or off and set its comments, ratings and trackbacks
 * overrides through four checkboxes. The checkboxes are found by IDs kept in view state, filled
 * from the hub's existing weblog on first load, and read back after the hub itself is committed.
 * ConfigureHubBlog then creates, reactivates or deactivates the weblog; a checkbox that could not
 * be found is passed as null, so its setting is left as it was. Both display and saving stop when
 * the weblog sub-application is disabled, and saving also checks group configuration permission
 * when a hub is known.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Hubs.Components;
using CommunityServer.Hubs.Controls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
    public class HubWeblogConfigurationSubForm : WrappedSubFormBase
    {
        /// <summary>
        /// Each checkbox field stays null until AttachChildControls runs, and remains null when its
        /// ID is empty or matches no CheckBox, so every later use checks for null first.
        /// </summary>
        private CheckBox EnableWeblogCheckBox;
        private CheckBox EnableWeblogCommentsCheckBox;
        private CheckBox EnableWeblogRatingsCheckBox;
        private CheckBox EnableWeblogTrackbacksCheckBox;
        
        /// <summary>
        /// Backing field for DataSource, filled lazily with the current hub the first time
        /// DataSource is read.
        /// </summary>
        Hub _hub;

        /// <summary>
        /// The ID properties are kept in view state so they survive postbacks; an unset ID reads as
        /// an empty string, never null.
        /// </summary>
        public string EnableWeblogCheckBoxId
        {
            get
            {
                return ViewState["EnableWeblogCheckBoxId"] as string ?? string.Empty;
            }
            set
            {
                ViewState["EnableWeblogCheckBoxId"] = value;
            }
        }

        public string EnableWeblogCommentsCheckBoxId
        {
            get
            {
                return ViewState["EnableWeblogCommentsCheckBoxId"] as string ?? string.Empty;
            }
            set
            {
                ViewState["EnableWeblogCommentsCheckBoxId"] = value;
            }
        }

        public string EnableWeblogRatingsCheckBoxId
        {
            get
            {
                return ViewState["EnableWeblogRatingsCheckBoxId"] as string ?? string.Empty;
            }
            set
            {
                ViewState["EnableWeblogRatingsCheckBoxId"] = value;
            }
        }

        public string EnableWeblogTrackbacksCheckBoxId
        {
            get
            {
                return ViewState["EnableWeblogTrackbacksCheckBoxId"] as string ?? string.Empty;
            }
            set
            {
                ViewState["EnableWeblogTrackbacksCheckBoxId"] = value;
            }
        }

        public string SubFormIds
        {
            get { return InternalSubFormIds; }
            set { InternalSubFormIds = value; }
        }

        /// <summary>
        /// If no hub was assigned, the getter resolves the current hub from the page. The setter
        /// accepts only a Hub or null and throws InvalidCastException for any other type; assigning
        /// null makes the next read resolve the current hub again.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_hub == null)
                    _hub = HubControlUtility.Instance().GetCurrentHub(this);
                return _hub;
            }
            set
            {
                if (value is Hub || value == null)
                    _hub = value as Hub;
                else
                    throw new InvalidCastException("DataSource must be a valid Hub object");
            }
        }

        /// <summary>
        /// Returns false when weblogs are disabled site-wide, or when a hub is known and the
        /// current user lacks GroupConfiguration permission on it. With no hub available it returns
        /// true.
        /// </summary>
        public override bool IsEnabled()
        {
            Hub hub = DataSource as Hub;
            if (HubConfiguration.Instance().IsSubApplicationDisabled(ApplicationType.Weblog))
                return false;
            
            if (hub != null && !Permissions.ValidatePermissions(hub, Permission.GroupConfiguration, HubControlUtility.Instance().GetCurrentCSContext(Page).User))
                return false;

            return true;
        }

        /// <summary>
        /// The `as CheckBox` casts yield null when a found control is of another type, which the
        /// null checks elsewhere rely on.
        /// </summary>
        protected override void AttachChildControls()
        {
            EnableWeblogCheckBox = HubControlUtility.Instance().FindControl(this, EnableWeblogCheckBoxId) as CheckBox;
            EnableWeblogCommentsCheckBox = HubControlUtility.Instance().FindControl(this, EnableWeblogCommentsCheckBoxId) as CheckBox;
            EnableWeblogRatingsCheckBox = HubControlUtility.Instance().FindControl(this, EnableWeblogRatingsCheckBoxId) as CheckBox;
            EnableWeblogTrackbacksCheckBox = HubControlUtility.Instance().FindControl(this, EnableWeblogTrackbacksCheckBoxId) as CheckBox;
        }

        public override void DataBind()
        {
            base.DataBind();

            Hub hub = DataSource as Hub;
            // Hides the whole sub-form when the weblog sub-application is disabled.
            if (HubConfiguration.Instance().IsSubApplicationDisabled(ApplicationType.Weblog))
            {
                AutomatedVisible = false;
                return;
            }
            if (hub == null)
                return;

            // The checkboxes are filled only on first load. On postback they must keep the user's
            // submitted values, which ApplyChangesAfterCommit reads later.
            if (Page.IsPostBack == false)
            {
                // If the hub has no weblog, every checkbox is shown unchecked.
                Weblog weblog = hub.GetSubApplicationContainer(ApplicationType.Weblog, false) as Weblog;
                if(EnableWeblogCheckBox != null)
                    EnableWeblogCheckBox.Checked = (weblog != null && weblog.IsActive);
                if(EnableWeblogCommentsCheckBox != null)
                    EnableWeblogCommentsCheckBox.Checked = (weblog != null && weblog.EnableCommentsOverride);
                if(EnableWeblogRatingsCheckBox != null)
                    EnableWeblogRatingsCheckBox.Checked = (weblog != null && weblog.EnableRatingsOverride);
                if(EnableWeblogTrackbacksCheckBox != null)
                    EnableWeblogTrackbacksCheckBox.Checked = (weblog != null && weblog.EnableTrackbacksOverride);
            }
        }

        /// <summary>
        /// Runs only the nested sub-forms' before-commit step here; this form's own weblog settings
        /// are applied after the hub is committed.
        /// </summary>
        public override void ApplyChangesBeforeCommit(object activeObject)
        {
            if (!IsEnabled())
                return;

            Hub hub = activeObject as Hub;
            if (hub == null)
                return;

            ExecuteSubFormsBeforeCommit(hub);
        }

        public override void ApplyChangesAfterCommit(object activeObject)
        {
            if (!IsEnabled())
                return;

            Hub hub = activeObject as Hub;
            if (hub == null)
                return;

            // Without the main enable checkbox nothing is saved, and the nested sub-forms'
            // after-commit steps are skipped as well.
            if (EnableWeblogCheckBox != null)
            {
                // Nullable values let a missing checkbox mean "leave this override unchanged"
                // rather than "turn it off".
                bool? weblogratings = null;
                bool? weblogComments = null;
                bool? weblogTrackbacks = null;

                if (EnableWeblogRatingsCheckBox != null)
                    weblogratings = EnableWeblogRatingsCheckBox.Checked;
                if (EnableWeblogCommentsCheckBox != null)
                    weblogComments = EnableWeblogCommentsCheckBox.Checked;
                if (EnableWeblogTrackbacksCheckBox != null)
                    weblogTrackbacks = EnableWeblogTrackbacksCheckBox.Checked;

                // The settings ID from the current context is used only if a new weblog has to be
                // created.
                ConfigureHubBlog(hub,EnableWeblogCheckBox.Checked,
                    weblogratings,
                    weblogComments,
                    weblogTrackbacks,
                    HubControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.SettingsID);
                
                ExecuteSubFormsAfterCommit(hub);
            }
        }

        /// <summary>
        /// A static method, so it can be called without a form. When enabling, it either creates a
        /// new active, searchable weblog named after the hub, with a fresh GUID key and the hub's
        /// group and section, or it reactivates the existing weblog. When disabling, it writes only
        /// when the weblog exists and is either active or assigned to another group.
        /// </summary>
        public static void ConfigureHubBlog(Hub hub, bool enableBlog, bool? enableRatings, bool? enableComments,bool? enableTrackbacks, int settingsID)
        {
            if (enableBlog)
            {
                Weblog weblog = hub.GetSubApplicationContainer(ApplicationType.Weblog, false) as Weblog;
                if (weblog == null)
                {
                    weblog = new Weblog();
                    weblog.ApplicationKey = Guid.NewGuid().ToString();
                    weblog.GroupID = hub.GroupID;
                    weblog.Name = hub.Name;
                    weblog.IsActive = true;
                    weblog.SettingsID = settingsID;
                    weblog.ApplicationType = ApplicationType.Weblog;
                    weblog.IsSearchable = true;
                    weblog.EnableAggBugs = true;
                    weblog.IsCommunityAggregated = false;
                    weblog.HubSectionID = hub.SectionID;

                    // Each override is set only when a value was given; otherwise the new weblog
                    // keeps its default for that setting.
                    if (enableRatings.HasValue)
                        weblog.EnableRatingsOverride = enableRatings.Value;
                    if (enableComments.HasValue)
                        weblog.EnableCommentsOverride = enableComments.Value;
                    if (enableTrackbacks.HasValue)
                        weblog.EnableTrackbacksOverride = enableTrackbacks.Value;

                    Weblogs.Add(weblog);
                }
                else
                {
                    weblog.IsActive = true;

                    if (enableRatings.HasValue)
                        weblog.EnableRatingsOverride = enableRatings.Value;
                    if (enableComments.HasValue)
                        weblog.EnableCommentsOverride = enableComments.Value;
                    if (enableTrackbacks.HasValue)
                        weblog.EnableTrackbacksOverride = enableTrackbacks.Value;

                    Weblogs.Update(weblog);
                }
            }
            else
            {
                Weblog weblog = hub.GetSubApplicationContainer(ApplicationType.Weblog, false) as Weblog;
                // For example, an inactive weblog that is already in the hub's group is not
                // written at all, even if override values are passed.
                if (weblog != null && (weblog.IsActive || weblog.GroupID != hub.GroupID))
                {
                    // Moves the weblog back to the hub's group while deactivating it.
                    weblog.GroupID = hub.GroupID;
                    weblog.IsActive = false;

                    if (enableRatings.HasValue)
                        weblog.EnableRatingsOverride = enableRatings.Value;
                    if (enableComments.HasValue)
                        weblog.EnableCommentsOverride = enableComments.Value;
                    if (enableTrackbacks.HasValue)
                        weblog.EnableTrackbacksOverride = enableTrackbacks.Value;

                    Weblogs.Update(weblog);
                }
            }
        }
    }
}
