using System.Threading.Tasks;
using LorraLia.OpenCVAuras.Triggers.TextSearch;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.Tests.UI;
using TordaLor.Modularity;
using Unity;
using Xunit;

namespace LorraLia.Tests.OpenCVAuras;

public class EditorsTests
{
    [Fact]
    public async Task TheTextSearchEditorChangesTheTextFrameRateAndWindowTheTriggerSaves()
    {
        using var container = StartContainer.Create();
        using var trigger = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new TextSearchTriggerProperties { TargetText = "hello" });

        await EditorScreen.ChangeAsync(container, trigger, "TargetText", "*world*");
        await EditorScreen.ChangeAsync(container, trigger, "MaxFramesPerSecond", "5");
        await EditorScreen.ChangeAsync(container, trigger, "TargetWindow", "Untitled*");

        var saved = (TextSearchTriggerProperties)trigger.Properties;
        Assert.Equal(("*world*", 5d, "Untitled*"), (saved.TargetText, saved.MaxFramesPerSecond, saved.WindowMatchParams.Expression));
    }
}
