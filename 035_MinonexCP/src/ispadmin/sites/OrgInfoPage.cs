/*
 * Collects an organization's general data, contact fields and plan under "generalData". In add
 * mode it also turns the chosen plan into starting service data for the later wizard pages. On
 * save, a change of plan name rebuilds "servicesSettings", which holds one entry per plan service
 * keyed by numeric service ID and carrying that service's plan config. When services are enabled
 * it also rebuilds "servicesData" with a ticked "serviceIDn" entry per plan service. In add mode
 * the plan is picked from a list and the next page is AdminInfoPage; in edit mode the plan is a
 * text row and the next page is SelectServicesPage.
 */
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Wizard;
using Minonex.CP.Lib;
using Minonex.CP.common.widgets.plans;

namespace Minonex.CP.ispadmin.sites {

    public class OrgInfoPage : SingleFormTableWizardPage {
        public OrgInfoPage(OrgWizard wizard)
            : base((Wizard)wizard, "generalData") {
            Title = _("MSGID_607"); // "General data"
            Description = _("MSGID_370"); // General information about the organization account
        }

        public OrgWizard Wizard {
            get {
                return (OrgWizard)base.Wizard;
            }
        }

        public override System.Type NextPage {
            get {
                if (Wizard.Mode == WizardMode.Add)
                    return typeof(AdminInfoPage);
                else
                    return typeof(SelectServicesPage);
            }
        }

        protected override void SavePageData(System.Collections.IDictionary data) {
            // The base save runs first, and the plan name is then read from this page's table
            // under DataKey.
            base.SavePageData(data);

            if (Wizard.Mode == WizardMode.Add) {
                System.Collections.IDictionary orgData = data[DataKey] as System.Collections.IDictionary;

                string planName = orgData["planname"] as string;
                string oldPlanName = data["currentPlan"] as string;
                // On the first save "currentPlan" is absent, so any plan name triggers the
                // rebuild. Re-saving with an unchanged plan keeps the service tables; a changed
                // plan replaces both of them.
                if (oldPlanName != planName) {
                    // Recreate the plan data
                    System.Collections.IDictionary serviceData = new System.Collections.Hashtable();
                    data["servicesSettings"] = serviceData;

                    // The selection table is always built so the loop can fill it, but it is
                    // stored in the wizard data only when services are enabled.
                    System.Collections.IDictionary servicesDataTable = new System.Collections.Hashtable();
                    // do this only when there are services
                    if (Globals.HasServices) {
                        data["servicesData"] = servicesDataTable;
                    }

                    PlanDefInfo planDefInfo = Wizard.CurrentPlanInfo;

                    // With no plan info, both new tables stay empty.
                    if (planDefInfo != null) {
                        foreach (ServicePlanConfigInfo servicePlanConfig in planDefInfo.ServicePlanConfigs) {
                            int id = servicePlanConfig.ServiceID.ID;
                            if (Globals.HasServices) {
                                // For service ID 12 this sets "serviceID12" to true, which matches
                                // the checkbox key built by the select services page, so that box
                                // starts ticked.
                                string datakey = string.Format("serviceID{0}", id);
                                servicesDataTable[datakey] = true;
                            }

                            System.Collections.IDictionary service = new System.Collections.Specialized.ListDictionary();
                            // Settings are keyed by the integer ID, while the selection table uses
                            // the "serviceIDn" string key.
                            serviceData[id] = service;
                            service["config"] = servicePlanConfig;
                        }
                    }

                    // Because the plan name is recorded last, the next save skips the rebuild
                    // unless the plan changes again.
                    data["currentPlan"] = planName;
                }
            }
        }

        protected override void PrepareForm(FormTable Form) {
            Form.Title = _("MSGID_244"); // "Account Information"
            Form.Help = new ContextHelp("add_organization_step1", ConnectionManager.CurrentProvEngine().Login.IsResAdmin);

            TextBoxRow displaynameRow = new TextBoxRow("displayname",_("MSGID_1146")/*"Displayed Organization Name"*/, FormTableFlags.CanEdit);

            Form.Rows.Add(displaynameRow);

            FQDNRow fqdnRow = new FQDNRow("name", _("MSGID_137")/*"Fully Qualified Organization Name"*/, FormTableFlags.CanEdit);
            fqdnRow.EditStyle = FormTableRowStyle.Essential;
            fqdnRow.EmbeddedHelpMsg = _("MSGID_6B64A47");

            Form.Rows.Add(fqdnRow);
            // The short name row appears only when short names are enabled, which is the same
            // condition under which AdminInfoPage reads "shortname".
            if (Globals.HasShortName) {
                Minonex.CP.common.widgets.ShortNameRow shortnameRow = new Minonex.CP.common.widgets.ShortNameRow("shortname", _("MSGID_1A2BEF42")/*"Organization short name"*/, FormTableFlags.CanEdit);
                shortnameRow.EditStyle = FormTableRowStyle.Essential;
                shortnameRow.EmbeddedHelpMsg = _("MSGID_32F9B121");
                Form.Rows.Add(shortnameRow);
            }

            Form.Rows.Add(new Minonex.Lib.UI.FormTable.TitleRow(_("MSGID_510")));

            if (Wizard.Mode == WizardMode.Add) {
                PlanSelectionRow planSelectionRow = new PlanSelectionRow("planname", _("MSGID_510"/*"Plan used for the organization account"*/));

                PlanDefInfo[] plans = Wizard.EnabledPlans;

                // The "No Plan" entry is listed first, followed by each enabled plan in the order
                // the wizard returns them.
                planSelectionRow.AddItem(_("MSGID_1088")/*"No Plan"*/, "");

                foreach (PlanDefInfo plan in plans) {
                    planSelectionRow.AddItem(plan.Plan.Name, plan.Plan.Description);
                }

                Form.Rows.Add(planSelectionRow);
            } else {
                TextBoxRow planNameRow = new TextBoxRow("planname", _("MSGID_510")/*"Plan used for the organization account"*/);
                Form.Rows.Add(planNameRow);
            }

            Form.Rows.Add(new Minonex.Lib.UI.FormTable.TitleRow(_("MSGID_21")/*"Contact Information"*/));

            Form.Rows.Add(new TextBoxRow("contact_name", _("MSGID_1035")/*"Primary contact person"*/));

            {
                Minonex.Lib.UI.FormTable.EmailRow contactEmailRow = new EmailRow("contact_email", _("MSGID_584")/*"Primary Email Address"*/, Minonex.Lib.UI.FormTable.FormTableFlags.CanEdit);
                contactEmailRow.EmbeddedHelpMsg = _("MSGID_2C71095");
                Form.Rows.Add(contactEmailRow);
            }

            Form.Rows.Add(new TextBoxRow("contact_phone", _("MSGID_943")/*"Primary Phone Number"*/ ));

            // Each custom title and field row is added only when its label lookup returns
            // non-empty text.
            if (_("MSGID_22B6AE14") != "") // Custom Information
                Form.Rows.Add(new Minonex.Lib.UI.FormTable.TitleRow(_("MSGID_22B6AE14")));

            if (_("MSGID_13E31329") != "") // custom_field_1
                Form.Rows.Add(new TextBoxRow("custom_field_1", _("MSGID_13E31329")));

            if (_("MSGID_252ADB69") != "") // custom_field_2
                Form.Rows.Add(new TextBoxRow("custom_field_2", _("MSGID_252ADB69")));
        }
    }
}
// vim: ts=2 expandtab :
