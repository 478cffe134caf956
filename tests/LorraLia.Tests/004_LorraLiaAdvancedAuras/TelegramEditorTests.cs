using System.Threading.Tasks;
using LorraLia.AdvancedAuras.Triggers.TelegramMessage;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.Tests.UI;
using Unity;
using Xunit;

namespace LorraLia.Tests.AdvancedAuras;

public class TelegramEditorTests
{
    [Fact]
    public async Task TheTelegramTriggerEditorChangesTheTriggersChatAndExpression()
    {
        using var container = StartContainer.Create();
        using var trigger = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new TelegramSubscriptionTriggerProperties { ChatId = "42", ActivationText = "alert" });

        await EditorScreen.ChangeAsync(container, trigger, "ChatId", "43");
        await EditorScreen.ChangeAsync(container, trigger, "Expression", "boss*");

        var saved = (TelegramSubscriptionTriggerProperties)trigger.Properties;
        Assert.Equal(("43", "boss*"), (saved.ChatId, saved.ActivationText));
    }
}
