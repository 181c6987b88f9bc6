/*
 * Checks that the platform's membership wrapper applies the ASP.NET Membership provider's password
 * rules, using messages from the site's resource file. It also checks that provider creation
 * failures and other exceptions are turned into the site's own CreateUserStatus values.
 */
using System;
using System.IO;
using System.Web.Security;
using CommunityServer.ASPNet20MemberRole;
using CommunityServer.Components;
using Tests.Core;
using Xunit;

namespace Tests.PlatformParts
{
    /// <summary>
    /// ASP.NET 2.0 member/role/profile providers (002): the platform's members go through the ASP.NET
    /// membership provider configured for the site (here the machine's default; its store, SQL
    /// Server, is not reached by these rules).
    /// </summary>
    [Collection("CoreInfrastructure")]
    public class MemberRoleTests
    {
        // Every test builds the site first: the provider's base type reads the site configuration once.
        [Fact]
        public void NewPasswordsFollowTheMembershipProviderRules()
        {
            using (CoreSite site = new CoreSite())
            {
                // Both messages take {0}, which the wrapper fills with the provider's limit, so
                // the expected strings are built from the same Membership settings.
                File.WriteAllText(Path.Combine(site.Root, "Languages", "en-US", "Resources.xml"),
                    "<root><resource name=\"ChangePassword_InvalidLength\">At least {0} characters.</resource>" +
                    "<resource name=\"ChangePassword_InvalidContent\">At least {0} symbols.</resource></root>");
                IMembership members = new CSMemberRoleProfileProvider().Members;
                string message;

                // "a!b" is three characters, so it fails on length as long as the configured
                // minimum is above three. The default provider's minimum is seven.
                Assert.False(members.PasswordIsMembershipCompliant("a!b", out message));
                Assert.Equal("At least " + Membership.MinRequiredPasswordLength + " characters.", message);

                string plain = new string('a', Membership.MinRequiredPasswordLength);
                // A password of exactly the minimum length made only of letters fails only when
                // the provider requires at least one non-alphanumeric character. In that case the
                // message names the required count.
                Assert.Equal(Membership.MinRequiredNonAlphanumericCharacters > 0, !members.PasswordIsMembershipCompliant(plain, out message));
                if (Membership.MinRequiredNonAlphanumericCharacters > 0)
                    Assert.Equal("At least " + Membership.MinRequiredNonAlphanumericCharacters + " symbols.", message);

                // Adding the required number of '!' passes, and on success the out message is the
                // empty string, not null.
                Assert.True(members.PasswordIsMembershipCompliant(plain + new string('!', Membership.MinRequiredNonAlphanumericCharacters), out message));
                Assert.Equal("", message);
            }
        }

        [Fact]
        public void RefusedCreationsBecomeTheSiteStatuses()
        {
            using (new CoreSite())
            {
                IMembership members = new CSMemberRoleProfileProvider().Members;
                Assert.Equal(CreateUserStatus.DuplicateEmailAddress, members.GetCreateUserStatus(new MembershipCreateUserException(MembershipCreateStatus.DuplicateEmail)));
                Assert.Equal(CreateUserStatus.DuplicateUsername, members.GetCreateUserStatus(new MembershipCreateUserException(MembershipCreateStatus.DuplicateUserName)));
                // A membership status with no matching site status, such as InvalidQuestion,
                // becomes InvalidFormat. Any exception that is not a MembershipCreateUserException
                // becomes DatabaseError.
                Assert.Equal(CreateUserStatus.InvalidFormat, members.GetCreateUserStatus(new MembershipCreateUserException(MembershipCreateStatus.InvalidQuestion)));
                Assert.Equal(CreateUserStatus.DatabaseError, members.GetCreateUserStatus(new InvalidOperationException("store down")));
            }
        }
    }
}
