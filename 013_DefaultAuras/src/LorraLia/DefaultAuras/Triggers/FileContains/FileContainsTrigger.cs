using System.IO;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using ReactiveUI;
using TordaLor.Scaffolding;
using TordaLor.UI.Evaluators;

namespace LorraLia.DefaultAuras.Triggers.FileContains;

/// <summary>
/// Trigger that is active while the text of TargetFile matches TextEvaluator; the file is read again whenever it
/// changes on disk. A missing or unreadable file counts as no text, which does not match.
/// </summary>
internal sealed class FileContainsTrigger : LegacyAuraTriggerBase<FileContainsTriggerProperties>, IFileContainsTrigger
{
    private readonly SwitchableTextEvaluatorViewModel textEvaluator;

    public FileContainsTrigger()
    {
        textEvaluator = new SwitchableTextEvaluatorViewModel().AddTo(Anchors);

        this.WhenAnyValue(x => x.TargetFile)
            .Select(x => x == null ? Observable.Return(default(string)) : WatchFileText(x))
            .Switch()
            .SubscribeSafe(x => textEvaluator.Text = x, Log.HandleUiException)
            .AddTo(Anchors);

        textEvaluator.WhenAnyValue(x => x.IsMatch)
            .SubscribeSafe(x => OnTrigger(x), Log.HandleUiException)
            .AddTo(Anchors);
    }

    [AuraProperty]
    public FileInfo TargetFile { get; set; }

    public ISwitchableTextEvaluatorViewModel TextEvaluator => textEvaluator;

    private IObservable<string> WatchFileText(FileInfo file)
    {
        if (string.IsNullOrEmpty(file.DirectoryName) || !Directory.Exists(file.DirectoryName))
        {
            return Observable.Return(default(string));
        }

        return Observable.Using(
            () => new FileSystemWatcher(file.DirectoryName, file.Name) { EnableRaisingEvents = true },
            watcher => Observable.Merge(
                    Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Changed += h, h => watcher.Changed -= h).ToUnit(),
                    Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Created += h, h => watcher.Created -= h).ToUnit(),
                    Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Deleted += h, h => watcher.Deleted -= h).ToUnit(),
                    Observable.FromEventPattern<RenamedEventHandler, RenamedEventArgs>(h => watcher.Renamed += h, h => watcher.Renamed -= h).ToUnit())
                .StartWith(Unit.Default)
                .Select(_ => ReadText(file.FullName)));
    }

    private string ReadText(string path)
    {
        try
        {
            if (!File.Exists(path))
            {
                return null;
            }

            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }
        catch (IOException e)
        {
            Log.Warn($"Failed to read {path}: {e.Message}");
            return null;
        }
    }

    protected override void VisitLoad(FileContainsTriggerProperties source)
    {
        base.VisitLoad(source);
        TargetFile = string.IsNullOrEmpty(source.TargetFilePath) ? null : new FileInfo(source.TargetFilePath);
        textEvaluator.Expression = source.EvaluatorExpression;
        textEvaluator.EvaluatorType = source.EvaluatorType;
        textEvaluator.IgnoreCase = source.EvaluatorIgnoreCase;
    }

    protected override void VisitSave(FileContainsTriggerProperties target)
    {
        base.VisitSave(target);
        target.TargetFilePath = TargetFile?.FullName;
        target.EvaluatorExpression = textEvaluator.Expression;
        target.EvaluatorType = textEvaluator.EvaluatorType;
        target.EvaluatorIgnoreCase = textEvaluator.IgnoreCase;
    }
}
