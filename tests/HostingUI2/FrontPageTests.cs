/*
 * Runs the SMTP host validator on a page built in memory. Valid places a text box and the
 * validator on a new Page, sets the text, validates and returns the result.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Services.FrontPage;
using Xunit;

namespace Tests.HostingUI2
{
    // 044: the FrontPage settings form checks the SMTP host a site enters (name or IP, optional port).
    public class FrontPageTests
    {
        private static bool Valid(string host)
        {
            Page page = new Page();
            TextBox box = new TextBox();
            box.ID = "SMTPHost";
            page.Controls.Add(box);
            SMTPValidator validator = new SMTPValidator(box, "SMTP host");
            page.Controls.Add(validator);
            box.Text = host;
            validator.Validate();
            return validator.IsValid;
        }

        [Fact]
        public void SmtpHostRules()
        {
            // These pass: an empty host, a dotted name, localhost, and an IP with a numeric port.
            // These fail: an octet over 255, a named port, two colons, a leading hyphen, a
            // single-label name other than localhost, and a 60-character label.
            Assert.True(Valid(""));
            Assert.True(Valid("mail.example.com"));
            Assert.True(Valid("localhost:25"));
            Assert.True(Valid("10.0.0.25:587"));
            Assert.False(Valid("10.0.0.300"));
            Assert.False(Valid("mail.example.com:smtp"));
            Assert.False(Valid("a:b:c"));
            Assert.False(Valid("-mail.example.com"));
            Assert.False(Valid("mailhost"));
            Assert.False(Valid(new string('a', 60) + ".com"));
        }
    }
}
