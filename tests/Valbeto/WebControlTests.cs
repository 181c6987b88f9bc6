using Xunit;

namespace Tests.Valbeto
{
    public class WebControlTests
    {
        [Fact]
        public void TextIsEscapedForAQuotedScriptString()
        {
            Assert.Equal(@"it\'s \""a\"" \\ \</b>", global::Valbeto.Glow.WebControlUtils.EncodeForJavaScript("it's \"a\" \\ </b>"));
        }
    }
}
