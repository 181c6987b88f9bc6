/*
 * Shows a user template: an edit-mode form with name, description and enabled flag, followed by
 * one options table per service plan config. RenderCanvas builds the form and tables and keeps
 * each table in options under its service ID. InitializePageData then fills the form from PlanInfo
 * and passes each config to the table found under the same key. It therefore relies on
 * RenderCanvas having run first, since form and options are null until then.
 */
namespace Minonex.CP.siteadmin.usertemplates
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Collections;
    using System.Security;
    using Minonex.Lib.DataBase;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.WVH;
	using Minonex.CP;
	using Minonex.CP.Lib;
	using Minonex.CP.common;

    public class overview_user_template : UserTemplatePage
    {
		/// <summary>
		/// Created in RenderCanvas and filled in InitializePageData.
		/// </summary>
		FormTable form;
		/// <summary>
		/// Maps a service ID to its options table; a later config with the same service ID replaces
		/// an earlier one.
		/// </summary>
		IDictionary options;

        protected override void InitializePageData()
        {
			IDictionary data = new Hashtable();

			// Keys must match the row names added in RenderCanvas.
			data["name"] = PlanInfo.UserPlan.Name;
			data["description"] = PlanInfo.UserPlan.Description;
			data["enabled"] = PlanInfo.UserPlan.Enabled;

			form.SetFormProperties(data);

			foreach (ServicePlanConfigInfo spc in PlanInfo.ServicePlanConfigs)
			{
				VSU_ServicePlanConfigOverviewTable opt =
					options[spc.ServiceID.ID] as VSU_ServicePlanConfigOverviewTable;
				if (opt != null)
				{
					opt.SetConfig(spc);
				}
			}
        }

        protected override void RenderCanvas()
        {
            base.SetDiveInToolbar(new UserTemplateSingularToolbar(PlanInfo));
			Html html = new Html();
			form = new FormTable();
			HelpId = "user_template_overview";

			form.Title = _("MSGID_1101");
			form.Mode = FormTableMode.Edit;
			form.HasButtons = false;

			form.Rows.Add(new TextBoxRow("name", _("MSGID_1035"))); //the name of the user template
			form.Rows.Add(new TextBoxRow("description",_("MSGID_535"))); //the description of the user template
			// The checkbox row is given the icon path from the login-level data.
			form.Rows.Add(new CheckBoxRow("enabled", _("MSGID_992"), Globals.LoginLevelData["IconPath"].ToString())); //whether or not the user template is enabled

			html += form;

			options = new Hashtable();

			foreach (ServicePlanConfigInfo spc in PlanInfo.ServicePlanConfigs)
			{
				html += HtmlUtil.Br(1);

				VSU_ServicePlanConfigOverviewTable opt =
					new VSU_ServicePlanConfigOverviewTable(spc, SiteInfo.Services);

				options[spc.ServiceID.ID] = opt;

				html += opt;
			}

			SetHtml(html);
        }
	}

    /// <summary>
    /// Shows one service plan config as a service form and its component forms, each created by a
    /// plugin that ServiceManager finds by name and version.
    /// </summary>
    class VSU_ServicePlanConfigOverviewTable : GenericServiceOptionsTable
    {
		string serviceDisplayName;
		Hashtable componentDisplayNames;
		private VirtualServiceInfo vsinfo;

		public VSU_ServicePlanConfigOverviewTable(ServicePlanConfigInfo spcinfo, VirtualServiceInfo[] services)
			: base(spcinfo)
		{
			// The base table calls these delegates to create the service form and each component
			// form.
			ServiceFormCreator = new ServiceOptionsFormCreator(this.CreateServiceOptionsForm);				
			ServiceComponentFormCreator = new ServiceComponentOptionsFormCreator(this.CreateServiceComponentOptionsForm);				
			
			// Stays empty if no service in the list has a matching ID.
			serviceDisplayName = "";
			componentDisplayNames = new Hashtable();

			foreach (VirtualServiceInfo vsi in services)
			{
				// The last matching service wins; its display name and component names are
				// localized through _.
				if (vsi.ServiceID.ID == spcinfo.ServiceID.ID)
				{
					vsinfo = vsi;
					serviceDisplayName = _(vsi.VirtualService.ServiceDisplayName);

					foreach (VirtualServiceComponentData data in vsi.VirtualServiceComponents)
					{
						componentDisplayNames[data.ComponentID.ID] = _(data.DisplayName);
					}
				}
			}
		}

		protected ServicePlanConfigInfo ServicePlanConfigInfo
		{
			get 
			{ 
				// Returns null if the bundle given to the base constructor is not a
				// ServicePlanConfigInfo.
				return ComponentBundle as ServicePlanConfigInfo; 
			}
		}

		/// <summary>
		/// Applies the service config held in the bundle, then each component plan config in order.
		/// </summary>
		public void SetConfig(ServicePlanConfigInfo config)
		{
			SetServiceConfig(ServicePlanConfigInfo);
				
			foreach (ServiceComponentPlanConfigData data in ServicePlanConfigInfo.ServiceComponentPlanConfigs)
			{
				SetServiceComponentConfig(data);
			}
		}
		protected override string GetServiceName()
		{
			return serviceDisplayName;
		}

		protected override string GetServiceVersion()
		{
			return ServicePlanConfigInfo.ServicePlanConfig.Version;
		}

		protected override string GetServiceComponentName(ComponentData svccomp)
		{
			ServiceComponentPlanConfigData data = svccomp as ServiceComponentPlanConfigData;
			// Returns null for a component whose ID was not collected in the constructor.
			return componentDisplayNames[data.ComponentID.ID] as string;
		}

		private Minonex.WVH.ServiceFrontendPlugin.ServiceComponentForm CreateServiceOptionsForm(ComponentBundle service)
		{
			// The plugin is found from the plan config's name and version; if none is found,
			// PluginMissingException is thrown.
			ServiceComponentID sid = new ServiceComponentID(ServicePlanConfigInfo.ServicePlanConfig.Name, ServicePlanConfigInfo.ServicePlanConfig.Version);
			Minonex.WVH.ServiceFrontendPlugin.IVirtualServiceUser plugin = 
				Minonex.CP.services.ServiceManager.GetVirtualServiceUser(sid);			
			if (plugin == null)
				throw new PluginMissingException(sid.ToString());
			
			return plugin.OverviewForm();
		}

		private Minonex.WVH.ServiceFrontendPlugin.ServiceComponentForm CreateServiceComponentOptionsForm(ComponentData svccomp)
		{
			ServiceComponentID compID = new ServiceComponentID(svccomp.ComponentName, svccomp.ComponentVersion);
			Minonex.WVH.ServiceFrontendPlugin.IVirtualServiceComponentUser plugin = 
				Minonex.CP.services.ServiceManager.GetVirtualServiceComponentUser(compID);
			if (plugin == null)
				throw new PluginMissingException(compID.ToString());
		
			// The component plugin gets the matching virtual component data, or null if
			// FindVSCData finds none.
			plugin.VirtualServiceComponentData = FindVSCData(svccomp);

			return plugin.OverviewForm();
		}

		/// <summary>
		/// Linear search by component ID; returns null when no service matched in the constructor
		/// or no component ID matches.
		/// </summary>
		private VirtualServiceComponentData FindVSCData(ComponentData svccomp)
		{
			if (vsinfo == null)
				return null;

			foreach (VirtualServiceComponentData vscdata in vsinfo.VirtualServiceComponents)
				if (svccomp.ComponentID.ID == vscdata.ComponentID.ID)
					return vscdata;
			return null;
		}

    }
}
