using LorraLia.DefaultAuras.Overlays.Text;
using LorraLia.Shared.Model;
using SixLabors.ImageSharp;
using Xunit;

namespace LorraLia.Tests.DefaultAuras
{
    public class OverlaysAndSettingsTests
    {
        [Fact]
        public void TheTextOverlaySavesTheTextAndStyleItWasLoadedWith()
        {
            using var overlay = new TextAuraOverlay();
            var loaded = new OverlayTextCoreProperties
            {
                Text = "Flask ready",
                FontSize = 24,
                FontColor = Color.Yellow,
                OutlineColor = Color.Blue,
                OutlineThickness = 2,
                SizeToFit = true,
                AnchorType = RegionAnchorType.TopLeft,
            };

            overlay.Properties = loaded;

            Assert.Equal("Flask ready", overlay.Content);
            Assert.Equal(loaded, (OverlayTextCoreProperties) overlay.Properties);
        }
    }
}
