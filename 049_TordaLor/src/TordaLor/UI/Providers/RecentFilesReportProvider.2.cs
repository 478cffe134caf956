/*
 * Collects up to five of the newest .dmp memory dumps under the app data dump folder and copies
 * each into the report directory, keeping its relative subpath. One report item is produced per
 * successful copy, and a failure on one dump is logged and skipped. Every copy is made before the
 * first item is handed out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.UI.Providers;

internal sealed class RecentFilesReportProvider : IExceptionReportItemProvider
{
    private static readonly IFluentLog log = typeof(RecentFilesReportProvider).PrepareLogger();

    private readonly IAppArguments appArguments;

    public RecentFilesReportProvider(IAppArguments appArguments)
    {
        this.appArguments = appArguments;
    }

    public IEnumerable<ExceptionReportItem> Prepare(DirectoryInfo reportDirectory)
    {
        log.Debug("Searching for backup files in app data folder...");

        var backupsFolder = Path.Combine(appArguments.AppDataDirectory, "dump");
        // Subfolders are searched too; with seven dumps, the five most recently written are kept,
        // newest at index 0.
        var backupFiles = new DirectoryInfo(backupsFolder).GetFiles("*.dmp", SearchOption.AllDirectories).OrderByDescending(x => x.LastWriteTime).Take(5).ToArray();
        log.Debug($"{backupsFolder}, found backup files:\r\n{backupFiles.Select(x => new {Name = x.Name, Modified = x.LastWriteTime}).DumpToTable()}");

        var result = new List<ExceptionReportItem>();
        for (var index = 0; index < backupFiles.Length; index++)
        {
            var backupFile = backupFiles[index];
            // Strips the dump folder prefix and any leading separator, so dump\a\x.dmp becomes
            // a\x.dmp and is copied to reportDirectory\a\x.dmp.
            var backupFileNameSuffix = backupFile.FullName.Substring(backupsFolder.Length).TrimStart('\\', '/');
            var attachmentFullPath = Path.Combine(reportDirectory.FullName, backupFileNameSuffix);
            try
            {
                log.Debug(() => $"Saving memory backup from {backupFile} to {attachmentFullPath}");
                var directoryNameOfDestinationFile = Path.GetDirectoryName(attachmentFullPath);
                if (directoryNameOfDestinationFile is null)
                {
                    log.Warn($"Could not determine target directory for verbose log, target path: {attachmentFullPath}");
                    continue;
                }

                // The relative subpath may need nested folders in the report directory, and CopyTo
                // does not create them.
                Directory.CreateDirectory(directoryNameOfDestinationFile);
                backupFile.CopyTo(attachmentFullPath, overwrite: true);
                // Attachment follows the position in the sorted list, so only indexes 0 to 2 are
                // attached; if index 1 fails to copy, index 3 is still listed unattached.
                new ExceptionReportItem
                {
                    Description = $@"memory dump, modified: {backupFile.CreationTime}, {backupFile.LastWriteTime}",
                    Attachment = new FileInfo(attachmentFullPath),
                    Attached = index < 3
                }.AddTo(result);
            }
            catch (Exception ex)
            {
                // Any directory or copy error skips only this dump, and the loop continues with
                // the next one.
                log.Warn($"Failed to backup {backupFile} to {attachmentFullPath}", ex);
            }
        }

        // Items are yielded only after the loop, so the first enumeration step performs all
        // copies.
        foreach (var item in result)
        {
            yield return item;
        }
    }
}
