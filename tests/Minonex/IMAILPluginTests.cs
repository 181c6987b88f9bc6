/*
 * Makes a uniquely named mail domain whose registry key points TopDir at a temporary folder, then
 * calls the plug-in's static methods on it. A return value of 0 means success and 1 means refusal.
 * The tests read forwards from the user's forward.ima file, and list members come back from the
 * plug-in's own listing.
 */
using System.IO;
using Xunit;
using Plugin = IMAILPlugin.IMAILPlugin;

namespace Tests.Minonex
{
    // The mail server's domain files live under the domain key's TopDir; the test makes a domain there.
    public class IMAILPluginTests
    {
        /// <summary>
        /// Prefixes a random GUID so repeated runs never share a domain; the ref parameter hands
        /// the new name back to the caller.
        /// </summary>
        static string Domain(ref string name)
        {
            name = System.Guid.NewGuid().ToString("N") + "." + name;
            string top = Program.TempDir();
            Program.Key(@"SOFTWARE\Ipswitch\IMail\Domains\" + name, "TopDir", top);
            return top;
        }

        [Fact]
        public void KeepsForwardsCommaSeparatedAndRefusesRepeats()
        {
            string d = "fwd.example";
            string top = Domain(ref d);
            // The user's folder must exist beforehand; the forward file is written inside it.
            Directory.CreateDirectory(Path.Combine(top, "users", "bob"));

            Assert.Equal(0, Plugin.AddForward(d, "bob", "a@one.example"));
            Assert.Equal(0, Plugin.AddForward(d, "bob", "b@two.example"));
            // Differs from the first address only in letter case and is refused, so repeats are
            // found ignoring case.
            Assert.Equal(1, Plugin.AddForward(d, "bob", "A@ONE.example"));

            // Addresses are joined by a single comma with no trailing separator or line break.
            Assert.Equal("a@one.example,b@two.example", File.ReadAllText(Path.Combine(top, "users", "bob", "forward.ima")));
        }

        [Fact]
        public void AddsAndRemovesDistributionListMembers()
        {
            string d = "dl.example";
            Domain(ref d);
            Assert.Equal(0, Plugin.AddDistributionList(d, "staff"));
            Assert.Equal(0, Plugin.AddDistributionListMember(d, "staff", "ann@dl.example"));
            Assert.Equal(0, Plugin.AddDistributionListMember(d, "staff", "joe@dl.example"));
            Assert.Equal(1, Plugin.AddDistributionListMember(d, "staff", "ann@dl.example"));

            // Deletion also ignores case: "ANN" removes the lower-case member.
            Assert.Equal(0, Plugin.DeleteDistributionListMember(d, "staff", "ANN@dl.example"));

            IMAILPlugin.DistributionListMember[] members;
            Plugin.GetDistributionListMemberList(d, "staff", out members);
            Assert.Single(members);
            Assert.Equal("joe@dl.example", members[0].DistributionListMemberAddress);
        }

        [Fact]
        public void RefusesSpamFilterThatIsNoAddressDomainOrIP()
        {
            string d = "spam.example";
            Domain(ref d);
            // Text with spaces and a "!" is refused with 1 when given the "domain" type.
            Assert.Equal(1, Plugin.AddSpamFilter(d, "not an address!", "domain"));
        }
    }
}
