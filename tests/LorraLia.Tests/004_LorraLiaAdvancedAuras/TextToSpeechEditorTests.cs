using System.Threading.Tasks;
using LorraLia.AdvancedAuras.Actions.TextToSpeech;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;
using LorraLia.Tests.UI;
using Unity;
using Xunit;

namespace LorraLia.Tests.AdvancedAuras;

public class TextToSpeechEditorTests
{
    [Fact]
    public async Task TheTextToSpeechEditorChangesTheActionsText()
    {
        using var container = StartContainer.Create();
        using var action = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraAction>(new TextToSpeechActionProperties { Text = "hello" });

        await EditorScreen.ChangeAsync(container, action, "Text", "boss is here");

        Assert.Equal("boss is here", ((TextToSpeechActionProperties)action.Properties).Text);
    }
}
