/*
 * Builds a wizard page that lists each service the wizard offers as a checkbox row and keeps the
 * form's values under the "servicesData" key of the wizard's data. PrepareForm makes one row per
 * service, keyed "serviceID" plus the service's numeric ID and labelled through the overridable
 * display-name and version lookups. LoadPageData fills the form from the saved table, or from
 * defaults when none exists. The next page is asked of the wizard once, after it resets its
 * service page sequence, and is then cached on the page.
 */
using System.Reflection;
using Minonex.Lib.UI.Wizard;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.CP.common.widgets.plans {

  public abstract class OLDBaseSelectServicesPage: SingleFormTableWizardPage {
    protected const string __datakey = "servicesData";

    public OLDBaseSelectServicesPage(ServiceSelectionWizard wizard) : base(wizard, "servicesData") {
      Title       = _("MSGID_708"); // "Service Selection"
      Description   = _("MSGID_488"); // "Select allowed services."
      // On wizard page 1 the Previous flag is set, on any other page PreviewTitle; Summary and
      // Done are added in both cases.
      Navigation = ((Wizard.CurrentPageNumber == 1) ?  WizardNavigation.Previous : WizardNavigation.PreviewTitle) | WizardNavigation.Summary | WizardNavigation.Done;
    }

    public ServiceSelectionWizard Wizard {
      get {
        return (ServiceSelectionWizard) base.Wizard;
      }
    }

    private System.Type _nextPage =  null;

    public override System.Type NextPage {
      get {
        // The reset and lookup run only on the first read; later reads return the cached type
        // without calling the wizard again.
        if (_nextPage == null) {
          Wizard.ResetServicePages();
          _nextPage = Wizard.NextServicePage();
        }

        return _nextPage;
      }
    }

    protected override void LoadPageData(System.Collections.IDictionary data) {
      System.Collections.IDictionary table = data[DataKey] as System.Collections.IDictionary;

      // With no saved table under DataKey, a new dictionary is filled by SetDefaultPageData, so
      // the form always receives a table.
      if (table == null) {
        // create empty list dictionary
        table = new System.Collections.Specialized.ListDictionary();
        // default page data
        SetDefaultPageData(table);
      }
      Form.SetFormProperties(table);
    }

    protected override void PrepareForm(FormTable Form) {
      Minonex.WVH.ComponentBundle[] services = Wizard.Services;

      Form.Title = _("MSGID_939"); // "Available Services"

      // With no services the form gets a single title row and no checkboxes.
      if (services.Length == 0) {
        Form.Rows.Add(new TitleRow(_("MSGID_499")));
        return;
      }

      foreach (ComponentBundle service in services) {
        string name = string.Format(_("MSGID_696"), ServiceDisplayName(service), ServiceVersion(service));
        // A service whose ID is 7 gets the key "serviceID7", the same format OrgInfoPage uses when
        // it pre-ticks the services of a plan.
        string key = string.Format("serviceID{0}", service.ServiceID.ID);
        CheckBoxRow checkRow = new Minonex.Lib.UI.FormTable.CheckBoxRow(key, name, Globals.LoginLevelData["IconPath"].ToString());
        Form.Rows.Add(checkRow);
      }
    }

    /// <summary>
    /// Gets the name of the service component.
    /// </summary>
    /// <param name="serviceInfo">The service info.</param>
    /// <returns>The name of the service.</returns>
    protected virtual string ServiceDisplayName(Minonex.WVH.ComponentBundle serviceInfo) {
      Minonex.WVH.ConfigData config = serviceInfo.Data;
      // The field is found by name through reflection on the config object's runtime type, and its
      // text is passed through _ before display.
      FieldInfo field = config.GetType().GetField("ServiceDisplayName");
      return _(field.GetValue(config) as string);
    }

    /// <summary>
    /// Gets the component version.
    /// </summary>
    /// <param name="serviceInfo">The service info.</param>
    /// <returns>The version of the service.</returns>
    protected virtual string ServiceVersion(Minonex.WVH.ComponentBundle serviceInfo) {
      Minonex.WVH.ConfigData config = serviceInfo.Data;
      // This uses the same reflective lookup as ServiceDisplayName, but the version text is
      // returned without translation.
      FieldInfo field = config.GetType().GetField("ServiceVersion");
      return field.GetValue(config) as string;
    }
  }
}
// vim: ts=2 expandtab :
