using System.Linq;
using LorraLia.Web.Shared.Markdown;
using Xunit;

namespace LorraLia.Tests.WebShared
{
    public class ShareDescriptionMarkdownTests
    {
        private const string Description = @"# Fishing aura

Shows when the float dips. <script>alert(1)</script>

![Logo](https://cdn.example.com/logo.png)

Press **F** to start. ![Clip](clips/cast.mp4)
";

        [Fact]
        public void RendersAShareDescriptionSafelyAndListsItsMedia()
        {
            var description = new ShareDescriptionService().Parse(new ShareDescriptionParseRequest(Description));

            var document = new AuraMarkdownService().Render(new AuraMarkdownRenderRequest(description.SelectedMarkdown));

            Assert.Equal(new[] { ShareDescriptionMediaKind.Image, ShareDescriptionMediaKind.Video }, description.Media.Select(x => x.Kind));
            Assert.Equal("https://cdn.example.com/logo.png", description.Media[0].Url);
            Assert.Equal("Fishing aura", document.Seo.Title);
            Assert.Contains("<strong>F</strong> to start", document.SanitizedHtml);
            Assert.DoesNotContain("<script", document.SanitizedHtml);
        }

        [Fact]
        public void FencedVideoLinkBecomesAnEmbeddedPlayer()
        {
            var document = new AuraMarkdownService().Render(new AuraMarkdownRenderRequest("```\nhttps://youtu.be/dQw4w9WgXcQ\n```"));

            var media = Assert.Single(document.Media);
            Assert.Equal(AuraMarkdownMediaKind.Embedded, media.Kind);
            Assert.Equal("https://www.youtube.com/embed/dQw4w9WgXcQ", media.Url);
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
