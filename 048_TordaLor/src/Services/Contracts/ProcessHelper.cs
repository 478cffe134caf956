using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace TordaLor.Services;

internal static class ProcessHelper
{
    /// <summary>
    /// Runs the program to its end and returns what it wrote to standard output; a non-zero exit
    /// code throws with what it wrote to standard error. The timeout, when given, bounds the wait.
    /// </summary>
    public static string RunCmd(ProcessStartInfo startInfo, TimeSpan? timeout = null)
    {
        startInfo.UseShellExecute = false;
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;
        using var process = Process.Start(startInfo) ?? throw new InvalidOperationException($"Failed to start {startInfo.FileName}");
        // Both streams are read at once, so a program filling one pipe cannot block on it.
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        if (!process.WaitForExit(timeout ?? TimeSpan.FromMilliseconds(-1)))
        {
            process.Kill(true);
            throw new TimeoutException($"{startInfo.FileName} {startInfo.Arguments} did not finish in {timeout}");
        }

        Task.WaitAll(output, error);
        if (process.ExitCode != 0)
        {
            throw new InvalidOperationException($"{startInfo.FileName} {startInfo.Arguments} exited with code {process.ExitCode}: {error.Result}");
        }

        return output.Result;
    }
}
