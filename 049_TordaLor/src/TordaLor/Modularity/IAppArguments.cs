namespace TordaLor.Modularity;

/// <summary>
/// What the program was started with: its name and version, where it keeps its data, and the
/// switches given on the command line.
/// </summary>
public interface IAppArguments
{
    string AppName { get; }

    string AppTitle { get; }

    string Version { get; }

    /// <summary>
    /// Settings, logs and reports of the program live under this folder.
    /// </summary>
    string AppDataDirectory { get; }

    bool IsDebugMode { get; }

    /// <summary>
    /// Titles of the program's overlay windows start with this text.
    /// </summary>
    string OverlayTitlePrefix { get; }
}
