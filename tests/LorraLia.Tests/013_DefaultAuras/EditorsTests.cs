using System.Reactive.Concurrency;
using System.Threading.Tasks;
using LorraLia.DefaultAuras.Overlays.Image;
using LorraLia.DefaultAuras.Overlays.Text;
using LorraLia.DefaultAuras.Triggers.AuraIsActive;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.DefaultAuras.Triggers.WinActive;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.Tests.UI;
using TordaLor.Modularity;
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

    [Fact]
    public async Task TheTextOverlayEditorChangesTheOverlaysFontAndItsPositionOffset()
    {
        using var container = StartContainer.Create();
        using var overlay = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraOverlay>(new OverlayTextCoreProperties { FontSize = 16 });

        await EditorScreen.ChangeAsync(container, overlay, "FontSize", "20");
        await EditorScreen.ChangeAsync(container, overlay, "X", "30");

        var saved = (OverlayTextCoreProperties)overlay.Properties;
        Assert.Equal((20d, 30), (saved.FontSize, saved.OverlayPosition.Offset.X));
    }

    [Fact]
    public async Task TheImageOverlayEditorKeepsTheChosenImageFileInTheOverlay()
    {
        using var container = StartContainer.Create();
        using var overlay = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraOverlay>(new OverlayImageCoreProperties());
        var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"{System.Guid.NewGuid():N}.png");
        await System.IO.File.WriteAllBytesAsync(file, new byte[] { 0x89, 0x50, 0x4E, 0x47 });

        await EditorScreen.ChangeAsync(container, overlay, "ImageFile", file);

        var saved = ((OverlayImageCoreProperties)overlay.Properties).ImageData;
        System.IO.File.Delete(file);
        Assert.Equal((System.IO.Path.GetFileName(file), 4), (saved.Name, saved.Length));
    }

    [Fact]
    public async Task TheAuraIsActiveEditorLinksAnAuraThroughTheLinkedAurasEditor()
    {
        using var container = StartContainer.Create();
        using var trigger = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new AuraIsActiveTriggerProperties());

        await EditorScreen.ChangeAsync(container, trigger, "LinkItemId", "aura-1");

        Assert.Equal(new[] { "aura-1" }, ((AuraIsActiveTriggerProperties)trigger.Properties).EvaluatorProperties.LinkedAuraIds);
    }

    [Fact]
    public async Task TheWinActiveEditorChangesTheWindowTitleAndProcessTheTriggerWatches()
    {
        using var container = StartContainer.Create();
        container.RegisterInstance<IScheduler>(WellKnownSchedulers.Background, new HistoricalScheduler());
        using var trigger = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new WinActiveTriggerProperties());

        await EditorScreen.ChangeAsync(container, trigger, "WindowMatchParams", "Untitled*");
        await EditorScreen.ChangeAsync(container, trigger, "CommandLine", "notepad");

        var saved = (WinActiveTriggerProperties)trigger.Properties;
        Assert.Equal(("Untitled*", "notepad"), (saved.WindowMatchParams.Expression, saved.CommandLine));
    }
}
