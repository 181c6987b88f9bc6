/*
 * Rate and Score take name/value setting pairs, apply them to one rule or scorer, and run it on a
 * single piece of content. Comment builds the weblog comment that both paths start from. Tests
 * that need a current site context open a CoreSite. The runner test uses reflection to put in a
 * data provider that keeps configuration in memory, and clears it again afterwards.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Net;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Spam;
using CommunityServer.Spam.Rules;
using CommunityServer.Spam.Scorers;
using Xunit;

namespace Tests.Spam
{
    // Each spam rule (027) on a blog comment it passes and one it catches; the content scorers (the rules the contact
    // forms and the control panel use) through the site's scorer list. Settings are given first, as the rules read
    // them from the site's database otherwise.
    [Collection("CoreInfrastructure")]
    public class SpamRuleTests
    {
        /// <summary>
        /// Settings come in pairs: an even index is the setting name and the next index is its
        /// value. The comment's WeblogPost is rated with Create event args for a weblog
        /// application.
        /// </summary>
        private static int Rate(SpamRule rule, string body, params string[] settings)
        {
            for (int i = 0; i < settings.Length; i += 2)
                rule.SetStringValue(settings[i], settings[i + 1]);
            WeblogPost post = (WeblogPost)Comment(body).SourceObject;
            return rule.RatePost(post, new CSPostEventArgs(post, ObjectState.Create, ApplicationType.Weblog));
        }

        /// <summary>
        /// Puts the single scorer in a ContentScorerCollection and asserts that TryGetScore
        /// reported a score before that score is returned.
        /// </summary>
        private static int Score(ConfigurableContentScorerBase scorer, ScoreableContent content, params string[] settings)
        {
            for (int i = 0; i < settings.Length; i += 2)
                scorer.SetStringValue(settings[i], settings[i + 1]);
            int score;
            Assert.True(new ContentScorerCollection(new[] { scorer }).TryGetScore(content, out score));
            return score;
        }

        /// <summary>
        /// The same body goes into the post and into the scoreable text. The content has no first
        /// argument, the current time and the loopback address.
        /// </summary>
        private static ScoreableContent Comment(string body)
        {
            WeblogPost post = new WeblogPost { BlogPostType = BlogPostType.Comment, Subject = "Re: build", Body = body };
            return new ScoreableContent(null, DateTime.Now, IPAddress.Loopback, typeof(WeblogPost), body, post);
        }

        [Fact]
        public void Scorers()
        {
            // With length 10, a 19-character body scores 0 and the short " thanks! " scores 5.
            Assert.Equal(0, Score(new BodyLengthBlogContentScorer(), Comment("It builds here too."), "length", "10"));
            Assert.Equal(5, Score(new BodyLengthBlogContentScorer(), Comment(" thanks! "), "length", "10"));
            Assert.Equal(0, Score(new ForbiddenWordBlogContentScorer(), Comment("A fine build."), "forbiddenwords", "casino", "pointsperword", "2"));
            // Two occurrences in different case at 2 points per word give 4.
            Assert.Equal(4, Score(new ForbiddenWordBlogContentScorer(), Comment("casino CASINO"), "forbiddenwords", "casino", "pointsperword", "2"));
            Assert.Equal(0, Score(new RegexBlogContentScorer(), Comment("Nice post."), "regexes", "buy now"));
            Assert.Equal(5, Score(new RegexBlogContentScorer(), Comment("Buy now!"), "regexes", "buy now"));
            // Contact form content is typed as string and carries several field texts. The list is
            // semicolon-separated: "casino" alone finds nothing, while "casino;pills" catches the
            // second field for 5.
            ScoreableContent contact = new ScoreableContent(null, DateTime.Now, IPAddress.Loopback, typeof(string), new[] { "Hello", "cheap pills here" });
            Assert.Equal(0, Score(new ForbiddenWordContentScorer(), contact, "forbiddenwords", "casino"));
            Assert.Equal(5, Score(new ForbiddenWordContentScorer(), contact, "forbiddenwords", "casino;pills"));
        }

        [Fact]
        public void SignUpsFromOneAddress()
        {
            using (new Tests.Core.CoreSite())
            {
                IPAddress ip = IPAddress.Parse("10.0.0.9");
                // Every sign-up comes from the same address with a five-minute timespan. The one
                // dated six minutes back scores 0, and the next two from that address score 1 and
                // then 2.
                Assert.Equal(0, Score(new IPFrequencyUserCreateContentScorer(), new ScoreableContent(null, DateTime.Now.AddMinutes(-6), ip, typeof(User), "old"), "timespan", "5"));
                Assert.Equal(1, Score(new IPFrequencyUserCreateContentScorer(), new ScoreableContent(null, DateTime.Now, ip, typeof(User), "ann"), "timespan", "5"));
                Assert.Equal(2, Score(new IPFrequencyUserCreateContentScorer(), new ScoreableContent(null, DateTime.Now, ip, typeof(User), "bob"), "timespan", "5"));
            }
        }

        [Fact]
        public void AnonymousUsers() // caught only: a signed-in user's roles need the membership provider
        {
            using (new Tests.Core.CoreSite())
            {
                // The rule reads the current context user, so an anonymous user is set first.
                CSContext.Current.User = new User { Username = "Anonymous", IsAnonymous = true };
                Assert.Equal(1, Rate(new AnonymousUserSpamRule(), "Fine.", "pointsAdmin", "-25"));
            }
        }

        [Fact]
        public void BodyLength()
        {
            Assert.Equal(0, Rate(new BodyLengthSpamRule(), "It builds here too.", "length", "10"));
            Assert.Equal(5, Rate(new BodyLengthSpamRule(), "  thanks!  ", "length", "10"));
        }

        [Fact]
        public void Email()
        {
            // An address inside a longer sentence rates 0, while a body that is only an address
            // rates the configured 5 points.
            Assert.Equal(0, Rate(new EmailSpamRule(), "Mail me at ann@example.org about it.", "points", "5"));
            Assert.Equal(5, Rate(new EmailSpamRule(), " ann@example.org ", "points", "5"));
        }

        [Fact]
        public void BadWords()
        {
            Assert.Equal(0, Rate(new BadWordSpamRule(), "Poker night is off.", "badwords", "poker;casino"));
            Assert.Equal(4, Rate(new BadWordSpamRule(), "poker casino poker", "badwords", "poker;casino"));
        }

        [Fact]
        public void ForbiddenWords()
        {
            Assert.Equal(0, Rate(new ForbiddenWordSpamRule(), "A fine build.", "forbiddenwords", "viagra"));
            // "viagra" twice, in different case, rates 10.
            Assert.Equal(10, Rate(new ForbiddenWordSpamRule(), "viagra, VIAGRA", "forbiddenwords", "viagra"));
        }

        [Fact]
        public void Links()
        {
            Assert.Equal(0, Rate(new LinkSpamRule(), "See http://example.org/build", "threshold", "1"));
            // With threshold 1, a single link rates 0 and three links rate 4.
            Assert.Equal(4, Rate(new LinkSpamRule(), "http://a.example.org www.b.example.org http://c.example.org", "threshold", "1"));
        }

        [Fact]
        public void Regexes()
        {
            // The regex setting holds one pattern per CRLF-separated line. The second body matches
            // both patterns and rates 10.
            Assert.Equal(0, Rate(new RegexSpamRule(), "Nice post.", "regexes", "cheap\\s+\\w+\r\nbuy now"));
            Assert.Equal(10, Rate(new RegexSpamRule(), "Cheap pills, buy now!", "regexes", "cheap\\s+\\w+\r\nbuy now"));
        }

        [Fact]
        public void TheRunnerMarksACommentAtTheDeleteScoreAsSpam()
        {
            // CommonDataProvider's private static default instance is swapped through reflection
            // so the rules save to and load from ConfigProvider. It is set back to null after the
            // CoreSite is disposed.
            FieldInfo common = typeof(CommonDataProvider).GetField("_defaultInstance", BindingFlags.NonPublic | BindingFlags.Static);
            using (new Tests.Core.CoreSite())
            {
                common.SetValue(null, new ConfigProvider());
                CSContext.Current.SiteSettings = new SiteSettings { SettingsID = 3, SiteUrl = "http://127.0.0.1/" };
                BodyLengthSpamRule length = new BodyLengthSpamRule();
                length.SetStringValue("length", "10");
                LinkSpamRule links = new LinkSpamRule();
                links.SetStringValue("points", "5");
                // SaveRules writes the rule list through the provider, and Instance(false) reads
                // it back. The check on Rules[1] confirms that the rules stay in the order they
                // were saved.
                SpamRules.SaveRules(new ArrayList { length, links }, SpamConfiguration.Instance(false));
                SpamConfiguration config = SpamConfiguration.Instance(false);
                Assert.Equal(links.TypeName, config.Rules[1]);
                // The runner takes its moderate and delete thresholds from the configuration that
                // was just read back.
                SpamRunner runner = new SpamRunner(config.AutoModerateScore, config.AutoDeleteScore, true, false);

                WeblogPost ham = (WeblogPost)Comment("Thanks, it builds here too.").SourceObject, spam = (WeblogPost)Comment("http://a.example.org http://b.example.org").SourceObject;
                ham.IsApproved = spam.IsApproved = true;
                Assert.Equal(0, runner.RatePost(ham, new CSPostEventArgs(ham, ObjectState.Create, ApplicationType.Weblog)));
                // The spam body is longer than 10 characters, so the length rule adds nothing and
                // the two links give 10. The runner then clears IsApproved and sets the Spam flag,
                // while the ham comment at 0 stays approved.
                Assert.Equal(10, runner.RatePost(spam, new CSPostEventArgs(spam, ObjectState.Create, ApplicationType.Weblog)));
                Assert.True(ham.IsApproved);
                Assert.False(spam.IsApproved);
                Assert.Equal(PostStatus.Spam, spam.PostStatus & PostStatus.Spam);
            }
            common.SetValue(null, null);
        }

        /// <summary>
        /// A SQL provider built with an empty connection string whose two configuration methods
        /// keep the settings string in a field. The saved text is then returned unchanged on the
        /// next read, with no database involved.
        /// </summary>
        private class ConfigProvider : CommunityServer.Data.SqlCommonDataProvider
        {
            private string saved;
            public ConfigProvider() : base("dbo", "") { }
            public override string GetApplicationConfigurationSettings(ApplicationType applicationType, int settingsID) { return saved; }
            public override void UpdateApplicationConfigurationSettings(ApplicationType applicationType, string settings, int settingsID) { saved = settings; }
        }
    }
}
