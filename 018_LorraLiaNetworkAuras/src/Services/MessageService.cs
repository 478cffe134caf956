using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using LorraLia.Loader.Api;
using LorraLia.Loader.Shared.Api;
using TordaLor.Scaffolding;

namespace LorraLia.NetworkAuras.Services;

/// <summary>
/// The program's message channels: one channel per id, shared by everyone that asks for it; a message sent to a
/// channel reaches every subscriber of that channel in this program.
/// </summary>
public sealed class MessageService : DisposableReactiveObject, IMessageService
{
    private readonly ConcurrentDictionary<string, MessageChannel> channels = new();

    public MessageService()
    {
        System.Reactive.Disposables.Disposable.Create(() =>
        {
            foreach (var channel in channels.Values)
            {
                channel.Dispose();
            }
        }).AddTo(Anchors);
    }

    public IMessageChannel GetOrAdd(string channelId)
    {
        return channels.GetOrAdd(channelId ?? string.Empty, _ => new MessageChannel());
    }

    private sealed class MessageChannel : IMessageChannel
    {
        private readonly Subject<TextMessage> messages = new();

        public ConnectionState State => messages.IsDisposed ? ConnectionState.Disconnected : ConnectionState.Connected;

        public IObservable<TextMessage> SubscribeToChannel() => messages.AsObservable();

        public Task SendMessage(string message)
        {
            messages.OnNext(new TextMessage { Text = message ?? string.Empty });
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            messages.OnCompleted();
            messages.Dispose();
        }
    }
}
