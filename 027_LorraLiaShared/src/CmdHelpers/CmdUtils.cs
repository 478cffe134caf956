using System.Diagnostics;
using System.Text;

namespace CmdHelpers;

public static class CmdUtils
{
    /// <summary>
    /// Runs the program and waits for it to exit; its output is read with the given encoding and
    /// drained so a chatty program cannot block. The caller disposes the returned process.
    /// </summary>
    public static Process RunCmd(string fileName, string arguments, string workingDirectory, Encoding encoding)
    {
        var startInfo = new ProcessStartInfo(fileName, arguments)
        {
            WorkingDirectory = workingDirectory,
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = encoding,
            StandardErrorEncoding = encoding,
        };
        var process = Process.Start(startInfo) ?? throw new InvalidOperationException($"Failed to start {fileName}");
        process.OutputDataReceived += (_, _) => { };
        process.ErrorDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        process.WaitForExit();
        return process;
    }
}
