using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Repl;
using LorraLia.Scripting.Services;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Editor.Services;

/// <summary>
/// Keeps a script and a folder on disk in step, so that the script can be edited outside the program: while enabled,
/// the script's project files (as the project serializer saves them) are written to the folder each time the script's
/// source changes, and a change of those files in the folder is loaded back into the script. Failures are listed by
/// the error provider.
/// </summary>
public sealed class AuraScriptSynchronizer : DisposableReactiveObjectWithLogger, IHasErrors, IHasErrorProvider
{
    /// <summary>
    /// Files are read back once they have stopped changing for this long (an outside editor writes in steps).
    /// </summary>
    private static readonly TimeSpan ReadDelay = TimeSpan.FromMilliseconds(200);

    private readonly IEyeProjectSerializer projectSerializer;
    private readonly ErrorProvider errorProvider;
    private IAuraScript script;
    private string folderPath;
    private bool isEnabled;

    public AuraScriptSynchronizer(IEyeProjectSerializer projectSerializer)
    {
        this.projectSerializer = projectSerializer;
        errorProvider = new ErrorProvider().AddTo(Anchors);

        this.WhenAnyValue(x => x.Script, x => x.FolderPath, x => x.IsEnabled)
            .Select(x => x.Item3 && x.Item1 != null && !string.IsNullOrWhiteSpace(x.Item2)
                ? Synchronize(x.Item1, x.Item2)
                : Observable.Empty<Unit>())
            .Switch()
            .Subscribe()
            .AddTo(Anchors);
    }

    public IAuraScript Script
    {
        get => script;
        set => RaiseAndSetIfChanged(ref script, value);
    }

    public string FolderPath
    {
        get => folderPath;
        set => RaiseAndSetIfChanged(ref folderPath, value);
    }

    public bool IsEnabled
    {
        get => isEnabled;
        set => RaiseAndSetIfChanged(ref isEnabled, value);
    }

    public ICanSetErrors ErrorProvider => errorProvider;

    private IObservable<Unit> Synchronize(IAuraScript target, string path)
    {
        return Observable.Create<Unit>(_ =>
        {
            var anchors = new CompositeDisposable();
            var folder = new DirectoryInfo(path);
            target.WhenAnyValue(x => x.SourceCode)
                .Subscribe(_ => Safely(() => WriteFiles(target, folder)))
                .AddTo(anchors);
            if (!folder.Exists)
            {
                return anchors;
            }

            var watcher = new FileSystemWatcher(folder.FullName) { IncludeSubdirectories = true }.AddTo(anchors);
            Observable.Merge(
                    Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Changed += h, h => watcher.Changed -= h).Select(_ => Unit.Default),
                    Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Created += h, h => watcher.Created -= h).Select(_ => Unit.Default),
                    Observable.FromEventPattern<RenamedEventHandler, RenamedEventArgs>(h => watcher.Renamed += h, h => watcher.Renamed -= h).Select(_ => Unit.Default))
                .Throttle(ReadDelay)
                .Subscribe(_ => Safely(() => ReadFiles(target, folder)))
                .AddTo(anchors);
            watcher.EnableRaisingEvents = true;
            return anchors;
        });
    }

    /// <summary>
    /// Writes the files whose content on disk differs from the script's.
    /// </summary>
    private void WriteFiles(IAuraScript target, DirectoryInfo folder)
    {
        foreach (var file in projectSerializer.SaveProperties(target).Files)
        {
            var filePath = Path.Combine(folder.FullName, file.Path ?? file.Name);
            var content = file.Content ?? string.Empty;
            if (File.Exists(filePath) && File.ReadAllText(filePath) == content)
            {
                continue;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
            File.WriteAllText(filePath, content);
        }

        folder.Refresh();
    }

    /// <summary>
    /// Loads the script's files from the folder into the script when one of them differs.
    /// </summary>
    private void ReadFiles(IAuraScript target, DirectoryInfo folder)
    {
        var properties = projectSerializer.SaveProperties(target);
        var files = properties.Files
            .Select(x => (File: x, Path: Path.Combine(folder.FullName, x.Path ?? x.Name)))
            .Select(x => File.Exists(x.Path) ? x.File with { Content = File.ReadAllText(x.Path) } : x.File)
            .ToArray();
        if (files.SequenceEqual(properties.Files))
        {
            return;
        }

        Log.Debug($"Script files in {folder.FullName} have changed, loading them into {target}");
        properties.Files = files;
        projectSerializer.LoadProperties(target, properties).Wait();
    }

    private void Safely(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to synchronize {script} with {folderPath}", e);
            errorProvider.SetError(new ErrorInfo(e.Message, DateTimeOffset.Now) { Exception = e });
        }
    }
}
