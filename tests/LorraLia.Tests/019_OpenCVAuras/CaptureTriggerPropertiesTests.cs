using LorraLia.OpenCVAuras.Triggers.ColorSearch;
using TordaLor.Modularity;
using Xunit;

namespace LorraLia.Tests.OpenCVAuras
{
    public class CaptureTriggerPropertiesTests
    {
        [Fact]
        public void MaxFramesPerSecondRoundTripsUnderTargetFramesPerSecondKey()
        {
            var serializer = new JsonConfigSerializer(null);

            var json = serializer.Serialize(new ColorSearchTriggerProperties { MaxFramesPerSecond = 12 });
            var loaded = serializer.Deserialize<ColorSearchTriggerProperties>("{\"TargetFramesPerSecond\": 30}");

            Assert.Contains("\"TargetFramesPerSecond\": 12.0", json);
            Assert.Equal(30, loaded.MaxFramesPerSecond);
        }
    }
}
