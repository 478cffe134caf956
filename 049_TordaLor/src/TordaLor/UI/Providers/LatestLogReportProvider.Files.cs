namespace TordaLor.UI.Providers;

internal sealed partial class LatestLogReportProvider
{
    private const string LogFolderName = "Logs";
    private const string LogFilePattern = "*.log";
    private const string LogFileDescription = "Application log";
}
