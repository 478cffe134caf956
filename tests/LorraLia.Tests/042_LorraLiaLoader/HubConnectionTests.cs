using System;
using System.Threading.Tasks;
using Grpc.Core;
using LorraLia.Loader.Prism;
using LorraLia.Loader.Services;
using LorraLia.Loader.Shared.Api;
using Microsoft.Extensions.Logging.Abstractions;
using TordaLor.Modularity;
using Xunit;

namespace LorraLia.Tests.Loader;

public class HubConnectionTests
{
    [Fact]
    public void TheChannelGoesToTheHubSavedInTheLoaderConfig()
    {
        var serializer = new JsonConfigSerializer(null);
        var saved = serializer.Serialize(new PlusLoaderConfig
        {
            DataSource = PlusLoaderConfig.LocalHub with { Uri = "https://127.0.0.1:50123" },
            Username = "user",
        });
        var config = serializer.Deserialize<PlusLoaderConfig>(saved);

        using var service = new HubClientService();
        service.Connect(config.DataSource);

        Assert.Equal("127.0.0.1:50123", service.ActiveChannel.Target);
    }

    [Fact]
    public void ChoosingAnotherHubSwapsTheChannelAndDisposesTheOldOne()
    {
        using var service = new HubClientService();
        service.Connect(new HubConnectionInfo { Uri = "127.0.0.1:50123" });
        var oldChannel = service.ActiveChannel;

        service.Connect(new HubConnectionInfo { Uri = "https://localhost:50124" });

        Assert.Equal("localhost:50124", service.ActiveChannel.Target);
        Assert.Same(service.ActiveChannel, service.ChannelOfActiveClient);
        Assert.Throws<ObjectDisposedException>(() => oldChannel.CreateCallInvoker());
    }

    private sealed class HubClientService : GrpcClientServiceBase<HubClientService.Client>
    {
        public sealed record Client(ChannelBase Channel);

        public ChannelBase ChannelOfActiveClient => ActiveClient.Channel;

        public void Connect(HubConnectionInfo hub) => InitializeChannel(this, hub, null, NullLoggerFactory.Instance);

        protected override Client CreateClient(ChannelBase channel) => new(channel);

        protected override Task<ConnectionState> CheckConnectionAsync(string address) => throw new NotSupportedException();
    }
}
