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

        [Theory]
        [InlineData("B", 50, false)]
        [InlineData("A", 80, false)]
        [InlineData("A", 50, true)]
        public void KeyPressSettingsDifferWhenTheKeyPressOrGameGuardDiffers(string key, int pressMs, bool guardGame)
        {
            var other = KeyA() with { Key = key, PressDuration = TimeSpan.FromMilliseconds(pressMs), NoInputWhenGameIsInBackground = guardGame };

            Assert.NotEqual(KeyA(), other);
        }
    }
}
