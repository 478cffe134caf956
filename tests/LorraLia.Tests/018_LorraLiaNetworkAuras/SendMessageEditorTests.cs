using System.Threading.Tasks;
using LorraLia.NetworkAuras.Actions.SendMessage;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;
using LorraLia.Tests.UI;
using Unity;
using Xunit;

namespace LorraLia.Tests.NetworkAuras;

public class SendMessageEditorTests
{
    [Fact]
    public async Task TheSendMessageEditorChangesTheActionsText()
    {
        using var container = StartContainer.Create();
        using var action = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraAction>(new SendMessageActionProperties { Text = "hello", ChannelId = "room" });

        var html = await EditorScreen.ChangeAsync(container, action, "Text", "bye");

        Assert.Equal(("bye", "room"), (((SendMessageActionProperties)action.Properties).Text, ((SendMessageActionProperties)action.Properties).ChannelId));
        Assert.Contains("room", html);
    }
}
