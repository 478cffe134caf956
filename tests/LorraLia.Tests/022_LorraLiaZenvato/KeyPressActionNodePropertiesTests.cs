using System;
using LorraLia.Zenvato.Nodes;
using Xunit;

namespace LorraLia.Tests.Zenvato
{
    public class KeyPressActionNodePropertiesTests
    {
        private static KeyPressActionNodeProperties KeyA() => new() { Key = "A", PressDuration = TimeSpan.FromMilliseconds(50) };

        [Fact]
        public void KeyPressSettingsDifferingOnlyInCountersAndDelayAreTheSameSettings()
        {
            var changed = KeyA() with { CounterSuccessOnSuccess = "hits", EventPublishDelay = TimeSpan.FromSeconds(1) };

            Assert.Equal(KeyA(), changed);
            Assert.Equal(KeyA().GetHashCode(), changed.GetHashCode());
        }
    }
}
