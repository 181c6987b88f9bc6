/*
 * Adapts the generic service selection page for this wizard. Labels come from each ServiceInfo's
 * Service rather than from reflection on config fields, a context help entry is attached before
 * the base builds the rows, and on the first page navigation becomes Next plus PreviewTitle.
 */
using System;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Wizard;
using Minonex.CP.Lib;
using Minonex.CP.common.widgets.plans;
namespace Minonex.CP.ispadmin.sites {
public class SelectServicesPage: OLDBaseSelectServicesPage {

  public SelectServicesPage(Minonex.CP.common.widgets.plans.ServiceSelectionWizard wizard): base(wizard) {
    Title       = _("MSGID_708"); // "Service Selection"
    Description   = _("MSGID_110"); // "Select allowed services."

    // This replaces the navigation set by the base constructor for page 1.
    if (wizard.CurrentPageNumber == 1) {
      Navigation = WizardNavigation.Next | WizardNavigation.PreviewTitle;
    }
  }

  protected override string ServiceDisplayName(ComponentBundle serviceInfo) {
    ServiceInfo realServiceInfo = serviceInfo as ServiceInfo;
    return _(realServiceInfo.Service.DisplayName);
  }

  protected override string ServiceVersion(ComponentBundle serviceInfo) {
    ServiceInfo realServiceInfo = serviceInfo as ServiceInfo;
    return realServiceInfo.Service.Version;
  }

  protected override void PrepareForm(FormTable Form) {

    Form.Help = new ContextHelp("add_organization_step3", ConnectionManager.CurrentProvEngine().Login.IsResAdmin);
    base.PrepareForm(Form);
  }
}
}
// vim: ts=2 expandtab :
