/*
 * Provides base wizard pages for per-service configuration steps, each of which asks the wizard
 * for the following service page. The options variant creates its table through the abstract
 * CreateOptionsTable on first access, switches off the table's own buttons and adds it as the
 * page's child control.
 */
using System;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Wizard;
using Minonex.WVH;
using Minonex.CP.js_client;
using System.Web.UI;


namespace Minonex.CP.common.widgets.plans {
  public abstract class OLDBaseServiceConfigPage: WizardPage {

    public OLDBaseServiceConfigPage (ServiceSelectionWizard wizard) : base(wizard) {
      Navigation = WizardNavigation.Previous | WizardNavigation.Summary | WizardNavigation.Next;
    }

    public ServiceSelectionWizard Wizard {
      get {
        return (ServiceSelectionWizard) base.Wizard;
      }
    }

    public override System.Type NextPage {
      get {
        return Wizard.NextServicePage();
      }
    }
  }

  /// <summary>
  /// Base class for the service options table wizard page.
  /// </summary>
  public abstract class OLDBaseServiceOptionsConfigPage : OLDBaseServiceConfigPage {
    private IServiceOptionsTable _optionsTable = null;

    public OLDBaseServiceOptionsConfigPage (ServiceSelectionWizard wizard)
      : base(wizard) {
    }

    protected virtual ServiceKey ServiceID {
      get {
        return Wizard.CurrentService.ServiceID;
      }
    }

    protected IServiceOptionsTable OptionsTable {
      get {
        // The table is built once and reused, so CreateChildControls and subclasses work on the
        // same instance.
        if (_optionsTable == null) {
          _optionsTable = CreateOptionsTable();
          _optionsTable.HasButtons = false;
        }
        return _optionsTable;
      }
    }

    protected abstract IServiceOptionsTable CreateOptionsTable();

    protected override void CreateChildControls() {
      Controls.Add((Control) OptionsTable);
    }
  }
}
// vim: ts=2 expandtab :
