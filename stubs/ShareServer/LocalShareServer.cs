// Stand-in for the share server, which is not in the tree: an ASP.NET Core app on this machine that serves the calls
// of 016's IShareApi the desktop program makes. api/share/new keeps the posted content under a new id (a JSON file in
// the storage folder) and returns the id; api/share/{shareId} returns the kept share, or 404 for an unknown id.
// Start it with `dotnet run --project stubs/ShareServer -- <address> <storage folder>` (defaults below); the program
// reaches it at the share server address of its settings (ShareProviderConfig).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using LorraLia.Loader.Shared.Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ShareServer;

public sealed class LocalShareServer : IAsyncDisposable
{
    public const string DefaultAddress = "http://127.0.0.1:19096";

    private readonly WebApplication app;

    private LocalShareServer(WebApplication app)
    {
        this.app = app;
    }

    public static async Task Main(string[] args)
    {
        var address = args.Length > 0 ? args[0] : DefaultAddress;
        var storage = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "LorraLiaShares");
        await using var server = await StartAsync(address, storage);
        Console.WriteLine($"Share server listening at {address}, shares kept in {storage}");
        await server.app.WaitForShutdownAsync();
    }

    /// <summary>
    /// Listens at the given http address, keeping the shares in the storage folder.
    /// </summary>
    public static async Task<LocalShareServer> StartAsync(string address, string storageFolder)
    {
        var storage = Directory.CreateDirectory(storageFolder);
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(address);
        var app = builder.Build();
        app.MapPost("api/share/new", async (ContentRequest request) =>
        {
            var id = Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant();
            var record = new ShareRecord { UserName = request.Username, Content = request.Content };
            await File.WriteAllTextAsync(Path.Combine(storage.FullName, id + ".json"), JsonSerializer.Serialize(record));
            return Results.Ok(new EntityId { Id = id });
        });
        app.MapPost("api/share/{shareId}", async (string shareId) =>
        {
            var file = Path.Combine(storage.FullName, shareId + ".json");
            if (!shareId.All(char.IsAsciiLetterOrDigit) || !File.Exists(file))
            {
                return Results.NotFound($"Share {shareId} not found");
            }

            return Results.Ok(JsonSerializer.Deserialize<ShareRecord>(await File.ReadAllTextAsync(file)));
        });
        await app.StartAsync();
        return new LocalShareServer(app);
    }

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync();
        await app.DisposeAsync();
    }
}
