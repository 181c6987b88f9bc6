/*
 * Builds control panel (035) form rows and lists in memory and drives them as a request would.
 * OnInit is invoked by reflection, GetFormProperties builds and reads the values, validators run
 * directly, and link buttons have their postback events raised. Some tests also answer engine
 * calls through TestEngine, and those that set a Login answer remove it afterwards.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using Minonex.CP.ispadmin.appliance;
using Xunit;

namespace Tests.CPWidgets
{
    // The control panel's (035) form rows and list actions, run without a web request.
    public class PanelWidgetTests
    {
        /// <summary>
        /// Tests call this once before any FindControl and again to read back the values the rows
        /// hold.
        /// </summary>
        static IDictionary Built(FormTable form)
        {
            return form.GetFormProperties();
        }

        // Builds a form's rows as the page's Init would.
        static void Init(Control form)
        {
            typeof(Control).GetMethod("OnInit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(form, new object[] { System.EventArgs.Empty });
        }

        /// <summary>
        /// Walks the whole control tree depth first and validates every BaseValidator. The &amp;=
        /// operator does not short-circuit, so every validator runs even after one fails, and a
        /// tree with no validators counts as valid.
        /// </summary>
        static bool Valid(Control container)
        {
            bool valid = true;
            foreach (Control c in container.Controls)
            {
                BaseValidator v = c as BaseValidator;
                if (v != null)
                {
                    v.Validate();
                    valid &= v.IsValid;
                }
                valid &= Valid(c);
            }
            return valid;
        }

        [Fact]
        public void LicenseKeyIsFiveBoxesOfFiveLettersOrDigits()
        {
            FormTable form = new FormTable();
            // A required license row with 5 boxes, named LicenseControl0 through LicenseControl4;
            // the row's value is the five texts joined into 25 characters.
            form.Rows.Add(new LicenseTextBoxRow("LicenseControl", "LicenseKey", FormTableFlags.REQUIRED, 5));
            Built(form);
            string[] parts = { "AB12C", "DE34F", "GH56I", "JK78L", "MN90O" };
            for (int i = 0; i < 5; i++)
                ((TextBox)form.FindControl("LicenseControl" + i)).Text = parts[i];
            Assert.Equal("AB12CDE34FGH56IJK78LMN90O", Built(form)["LicenseControl"]);
            Assert.True(Valid(form));

            ((TextBox)form.FindControl("LicenseControl2")).Text = "GH56";
            Assert.False(Valid(form));
            ((TextBox)form.FindControl("LicenseControl2")).Text = "GH#56";
            Assert.False(Valid(form));
        }

        [Fact]
        public void MassMailFormListsTheAdminsAndOffersSend()
        {
            Tests.HostingUI2.TestEngine.Use();
            global::Minonex.WVH.SiteData site = new global::Minonex.WVH.SiteData();
            site.Name = "shop";
            site.ContactEmail = "admin@shop.example";
            global::Minonex.WVH.SiteInfoList sites = new global::Minonex.WVH.SiteInfoList();
            // One site named "shop" with its contact e-mail is answered for the admin list.
            sites.sites = new[] { new global::Minonex.WVH.SiteInfo(site) };
            sites.totalCount = 1;
            Tests.HostingUI2.TestEngine.Answers["GetSiteInfoList"] = sites;

            MassEmailTemplateForm form = new MassEmailTemplateForm();
            Init(form);
            Built(form);
            ((ListBox)form.FindControl("EmailUsers")).Items[0].Selected = true;
            ListItemCollection users = (ListItemCollection)Built(form)["EmailUsers"];
            Assert.Equal("admin@shop.example[shop]", users[0].Text);
            Assert.True(users[0].Selected);
            Assert.NotNull(form.FindControl("send"));
        }

        /// <summary>
        /// Builds the reseller settings form in the given mode and runs its OnInit, so its rows
        /// exist before LoadForm.
        /// </summary>
        static global::Minonex.CP.ispadmin.resellersettings.SettingsForm Settings(FormTableMode mode)
        {
            global::Minonex.CP.ispadmin.resellersettings.SettingsForm form = new global::Minonex.CP.ispadmin.resellersettings.SettingsForm();
            form.Mode = mode;
            Init(form);
            return form;
        }

        [Fact]
        public void ResellerSettingsShowTheirAlertListAndBackupChoice()
        {
            Tests.HostingUI2.TestEngine.Use();
            global::Minonex.CP.ispadmin.resellersettings.SettingsForm form = Settings(FormTableMode.Edit);
            // With no settings answer set, the edit form's backup choice reads "ConfigAndData".
            form.LoadForm();
            Assert.Equal("ConfigAndData", Built(form)["BackupType"]);

            form = Settings(FormTableMode.View);
            global::Minonex.Lib.WVH.EDictionary data = new global::Minonex.Lib.WVH.EDictionary();
            // In view mode, the semicolon-separated alert list is shown in a label with <br>
            // between the addresses.
            data["alerts"] = "a@x.com;b@y.com";
            data["BackupType"] = "ConfigOnly";
            form.LoadForm(data);
            IDictionary values = Built(form);
            Assert.Equal("a@x.com<br>b@y.com", ((Label)form.FindControl("alerts")).Text);
            Assert.Equal("ConfigOnly", values["BackupType"]);
        }

        /// <summary>
        /// Signs in an Administrator with the given secondary roles and builds a reseller with one
        /// service, id 12. It binds the list and then clicks every visible link button in the third
        /// column of each row. Each click raises the list's Command event, which records
        /// "name=argument".
        /// </summary>
        static ArrayList ServiceCommands(global::Minonex.WVH.SecondaryLoginRole roles)
        {
            global::Minonex.WVH.LoginInfo login = new global::Minonex.WVH.LoginInfo();
            login.role = global::Minonex.WVH.LoginRole.Administrator;
            login.SecondaryRoles = roles;
            Tests.HostingUI2.TestEngine.Answers["Login"] = login;
            global::Minonex.WVH.ResellerServiceInfo service = new global::Minonex.WVH.ResellerServiceInfo();
            service.Data = new global::Minonex.WVH.ResellerServiceData();
            service.Data.ServiceID = new global::Minonex.WVH.ServiceKey();
            service.Data.ServiceID.ID = 12;
            service.Data.ServiceDisplayName = "Web";
            global::Minonex.WVH.ResellerInfo reseller = new global::Minonex.WVH.ResellerInfo();
            reseller.Services = new[] { service };

            global::Minonex.CP.ispadmin.reseller.ServiceList list = new global::Minonex.CP.ispadmin.reseller.ServiceList();
            Init(list);
            list.DataSource = new global::Minonex.CP.ispadmin.reseller.SvcsListData(reseller);
            ArrayList got = new ArrayList();
            list.Command += delegate(object s, CommandEventArgs e) { got.Add(e.CommandName + "=" + e.CommandArgument); };
            list.DataBind();
            foreach (DataGridItem item in ((DataGrid)list.FindControl("grid")).Items)
                foreach (Control c in item.Cells[2].Controls)
                    if (c is LinkButton && c.Visible)
                        ((IPostBackEventHandler)c).RaisePostBackEvent(null);
            return got;
        }

        [Fact]
        public void ResellerServicesOfferRemoveToResellerAdminsOnly()
        {
            Tests.HostingUI2.TestEngine.Use();
            // A reseller admin gets exactly one command, "remove=12".
            Assert.Equal(new object[] { "remove=12" }, ServiceCommands(global::Minonex.WVH.SecondaryLoginRole.RESELLER_ADMIN).ToArray());
            // With no secondary role, no visible link button raises a command, so nothing is
            // recorded.
            Assert.Empty(ServiceCommands((global::Minonex.WVH.SecondaryLoginRole)0));
            Tests.HostingUI2.TestEngine.Answers.Remove("Login");
        }
    }
}
