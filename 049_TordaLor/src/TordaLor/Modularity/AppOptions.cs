using CommandLine;

namespace TordaLor;

/// <summary>
/// Command-line options every program of the core understands; a program adds its own by deriving.
/// </summary>
public class AppOptions
{
    public const string DebugModeArg = "debugMode";
    public const string AppDataDirectoryArg = "appDataDirectory";

    [Option(DebugModeArg, Default = false, HelpText = "Runs in debug mode: separate data folder and extra diagnostics")]
    public bool IsDebugMode { get; set; }

    [Option(AppDataDirectoryArg, Default = null, HelpText = "Folder for settings, logs and reports instead of the default one")]
    public string AppDataDirectory { get; set; }
}
