using System.Linq;
using LorraLia.Web.Shared.Markdown;
using Xunit;

namespace LorraLia.Tests.WebShared
{
    public class ShareDescriptionMarkdownTests
    {
        private const string Description = @"# Fishing aura

Shows when the float dips. <script>alert(1)</script>

![Logo](https://cdn.example.com/logo.png){purpose=logo opacity=0.5}

::: lang-en
Press **F** to start. [Docs](https://docs.example.com/fishing)
:::

::: lang-de
Drücke **F** zum Starten.
:::
";

        [Fact]
        public void RendersTheSectionOfTheRequestedLanguageSafely()
        {
            var description = new ShareDescriptionService().Parse(new ShareDescriptionParseRequest(Description) { PreferredLanguage = "de-AT" });

            var document = new AuraMarkdownService().Render(new AuraMarkdownRenderRequest(description.SelectedMarkdown));

            Assert.Equal("de", description.SelectedLanguage);
            Assert.Equal(new[] { "en", "de" }, description.LanguageSections.Select(x => x.Language));
            var logo = Assert.Single(description.Media);
            Assert.Equal(ShareDescriptionMediaPurpose.Logo, logo.Purpose);
            Assert.Equal(0.5, logo.Opacity);
            Assert.Equal("Fishing aura", document.Seo.Title);
            Assert.Contains("<strong>F</strong> zum Starten", document.SanitizedHtml);
            Assert.DoesNotContain("Press", document.SanitizedHtml);
            Assert.DoesNotContain("<script", document.SanitizedHtml);
        }

        [Fact]
        public void FallsBackToTheFirstLanguageWhenNoneMatches()
        {
            var description = new ShareDescriptionService().Parse(new ShareDescriptionParseRequest(Description) { PreferredLanguage = "fr" });

            Assert.Equal("en", description.SelectedLanguage);
            Assert.Contains("Press **F** to start.", description.SelectedMarkdown);
        }

        [Fact]
        public void MediaFenceBecomesAnEmbeddedPlayer()
        {
            var document = new AuraMarkdownService().Render(new AuraMarkdownRenderRequest("```media\nhttps://youtu.be/dQw4w9WgXcQ\ntitle=Intro\n```"));

            var media = Assert.Single(document.Media);
            Assert.Equal(AuraMarkdownMediaKind.Embedded, media.Kind);
            Assert.Equal("https://www.youtube.com/embed/dQw4w9WgXcQ", media.Url);
            Assert.Equal("Intro", media.AltText);
        }

        [Theory]
        [InlineData("[click](javascript:alert(1))", "javascript:")]
        [InlineData("<iframe src=\"https://evil.example.com/\"></iframe>", "<iframe")]
        [InlineData("![x](data:image/png;base64,AAAA)", "data:")]
        public void UnsafeContentIsRemoved(string markdown, string forbidden)
        {
            var document = new AuraMarkdownService().Render(new AuraMarkdownRenderRequest(markdown));

            Assert.DoesNotContain(forbidden, document.SanitizedHtml);
        }

        [Fact]
        public void ExternalLinksGetASafeRel()
        {
            var document = new AuraMarkdownService().Render(new AuraMarkdownRenderRequest("[Docs](https://docs.example.com/)"));

            var link = Assert.Single(document.Links);
            Assert.True(link.IsExternal);
            Assert.Contains("rel=\"nofollow noopener noreferrer\"", document.SanitizedHtml);
        }
    }
}
