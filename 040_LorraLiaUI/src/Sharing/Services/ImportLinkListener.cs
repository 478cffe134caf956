using System;
using System.IO.Pipes;
using System.Linq;
using System.Reactive.Disposables;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.IPC;
using LorraLia.IPC.Services;
using LorraLia.Shared.Services;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.UI.Sharing.Services;

/// <summary>
/// The program's IPC pipe (041's IpcServiceHandler.ListenAsync), one per data folder: an ImportFromUrl request (the
/// IPC helper with --pipe, or a second start of the program with a link) hands its link to the import screen, which
/// downloads it. Started with the program, together with a link given on its own command line.
/// </summary>
public sealed class ImportLinkListener : DisposableReactiveObject
{
    private static readonly IFluentLog Log = typeof(ImportLinkListener).PrepareLogger();

    private static readonly TimeSpan HandOnTimeout = TimeSpan.FromSeconds(2);

    private readonly IImportWindowDisplayer importWindowDisplayer;

    public ImportLinkListener(IAppArguments appArguments, IImportWindowDisplayer importWindowDisplayer)
    {
        this.importWindowDisplayer = importWindowDisplayer;
        PipeName = GetPipeName(appArguments);
        var service = new IpcServiceHandler().AddTo(Anchors);
        service.AddHandler(nameof(IpcMethod.ImportFromUrl), x => Import(x.CommandLineArgs)).AddTo(Anchors);
        var cancellation = new CancellationTokenSource();
        Disposable.Create(cancellation.Cancel).AddTo(Anchors);
        Listening = Task.Run(() => service.ListenAsync(PipeName, cancellation.Token));
        Listening.ContinueWith(x => Log.Warn($"The IPC pipe {PipeName} is closed", x.Exception), TaskContinuationOptions.OnlyOnFaulted);
        Log.Info($"Listening on the IPC pipe {PipeName}");
    }

    public string PipeName { get; }

    public Task Listening { get; }

    public static string GetPipeName(IAppArguments appArguments)
    {
        var folder = SHA256.HashData(Encoding.UTF8.GetBytes(appArguments.AppDataDirectory.ToLowerInvariant()));
        return $"{appArguments.AppName}-{Convert.ToHexString(folder)[..16]}";
    }

    /// <summary>
    /// The first http(s) link of a command line.
    /// </summary>
    public static string FindLink(string[] args)
    {
        return args?.FirstOrDefault(x => Uri.TryCreate(x, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps));
    }

    /// <summary>
    /// A start with a link hands it to the instance listening on the pipe of its data folder; false when there is no
    /// link or no such instance.
    /// </summary>
    public static bool TryHandOn(IAppArguments appArguments, string[] args)
    {
        if (FindLink(args) == null)
        {
            return false;
        }

        try
        {
            using var pipe = new NamedPipeClientStream(".", GetPipeName(appArguments), PipeDirection.Out);
            pipe.Connect(HandOnTimeout);
            JsonSerializer.Serialize(pipe, new IpcArguments { Method = nameof(IpcMethod.ImportFromUrl), CommandLineArgs = args });
            return true;
        }
        catch (TimeoutException)
        {
            return false;
        }
    }

    public void Import(string[] args)
    {
        var link = FindLink(args);
        if (link == null)
        {
            Log.Warn($"No link to import in {string.Join(" ", args ?? Array.Empty<string>())}");
            return;
        }

        importWindowDisplayer.ShowDialog(new ImportWindowArgs { Content = link, AutomaticallyDownload = true })
            .ContinueWith(x => Log.Warn($"Failed to import {link}", x.Exception), TaskContinuationOptions.OnlyOnFaulted);
    }
}
