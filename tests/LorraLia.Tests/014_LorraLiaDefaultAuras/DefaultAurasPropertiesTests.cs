using System;
using System.Linq;
using LorraLia.DefaultAuras.Actions.PlaySound;
using LorraLia.DefaultAuras.Triggers.AuraIsActive;
using LorraLia.Shared.Modularity;
using Newtonsoft.Json;
using Xunit;

namespace LorraLia.Tests.DefaultAuras
{
    public class DefaultAurasPropertiesTests
    {
        [Fact]
        public void RenamingALinkedAuraRewritesTheTriggerConditionsButNotTheEvaluatorItHeldBefore()
        {
            var before = new AuraEvaluatorProperties { Conditions = [new AuraStateDescriptor { AuraId = "old", IsActive = true }] };
            var trigger = new AuraIsActiveTriggerProperties { EvaluatorProperties = before };

            trigger.ReplaceId("old", "new");

            Assert.Equal(new[] { "new" }, trigger.EvaluatorProperties.LinkedAuraIds);
            Assert.Equal(new[] { "old" }, before.LinkedAuraIds);
        }

        [Fact]
        public void TheOlderPlaySoundSettingsKeepTheirSoundCompressedThroughSaveAndLoad()
        {
            var sound = Enumerable.Repeat((byte) 7, 4096).ToArray();

            var json = JsonConvert.SerializeObject(new PlaySoundActionPropertiesV1 { Notification = "beep", NotificationWav = sound });
            var loaded = JsonConvert.DeserializeObject<PlaySoundActionPropertiesV1>(json);

            Assert.Equal(sound, loaded.NotificationWav);
            Assert.DoesNotContain(Convert.ToBase64String(sound), json);
        }
    }
}
