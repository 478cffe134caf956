using System.Diagnostics;
using System.Reflection;

namespace TordaLor.Launcher;

public static partial class Program
{
    /// <summary>
    /// launcher Version                           - prints the launcher's version
    /// launcher StartApp &lt;exe&gt; [args...]           - starts the program with the arguments
    /// launcher SwapApp &lt;processId&gt; &lt;exe&gt; [args...] - waits until the process exits, then starts the program in its place
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length == 0 || !Enum.TryParse<LauncherMethod>(args[0], ignoreCase: true, out var method))
        {
            Console.Error.WriteLine($"Method expected, one of: {string.Join(", ", Enum.GetNames<LauncherMethod>())}");
            return 1;
        }

        switch (method)
        {
            case LauncherMethod.Version:
                Console.WriteLine(Assembly.GetExecutingAssembly().GetName().Version);
                return 0;
            case LauncherMethod.StartApp when args.Length >= 2:
                StartApp(args[1], args[2..]);
                return 0;
            case LauncherMethod.SwapApp when args.Length >= 3 && int.TryParse(args[1], out var processId):
                try
                {
                    using var process = Process.GetProcessById(processId);
                    process.WaitForExit();
                }
                catch (ArgumentException)
                {
                    // the process has already exited
                }

                StartApp(args[2], args[3..]);
                return 0;
            default:
                Console.Error.WriteLine($"Missing arguments for {method}");
                return 1;
        }
    }

    private static void StartApp(string fileName, string[] arguments)
    {
        var startInfo = new ProcessStartInfo(fileName) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(fileName)) };
        foreach (var argument in arguments)
        {
            startInfo.ArgumentList.Add(argument);
        }

        Process.Start(startInfo);
    }
}
