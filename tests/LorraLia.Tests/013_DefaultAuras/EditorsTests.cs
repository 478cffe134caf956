using System.Threading.Tasks;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.Tests.UI;
using Unity;
using Xunit;

namespace LorraLia.Tests.DefaultAuras;

public class EditorsTests
{
    [Fact]
    public async Task TheDefaultTriggerEditorChangesTheTriggersValue()
    {
        using var container = StartContainer.Create();
        using var trigger = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new DefaultTriggerProperties { TriggerValue = true });

        var html = await EditorScreen.ChangeAsync(container, trigger, "TriggerValue", "False");

        Assert.False(((DefaultTriggerProperties)trigger.Properties).TriggerValue);
        Assert.Contains("TriggerValue", html);
    }
}
