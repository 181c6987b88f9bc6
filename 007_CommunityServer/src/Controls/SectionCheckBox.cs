/*
 * Renders a raw HTML checkbox for one section, using the section ID as its value and a shared
 * name. Because the name is shared, many boxes on a page post back as one multi-valued form field.
 * The box stays checked across postbacks by matching its section ID against the posted values.
 * Without a section, the control hides itself.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// A control that renders a form checkbox with the see value as a section check box
    /// </summary>
    public class SectionCheckBox : WrappedContentBase
    {
        /// <summary>
        /// Gets or sets the name of the form checkbox that is rendered
        /// </summary>
        public string Name
        {
            get { return (string)ViewState["Name"] ?? "SectionCheckBox"; }
            set { ViewState["Name"] = value; }
        }

        protected override void BindDefaultContent(System.Web.UI.Control control, System.Web.UI.IDataItemContainer dataItemContainer)
        {
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
            Section section = DataSource as Section;

            if (section == null)
            {
                AutomatedVisible = false;
                return;
            }

            //determine if it's currently checked
            bool isChecked = false;
            // Example: a post of SectionCheckBox=3&SectionCheckBox=7 gives ["3","7"], so the box
            // for section 7 renders checked. With no post the result is null and the box stays
            // unchecked.
            String[] sectionIds = Page.Request.Form.GetValues(Name);
            if (sectionIds != null)
            {
                foreach (String id in sectionIds)
                {
                    if (id == section.SectionID.ToString())
                    {
                        isChecked = true;
                        break;
                    }
                }
            }

            control.Controls.Add(new LiteralControl(String.Format("<input type=\"checkbox\" name=\"{0}\" value=\"{1}\"{2}/>", Name, section.SectionID, (isChecked ? "checked=\"checked\"" : ""))));
       }

        private Section _section = null;
        public override object DataSource
        {
            get
            {
                if (_section == null) _section = CSControlUtility.Instance().GetCurrentSection(this);
                return _section;
            }
            set
            {
                // Only a Section is accepted, and null or any other type throws. Once a section is
                // set, the lazy lookup in the getter is skipped.
                if (value is Section)
                {
                    _section = value as Section;
                    return;
                }

                throw (new InvalidCastException("DataSource must be a valid Section object"));
            }
        }
    }
}
