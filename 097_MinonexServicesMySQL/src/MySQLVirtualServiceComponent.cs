using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.WVH;
using Minonex.CP.siteadmin;
using Minonex.CP.Lib;

namespace Minonex.Services.MySQL
{
  /// <summary>
  /// Summary description for MySQLVirtualServiceComponent.
  /// </summary>
  public class MySQLVirtualServiceComponent : VirtualServiceComponent
  {
   
    public MySQLVSCConfig Config = null;

    public MySQLVirtualServiceComponent() { }


    public override ServiceComponentID PluginID
    {
      get { return CommonDefinitions.ServiceComponentID; }
    }
    #region Forms

    /// <summary>
    /// Creates the create site plan form.
    /// This is the form that is used to create/modify the resource usage 
    /// for this service for a given site.
    /// </summary>
    /// <returns></returns>
    public override ServiceComponentForm CreateSitePlan()
    {
      // All six forms use AdvancedMySQLComponent and differ only in mode and operation. Plan forms
      // pass the Plan operations; site forms pass Add, Modify or View.
      return new AdvancedMySQLComponent(ServiceComponentForm.Modes.Add,
						ContextObject.Operation.PlanAdd);
    }

    /// <summary>
    /// Creates the edit site plan form.
    /// This is the form that is used to create/modify the resource usage 
    /// for this service for a given site.
    /// </summary>
    /// <returns></returns>
    public override ServiceComponentForm EditSitePlan()
    {
      return new AdvancedMySQLComponent(ServiceComponentForm.Modes.Edit, 
	  					ContextObject.Operation.PlanModify);
    }

    /// <summary>
    /// Creates the Overview site plan form.
    /// This is the form that is used to create/modify the resource usage 
    /// for this service for a given site.
    /// </summary>
    /// <returns></returns>
    public override ServiceComponentForm OverviewSitePlan()
    {
      return new AdvancedMySQLComponent(ServiceComponentForm.Modes.View, 
						ContextObject.Operation.PlanView);
    }


    /// <summary>
    /// Creates the 'Create' form.
    /// Used by the create site dialog to create the Server sub-section.
    /// </summary>
    /// <returns></returns>
    public override ServiceComponentForm CreateForm()
    {
      return new AdvancedMySQLComponent(ServiceComponentForm.Modes.Add,
							ContextObject.Operation.Add);
    }


    /// <summary>
    /// Creates the 'Edit' form.
    /// Used by the edit site config dialog to create the Server sub-section.
    /// </summary>
    /// <returns></returns>
    public override ServiceComponentForm EditForm()
    {
      return new  AdvancedMySQLComponent(ServiceComponentForm.Modes.Edit,
							ContextObject.Operation.Modify);
    }

    /// <summary>
    /// Creates the 'View' form.
    /// Used by the view site dialog to create the Server sub-section.
    /// </summary>
    /// <returns></returns>
    public override ServiceComponentForm OverviewForm()
    {
      return new AdvancedMySQLComponent(ServiceComponentForm.Modes.View,
						ContextObject.Operation.View);
    }

    #endregion

    #region UI Properties

   	/// <summary>
    /// Edit Page URL
    /// </summary>
    public override string EditPage
    {
     get {
        // Null means no edit or overview page link for this component.
        return null;
      }
    }

    /// <summary>
    /// OverView Page URL
    /// </summary>
    public override string OverviewPage
    {
     get {
        return null;
      }
    }

    /// <summary>
    /// Icon Image
    /// </summary>
    public override string Icon
    {
      get
      {
        return "mysql.gif";
      }
    }


    ///<summary>
    ///Shortcuts that will be added to the bottom of the overview page.
    ///</summary>
    public override ShortcutLink[] Shortcuts
    {
      get
      {
        // Both shortcuts open in "_top", so they replace the whole window. The page names must
        // match the page files, such as list_MySQLDatabase.aspx.
        ShortcutLink[] Results = new ShortcutLink[] 
        {
          new ShortcutLink(_("MSGID_WVH_2E1CFAB3"), "phpMyAdmin.gif", "phpMyAdmin.aspx", "_top"),
          new ShortcutLink(_("MSGID_WVH_2D129EFC"), "MySQLDatabase.gif", "list_MySQLDatabase.aspx", "_top")
        };

        return Results;
      }
    }
    #endregion

    #region QuotaObjects Property

    /// <summary>
    ///      This property returns an array of objects that are returned
    ///      back to the provisioning engine on a QuotaCheck call.
    ///      These objects are passed to the Quota plugins, corresponding
    ///      to the object ID.
    /// </summary>
    /// <returns></returns>
    public override QuotaObject[] QuotaObjects
    {
      get
      {
        // This is the single value passed in the quota object, so changing it changes what the
        // quota plugins receive.
        const int mh = 1000; // this is actually the target MySQL hosting space in kb(Mysql db space.)

        // Allocate space for 1 item in the quota object structure.
        QuotaObject[] quotas = new QuotaObject[1];

        // The second parameter HAS to be the GUID of the actual VSC. The dll may or may not be have the same name as the service.
        quotas[0] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE",
                                    //WebHosting  Service ComponentID
                                    "2B424BEF-6189-4F0C-AF1D-134F6B89AA3C", 
                                    //MySQL VSC ID
                                    mh);

        return quotas;
      }
    }
    #endregion
  }
  
}
