using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Loader.Api;
using LorraLia.Loader.Shared.Api;
using LorraLia.NetworkAuras.Actions.SendMessage;
using LorraLia.NetworkAuras.Services;
using Xunit;

namespace LorraLia.Tests.NetworkAuras
{
    public class SendMessageActionTests
    {
        [Fact]
        public async Task ExecuteSendsLoadedTextToTheNamedChannel()
        {
            var service = new RecordingMessageService();
            using var action = new SendMessageActionViewModel(service);
            action.Properties = new SendMessageActionProperties { Text = "hello", ChannelId = "room" };

            await action.ExecuteAsync(CancellationToken.None);

            Assert.Equal(new[] { ("room", "hello") }, service.Sent);
        }

        private sealed class RecordingMessageService : IMessageService
        {
            public List<(string ChannelId, string Text)> Sent { get; } = new();

            public event PropertyChangedEventHandler PropertyChanged;

            public IMessageChannel GetOrAdd(string channelId) => new RecordingChannel(this, channelId);

            private sealed class RecordingChannel(RecordingMessageService owner, string channelId) : IMessageChannel
            {
                public ConnectionState State => default;

                public IObservable<TextMessage> SubscribeToChannel() => throw new NotSupportedException();

                public Task SendMessage(string message)
                {
                    owner.Sent.Add((channelId, message));
                    return Task.CompletedTask;
                }

                public void Dispose()
                {
                }
            }
        }
    }
}
