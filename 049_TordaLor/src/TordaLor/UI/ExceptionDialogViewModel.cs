/*
 * View model for an error-report dialog that gathers files into a single archive and either saves
 * it where the user picks or hands it to a report handler. Both SaveReport and SendReport go
 * through PrepareArchive, which builds the entry list from required config items, the attachments
 * the user has checked, and an optional comment file. It then writes the archive on a background
 * thread. Status, LastSavedFile and SentReportId are observable properties that each step updates
 * so the dialog can show progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using Microsoft.Win32;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using TordaLor.Services;
using PropertyBinder;
using ReactiveUI;
using Syroot.Windows.IO;

namespace TordaLor.UI;

internal sealed partial class ExceptionDialogViewModel : DisposableReactiveObject
{
    private static readonly IFluentLog Log = typeof(ExceptionDialogViewModel).PrepareLogger();
    private static readonly Binder<ExceptionDialogViewModel> Binder = new();

    private static readonly string ExternalToolPath;

    private readonly IAppArguments appArguments;
    private readonly IExceptionDialogViewModel config;
    private readonly IUniqueIdGenerator idGenerator;
    private readonly ISevenZipWrapper sevenZipWrapper;

    /// <summary>
    /// Exposed through Config; SendReport uses its ReportHandler to deliver the archive.
    /// </summary>
    private ExceptionDialogConfig dialogConfig;

    public ExceptionDialogConfig Config => dialogConfig;

    /// <summary>
    /// Items the user can tick. Only checked ones are archived, while required items come from
    /// config.ReportItems regardless of any selection.
    /// </summary>
    private readonly ReadOnlyObservableCollection<ExceptionDialogSelectableItem> attachments;

    public ReadOnlyObservableCollection<ExceptionDialogSelectableItem> Attachments => attachments;

    private string title;

    public string Title
    {
        get => title;
        private set => RaiseAndSetIfChanged(ref title, value);
    }

    private string appName;

    public string AppName
    {
        get => appName;
        private set => RaiseAndSetIfChanged(ref appName, value);
    }

    private string comment;

    public string Comment
    {
        get => comment;
        private set => RaiseAndSetIfChanged(ref comment, value);
    }

    private ExceptionDialogSelectableItem selectedItem;

    public ExceptionDialogSelectableItem SelectedItem
    {
        get => selectedItem;
        set => RaiseAndSetIfChanged(ref selectedItem, value);
    }
        

    private readonly ICommand close;
        public ICommand CloseCommand => close;
        

    private readonly CommandWrapper saveReportCommand;
        public CommandWrapper SaveReportCommand => saveReportCommand;
        

    private readonly CommandWrapper sendReportCommand;
        public CommandWrapper SendReportCommand => sendReportCommand;
        

    private readonly CommandWrapper copyStatusToClipboard;
        public CommandWrapper CopyStatusToClipboard => copyStatusToClipboard;

    /// <summary>
    /// Remembered between saves so the next save dialog opens in the same folder.
    /// </summary>
    private string lastSavedFile;

    public string LastSavedFile
    {
        get => lastSavedFile;
        set => RaiseAndSetIfChanged(ref lastSavedFile, value);
    }

    private string sentReportId;

    public string SentReportId
    {
        get => sentReportId;
        set => RaiseAndSetIfChanged(ref sentReportId, value);
    }

    private string status;

    public string Status
    {
        get => status;
        set => RaiseAndSetIfChanged(ref status, value);
    }

    private bool isBusy;

    public bool IsBusy
    {
        get => isBusy;
        set => RaiseAndSetIfChanged(ref isBusy, value);
    }

    private async Task PrepareArchive(FileInfo outputFile)
    {
        // Required items are added first, then checked attachments. The list is passed to the
        // archiver in this order.
        var archiveEntries = new List<string>();
        config.ReportItems.Items
            .Where(x => x.IsRequired)
            .Select(x => x.Attachment.FullName)
            .ForEach(archiveEntries.Add);
        Attachments
            .Where(x => x.IsChecked)
            .Select(x => x.Item.Attachment.FullName)
            .ForEach(archiveEntries.Add);

        // The comment file needs a real path on disk to be archived, so it goes into a fresh
        // randomly named temp folder.
        var tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(tempDirectory);
        // Deletes the temp folder recursively when the method exits, which is after the awaited
        // archive step, so the comment file still exists while it is being packed.
        using var tempDirectoryCleanup = Disposable.Create(() => Directory.Delete(tempDirectory, true));

        if (!string.IsNullOrEmpty(Comment))
        {
            var commentFile = Path.Combine(tempDirectory, StringResolver.Resolve(10379));
            await File.WriteAllTextAsync(commentFile, Comment);
            archiveEntries.Add(commentFile);
        }

        var outputDirectory = outputFile.Directory;
        // FileInfo.Directory is null when the path has no parent, for example a bare drive root.
        if (outputDirectory == null)
        {
            throw new InvalidOperationException($"{StringResolver.Resolve(10398)}{outputFile}{StringResolver.Resolve(10375)}");
        }

        if (!outputDirectory.Exists)
        {
            outputDirectory.Create();
        }

        // Archiving runs on the thread pool so the dialog stays responsive, and awaiting it keeps
        // the temp folder alive until it finishes.
        await Task.Run(() =>
        {
            Log.Debug(() => StringResolver.Resolve(10494) + archiveEntries.DumpToString());
            sevenZipWrapper.AddToArchive(outputFile, archiveEntries.Select(x => new FileInfo(x)).ToArray());
            Log.Debug(() => StringResolver.Resolve(10668));
        });
        // FileInfo caches its state, so it is refreshed here for callers to see the newly written
        // file.
        outputFile.Refresh();
    }

    private async Task SaveReport()
    {
        Status = StringResolver.Resolve(11082);
        // On the first save LastSavedFile is null, GetDirectoryName returns null, and the dialog
        // falls back to the Downloads folder.
        var lastSavedDirectory = Path.GetDirectoryName(LastSavedFile);
        var reportFileName = GetReportFileName();
        var saveFileDialog = new SaveFileDialog
        {
            Title = StringResolver.Resolve(11091),
            FileName = reportFileName,
            InitialDirectory = string.IsNullOrEmpty(lastSavedDirectory) || !Directory.Exists(lastSavedDirectory)
                ? KnownFolders.Downloads.ExpandedPath
                : lastSavedDirectory,
            Filter = StringResolver.Resolve(11071)
        };

        // ShowDialog returns a nullable bool, so both false and null count as a cancel; Status is
        // cleared and nothing is written.
        if (saveFileDialog.ShowDialog() != true)
        {
            Log.Info(StringResolver.Resolve(11036));
            Status = null;
            return;
        }

        LastSavedFile = saveFileDialog.FileName;
        Status = StringResolver.Resolve(11258);
        await PrepareArchive(new FileInfo(saveFileDialog.FileName));

        Log.Debug(StringResolver.Resolve(11200));
        Status = StringResolver.Resolve(11258);
        Log.Debug(() => StringResolver.Resolve(10303) + saveFileDialog.FileName);

        // Process.Start can return null when no new process is started; that case is turned into
        // an exception instead of being awaited.
        var process = Process.Start(ExternalToolPath, StringResolver.Resolve(11192) + saveFileDialog.FileName + StringResolver.Resolve(11186));
        if (process == null)
        {
            throw new ApplicationException(StringResolver.Resolve(11188));
        }

        // The final status is set only after the started process exits.
        await process.WaitForExitAsync();
        Status = StringResolver.Resolve(11164);
    }

    private async Task SendReport()
    {
        // The report is built under the temp path; PrepareArchive creates the intermediate folder
        // if it is missing.
        var reportFile = new FileInfo(Path.Combine(Path.GetTempPath(), StringResolver.Resolve(10859), GetReportFileName()));
        try
        {
            // The inner catch logs the failure and shows its message in Status, then rethrows so
            // the caller still sees the error.
            try
            {
                Status = StringResolver.Resolve(10875);
                await PrepareArchive(reportFile);

                Status = StringResolver.Resolve(10817);
                // The handler's returned id is stored in SentReportId only on success.
                var reportId = await Config.ReportHandler.Handle(reportFile);

                SentReportId = reportId;
                Status = StringResolver.Resolve(10835);
            }
            catch (Exception e)
            {
                Log.Error($"{StringResolver.Resolve(10799)}{Config.ReportHandler}", e);
                Status = StringResolver.Resolve(10761) + e.Message;
                throw;
            }
        }
        finally
        {
            // Runs on success and failure alike. Refresh is needed because the FileInfo was
            // created before the archive existed and would otherwise report a stale Exists value,
            // leaving the temp archive behind.
            reportFile.Refresh();
            if (reportFile.Exists)
            {
                Log.Debug(StringResolver.Resolve(10768));
                reportFile.Delete();
            }
        }
    }
}
