using LorraLia.AdvancedAuras.Triggers.TelegramMessage;
using Xunit;

namespace LorraLia.Tests.AdvancedAuras
{
    public class TelegramSubscriptionTriggerTests
    {
        [Fact]
        public void LoadedFilterSettingsDriveMatchingAndAreSavedBack()
        {
            using var trigger = new TelegramSubscriptionTrigger();
            trigger.Properties = new TelegramSubscriptionTriggerProperties
            {
                ActivationText = "alert*", ActivationIgnoreCase = true, DeactivationText = "ok", DeactivateAutomatically = true, ChatId = "42"
            };

            trigger.ActivationTextEvaluator.Text = "ALERT: boss";
            var saved = (TelegramSubscriptionTriggerProperties)trigger.Properties;

            Assert.True(trigger.ActivationTextEvaluator.IsMatch);
            Assert.Equal(("alert*", true, "ok", true, "42"), (saved.ActivationText, saved.ActivationIgnoreCase, saved.DeactivationText, saved.DeactivateAutomatically, saved.ChatId));
        }
    }
}
