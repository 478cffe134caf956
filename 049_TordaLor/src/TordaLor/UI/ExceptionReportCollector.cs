using System;
using System.IO;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Modularity;

namespace TordaLor.UI;

/// <summary>
/// Writes the files of a crash report into a folder of its own under the app data folder.
/// </summary>
internal static class ExceptionReportCollector
{
    private static readonly IFluentLog Log = typeof(ExceptionReportCollector).PrepareLogger();

    /// <summary>
    /// The exception itself (type, message, stack traces of it and its inner exceptions), a
    /// required item of every crash report.
    /// </summary>
    public static void DumpExceptionData(DirectoryInfo directory, ISourceList<ExceptionReportItem> reportItems, Exception exception)
    {
        var exceptionFile = new FileInfo(Path.Combine(directory.FullName, "Exception.txt"));
        File.WriteAllText(exceptionFile.FullName, exception.ToString());
        reportItems.Add(new ExceptionReportItem
        {
            Description = $"{exception.GetType().Name}: {exception.Message}",
            Attachment = exceptionFile,
            Attached = true,
            IsRequired = true,
        });
    }

    /// <summary>
    /// Makes the report folder (SupportData/AppName-Version[-debug]/ProcessId-timestamp), dumps the
    /// exception and asks every provider for its files; a failing provider is logged and skipped.
    /// </summary>
    public static void Collect(ExceptionDialogConfig config, IAppArguments appArguments, DateTime timestamp, ISourceList<ExceptionReportItem> reportItems, Action<string> reportStatus)
    {
        var reportDirectory = new DirectoryInfo(
            Path.Combine(
                appArguments.AppDataDirectory,
                "SupportData",
                $"{appArguments.AppName}-{appArguments.Version}{(appArguments.IsDebugMode ? "-debug" : string.Empty)}",
                $"{Environment.ProcessId}-{timestamp:yyyy.MM.dd_HH.mm.ss}"));
        if (reportDirectory.Exists)
        {
            Log.Warn($"Report directory already exists: {reportDirectory.FullName}");
            reportDirectory.Delete(true);
        }

        reportDirectory.Create();
        if (config.Exception != null)
        {
            DumpExceptionData(reportDirectory, reportItems, config.Exception);
        }

        for (var i = 0; i < config.ItemProviders.Length; i++)
        {
            var provider = config.ItemProviders[i];
            try
            {
                reportStatus($"Collecting data from {i + 1} / {config.ItemProviders.Length} diagnostic provider");
                foreach (var item in provider.Prepare(reportDirectory))
                {
                    reportItems.Add(item);
                }
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to collect data from provider {provider}", e);
            }
        }
    }
}
