/*
 * Builds the file attachments for an exception report, with each provider writing a file into the
 * given target directory and yielding an ExceptionReportItem for it. One copies the five newest
 * files under the app-data Logs folder and keeps their subfolders, one saves a PNG of the whole
 * virtual screen, and one copies the current log file, whose name depends on debug mode. Every
 * Prepare is an iterator, so no file work runs until the caller enumerates it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

internal sealed class RecentFilesReportProvider : IExceptionReportItemProvider
{
    private readonly IAppArguments appArguments;
    private static readonly IFluentLog Log = typeof(RecentFilesReportProvider).PrepareLogger();

    public RecentFilesReportProvider(IAppArguments appArguments)
    {
        this.appArguments = appArguments;
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory)
    {
        Log.Debug(() => $"Preparing logs attachment for exception report file");
        var logsDirectory = Path.Combine(appArguments.AppDataDirectory, "Logs");
        // Newest files come first and at most five are kept. A missing Logs directory makes
        // GetFiles throw when enumeration starts.
        var logFiles = new DirectoryInfo(logsDirectory).GetFiles("*.*", SearchOption.AllDirectories).OrderByDescending(x => x.LastWriteTime).Take(5).ToArray();
        Log.Debug(() => $"Logs directory {logsDirectory}\nLogs:{logFiles.Select(x => new { x.Name, x.LastWriteTime }).DumpToTable()}");
        var finalLogsDirectory = new DirectoryInfo(Path.Combine(targetDirectory.FullName, "Logs"));

        var candidateFiles = new List<ExceptionReportItem>();
        for (var index = 0; index < logFiles.Length; index++)
        {
            var logFile = logFiles[index];

            // Removes the Logs prefix so that subfolders are rebuilt under the target, for example
            // "Logs\old\a.log" becomes "old\a.log".
            var relativePath = logFile.FullName.Substring(logsDirectory.Length).TrimStart(new[] { '\\', '/' });
            var destinationPath = Path.Combine(finalLogsDirectory.FullName, relativePath);
            try
            {
                Log.Debug(() => $"Copying log file: {logFile.FullName} to {destinationPath}");
                var maybeDirectoryName = Path.GetDirectoryName(destinationPath);
                if (maybeDirectoryName == null)
                {
                    Log.Warn($"Failed to extract directory name from path: {destinationPath}");
                    continue;
                }

                Directory.CreateDirectory(maybeDirectoryName);
                logFile.CopyTo(destinationPath, true);

                // Only indexes 0 to 2, the three newest, start out attached. A file whose copy
                // failed still uses up its index.
                var candidateFile = new ExceptionReportItem
                {
                    Description = $"Created: {logFile.CreationTime} Modified: {logFile.LastWriteTime}",
                    Attachment = new FileInfo(destinationPath),
                    Attached = index < 3,
                };
                candidateFile.AddTo(candidateFiles);
            }
            catch (Exception e)
            {
                // A failure on one file is logged and skipped so the remaining files are still
                // copied.
                Log.Warn($"Failed to copy file {logFile} to destination path {destinationPath}", e);
            }
        }

        // Every copy finishes before the first item is yielded, so all copied files are on disk
        // even if the caller stops early.
        foreach (var item in candidateFiles)
        {
            yield return item;
        }
    }
}

internal sealed class ScreenshotReportProvider : IExceptionReportItemProvider
{
    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory)
    {
        var virtualScreen = SystemInformation.VirtualScreen;
        // VirtualScreen spans all monitors, so two 1920x1080 screens side by side give
        // "Screenshot_3840x1080.png".
        var snapshotName = Path.Combine(targetDirectory.FullName, $"Screenshot_{virtualScreen.Width}x{virtualScreen.Height}.png");

        // The bitmap is disposed only when enumeration finishes or the enumerator is disposed.
        using (var screenshot = UnsafeNative.GetDesktopImageViaCopyFromScreen(virtualScreen))
        {
            screenshot.Save(snapshotName);

            yield return new ExceptionReportItem
            {
                Description = "Desktop Screenshot",
                Attachment = new FileInfo(snapshotName),
                Attached = false,
            };
        }
    }
}

internal sealed class LogFileReportProvider : DisposableReactiveObject, IExceptionReportItemProvider
{
    private static readonly IFluentLog Log = typeof(LogFileReportProvider).PrepareLogger();
    private readonly IAppArguments appArguments;

    public LogFileReportProvider(IAppArguments appArguments)
    {
        this.appArguments = appArguments;
        // Gives "Log.log", or "Log_Debug.log" in debug mode. Concatenating null adds nothing.
        LogFilePath = new FileInfo(Path.Combine(appArguments.AppDataDirectory, "Logs", "Log" + (appArguments.IsDebugMode ? "_Debug" : null) + ".log"));
        Log.Info(() => "Application Log FilePath is set");
    }

    public FileInfo LogFilePath { get; }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo targetDirectory)
    {
        Log.Debug("Preparing log file attachment for exception report file");
        // Refresh drops the cached state from construction, so Exists and Length reflect the disk
        // now.
        LogFilePath.Refresh();
        if (!LogFilePath.Exists)
        {
            Log.Warn($"Log file {LogFilePath.FullName} does not exist on the file system, probably it's file lock was released, most likely this is not a problem with a console app being killed right after Ctrl+Z/Ctrl+C command.");
            yield break;
        }

        var destinationLogFile = Path.Combine(targetDirectory.FullName, "Logs", LogFilePath.Name);
        Log.Debug(() => $"Log file path {LogFilePath.FullName}, size: {LogFilePath.Length}. Destination path: {destinationLogFile}");
        Log.Debug($"Copying log file to temporary location: {destinationLogFile}");
        // No directory is created here, so this copy needs the target's Logs folder to exist
        // already.
        LogFilePath.CopyTo(destinationLogFile, true);
        yield return new ExceptionReportItem
        {
            Attached = true,
            Attachment = new FileInfo(destinationLogFile),
            Description = "Application logs",
        };
    }
}
