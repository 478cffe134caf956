/*
 * Declares an empty partial Program class and a three-member LauncherMethod enum.
 */
namespace TordaLor.Launcher;

public static partial class Program
{
}

public enum LauncherMethod
{
    Version,
    StartApp,
    SwapApp,
}
