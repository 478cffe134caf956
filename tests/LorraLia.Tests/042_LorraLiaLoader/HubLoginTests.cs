using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LorraLia.Blazor.Controls;
using LorraLia.Loader.Prism;
using LorraLia.Loader.Shared.Api;
using LorraLia.Loader.Shared.Services;
using LorraLia.Tests.UI;
using LorraLiaHub;
using TordaLor.Modularity;
using Unity;
using Xunit;

namespace LorraLia.Tests.Loader;

public sealed class HubLoginTests : IDisposable
{
    private readonly DirectoryInfo dataDirectory = Directory.CreateTempSubdirectory("lorralia-hub-");

    public void Dispose() => dataDirectory.Delete(true);

    [Fact]
    public async Task LoggingInAgainstTheRefusingHubShowsTheRefusalOnTheLoginView()
    {
        var hubAddress = $"http://localhost:{FreePort()}";
        await using var hub = await RefusingHub.StartAsync(hubAddress);
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory.FullName);
        // A saved password goes through Windows data protection, so here the user name alone is saved.
        container.Resolve<IConfigProvider<PlusLoaderConfig>>().Save(new PlusLoaderConfig
        {
            DataSource = PlusLoaderConfig.LocalHub with { Uri = hubAddress },
            Username = "user",
        });

        await container.Resolve<IBrowserAuthenticationService>().StartBrowserLogin();
        var html = await BlazorScreen.RenderAsync<LoginWidget>(container);

        Assert.Contains($"<span>{BrowserAuthenticationStatus.Failed}</span>", html);
        Assert.Contains($"<span>{BrowserAuthenticationError.AccessDenied}</span>", html);
        Assert.Contains("<span>No licence</span>", html);
        Assert.Equal(ConnectionState.Disconnected, container.Resolve<ILoaderService>().State);
    }

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint) listener.LocalEndpoint).Port;
    }
}
