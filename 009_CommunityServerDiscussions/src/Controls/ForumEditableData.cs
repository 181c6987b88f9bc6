/*
 * Lets an inline editor change a forum's Name or Description, chosen by Property, and saves the
 * forum through Forums.Update when ContentChanged is raised. EditableContent reads and writes the
 * chosen field on the Forum from DataSource, which falls back to the current forum from the page
 * context. The control is read-only for anyone who is not a forum administrator. It is hidden when
 * there is no forum or Property is None.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using Valbeto.Glow;

namespace CommunityServer.Discussions.Controls
{
    public enum ForumEditableProperty
    {
        None = 0,
        Name,
        Description
    }
    
    public class ForumEditableData : InlineEditableContentBase
    {
        private Forum _dataSource;

        protected override void OnInit(EventArgs e)
        {
            // Hooks the save handler; without it, edits would change the Forum object but never
            // reach Forums.Update.
            this.ContentChanged += new EventHandler(ForumEditableData_ContentChanged);
            base.OnInit(e);
        }


        public override bool ReadOnly
        {
            get
            {
                //Checks if the current user is not a forums admin and disables editable data.
                if (!ForumControlUtility.Instance().GetCurrentCSContext(Page).User.IsForumAdministrator)
                { return true; }

                // Administrators get whatever ReadOnly was set to; for anyone else the getter
                // returns true whatever the setter stored.
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
            }
        }

        public override bool Visible
        {
            get
            {
                // With no forum, or Property None, there is nothing to edit, so this returns false
                // regardless of the stored value.
                if (DataSource == null || Property == ForumEditableProperty.None)
                    return false;

                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        protected override string EditableContent
        {
            get
            {
                if (DataSource != null)
                {
                    Forum f = DataSource as Forum;

                    // None, or any value without a case, reads as an empty string.
                    switch (Property)
                    {
                        case ForumEditableProperty.Description:
                            return f.Description;

                        case ForumEditableProperty.Name:
                            return f.Name;
                    }
                }

                return string.Empty;
            }
            set
            {
                if (DataSource != null)
                {
                    Forum f = DataSource as Forum;

                    // With Property None the assignment is dropped and the forum is left
                    // unchanged.
                    switch (Property)
                    {
                        case ForumEditableProperty.Description:
                            f.Description = value;
                            break;

                        case ForumEditableProperty.Name:
                            f.Name = value;
                            break;
                    }
                }
            }
        }

        void ForumEditableData_ContentChanged(object sender, EventArgs e)
        {
            // Saves the whole Forum, including the field just set through EditableContent.
            if (DataSource != null)
                Forums.Update(DataSource as Forum);
        }

        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                    _dataSource = ForumControlUtility.Instance().GetCurrentForum(this);

                return _dataSource;
            }
            set
            {
                // null and non-Forum values both throw InvalidCastException.
                if (value is Forum)
                    _dataSource = value as Forum;
                else
                    throw new InvalidCastException("DataSource must be a valid Forum object");
            }
        }

        public ForumEditableProperty Property
        {
            // Defaults to None when unset, which keeps the control hidden.
            get { return (this.ViewState["Property"] == null) ? ForumEditableProperty.None : (ForumEditableProperty)this.ViewState["Property"]; }
            set { this.ViewState["Property"] = value; }
        }
    }
}
