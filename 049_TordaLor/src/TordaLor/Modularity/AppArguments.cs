using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CommandLine;

namespace TordaLor.Modularity;

/// <summary>
/// The program's arguments, parsed once at start (Parse) and shared through Instance.
/// </summary>
public sealed class AppArguments : IAppArguments
{
    public static AppArguments Instance { get; } = new();

    public AppArguments()
    {
        var entryAssembly = Assembly.GetEntryAssembly();
        AppName = entryAssembly?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? entryAssembly?.GetName().Name ?? "TordaLor";
        Version = entryAssembly?.GetName().Version?.ToString() ?? "0.0.0.0";
        Options = new AppOptions();
    }

    public string AppName { get; private set; }

    public string AppTitle => IsDebugMode ? $"{AppName} v{Version} [DEBUG]" : $"{AppName} v{Version}";

    public string Version { get; private set; }

    /// <summary>
    /// The --appDataDirectory folder when given, else AppName (AppName-debug in debug mode) under
    /// the user's application data folder.
    /// </summary>
    public string AppDataDirectory => string.IsNullOrEmpty(Options.AppDataDirectory)
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), IsDebugMode ? $"{AppName}-debug" : AppName)
        : Path.GetFullPath(Options.AppDataDirectory);

    public bool IsDebugMode => Options.IsDebugMode;

    public string OverlayTitlePrefix => $"[{AppName}]";

    public AppOptions Options { get; private set; }

    public string[] Arguments { get; private set; } = Array.Empty<string>();

    /// <summary>
    /// Reads the options from the command line; arguments this program does not know are left to
    /// the program's own options. Throws when a known option has an invalid value.
    /// </summary>
    public void Parse(string appName, string[] args)
    {
        if (!string.IsNullOrEmpty(appName))
        {
            AppName = appName;
        }

        Arguments = args ?? Array.Empty<string>();
        using var parser = new Parser(settings =>
        {
            settings.IgnoreUnknownArguments = true;
            settings.CaseSensitive = false;
            settings.AutoHelp = false;
            settings.AutoVersion = false;
        });
        var result = parser.ParseArguments<AppOptions>(Arguments);
        Options = result switch
        {
            Parsed<AppOptions> parsed => parsed.Value,
            NotParsed<AppOptions> notParsed => throw new ArgumentException($"Invalid command line: {string.Join(" ", Arguments)}, errors: {string.Join(", ", notParsed.Errors.Select(x => x.Tag))}"),
            _ => Options
        };
    }
}
