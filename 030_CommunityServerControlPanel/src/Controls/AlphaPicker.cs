/*
 * Provides three web controls for the control panel. Two drop-downs fill themselves in their
 * constructors with localized entries whose values are an enum's numeric value as text, and they
 * expose SelectedValue as that enum instead of a string. AlphaPicker renders links for A through Z
 * plus an "all" link, each pointing back to the current path with a query string. It reads the q
 * and a query parameters to decide which link is current and marks that link TextOnly.
 * AlphaPickerDesigner supplies fixed placeholder design-time HTML.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
    /// <summary>
    /// DropDown to choose the sort order.
    /// </summary>
    public class SortOrderDropDownList : DropDownList
    {
        public SortOrderDropDownList ()
        {
            // Each item's value is the enum's numeric value as text, which the SelectedValue
            // getter parses back.
            Items.Add(new ListItem(CommunityServer.Components.ResourceManager.GetString("CP_Member_SortOrderDropDownList_Asc", "ControlPanelResources.xml"), ((int)SortOrder.Ascending).ToString()));
            Items.Add(new ListItem(CommunityServer.Components.ResourceManager.GetString("CP_Member_SortOrderDropDownList_Desc", "ControlPanelResources.xml"), ((int)SortOrder.Descending).ToString()));
        }

        public new SortOrder SelectedValue
        {
            get
            {
                return (SortOrder)int.Parse(base.SelectedValue);
            }
            set
            {
                // Clears the old selection before setting the new one, because a DropDownList
                // cannot render with two items selected.
                Items.FindByValue(base.SelectedValue).Selected = false;
                Items.FindByValue(((int)value).ToString()).Selected = true;
            }
        }
    }

    /// <summary>
    /// DropDown to choose the display level.
    /// </summary>
    public class DisplayLevelDropDownList : DropDownList
    {
        public DisplayLevelDropDownList ()
        {
            Items.Add(new ListItem(CommunityServer.Components.ResourceManager.GetString("Utility_DisplayLevel_None"), ((int)DisplayLevel.None).ToString()));
            Items.Add(new ListItem(CommunityServer.Components.ResourceManager.GetString("Utility_DisplayLevel_Everyone"), ((int)DisplayLevel.Everyone).ToString()));
            Items.Add(new ListItem(CommunityServer.Components.ResourceManager.GetString("Utility_DisplayLevel_AdminsAndMods"), ((int)DisplayLevel.AdminsAndModerators).ToString()));
        }

        public new DisplayLevel SelectedValue
        {
            get
            {
                return (CommunityServer.Components.DisplayLevel)int.Parse(base.SelectedValue);
            }
            set
            {
                // Unlike SortOrderDropDownList, this setter hands the numeric text to
                // base.SelectedValue, which selects the matching item itself.
                base.SelectedValue = ((int)value).ToString();
            }
        }
    }

    [Designer(typeof(CommunityServer.ControlPanel.Controls.AlphaPickerDesigner))]
    [ParseChildren(true)]
    public class AlphaPicker : WebControl, INamingContainer
    {
        /// <summary>
        /// Spacer text comes from resources. An empty resource falls back to a non-breaking space
        /// in CreateChildControls.
        /// </summary>
        string spacer = CommunityServer.Components.ResourceManager.GetString("AlphaPicker_Spacer");
        /// <summary>
        /// Prefix placed before the letter in the q parameter; SelectedLetter strips it off again.
        /// </summary>
        string _preText = "^";
        /// <summary>
        /// Caches the selected letter once it has been set or worked out from the query string.
        /// </summary>
        private string currentLetter = null;

        protected override void CreateChildControls()
        {
            if (spacer == "")
            {
                spacer = "&nbsp;";
            }
            const int initial = (int)'A';
            const int final = (int)'Z';

            // Loops over the character codes from 'A' to 'Z', giving 26 letter links, each
            // followed by a spacer. The all link comes last with no spacer after it.
            for (int i = initial; i <= final; i++)
            {
                Controls.Add(CreateLetteredLinkButton(((char)i).ToString()));
                Controls.Add(new LiteralControl(spacer));
            }

            Controls.Add(CreateLetteredLinkButton(CommunityServer.Components.ResourceManager.GetString("AlphaPicker_All")));
        }

        private LiteralOrLink CreateLetteredLinkButton(string buttonText)
        {
            LiteralOrLink button = new LiteralOrLink();

            button.Text = buttonText;
            // The all link is recognised by its text matching the AlphaPicker_All resource. It
            // points to ?a=true and is shown as text when a=true is already in the query.
            if (buttonText == CommunityServer.Components.ResourceManager.GetString("AlphaPicker_All"))
            {
                button.NavigateUrl = this.Context.Request.Path + "?a=true";
                if (this.IsSelectAll)
                {
                    button.TextOnly = true;
                }
            }
            else
            {
                // Letter links put PreText before the letter. With the default "^", the B link
                // becomes path?q=^B.
                button.NavigateUrl = this.Context.Request.Path + string.Format("?q={0}{1}", PreText, buttonText);
            }

            // A case-insensitive match with the selected letter also shows the link as text.
            if (this.SelectedLetter != null)
            {
                if (this.SelectedLetter.ToLower() == buttonText.ToLower())
                {
                    button.TextOnly = true;
                }
            }
            return button;
        }

        public string SelectedLetter
        {
            get
            {
                // Worked out from q only when nothing is cached. With PreText "^", q="^B" gives
                // "B", while q="^Bo" or q="B" gives null. With an empty PreText, only a
                // one-character q counts. A null result is not cached, so it is worked out again
                // on the next read.
                if (this.currentLetter == null && this.HasFilterText)
                {
                    string filterText = this.FilterText;
                    if ((!Globals.IsNullorEmpty(this.PreText) && filterText.StartsWith(this.PreText) && filterText.Length == (this.PreText.Length + 1)))
                    {
                        this.currentLetter = filterText.Substring(this.PreText.Length);
                    }
                    else if (Globals.IsNullorEmpty(this.PreText) && filterText.Length == 1)
                    {
                        this.currentLetter = filterText;
                    }
                }

                return this.currentLetter;
            }
            set
            {
                this.currentLetter = value;
            }
        }

        /// <summary>
        /// True only when q is present and SelectedLetter finds a letter in it or has one set.
        /// </summary>
        public bool IsSelectedLetter
        {
            get
            {
                return (this.HasFilterText && this.SelectedLetter != null);
            }
        }

        public string FilterText
        {
            get
            {
                // Read from the request on every access; null when q is absent.
                return this.Context.Request.QueryString["q"];
            }
        }

        public bool HasFilterText
        {
            get
            {
                return !Globals.IsNullorEmpty(this.FilterText);
            }
        }

        public bool IsSelectAll
        {
            get
            {
                return (this.Context.Request.QueryString["a"] == "true");
            }
        }

        public string PreText
        {
            get
            {
                return this._preText;
            }
            set
            {
                this._preText = value;
            }
        }

        public bool HasPreText
        {
            get
            {
                return !Globals.IsNullorEmpty(this.PreText);
            }
        }
    }

    public class AlphaPickerDesigner : ControlDesigner
    {
        /// <summary>
        /// Returns fixed placeholder text instead of rendering the child controls.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            ControlCollection controls = ((WebControl)this.Component).Controls;

            return "TODO: Design time";
        }

        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);
        }
    }
}
