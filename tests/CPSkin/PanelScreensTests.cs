/*
 * Tests the control panel's skin, e-mail template, export, banner and address screens. Each test
 * calls TestEngine.Use() itself and sets canned engine answers, often reaching non-public members
 * by reflection. It then checks either the values the screen shows or the last call it made to the
 * engine. Answers set for one test, such as Login, are removed at the end so they are not left in
 * the shared static table.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Minonex.CP.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Tests.HostingUI2;
using Xunit;

namespace Tests.CPSkin
{
    // 035's skin, branding, e-mail template, export and address screens, with the engine answering from a table.
    [Collection("engine")]
    public class PanelScreensTests
    {
        [Fact]
        public void SkinAppliedAsCurrentIsTheSettingTheSettingsPagesRead()
        {
            TestEngine.Use();
            // GetOUConfig is answered with an empty dictionary, so the stored settings start with
            // no CurrentSkin.
            TestEngine.Answers["GetOUConfig"] = new EDictionary();
            // Calls the private UpdateSkinSettings with skin "7" and 1. The last recorded call
            // must be SetOUConfig, and its third argument must hold CurrentSkin = "7".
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
            // The data source built with false drops the template named add_reseller and keeps
            // only id 2. Built with true, it keeps both templates.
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
            // The export's Key 4 is shown as the string "4" in the id column.
            Assert.Equal("4", row["id"]);
            Assert.Equal(@"D:\exports\site1", row["location"]);
            // The first call's first argument is a SearchObject, and its first comparison must
            // filter the field Type to "Site".
            SearchObject search = (SearchObject)((object[])((object[])TestEngine.Calls[0])[2])[0];
            Comparison type = (Comparison)search.Comparisons[0];
            Assert.Equal("Type", type.Field);
            Assert.Equal("Site", type.Value);
        }

        [Fact]
        public void PageIconsFollowTheLevelsSkinAndAPreview()
        {
            global::Minonex.CP.siteadmin.Skins.SASkinList page = new global::Minonex.CP.siteadmin.Skins.SASkinList();
            MethodInfo init = typeof(System.Web.UI.Control).GetMethod("OnInit", BindingFlags.NonPublic | BindingFlags.Instance);
            // The skin list's OnInit needs a current request with a session; the finally block
            // clears HttpContext.Current even when an assert fails.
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
                init.Invoke(page, new object[] { EventArgs.Empty });
                // With no preview set, IconPath follows the CurrentSkin 5 that GetOUConfig
                // returns.
                Assert.EndsWith("/styles/5/images/icons/", Globals.IconPath);
                // After PreviewSkin "7" is put in the session, a second OnInit builds IconPath
                // from 7, so the preview takes precedence over the stored skin.
                context.Session["PreviewSkin"] = "7";
                init.Invoke(page, new object[] { EventArgs.Empty });
                Assert.EndsWith("/styles/7/images/icons/", Globals.IconPath);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void LogoUploadedForTheRightStandsRightOfTheBanner()
        {
            TestEngine.Use();
            LoginInfo login = new LoginInfo();
            login.role = LoginRole.reseller;
            TestEngine.Answers["Login"] = login;
            EDictionary config = new EDictionary();
            // The logo file name is prefixed with RightLogoMark. After CreateChildControls, the
            // first image must sit at LEFT 775px and the second at 0px.
            config["value"] = BrandingHelper.RightLogoMark + "logo.gif";
            TestEngine.Answers["ReadBrandingConfig"] = config;
            global::Minonex.CP.common.BannerPage banner = new global::Minonex.CP.common.BannerPage();
            typeof(System.Web.UI.Control).GetMethod("CreateChildControls", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(banner, null);
            Assert.Equal("775px", ((System.Web.UI.WebControls.Image)banner.Controls[0]).Style["LEFT"]);
            Assert.Equal("0px", ((System.Web.UI.WebControls.Image)banner.Controls[1]).Style["LEFT"]);
            // Removes the reseller Login answer so it is not left in the shared Answers.
            TestEngine.Answers.Remove("Login");
        }

        [Fact]
        public void AddressSummaryLeavesOutAnUnknownCountry()
        {
            global::Minonex.CP.siteadmin.users.UsersForm form = new global::Minonex.CP.siteadmin.users.UsersForm();
            form.Mode = global::Minonex.Lib.UI.FormTable.FormTableMode.New;
            UserData user = new UserData();
            user.City = "Oslo";
            // An unknown country code "zz" leaves "Oslo, " with the separator and an empty
            // country; "de" becomes "Germany".
            user.Country = "zz";
            Assert.Equal("Oslo, ", form.mapFromUserInfo(new UserInfo(user))["completeaddr"]);
            user.Country = "de";
            Assert.Equal("Oslo, Germany", form.mapFromUserInfo(new UserInfo(user))["completeaddr"]);
        }

        /// <summary>
        /// Uses the name for the display name and the description as well.
        /// </summary>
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
