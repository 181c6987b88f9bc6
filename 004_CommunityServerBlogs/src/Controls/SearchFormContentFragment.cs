/*
 * Content fragment that puts a blog search box on weblog pages. It builds a `SearchForm` bound to
 * the current blog and supplies a template that creates the text box and the search button. Their
 * IDs must match the IDs given to the form. `GetPropertyGroups` declares the configurable settings
 * that `AddContentControls`, `CreateDefaultContentControls` and `FragmentName` later read back by
 * key, and its defaults equal the fallbacks used there.
 */
namespace CommunityServer.Blogs.Controls {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    
    using CommunityServer.Controls;
    using CommunityServer.Blogs.Components;
    using CommunityServer.Components;

    public class SearchFormContentFragment : ConfigurableContentFragmentBase {
		public override ApplicationType[] GetApplicationTypes()
		{
			return new [] {ApplicationType.Weblog};
		}

        public override void AddContentControls(Control control)
        {
            Weblog weblog = WeblogControlUtility.Instance().GetCurrentWeblog(control);
			// Nothing is rendered without a blog or when the blog belongs to a hub.
			if(weblog == null || weblog.Hub != null) return;

            SearchForm searchForm = new SearchForm();
			searchForm.DataSource = weblog;
			// These two IDs must equal the IDs assigned in `CreateDefaultContentControls`, or the
			// form cannot find its input and button.
			searchForm.SubmitButtonId = "WeblogSearchButton";
			searchForm.QueryTextBoxId = "WeblogSearchInput";
			// The binder does nothing; the creator builds the controls once for the template.
			searchForm.FormTemplate = new SingleBoundItemTemplate(
				new SingleBoundItemTemplate.DataBinder(BindDefaultContent),
				new SingleBoundItemTemplate.ChildControlCreator(CreateDefaultContentControls)
				);

			// When enabled, the opening and closing literals surround only the form, giving a
			// single list item.
			bool wrapInList = GetBoolValue("wrapInList", false);
			if(wrapInList)
			{
				control.Controls.Add(new LiteralControl("<ul><li>"));
			}

			control.Controls.Add(searchForm);

			if(wrapInList)
			{
				control.Controls.Add(new LiteralControl("</li></ul>"));
			}
        }
        
        public override Valbeto.DynamicConfiguration.Components.PropertyGroup[] GetPropertyGroups()
        {
            // Two groups, Options (order 1) and Style (order 2). Each property key here is read
            // elsewhere in this class with the same default, e.g. `searchCssClass` falls back to
            // "searchBox" in both places.
            Valbeto.DynamicConfiguration.Components.PropertyGroup[] groups = new Valbeto.DynamicConfiguration.Components.PropertyGroup[]{ new Valbeto.DynamicConfiguration.Components.PropertyGroup("displayOptions", ResourceManager.GetString("Options"), 1), new Valbeto.DynamicConfiguration.Components.PropertyGroup("group2", ResourceManager.GetString("Style"), 2) };
            
            // general options
            groups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("fragmentTitle", ResourceManager.GetString("CF_Title"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 0, ResourceManager.GetString("CF_WeblogSearch")));

			groups[1].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("searchCssClass", ResourceManager.GetString("CF_SearchCss"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 1, "searchBox"));
			groups[1].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("searchButtonCssClass", ResourceManager.GetString("CF_SearchButtonCss"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 2, "SearchButton"));
			groups[1].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("wrapInList", ResourceManager.GetString("CF_WrapWithList"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 3, "false"));

            return groups;
        }
        
        #region FragmentName

        public override string FragmentName
        {
            // Uses the configured title, else the localized default, the same default the title
            // property declares.
            get { return GetStringValue("fragmentTitle", ResourceManager.GetString("CF_WeblogSearch"));}
        }
        #endregion

		#region FragmentDescription
		public override string FragmentDescription
		{
			get
			{
				return ResourceManager.GetString( "CF_WeblogSearchDesc"); 
			}
		}
		#endregion

		/// <summary>
		/// The search controls are static, so there is nothing to bind.
		/// </summary>
		protected void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
		}

		protected void CreateDefaultContentControls(Control control)
		{
			// add in the standard things to the templates...
			DefaultButtonTextBox queryTextBox = new DefaultButtonTextBox();
			queryTextBox.ID = "WeblogSearchInput";
			queryTextBox.CssClass = GetStringValue("searchCssClass", "searchBox");
			// Points at the search button created below by the same ID.
			queryTextBox.ButtonId = "WeblogSearchButton";
			control.Controls.Add(queryTextBox);

			ResourceLinkButton searchButton = new ResourceLinkButton();
			searchButton.ID = "WeblogSearchButton";
			searchButton.ResourceName = "Weblog_Link_Go";
			// Clicking does not trigger page validation, so failing validators elsewhere on the
			// page do not block a search.
			searchButton.CausesValidation = false;
			searchButton.CssClass = GetStringValue("searchButtonCssClass", "SearchButton");
			control.Controls.Add(searchButton);
		}
    }
}
