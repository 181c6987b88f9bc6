using System;
using Minonex.Lib.UI.I18N;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>A link a plug-in offers on the panel's shortcut bars: caption, optional icon, page and frame target.</summary>
	[Serializable]
	public class ShortcutLink
	{
		public string Text;
		public string Image;
		public string Url;
		public string Target;

		public ShortcutLink() { }

		public ShortcutLink(string text, string url) : this(text, null, url, null) { }

		public ShortcutLink(string text, string image, string url, string target)
		{
			Text = text;
			Image = image;
			Url = url;
			Target = target;
		}
	}

	/// <summary>A quota a plug-in adds to an organization plan: quota group GUID, quota GUID and its limit.</summary>
	[Serializable]
	public class QuotaObject
	{
		public string QuotaGroupID;
		public string QuotaID;
		public double Value;

		public QuotaObject() { }

		public QuotaObject(string quotaGroupID, string quotaID, double value)
		{
			QuotaGroupID = quotaGroupID;
			QuotaID = quotaID;
			Value = value;
		}
	}

	/// <summary>What the panel is doing when it asks a plug-in for a form (several generations of names).</summary>
	public class ContextObject
	{
		/// <summary>
		/// The panel's operations (names of several generations of the panel); each is its own value, as
		/// forms tell them apart in switch statements.
		/// </summary>
		public enum Operation
		{
			ADD, ADD_PLAN, AccountPlanEdit, Add, CREATE, CREATE_PLAN, CREATE_SITEPLAN, Create, CreateSitePlan, CustomerPlanEdit, DELETE_PLAN, Display, EDIT, EDIT_PLAN, EDIT_SITEPLAN, Edit, EditSitePlan, GetCustomerService, GetCustomerServicePlan, Modify, OVERVIEW, OVERVIEW_SITEPLAN, Overview, OverviewSitePlan, Plan, PlanAdd, PlanCreate, PlanDestroy, PlanInstance, PlanModify, PlanReview, PlanView, PluginSetup, ResellerPlanEdit, Retrieve, SITE_CREATE, SITE_EDIT, SITE_OVERVIEW, SetCustomerService, SetCustomerServicePlan, SitePlanCreate, SitePlanEdit, SitePlanOverview, SpCreate, SpRetrieve, SpUpdate, Update, UpdateCustomerService, UpdateCustomerServicePlan, VIEW, VIEW_PLAN, View
		}
	}

	/// <summary>
	/// What every front-end plug-in class tells the panel: its ID, icon, pages, shortcut links, quotas and
	/// the forms it shows to create, edit and view its settings (for a site and for a site plan).
	/// </summary>
	public interface IVirtualServiceComponent : IPageNavigation, IOrganizationPlan
	{
		ServiceComponentID PluginID { get; }
		string Icon { get; }
		string OverviewPage { get; }
		string EditPage { get; }
		ShortcutLink[] Shortcuts { get; }
		ServiceComponentForm CreateForm();
		ServiceComponentForm EditForm();
		ServiceComponentForm OverviewForm();
		ServiceComponentForm CreateSitePlan();
		ServiceComponentForm EditSitePlan();
		/// <summary>The service component (key) and the site's component data the panel made the plug-in object for.</summary>
		ServiceComponentKey ServiceComponentID { get; set; }
		VirtualServiceComponentData VirtualServiceComponentData { get; set; }
	}

	/// <summary>What the panel's lists and home pages show of a plug-in: its icon and its shortcut links.</summary>
	public interface IPageNavigation
	{
		string IconURL { get; }
		ShortcutLink[] ShortcutURLs { get; }
		string OverviewPageURL { get; }
	}

	/// <summary>Common part of the front-end plug-in classes.</summary>
	public abstract class FrontendPluginComponent : IVirtualServiceComponent
	{
		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public abstract ServiceComponentID PluginID { get; }

		/// <summary>Icon, pages and shortcut links of the plug-in; null (as plug-ins return it) when it has none.</summary>
		public virtual string Icon { get { return null; } }
		public virtual string OverviewPage { get { return null; } }
		public virtual string EditPage { get { return null; } }
		public virtual ShortcutLink[] Shortcuts { get { return null; } }

		public string IconURL { get { return Icon; } }
		public ShortcutLink[] ShortcutURLs { get { return Shortcuts; } }
		public string OverviewPageURL { get { return OverviewPage; } }
		public ShortcutLink[] ParentActionURLs { get { return ParentActions; } }

		private ServiceComponentKey serviceComponentID;
		private VirtualServiceComponentData virtualServiceComponentData;

		/// <summary>The service component (key) the panel made this plug-in object for.</summary>
		public ServiceComponentKey ServiceComponentID
		{
			get { return serviceComponentID; }
			set { serviceComponentID = value; }
		}

		/// <summary>The site's component (with its configuration) the panel made this plug-in object for (a user's: the site's component it belongs to).</summary>
		public VirtualServiceComponentData VirtualServiceComponentData
		{
			get { return virtualServiceComponentData; }
			set { virtualServiceComponentData = value; }
		}

		/// <summary>Quotas the plug-in adds to a plan; none unless the plug-in names them.</summary>
		public virtual QuotaObject[] QuotaObjects
		{
			get { return new QuotaObject[0]; }
		}

		/// <summary>Links shown on the parent's pages (the user list of a site); none by default.</summary>
		public virtual ShortcutLink[] ParentActions
		{
			get { return null; }
		}

		/// <summary>A plug-in without settings has no forms.</summary>
		public virtual ServiceComponentForm CreateForm() { return null; }
		public virtual ServiceComponentForm EditForm() { return null; }
		public virtual ServiceComponentForm OverviewForm() { return null; }

		/// <summary>Site-plan forms are the settings forms unless the plug-in has its own.</summary>
		public virtual ServiceComponentForm CreateSitePlan() { return CreateForm(); }
		public virtual ServiceComponentForm EditSitePlan() { return EditForm(); }
		public virtual ServiceComponentForm OverviewSitePlan() { return OverviewForm(); }
	}

	/// <summary>A service's plug-in at the level of a server (its instance on one machine).</summary>
	public abstract class ServiceComponentInstance : FrontendPluginComponent, IServiceComponentInstance { }

	/// <summary>A service's plug-in at the level of the whole service.</summary>
	public abstract class ServiceComponent : FrontendPluginComponent { }

	/// <summary>A service's plug-in at the level of one site (organization).</summary>
	public abstract class VirtualServiceComponent : FrontendPluginComponent { }

	/// <summary>A service's plug-in at the level of one user of a site.</summary>
	public abstract class VirtualServiceComponentUser : FrontendPluginComponent, IVirtualServiceComponentUser { }

	/// <summary>A whole service's plug-in at the level of the ISP (the service on all its servers).</summary>
	public abstract class Service : FrontendPluginComponent { }

	/// <summary>A whole service's plug-in at the level of one site (the service that holds the components).</summary>
	public abstract class VirtualService : FrontendPluginComponent, IVirtualService
	{
		private VirtualServiceData virtualServiceData;

		/// <summary>The site's service (with its configuration) the panel made this plug-in object for.</summary>
		public VirtualServiceData VirtualServiceData
		{
			get { return virtualServiceData; }
			set { virtualServiceData = value; }
		}
	}

	/// <summary>A whole service's plug-in at the level of one user of a site.</summary>
	public abstract class VirtualServiceUser : FrontendPluginComponent, IVirtualServiceUser { }

	/// <summary>The quotas a plug-in adds to an organization's plan.</summary>
	public interface IOrganizationPlan
	{
		QuotaObject[] QuotaObjects { get; }
		ServiceComponentForm OverviewSitePlan();
	}

	/// <summary>Links a plug-in shows on its parent's pages (the user list of a site).</summary>
	public interface IParentActions
	{
		ShortcutLink[] ParentActionURLs { get; }
	}

	/// <summary>The kinds of plug-in object the panel asks for (ServiceManager finds them by plug-in ID).</summary>
	public interface IVirtualService : IVirtualServiceComponent
	{
		VirtualServiceData VirtualServiceData { get; set; }
	}
	public interface IServiceComponentInstance : IVirtualServiceComponent { }
	public interface IVirtualServiceComponentUser : IVirtualServiceComponent, IParentActions { }
	public interface IVirtualServiceUser : IVirtualServiceComponent { }

	/// <summary>The service cannot be moved to another server once a site has it.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ImmovableAttribute : Attribute { }
}
