/*
 * Packs crash-report files into a single archive through the 7-Zip wrapper, for either uploading
 * or saving to disk. PrepareArchive gathers the report items marked required, the attachments the
 * user has checked, and the comment text if there is one. SendReport builds the archive in a temp
 * folder, passes it to the configured report handler and deletes it afterwards. SaveReport asks
 * the user for a destination, builds the archive there, then opens that path in Notepad and waits
 * for it to close. Both paths publish progress through Status, whose setter raises change
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows.Input;
using JetBrains.Annotations;
using Microsoft.Win32;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using TordaLor.Services;
using PropertyBinder;
using Syroot.Windows.IO;

namespace TordaLor.UI;

internal sealed partial class ExceptionDialogViewModel : DisposableReactiveObject
{
    private static readonly IFluentLog Log = typeof(ExceptionDialogViewModel).PrepareLogger();
    private static readonly Binder<ExceptionDialogViewModel> Binder = new();
    /// <summary>
    /// Built from the Windows folder rather than relying on PATH lookup; used only by SaveReport.
    /// </summary>
    private static readonly string NotepadExePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "notepad.exe");
    private readonly IAppArguments appArguments;
    private readonly IExceptionDialogViewModel exceptionDialogapi;
    private readonly IUniqueIdGenerator idGenerator;
    private readonly ISevenZipWrapper sevenZipWrapper;
    private ExceptionDialogConfig config;
    /// <summary>
    /// Only entries whose IsChecked is set end up in the archive; required report items are added
    /// separately.
    /// </summary>
    private readonly ReadOnlyObservableCollection<ExceptionDialogSelectableItem> attachments;
    private string title;
    private string appName;
    private string comment;
    private ExceptionDialogSelectableItem selectedItem;
    private readonly ICommand closeCommand;
    private readonly CommandWrapper saveReportCommand;
    private readonly CommandWrapper sendReportCommand;
    private readonly CommandWrapper copyStatusToClipboard;
    /// <summary>
    /// Remembered so the next save dialog opens in the folder of the previous save.
    /// </summary>
    private string lastSavedFile;
    private string sentReportId;
    private string status;
    private bool isBusy;

    public ExceptionDialogConfig Config
    {
        get => config;
        set => this.RaiseAndSetIfChanged(ref config, value);
    }

    public ReadOnlyObservableCollection<ExceptionDialogSelectableItem> Attachments => attachments;

    public string Title => title;

    public string AppName => appName;

    public string Comment
    {
        get => comment;
        set => this.RaiseAndSetIfChanged(ref comment, value);
    }

    public ExceptionDialogSelectableItem SelectedItem => selectedItem;

    public ICommand CloseCommand => closeCommand;

    public CommandWrapper SaveReportCommand => saveReportCommand;

    public CommandWrapper SendReportCommand => sendReportCommand;

    public CommandWrapper CopyStatusToClipboard => copyStatusToClipboard;

    public string LastSavedFile
    {
        get => lastSavedFile;
        private set => this.RaiseAndSetIfChanged(ref lastSavedFile, value);
    }

    public string SentReportId
    {
        get => sentReportId;
        private set => this.RaiseAndSetIfChanged(ref sentReportId, value);
    }

    public string Status
    {
        get => status;
        private set => this.RaiseAndSetIfChanged(ref status, value);
    }

    public bool IsBusy
    {
        get => isBusy;
        private set => this.RaiseAndSetIfChanged(ref isBusy, value);
    }

    /// <summary>
    /// Collects the file paths, writes the comment to a temporary file and archives everything into
    /// outputFile, creating its folder if needed.
    /// </summary>
    private async Task PrepareArchive(FileInfo outputFile)
    {
        Log.Debug(() => $"Preparing archive, output: {outputFile}");
        var attachments = new List<string>();
        // Required items are included regardless of any checkbox, then the checked attachments are
        // appended after them.
        exceptionDialogapi.ReportItems.Items
            .Where(x => x.IsRequired)
            .Select(x => x.Attachment.FullName)
            .ForEach(attachments.Add);
        Attachments
            .Where(x => x.IsChecked)
            .Select(x => x.Item.Attachment.FullName)
            .ForEach(attachments.Add);

        // The random folder holds only comment.txt; it is deleted recursively in the finally
        // block, which runs after the archive has been written.
        var tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(tempFolder);
        var disposable = Disposable.Create(() =>
        {
            Directory.Delete(tempFolder, true);
        });
        try
        {
            // A null or empty comment adds no file to the archive.
            if (!string.IsNullOrEmpty(Comment))
            {
                var commentFile = Path.Combine(tempFolder, "comment.txt");
                await File.WriteAllTextAsync(commentFile, Comment);
                attachments.Add(commentFile);
            }
            var outputDirectory = outputFile.Directory;
            // The throw happens before any archiving, and the finally block still removes the temp
            // folder.
            if (outputDirectory == null)
            {
                throw new InvalidOperationException($"Cannot figure out destination folder from output file {outputFile}");
            }
            if (!outputDirectory.Exists)
            {
                Log.Debug(() => $"Creating destination folder - {outputDirectory}");
                outputDirectory.Create();
            }
            // Runs the synchronous archiving call on a pool thread so the calling thread is not
            // blocked while files are compressed.
            await Task.Run(() =>
            {
                Log.Debug(() => $"Creating output archive - {attachments.DumpToString()}");
                sevenZipWrapper.AddToArchive(outputFile, attachments
                    .Select(x => new FileInfo(x))
                    .ToArray());
                Log.Debug(() => "Archive has been created");
            });
            // FileInfo caches its state, so Refresh makes Exists and Length reflect the newly
            // written archive.
            outputFile.Refresh();
            Log.Debug(() => $"Archive has been created - {outputFile}");
        }
        finally
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    /// <summary>
    /// Builds the archive at a temp path under an ExceptionReport subfolder, which PrepareArchive
    /// creates if it is missing.
    /// </summary>
    private async Task SendReport()
    {
        Log.Debug(() => $"Preparing report for {AppName}");
        var outputFile = new FileInfo(Path.Combine(Path.GetTempPath(), "ExceptionReport", BuildReportFileName()));
        try
        {
            Log.Debug(() => $"Preparing report archive in temp file {outputFile}");
            Status = "Preparing archive...";
            await PrepareArchive(outputFile);
            Log.Debug(() => $"Creating report using handler {Config.ReportHandler}");
            Status = "Sending archive into cloud...";
            // The handler's returned id is exposed through SentReportId.
            var reportId = await Config.ReportHandler.Handle(outputFile);
            Log.Debug(() => $"Report id: {reportId}");
            SentReportId = reportId;
            Status = "Archive has been sent";
        }
        catch (Exception ex)
        {
            Log.Error($"Failed to create report using handler {Config.ReportHandler}", ex);
            Status = $"Failed to send archive, error: {ex.Message}";
            // Rethrown after setting Status so the caller also sees the failure, not only the
            // user.
            throw;
        }
        finally
        {
            // Refresh is needed because the FileInfo was created before the archive existed; the
            // local archive is deleted whether sending succeeded or failed.
            outputFile.Refresh();
            if (outputFile.Exists)
            {
                Log.Debug("Output file has been created, cleanup");
                outputFile.Delete();
            }
        }
    }

    /// <summary>
    /// Lets the user choose a destination file and writes the report archive there.
    /// </summary>
    private async Task SaveReport()
    {
        Status = "Waiting for output file selection...";
        // On the first save LastSavedFile is null, the folder is null, and the dialog falls back
        // to the Downloads folder.
        var folder = Path.GetDirectoryName(LastSavedFile);
        var fileName = BuildReportFileName();
        var dlg = new SaveFileDialog
        {
            Title = "Select output file",
            FileName = fileName,
            InitialDirectory = string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? KnownFolders.Downloads.ExpandedPath : folder,
            Filter = "Zip archives (*.7z)|*.7z"
        };
        var dlgResult = dlg.ShowDialog();
        // ShowDialog returns a nullable bool, so both false and null count as cancellation, and
        // Status is cleared.
        if (dlgResult != true)
        {
            Log.Info("Saving output archive - skipped");
            Status = null;
            return;
        }
        // Stored before archiving, so the folder is remembered even if PrepareArchive throws.
        LastSavedFile = dlg.FileName;
        Status = "Savinng to disk";
        await PrepareArchive(new FileInfo(dlg.FileName));
        Log.Debug("Archive has been saved");
        Status = "Savinng to disk";
        Log.Debug(() => $"Saving archive to - {dlg.FileName}");

        // Quotes keep a path containing spaces as one argument.
        var psi = new ProcessStartInfo(NotepadExePath, $"{'"'}{dlg.FileName}{'"'}");
        var proc = Process.Start(psi);
        if (proc == null)
        {
            throw new ApplicationException($"Failed to start Notepad.exe");
        }
        // Awaiting exit means "Done." appears only after Notepad has closed.
        await proc.WaitForExitAsync();

        Status = "Done.";
    }
}
