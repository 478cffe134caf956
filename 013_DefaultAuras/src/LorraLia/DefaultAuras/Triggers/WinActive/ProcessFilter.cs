using LorraLia.Shared.Services;
using TordaLor.Native;

namespace LorraLia.DefaultAuras.Triggers.WinActive;

/// <summary>
/// Which windows the WinActive trigger looks at: those whose title matches WindowMatchParams and whose process
/// (its command line or name) contains the given text; an empty text takes any process.
/// </summary>
public sealed class ProcessFilter
{
    public ProcessFilter(string process)
    {
        Process = process ?? string.Empty;
    }

    public string Process { get; }

    public WindowMatchExpression WindowMatchParams { get; init; }

    public bool IsMatch(IWindowHandle window)
    {
        return window != null && (Process.Length == 0 ||
                                  (window.CommandLine ?? string.Empty).Contains(Process, StringComparison.OrdinalIgnoreCase) ||
                                  (window.ProcessName ?? string.Empty).Contains(Process, StringComparison.OrdinalIgnoreCase));
    }
}
