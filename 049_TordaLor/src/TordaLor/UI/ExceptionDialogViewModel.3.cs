/*
 * Builds an error-report archive from the required report items, the attachments the user ticked
 * and an optional comment, then either saves it to a path the user picks or writes it to a
 * temporary path and hands it to the configured report handler. Both the save path and the send
 * path go through PrepareArchive. It stages the comment in its own temporary folder and compresses
 * everything off the UI thread. Bindable properties notify only on a real change, so each status
 * step drives the dialog. SaveReport remembers the last saved path for the next dialog, while
 * SendReport records the returned id and removes its temporary archive whatever happens.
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
using Microsoft.Win32;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using TordaLor.Services;
using PropertyBinder;
using Syroot.Windows.IO;

namespace TordaLor.UI
{
    internal sealed partial class ExceptionDialogViewModel : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(ExceptionDialogViewModel).PrepareLogger();

        private static readonly Binder<ExceptionDialogViewModel> Binder = new Binder<ExceptionDialogViewModel>();

        /// <summary>
        /// Environment variables in the resource string are expanded once, when the type is first
        /// used, and the result is reused for every launch in SaveReport.
        /// </summary>
        private static readonly string ShellPath = Environment.ExpandEnvironmentVariables(ResourceStrings.rgdserambp(13956));

        private readonly IAppArguments appArguments;

        private readonly ExceptionReportModel reportModel;

        private readonly IUniqueIdGenerator idGenerator;

        private readonly ISevenZipWrapper sevenZipWrapper;

        private ExceptionDialogConfig config;

        private readonly ReadOnlyObservableCollection<ExceptionDialogSelectableItem> attachments;

        private string title;

        private string appName;

        private string comment;

        private ExceptionDialogSelectableItem selectedItem;

        private readonly ICommand closeCommand;

        private readonly CommandWrapper saveReportCommand;

        private readonly CommandWrapper sendReportCommand;

        private readonly CommandWrapper copyStatusToClipboard;

        private string lastSavedFile;

        private string sentReportId;

        private string status;

        private bool isBusy;

        public ExceptionDialogConfig Config => config;

        public ReadOnlyObservableCollection<ExceptionDialogSelectableItem> Attachments => attachments;

        public string Title => title;

        public string AppName
        {
            get { return appName; }
            private set
            {
                // Ordinal comparison means a value differing only in case still counts as a change
                // and raises a notification, while assigning the identical string raises nothing.
                if (string.Equals(appName, value, StringComparison.Ordinal))
                {
                    return;
                }
                appName = value;
                RaisePropertyChanged("AppName");
            }
        }

        public string Comment => comment;

        public ExceptionDialogSelectableItem SelectedItem => selectedItem;

        public ICommand CloseCommand => closeCommand;

        public CommandWrapper SaveReportCommand => saveReportCommand;

        public CommandWrapper SendReportCommand => sendReportCommand;

        public CommandWrapper CopyStatusToClipboard => copyStatusToClipboard;

        /// <summary>
        /// Set only after the user confirms the save dialog, and SaveReport takes its folder as the
        /// initial folder of the next dialog.
        /// </summary>
        public string LastSavedFile
        {
            get { return lastSavedFile; }
            private set
            {
                if (string.Equals(lastSavedFile, value, StringComparison.Ordinal))
                {
                    return;
                }
                lastSavedFile = value;
                RaisePropertyChanged("LastSavedFile");
            }
        }

        /// <summary>
        /// Holds the id returned by the report handler and is assigned only after Handle completes
        /// without throwing.
        /// </summary>
        public string SentReportId
        {
            get { return sentReportId; }
            private set
            {
                if (string.Equals(sentReportId, value, StringComparison.Ordinal))
                {
                    return;
                }
                sentReportId = value;
                RaisePropertyChanged("SentReportId");
            }
        }

        public string Status
        {
            get { return status; }
            private set
            {
                if (string.Equals(status, value, StringComparison.Ordinal))
                {
                    return;
                }
                status = value;
                RaisePropertyChanged("Status");
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            private set
            {
                if (isBusy == value)
                {
                    return;
                }
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private async Task PrepareArchive(FileInfo outputFile)
        {
            var archiveFile = outputFile;
            Log.Debug(() => "Compiling bug report bundle into archive " + archiveFile);
            var attachmentPaths = new List<string>();
            // Required items go in first, then the ticked attachments, and the comment file last,
            // so the list order follows those three sources.
            reportModel.ReportItems.Items.Where(x => x.IsRequired).Select(x => x.Attachment.FullName).ForEach(attachmentPaths.Add);
            Attachments.Where(x => x.IsChecked).Select(x => x.Item.Attachment.FullName).ForEach(attachmentPaths.Add);
            // A random folder name keeps separate reports from sharing a staging folder, and the
            // disposable deletes it recursively when the method exits, even on an exception, after
            // the archive no longer needs the comment file.
            var tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDirectory);
            using var tempDirectoryCleanup = Disposable.Create(() => Directory.Delete(tempDirectory, recursive: true));

            // A null or empty comment adds no file to the archive.
            if (!string.IsNullOrEmpty(Comment))
            {
                var commentFile = Path.Combine(tempDirectory, ResourceStrings.rgdserambp(15333));
                await File.WriteAllTextAsync(commentFile, Comment);
                attachmentPaths.Add(commentFile);
            }

            var outputDirectory = archiveFile.Directory;
            // Directory is null only for a root path such as a bare drive, so the method fails
            // before any compression starts.
            if (outputDirectory == null)
            {
                throw new InvalidOperationException($"{ResourceStrings.rgdserambp(14360)}{archiveFile}{ResourceStrings.rgdserambp(14353)}");
            }

            // A missing output folder is created here so the archive writer has somewhere to put
            // the file.
            if (!outputDirectory.Exists)
            {
                Log.Debug(() => "Output directory doesn't exist " + outputDirectory + ", creating new one..");
                outputDirectory.Create();
            }

            // Compression runs on the thread pool, so awaiting it keeps the UI thread free to show
            // status changes.
            await Task.Run(() =>
            {
                Log.Debug(() => ResourceStrings.rgdserambp(15288) + attachmentPaths.DumpToString());
                sevenZipWrapper.AddToArchive(archiveFile, attachmentPaths.Select(x => new FileInfo(x)).ToArray());
                Log.Debug(() => ResourceStrings.rgdserambp(15046));
            });
            // FileInfo caches its state, so this refresh makes Exists and Length describe the
            // archive just written.
            archiveFile.Refresh();
            Log.Debug(() => "Output file " + archiveFile + " compiled successfully");
        }

        private async Task SaveReport()
        {
            Status = ResourceStrings.rgdserambp(14372);
            // On the first save LastSavedFile is null and GetDirectoryName returns null, so the
            // dialog opens in Downloads, which also happens when the remembered folder has since
            // been deleted.
            var lastSavedDirectory = Path.GetDirectoryName(LastSavedFile);
            var fileName = GenerateReportFileName();
            var saveFileDialog = new SaveFileDialog
            {
                Title = ResourceStrings.rgdserambp(14429),
                FileName = fileName,
                InitialDirectory = string.IsNullOrEmpty(lastSavedDirectory) || !Directory.Exists(lastSavedDirectory)
                    ? KnownFolders.Downloads.ExpandedPath
                    : lastSavedDirectory,
                Filter = ResourceStrings.rgdserambp(14457)
            };

            // ShowDialog returns a nullable bool, so both false and null count as a cancel, which
            // clears the status and builds no archive.
            if (saveFileDialog.ShowDialog() != true)
            {
                Log.Info(ResourceStrings.rgdserambp(14486));
                Status = null;
                return;
            }

            // Stored before the archive is built, so even if PrepareArchive throws, the chosen
            // folder is still offered next time.
            LastSavedFile = saveFileDialog.FileName;
            Status = ResourceStrings.rgdserambp(14516);
            await PrepareArchive(new FileInfo(saveFileDialog.FileName));
            Log.Debug(ResourceStrings.rgdserambp(14506));
            Status = ResourceStrings.rgdserambp(14516);
            Log.Debug(() => ResourceStrings.rgdserambp(15225) + saveFileDialog.FileName);

            // Launches the expanded shell path with the saved file name placed between two
            // resource strings, and the method waits for that process to exit before setting the
            // final status.
            var process = Process.Start(ShellPath, ResourceStrings.rgdserambp(14578) + saveFileDialog.FileName + ResourceStrings.rgdserambp(14588));
            if (process == null)
            {
                throw new ApplicationException(ResourceStrings.rgdserambp(14590));
            }
            await process.WaitForExitAsync();
            Status = ResourceStrings.rgdserambp(14614);
        }

        private async Task SendReport()
        {
            Log.Debug(() => "Preparing to send report using " + Config.ReportHandler);
            // The archive goes into a subfolder of the temp path, which PrepareArchive creates if
            // it is missing.
            var archiveFile = new FileInfo(Path.Combine(Path.GetTempPath(), ResourceStrings.rgdserambp(14597), GenerateReportFileName()));
            try
            {
                // The inner catch logs the error and puts its message into Status, then rethrows
                // so the caller still sees the failure, and the outer finally runs in either case.
                try
                {
                    Log.Debug(() => "Preparing report archive " + archiveFile);
                    Status = ResourceStrings.rgdserambp(14645);
                    await PrepareArchive(archiveFile);

                    Log.Debug(() => "Sending report archive " + archiveFile + " using " + Config.ReportHandler);
                    Status = ResourceStrings.rgdserambp(14635);
                    var reportId = await Config.ReportHandler.Handle(archiveFile);
                    Log.Debug(() => "Report sent, id: " + reportId);
                    SentReportId = reportId;
                    Status = ResourceStrings.rgdserambp(14685);
                }
                catch (Exception exception)
                {
                    Log.Error($"{ResourceStrings.rgdserambp(14665)}{Config.ReportHandler}", exception);
                    Status = ResourceStrings.rgdserambp(14691) + exception.Message;
                    throw;
                }
            }
            finally
            {
                // If PrepareArchive threw partway, this FileInfo still holds the state cached
                // before the file was written, so without this refresh a partial archive could be
                // left on disk.
                archiveFile.Refresh();
                if (archiveFile.Exists)
                {
                    Log.Debug(ResourceStrings.rgdserambp(14746));
                    archiveFile.Delete();
                }
            }
        }
    }
}
