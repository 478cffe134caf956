using System;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using DynamicData;
using LorraLia.Blazor.Controls.EventViewer;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using ReactiveUI;
using Telegram.Bot;
using Telegram.Bot.Types;
using TordaLor.Scaffolding;

namespace LorraLia.AdvancedAuras.Triggers.TelegramMessage;

/// <summary>
/// Receives the bot's messages while Token is set (through Proxy when one is given) and hands each text
/// message of ChatId, or of any chat when ChatId is empty, to the matching of MessageSubscriptionTriggerBase.
/// </summary>
public sealed class TelegramSubscriptionTrigger : MessageSubscriptionTriggerBase<TelegramSubscriptionTriggerProperties>, ITelegramSubscriptionTrigger
{
    private static readonly int PollTimeoutSeconds = 30;

    private readonly SourceList<Message> messages = new();

    public TelegramSubscriptionTrigger()
    {
        messages.AddTo(Anchors);
        EventLogSource = new AuraEventDataSource().AddTo(Anchors);

        this.WhenAnyValue(x => x.Token, x => x.Proxy)
            .Select(x => string.IsNullOrEmpty(x.Item1) ? Observable.Empty<Message>() : ReceiveMessages(x.Item1, x.Item2))
            .Switch()
            .Where(x => string.IsNullOrEmpty(ChatId) || x.Chat.Id.ToString() == ChatId)
            .Subscribe(OnMessage, Log.HandleUiException)
            .AddTo(Anchors);
    }

    [AuraProperty]
    public string Token { get; set; }

    [AuraProperty]
    public string ChatId { get; set; }

    [AuraProperty]
    public string Proxy { get; set; }

    public AuraTextMessage LastAuraMessage => LastMessage;

    public IObservableList<Message> Messages => messages;

    public IAuraEventDataSource EventLogSource { get; }

    protected override void VisitLoad(TelegramSubscriptionTriggerProperties source)
    {
        Token = source.Token;
        ChatId = source.ChatId;
        Proxy = source.Proxy;
        base.VisitLoad(source);
    }

    protected override void VisitSave(TelegramSubscriptionTriggerProperties target)
    {
        base.VisitSave(target);
        target.Token = Token;
        target.ChatId = ChatId;
        target.Proxy = Proxy;
    }

    private void OnMessage(Message message)
    {
        messages.Add(message);
        HandleMessage(new AuraTextMessage
        {
            Timestamp = message.Date,
            Sender = message.From?.Username,
            Channel = message.Chat.Id.ToString(),
            Text = message.Text
        });
    }

    /// <summary>
    /// Long-polls the bot's updates until unsubscribed; each update is confirmed by asking for the next offset.
    /// </summary>
    private static IObservable<Message> ReceiveMessages(string token, string proxy)
    {
        return Observable.Create<Message>(async (observer, cancellationToken) =>
        {
            using var httpClient = string.IsNullOrEmpty(proxy)
                ? new HttpClient()
                : new HttpClient(new HttpClientHandler { Proxy = new WebProxy(proxy), UseProxy = true });
            var bot = new TelegramBotClient(token, httpClient, cancellationToken);
            int? offset = null;
            while (!cancellationToken.IsCancellationRequested)
            {
                var updates = await bot.GetUpdates(offset, timeout: PollTimeoutSeconds, cancellationToken: cancellationToken);
                foreach (var update in updates)
                {
                    offset = update.Id + 1;
                    if (update.Message?.Text != null)
                    {
                        observer.OnNext(update.Message);
                    }
                }
            }
        });
    }
}
