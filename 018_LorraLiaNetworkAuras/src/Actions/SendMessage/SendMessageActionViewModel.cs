using System.Threading;
using System.Threading.Tasks;
using LorraLia.NetworkAuras.Services;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;

namespace LorraLia.NetworkAuras.Actions.SendMessage;

/// <summary>
/// Sends Text to the channel that ChannelId names, through the message service's channel for that id.
/// </summary>
public sealed class SendMessageActionViewModel : AuraActionBase<SendMessageActionProperties>, ISendMessageAction
{
    private readonly IMessageService messageService;

    public SendMessageActionViewModel(IMessageService messageService)
    {
        this.messageService = messageService;
    }

    [AuraProperty]
    public string Text { get; set; }

    [AuraProperty]
    public string ChannelId { get; set; }

    protected override void VisitLoad(SendMessageActionProperties source)
    {
        base.VisitLoad(source);
        Text = source.Text;
        ChannelId = source.ChannelId;
    }

    protected override void VisitSave(SendMessageActionProperties target)
    {
        base.VisitSave(target);
        target.Text = Text;
        target.ChannelId = ChannelId;
    }

    protected override Task ExecuteInternal(CancellationToken cancellationToken)
    {
        return messageService.GetOrAdd(ChannelId).SendMessage(Text);
    }
}
