/*
 * Declares the application's command-line options for the CommandLine parser, which fills each
 * property from its Option or Value attribute on top of the base AppOptions. Most switches are
 * plain flags or strings. The time-to-live is kept as raw text and is only converted to a TimeSpan
 * when TimeToLive is read.
 */
using CommandLine;
using LorraLia.Shared.Modularity;
using TordaLor;

namespace LorraLia.UI.Core;

public class LorraLiaAppOptions : AppOptions
{
    /// <summary>
    /// These public constants let code outside this class build or match these argument names with
    /// the same text the attributes use.
    /// </summary>
    public const string PublishSingleFileArg = "publish-single-file";
    public const string TimeToLiveArg = "ttl";
    public const string NoActivateArg = "no-activate";

    [Option("ui", Default = LorraLiaWindowMode.Normal, HelpText = "UI mode - normal, splash, headless")]
    public LorraLiaWindowMode WindowMode { get; set; }

    [Option("pad", Default = false, HelpText = "Whether to run in EyePad mode")]
    public bool IsEyePad { get; set; }

    /// <summary>
    /// The initializer repeats the attribute default, so an instance built without the parser has
    /// the same value.
    /// </summary>
    [Option("acceptLicense", Default = false, HelpText = "Automatically accepts the license")]
    public bool AcceptLicense { get; set; } = false;

    [Option("debugger-attach", Default = false, HelpText = "Attaches a debugger on startup (if available)")]
    public bool AttachDebugger { get; set; }

    [Option("debugger-wait", Default = false, HelpText = "Waits on startup for debugger to be attached")]
    public bool WaitForDebugger { get; set; }

    [Option("read-only", Default = false, HelpText = "Makes the instance read-only - it won't preserve any changes made by the user")]
    public bool IsReadOnly { get; set; } = false;

    [Option(NoActivateArg, Default = false, HelpText = "Prevents startup windows from activating or stealing foreground focus. Intended for automation.")]
    public bool NoActivate { get; set; }

    [Option(PublishSingleFileArg, Default = false, HelpText = "Tells to try to publish the application as a single file (executable + configs), respected by the server")]
    public bool PublishSingleFile { get; set; } = false;

    [Option("readiness", Default = LorraLiaReadinessMode.ApplicationAndScript, HelpText = "Allows to control when the application is considered ready - either when its own UI is loaded OR when Script is loaded")]
    public LorraLiaReadinessMode ReadinessMode { get; set; }= LorraLiaReadinessMode.ApplicationAndScript;

    [Option("run", Default = null, HelpText = "Runs a script file in EyePad CLI mode. Use '-' to read the script source from stdin.")]
    public string Run { get; set; }

    [Option("eval", Default = null, HelpText = "Runs inline C# script source in EyePad CLI mode.")]
    public string Eval { get; set; }

    [Option("compile", Default = null, HelpText = "Compiles a script input into an LorraLia archive in EyePad CLI mode.")]
    public string Compile { get; set; }

    [Option("output", Default = null, HelpText = "Output path for --compile.")]
    public string Output { get; set; }

    [Option("moduleBlacklist", Default = null, HelpText = "Comma-separated list of modules that should be ignored during loading stage, e.g. OpenCvAurasModule")]
    public string ModuleBlacklist { get; set; }

    [Option(TimeToLiveArg, Default = null, HelpText = "Automation fail-safe TTL. Examples: 5000, 5s, 2m, 1h, 1500ms.")]
    public string TimeToLiveText { get; set; }

    /// <summary>
    /// The text is parsed again on every read rather than cached. It returns null when the option
    /// is absent or blank, and throws ArgumentException for text such as "5x" or "-1s".
    /// </summary>
    public System.TimeSpan? TimeToLive => AutomationTimeToLiveParser.Parse(TimeToLiveText);

    /// <summary>
    /// Value index 0 takes the first positional argument, the one not bound to any named option.
    /// </summary>
    [Value(0, MetaName = "input", HelpText = "Input file")]
    public string InputFile { get; set; }
}
