using System.Collections;
using System.Data;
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
        public void ServerNamesAreCheckedAndKeptAsListOrText()
        {
            FormTable form = new FormTable();
            form.Rows.Add(new StoreFQDNListRow("hostname", "Server", FormTableFlags.Filled));
            form.Rows.Add(new FQDNListRow("isa_ip_address", "Statistics"));
            RadioButtonsRow backup = new RadioButtonsRow("BackupType", "Backup");
            backup.AddItem("ConfigOnly", "Configuration");
            backup.AddItem("ConfigAndData", "Configuration and data");
            backup.Items[1].Selected = true;
            form.Rows.Add(backup);
            Built(form);
            ((TextBox)form.FindControl("hostname")).Text = "web1.example.com";
            ((TextBox)form.FindControl("isa_ip_address")).Text = "10.0.0.1, stats.example.com;10.0.0.2";
            IDictionary values = Built(form);
            Assert.Equal("web1.example.com", values["hostname"]);
            Assert.Equal(new[] { "10.0.0.1", "stats.example.com", "10.0.0.2" }, (string[])values["isa_ip_address"]);
            Assert.Equal("ConfigAndData", values["BackupType"]);
            Assert.True(Valid(form));

            ((TextBox)form.FindControl("isa_ip_address")).Text = "10.0.0.1, not a host!";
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
            form.LoadForm();
            Assert.Equal("ConfigAndData", Built(form)["BackupType"]);

            form = Settings(FormTableMode.View);
            global::Minonex.Lib.WVH.EDictionary data = new global::Minonex.Lib.WVH.EDictionary();
            data["alerts"] = "a@x.com;b@y.com";
            data["BackupType"] = "ConfigOnly";
            form.LoadForm(data);
            IDictionary values = Built(form);
            Assert.Equal("a@x.com<br>b@y.com", ((Label)form.FindControl("alerts")).Text);
            Assert.Equal("ConfigOnly", values["BackupType"]);
        }

        class Servers : global::Minonex.Lib.DataSource
        {
            protected override DataView GetData()
            {
                DataTable t = new DataTable("Fliplist Data Table");
                t.Columns.Add("ResourceID", typeof(int));
                t.Columns.Add("ChildResourceID", typeof(int));
                t.Columns.Add("isFree", typeof(bool));
                t.Columns.Add("Status", typeof(bool));
                t.Rows.Add(7, 70, true, true);
                t.Rows.Add(8, 80, false, false);
                return t.DefaultView;
            }
        }

        [Fact]
        public void RowActionsHandOnTheirRowsValue()
        {
            Fliplist list = new Fliplist();
            list.ShowAlwaysAllItems = true;
            list.DataSource = new Servers();
            ActionsColumn actions = new ActionsColumn("ResourceID");
            Action remove = new Action("isFree", ActionType.Remove);
            remove.DataField = "ChildResourceID";
            actions.Actions += remove;
            actions.Actions += new Action("Status", ActionType.D, "Stop", "Start");
            actions.diveInMessage = "Log in";
            list.AddColumn(actions);
            ArrayList got = new ArrayList();
            actions.Command += delegate(object s, CommandEventArgs e) { got.Add(e.CommandName + "=" + e.CommandArgument); };
            list.DataBind();

            DataGrid grid = (DataGrid)list.FindControl("grid");
            foreach (DataGridItem item in grid.Items)
                foreach (Control c in item.Cells[0].Controls)
                    if (c is LinkButton && c.Visible)
                        ((IPostBackEventHandler)c).RaisePostBackEvent(null);
            Assert.Equal(new object[] { "remove=70", "suspendresume?suspend=7", "divein=7", "suspendresume?resume=8", "divein=8" }, got.ToArray());
        }
    }
}
