/*
 * Collects the administrator account for a new organization and stores it under "adminData", with
 * the defaults "Administrator" and "admin". The user ID row displays the organization name, taken
 * from the "generalData" table that OrgInfoPage fills, as an "@[ name ]" suffix, and receives that
 * name's length. When services are enabled the next page is SelectServicesPage. Otherwise the
 * wizard's service page sequence is reset once and its result is cached.
 */
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Wizard;
using Minonex.CP.Lib;
using Minonex.CP.common.widgets;
using System.Collections;

namespace Minonex.CP.ispadmin.sites {

public class AdminInfoPage: SingleFormTableWizardPage {
    private System.Type _nextPage =  null;

  public AdminInfoPage(Wizard wizard): base(wizard, "adminData") {
    Title       = _("MSGID_641"); // "Administrator Account"
    Description   = _("MSGID_720"); // "Create or modify administrator account information."
  }

  protected override void SetDefaultPageData(System.Collections.IDictionary data) {
    data["adminname"] = "Administrator";
    data["username"] = "admin";
  }

  public override System.Type NextPage {
    get {
      if (Globals.HasServices)
        return typeof(SelectServicesPage);

      if (_nextPage == null) {
        Wizard.ResetServicePages();
        _nextPage = Wizard.NextServicePage();
      }

      return _nextPage;
    }
  }

  public OrgWizard Wizard {
    get {
      return (OrgWizard) base.Wizard;
    }
  }

  protected string CurrentOrganizationName {
    get {
      System.Collections.IDictionary orgData = Wizard["generalData"] as System.Collections.IDictionary;
      string orgName;
      // With short names enabled the "shortname" entry is used, otherwise "name". If the entry is
      // missing, the translated field label is returned instead, so the suffix and length still
      // have text.
      if (Globals.HasShortName) {
        orgName = orgData["shortname"] as string;
        if (orgName == null) {
          return _("MSGID_1A2BEF42"); //"Organization Short Name"
        }
      } else {
        orgName = orgData["name"] as string;
        if (orgName == null) {
          return _("MSGID_1146"); //"Displayed Organization Name"
        }
      }
      return orgName;
    }
  }

  protected override void PrepareForm(FormTable Form) {
    Form.Title = _("MSGID_331"); // "Administrator User Information"
    Form.Help = new ContextHelp("add_organization_step2", ConnectionManager.CurrentProvEngine().Login.IsResAdmin);

    // Rows are added only in edit mode; in any other mode the form has a title and help but no
    // rows.
    if (Form.Mode == FormTableMode.Edit) {
      Form.Rows.Add(new TextBoxRow("adminname", _("MSGID_166"), FormTableFlags.CanEdit));

      UserIdentifierRow usernameRow = new UserIdentifierRow("username", _("MSGID_179")/*"User ID"*/, FormTableFlags.CanEdit, CurrentOrganizationName.Length);
      usernameRow.EmbeddedHelpMsg = _("MSGID_389E2C58");
      // Encoding is turned off so that the &nbsp; entities in the suffix render. The organization
      // name is therefore HTML-encoded by hand before it is joined in.
      usernameRow.EncodeHtml = false;
      usernameRow.ExtraRightColumnText = "&nbsp;@[&nbsp;" + System.Web.HttpUtility.HtmlEncode(CurrentOrganizationName) + "&nbsp;]";
      Form.Rows.Add(usernameRow);

      PasswordRow passwordRow = new PasswordRow("password", _("MSGID_359")/*"Password"*/);
      passwordRow.EmbeddedHelpMsg = _("MSGID_181A7A4B");
      Form.Rows.Add(passwordRow);

      // The confirmation row refers to the password row by its "password" key.
      Form.Rows.Add(new ConfirmPWRow("confirm", _("MSGID_844"), "password"));

      EmailRow emailRow = new EmailRow("adminemail", _("MSGID_609"));
      emailRow.EmbeddedHelpMsg = _("MSGID_39489AF2");
      Form.Rows.Add(emailRow);
    }
  }
}
}
// vim: ts=2 expandtab :
