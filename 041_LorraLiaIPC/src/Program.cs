global using CommandLine;

namespace LorraLia.IPC
{
    /// <summary>
    /// Entry point holder; the global using of CommandLine makes the parser attributes visible
    /// project-wide.
    /// </summary>
    public static partial class Program
    {
    }
}
