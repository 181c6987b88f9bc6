using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Minonex.CP.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.I18N;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Tests.HostingUI2;
using Xunit;

namespace Tests.CPSkin
{
    // 035's skin, branding, e-mail template, export and address screens, and their mails, with the engine answering from a table.
    [Collection("engine")]
    public class PanelScreensTests
    {
        [Fact]
        public void SkinAppliedAsCurrentIsTheSettingTheSettingsPagesRead()
        {
            TestEngine.Use();
            TestEngine.Answers["GetOUConfig"] = new EDictionary();
            typeof(global::Minonex.CP.ispadmin.Skins.ApplySkin).GetMethod("UpdateSkinSettings", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new global::Minonex.CP.ispadmin.Skins.ApplySkin(), new object[] { "7", 1 });
            object[] call = (object[])TestEngine.Calls[TestEngine.Calls.Count - 1];
            Assert.Equal("SetOUConfig", call[1]);
            Assert.Equal("7", ((EDictionary)((object[])call[2])[2])["CurrentSkin"]);
        }

        [Fact]
        public void ResellerTemplatesAreHiddenWithoutSubResellers()
        {
            TestEngine.Use();
            EmailTemplateList list = new EmailTemplateList();
            list.entries = new EmailTemplateData[] { Template(1, "add_reseller"), Template(2, "add_org") };
            list.totalCount = 2;
            TestEngine.Answers["GetEmailTemplates"] = list;
            DataView rows = new global::Minonex.CP.email_templates.EmailTemplatesDataSource(false).GetPage(0);
            Assert.Equal(1, rows.Count);
            Assert.Equal(2, rows[0]["templateid"]);
            Assert.Equal(2, new global::Minonex.CP.email_templates.EmailTemplatesDataSource(true).GetPage(0).Count);
        }

        [Fact]
        public void ImportListShowsTheSiteExportsOfTheEngine()
        {
            TestEngine.Use();
            ExportImportData export = new ExportImportData();
            export.ID = new Key(4);
            export.OUName = "site1";
            export.Type = "Site";
            export.Location = @"D:\exports\site1";
            export.DateTimeOfExport = new DateTime(2026, 1, 2, 3, 4, 5);
            ExportList list = new ExportList();
            list.entries = new ExportImportData[] { export };
            list.totalCount = 1;
            TestEngine.Answers["GetExportList"] = list;
            DataRowView row = new global::Minonex.CP.ispadmin.exportimport.ExportListData().GetPage(0)[0];
            Assert.Equal("4", row["id"]);
            Assert.Equal(@"D:\exports\site1", row["location"]);
            SearchObject search = (SearchObject)((object[])((object[])TestEngine.Calls[0])[2])[0];
            Comparison type = (Comparison)search.Comparisons[0];
            Assert.Equal("Type", type.Field);
            Assert.Equal("Site", type.Value);
        }

        [Fact]
        public void LogoUploadedForTheRightStandsRightAndDownloadsUnderItsName()
        {
            TestEngine.Use();
            EDictionary config = new EDictionary();
            config["value"] = BrandingHelper.RightLogoMark + "logo.gif";
            TestEngine.Answers["ReadBrandingConfig"] = config;
            TestEngine.Answers["DownloadBrandingConfig"] = config;
            Assert.Equal("right", BrandingHelper.getInstance().getLogoPosition("UserLogo"));
            Assert.Equal("logo.gif", BrandingHelper.getInstance().getuploadedFileName("UserLogo"));
            config["value"] = "logo.gif";
            Assert.Equal("left", BrandingHelper.getInstance().getLogoPosition("UserLogo"));
        }

        [Fact]
        public void UnknownCountryCodeIsOther()
        {
            Assert.True(Countries.Instance.ExistsCode("de"));
            Assert.Equal("Germany", Countries.Instance.GetName("de"));
            Assert.False(Countries.Instance.ExistsCode("zz"));
            Assert.Equal("Other", Countries.Instance.GetName("zz"));
        }

        [Fact]
        public void MailWithoutServerIsRefusedAsMailSendingException()
        {
            SendMail mail = new SendMail("panel<admin@example.com>", "user@example.com", "Password hint", "text", "utf-8");
            Assert.Throws<MailSendingException>(() => mail.Send());
        }

        [Fact]
        public void PageIconsFollowTheLevelsSkinAndAPreview()
        {
            SkinnedPage page = new SkinnedPage();
            HttpContext context = new HttpContext(new HttpRequest("default.aspx", "http://127.0.0.1/default.aspx", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("cpskin", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            try
            {
                TestEngine.Use();
                EDictionary settings = new EDictionary();
                settings["CurrentSkin"] = "5";
                TestEngine.Answers["GetOUConfig"] = settings;
                global::Minonex.CP.ConnectionManager.CurrentProvEngine();
                page.Login = new LoginInfo();
                page.Start();
                Assert.EndsWith("/styles/5/images/icons/", Globals.IconPath);
                context.Session["PreviewSkin"] = "7";
                page.Start();
                Assert.EndsWith("/styles/7/images/icons/", Globals.IconPath);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private class SkinnedPage : global::Minonex.CP.Lib.Pages.NavBaseForm
        {
            public void Start() { OnInit(EventArgs.Empty); }
        }

        private static EmailTemplateData Template(int id, string name)
        {
            EmailTemplateData t = new EmailTemplateData();
            t.EmailTemplateID = new Key(id);
            t.Name = name;
            t.DisplayName = name;
            t.Description = name;
            return t;
        }
    }
}
