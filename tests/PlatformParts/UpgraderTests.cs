using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommunityServer.Upgrader;
using Xunit;

namespace Tests.PlatformParts
{
    /// <summary>
    /// Upgrader (029), a Windows Forms wizard (needs an X display: the InkWeb tests' fixture starts a
    /// private Xvfb when DISPLAY is unset). Its later steps work on the site's SQL Server database,
    /// which can't run here; the first step checks the folder of the site to upgrade.
    /// </summary>
    public class UpgraderTests
    {
        [Fact]
        public void FirstStepRefusesAFolderWithoutTheSiteConfigFiles()
        {
            new Tests.InkWeb.DisplayFixture();
            string site = Path.Combine(Path.GetTempPath(), "csupgrade-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(site);
            File.WriteAllText(Path.Combine(site, "web.config"), "<configuration />");
            try
            {
                using (Part1 step = new Part1())
                {
                    step.Show();
                    TextBox location = (TextBox)step.Controls.Find("txtLocationOfCS", false).Single();
                    Button next = (Button)step.Controls.Find("btnNext", false).Single();
                    Label error = (Label)step.Controls.Find("lblErrorMessage", false).Single();

                    location.Text = Path.Combine(site, "missing");
                    next.PerformClick();
                    Assert.True(error.Visible);
                    Assert.Equal("The selected location of Community Server does not exist.", error.Text);

                    location.Text = site;
                    next.PerformClick();
                    Assert.True(error.Visible);
                    Assert.StartsWith("The Community Server location doesn't contain the appropriate .config files", error.Text);
                    Assert.True(step.Visible);
                    Assert.False(File.Exists(AppDomain.CurrentDomain.BaseDirectory + "communityserver.config"));
                    step.Hide();
                }
            }
            finally
            {
                Directory.Delete(site, true);
            }
        }
    }
}
