using LorraLia.Blazor.Shared.Controls;
using Xunit;

namespace LorraLia.Tests.BlazorShared
{
    public class ShareDescriptionViewerTests
    {
        [Fact]
        public void AHeaderImageWhoseLinkHasAQueryIsRemovedFromThePresentedHtml()
        {
            var html = "<div class=\"header\"><img src=\"https://x.test/a.png?w=1&amp;h=2\"><a href=\"https://x.test\">site</a></div><p>text</p>";

            var presented = ShareDescriptionViewer.RemoveHeaderImagesFromPresentedHtml(html, new[] { "https://x.test/a.png?w=1&h=2" });

            Assert.DoesNotContain("<img", presented);
            Assert.Contains("<p>text</p>", presented);
        }
    }
}
